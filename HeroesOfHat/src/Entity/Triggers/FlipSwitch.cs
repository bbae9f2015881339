/*
 * Trigger drawn as the GearSwitch model from the level's content, animated by the
 * CustomModelAnimation players when that model carries clips named "Take 001". The world matrix is
 * built once from the constructor's scale, rotation and position, so the drawn switch stays where
 * it was placed. Update advances the rigid player before the base trigger update, and Draw poses
 * each mesh by its parent bone using that player.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using HeroesOfHat.Utility;
using CustomModelAnimation;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Levels;

namespace HeroesOfHat.Entity.Triggers
{
    class FlipSwitch : Trigger
    {
        Model drawable;

        Model rigidModel;
        Matrix rigidWorld;

        //Used for doing a song and dance
        RootAnimationPlayer rigidRootPlayer;
        ModelAnimationClip rigidRootClip;
        RigidAnimationPlayer rigidPlayer;
        ModelAnimationClip rigidClip;
        bool isPlaying;

        public FlipSwitch(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager manager) 
            : base(m, pos,rot,scl,manager)
        {
                // The model passed in goes only to the base trigger; drawing always uses
                // GearSwitch.
                drawable = manager.level.Content.Load<Model>("Models/GearSwitch");

                rigidModel = drawable;

                rigidWorld = Matrix.CreateScale(scl) * Matrix.CreateFromQuaternion(rot) *
                       Matrix.CreateTranslation(pos);

                // The clips come from the model's Tag as ModelData; a missing tag or clip leaves
                // the matching player null.
                ModelData data = rigidModel.Tag as ModelData;

                if (data != null)
                {
                    if (data.RootAnimationClips != null)
                    {
                        if (data.RootAnimationClips.ContainsKey("Take 001"))
                        {
                            rigidRootClip = data.RootAnimationClips["Take 001"];
                            rigidRootPlayer = new RootAnimationPlayer();
                            rigidRootPlayer.StartClip(rigidRootClip, 0, 1, false, 1.0f, TimeSpan.Zero);
                        }
                    }
                    if (data.ModelAnimationClips != null)
                    {
                        if (data.ModelAnimationClips.ContainsKey("Take 001"))
                        {
                            rigidClip = data.ModelAnimationClips["Take 001"];
                            rigidPlayer = new RigidAnimationPlayer(rigidModel.Bones.Count);
                            rigidPlayer.StartClip(rigidClip, 0, 1, false, 1.0f, TimeSpan.Zero);
                        }
                    }
                }
        }

        public override void Update(GameTime time)
        {
            // Requires rigidPlayer, which only exists when the model had a "Take 001" model clip.
            rigidPlayer.Update(time);
            
            base.Update(time);
        }

        // Helper method for drawing a model with a rigid animation.
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // DrawRigidModel poses the meshes from the rigidPlayer field rather than from its
            // parameters.
            DrawRigidModel(rigidModel, rigidPlayer, rigidRootPlayer, viewMatrix, projectionMatrix);
        }


        /// <summary>
        /// With bone transforms, each mesh's parent bone transform is applied first and then
        /// rigidWorld. Without them, each mesh is drawn at rigidWorld alone.
        /// </summary>
        private void DrawRigidModel(Model model, RigidAnimationPlayer rigidAnimationPlayer,
            RootAnimationPlayer rootAnimationPlayer, Matrix viewMatrix, Matrix projectionMatrix)
        {
            Matrix[] boneTransforms = null;

            if (rigidPlayer != null)
            {
                boneTransforms = rigidPlayer.GetBoneTransforms();
            }

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.Projection = projectionMatrix;
                    effect.View = viewMatrix;
                    if (boneTransforms != null)
                    {
                        effect.World = boneTransforms[mesh.ParentBone.Index] * rigidWorld;
                    }
                    else
                    {
                        effect.World = rigidWorld;
                    }
                }

                mesh.Draw();
            }
        }


    }
}
