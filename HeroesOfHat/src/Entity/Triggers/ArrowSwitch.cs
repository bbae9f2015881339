/*
 * Implements a trigger drawn as an animated gear switch that a hero's arrow sets off. The
 * constructor loads the gear model, builds its world matrix and starts any "Take 001" root and
 * rigid clips. A qualifying arrow hit plays a sound, restarts the rigid clip and then hands over
 * to the base trigger. Update advances the rigid player, and Draw places each mesh from its bone
 * transform.
 */
namespace HeroesOfHat.Entity.Triggers
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using CustomModelAnimation;
    using HeroesOfHat.Levels;
    using HeroesOfHat.Entity.Projectiles;
    using HeroesOfHat.Entity.Characters;
    using HeroesOfHat.Audio;

    internal class ArrowSwitch : Trigger
    {
        private Model drawable;
        private Model rigidModel = null;
        private Matrix rigidWorld;
        private RootAnimationPlayer rigidRootPlayer;
        private ModelAnimationClip rigidRootClip;
        private RigidAnimationPlayer rigidPlayer = null;
        private ModelAnimationClip rigidClip = null;
        private bool isPlaying = false;


        public ArrowSwitch(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager manager) : base(m, pos, rot, scl, manager) 
        {
            // The drawn model is loaded here from content; the model passed in only goes to the
            // base class.
            drawable = manager.level.Content.Load<Model>("Models/GearSwitch");

            rigidModel = drawable;
            // Scale, then rotate, then translate, so scaling happens in model space before the
            // switch is placed.
            rigidWorld = Matrix.CreateScale(scl) * Matrix.CreateFromQuaternion(rot) * Matrix.CreateTranslation(pos);

            if (rigidModel.Tag is ModelData)
            {
                ModelData modelData = rigidModel.Tag as ModelData;
                
                // Both clip lookups are guarded, so a model without that clip leaves the matching
                // player null.
                if (modelData.RootAnimationClips != null && modelData.RootAnimationClips.ContainsKey("Take 001"))
                {
                    rigidRootClip = modelData.RootAnimationClips["Take 001"];
                    rigidRootPlayer = new RootAnimationPlayer();
                    rigidRootPlayer.StartClip(rigidRootClip, 0, 1, false, 1f, new TimeSpan(0));
                }

                if (modelData.ModelAnimationClips != null && modelData.ModelAnimationClips.ContainsKey("Take 001"))
                {
                    rigidClip = modelData.ModelAnimationClips["Take 001"];
                    rigidPlayer = new RigidAnimationPlayer(rigidModel.Bones.Count);
                    rigidPlayer.StartClip(rigidClip, 0, 1, false, 1f, new TimeSpan(0));
                }
            }
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            Arrow arrowCheck = other as Arrow;
            // Only arrows whose owner is a Hero count; other arrows and other entities have no
            // effect here.
            if (arrowCheck != null && arrowCheck.Owner is Hero)
            {
                AudioManager.PlayChainWheelSound();
                // Restarts the same clip with the arguments 1 and 453 on every qualifying hit,
                // before the base trigger handles the collision.
                rigidPlayer.StartClip(rigidClip, 1, 453, false, 1f, new TimeSpan(0));
                base.OnCollide(other, time);
            }
        }

        public override void Update(GameTime time)
        {
            rigidPlayer.Update(time);
            base.Update(time);
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
             DrawRigidModel(
                rigidModel, rigidPlayer, rigidRootPlayer,
                viewMatrix, projectionMatrix);
        }

        private void DrawRigidModel(Model model,
            RigidAnimationPlayer rigidAnimationPlayer,
            RootAnimationPlayer rootAnimationPlayer,
            Matrix viewMatrix,
            Matrix projectionMatrix)
        {
            Matrix[] sourceArray = null;
            if (rigidPlayer != null)
            {
                sourceArray = rigidPlayer.GetBoneTransforms();
            }
            foreach (ModelMesh modelMesh in model.Meshes)
            {
                // The foreach casts each mesh effect to BasicEffect, so the model's meshes must
                // use BasicEffect.
                foreach (BasicEffect basicEffect in modelMesh.Effects)
                {
                    basicEffect.EnableDefaultLighting();
                    basicEffect.Projection = projectionMatrix;
                    basicEffect.View = viewMatrix;
                    if (sourceArray != null)
                    {
                        // Each mesh is placed by its parent bone's animated transform and then by
                        // the switch's world matrix. Without a rigid player the whole model sits
                        // at rigidWorld.
                        basicEffect.World = sourceArray[modelMesh.ParentBone.Index] * rigidWorld;
                    }
                    else
                    {
                        basicEffect.World = rigidWorld;
                    }
                }
                modelMesh.Draw();
            }
        }

    }
}
