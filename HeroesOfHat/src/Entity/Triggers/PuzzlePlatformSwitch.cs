/*
 * A trigger drawn as an animated gear switch that turns when hit by a projectile fired by a hero.
 * The constructor loads the model, builds its world matrix and starts its animation clip over the
 * range 0 to 1. OnCollide restarts that clip over the range 1 to 453, plays a chain sound and
 * hands the hit to the base trigger. Update advances the animation player each frame, and Draw
 * renders each mesh with the bone transforms the player currently gives. The start and end points
 * are only stored here.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Projectiles.Hero_Specific;


namespace HeroesOfHat.Entity.Triggers
{
    class PuzzlePlatformSwitch : Trigger
    {
        Model drawable;

        Model rigidModel;
        Matrix rigidWorld;
        CustomModelAnimation.RootAnimationPlayer rigidRootPlayer;
        CustomModelAnimation.ModelAnimationClip rigidRootClip;
        CustomModelAnimation.RigidAnimationPlayer rigidPlayer;
        CustomModelAnimation.ModelAnimationClip rigidClip;

        bool isPlaying;

        public Vector3 start;
        public Vector3 end;

        /// <summary>
        /// The base trigger gets a fixed scale of 2.2 by 2.2 by 5 for its collision box, while scl
        /// only scales the drawn model through rigidWorld.
        /// </summary>
        public PuzzlePlatformSwitch(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager manager, Vector3 start, Vector3 end)
            : base(m, pos, rot, new Vector3(2.2f, 2.2f, 5.0f), manager)
        {
            this.start = start;
            this.end = end;
            this.drawable = manager.level.Content.Load<Model>("Models/GearSwitch");
            this.rigidModel = drawable;
            // Scale, then rotation, then translation: the model is sized and turned about its own
            // origin before being moved to pos.
            this.rigidWorld = Matrix.CreateScale(scl) * Matrix.CreateFromQuaternion(rot) * Matrix.CreateTranslation(pos);

            // If this model has animation data
            CustomModelAnimation.ModelData data = rigidModel.Tag as CustomModelAnimation.ModelData;
            if (data != null)
            {
                if (data.RootAnimationClips != null && data.RootAnimationClips.ContainsKey("Take 001"))
                {
                    rigidRootClip = data.RootAnimationClips["Take 001"];
                    rigidRootPlayer = new CustomModelAnimation.RootAnimationPlayer();
                    rigidRootPlayer.StartClip(
                        rigidRootClip
                        , 0
                        , 1
                        , false
                        , 1.0f
                        , TimeSpan.Zero
                        );
                }

                // If this model has animation data
                if (data.ModelAnimationClips != null && data.ModelAnimationClips.ContainsKey("Take 001"))
                {
                    rigidClip = data.ModelAnimationClips["Take 001"];
                    // The player holds one transform per model bone, so Draw can index the result
                    // by each mesh's parent bone.
                    rigidPlayer = new CustomModelAnimation.RigidAnimationPlayer(rigidModel.Bones.Count);
                    rigidPlayer.StartClip(
                        rigidClip
                        , 0
                        , 1
                        , false
                        , 1.0f
                        , TimeSpan.Zero
                        );
                }
            }
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            Projectile p = other as Projectile;
            // A jester jump bomb never turns the switch itself, but projectiles it owns do, as
            // does any projectile whose owner is a hero; other projectiles are ignored and never
            // reach the base trigger.
            if(p!=null && !(p is JesterJumpBomb))
            {
                if (p.Owner is Hero || p.Owner is JesterJumpBomb)
                {
                    // Each qualifying hit restarts the clip at 1, so a second hit during the turn
                    // replays it from the beginning.
                    rigidPlayer.StartClip(rigidClip, 1, 453, false, 1.0f, TimeSpan.Zero);
                    Audio.AudioManager.PlayChainWheelSound();
                    base.OnCollide(other, time);
                }
            }
        }
        
        public override void Update(GameTime time)
        {
            // Advances the animation by the frame's game time so Draw sees the current bone poses.
            rigidPlayer.Update(time);
            base.Update(time);
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            DrawRigidModel(rigidModel, rigidPlayer, rigidRootPlayer, viewMatrix, projectionMatrix);
        }

        void DrawRigidModel(
      Model model
      , CustomModelAnimation.RigidAnimationPlayer rigidAnimationPlayer
      , CustomModelAnimation.RootAnimationPlayer rootAnimationPlayer
      , Matrix viewMatrix
      , Matrix projectionMatrix
      )
        {
            Matrix[] rigidTransforms = null;
            if (rigidPlayer != null)
            {
                rigidTransforms = rigidPlayer.GetBoneTransforms();
            }

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();

                    effect.Projection = projectionMatrix;
                    effect.View = viewMatrix;
                    if (rigidTransforms != null)
                    {
                        // The bone's animated transform is applied in model space first, then
                        // rigidWorld places the result in the world; without a player every mesh
                        // uses rigidWorld alone.
                        effect.World = rigidTransforms[mesh.ParentBone.Index] * rigidWorld;
                    }
                    else
                        effect.World = rigidWorld;
                }
                mesh.Draw();
            }
        }

    }
}
