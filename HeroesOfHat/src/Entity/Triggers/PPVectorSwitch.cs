using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Levels;
using XNAnimation.Effects;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using Microsoft.Xna.Framework.Input;
using XNAnimation.Controllers;

using CustomModelAnimation;
using Microsoft.Xna.Framework.Audio;
using HeroesOfHat.Entity.Projectiles.Hero_Specific;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Entity.Triggers
{
    /// <summary>
    /// Switch drawn with the gear model and a rigid-body animation that turns the gear when a hero
    /// projectile hits it. MovementVector is only stored here.
    /// </summary>
    class PPVectorSwitch : Trigger
    {
        public Vector3 MovementVector; //fields for what direction it moves in and what it moves
        private Model drawable;
        private Model rigidModel;
        private Matrix rigidWorld;
        private RootAnimationPlayer rigidRootPlayer;
        private ModelAnimationClip rigidRootClip;
        private RigidAnimationPlayer rigidPlayer;
        private ModelAnimationClip rigidClip;
        private Boolean isPlaying = false;
        /// <summary>
        /// The passed model is handed to the base for collision, while drawing always uses the
        /// GearSwitch model loaded here.
        /// </summary>
        public PPVectorSwitch(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager manager, Vector3 movementVector):base(m, pos, rot, scl, manager)
        {
            MovementVector = movementVector;
            drawable = manager.level.Content.Load<Model>("Models/GearSwitch");

            rigidModel = drawable;
            // Scale, then rotation, then translation, so the gear is scaled and turned about its
            // own origin before being placed at pos.
            rigidWorld = Matrix.CreateScale(scl) * Matrix.CreateFromQuaternion(rot) * Matrix.CreateTranslation(pos);
            //load in the animations
            ModelData data = rigidModel.Tag as ModelData;

            // With no ModelData tag both players stay null, and Update and OnCollide then
            // dereference a null rigidPlayer.
            if (data != null)
            {
                // This block animates the root of the model transformations.
                if (data.RootAnimationClips != null && data.RootAnimationClips.ContainsKey("Take 001"))
                {
                    // We create the root animation player to get the root transformation matrix
                    // of the specified clip.
                    rigidRootClip = data.RootAnimationClips["Take 001"];
                    rigidRootPlayer = new RootAnimationPlayer();
                    // The root player is started with the root clip loaded above.
                    rigidRootPlayer.StartClip(rigidRootClip, 0, 1, false, 1, TimeSpan.Zero);
                }

                // This block animates the rigid body transformations of the model.
                if (data.ModelAnimationClips != null && data.ModelAnimationClips.ContainsKey("Take 001"))
                {
                    rigidClip = data.ModelAnimationClips["Take 001"];
                    rigidPlayer = new RigidAnimationPlayer(rigidModel.Bones.Count);
                    // Frames 0 to 1 only, so the gear holds its resting pose until it is hit.
                    rigidPlayer.StartClip(rigidClip, 0, 1, false, 1, TimeSpan.Zero);
                }
            }
        }

        /// <summary>
        /// Only a projectile that is not a JesterJumpBomb, and whose owner is a Hero or a
        /// JesterJumpBomb, turns the gear and fires the base trigger.
        /// </summary>
        public override void OnCollide(WorldEntity other, GameTime time)
        {
            //sets up two cases for doing activations
            Projectile a = other as Projectile;
            //check if it's a projectile first

            if (a != null && !(a is JesterJumpBomb))
            {
                //check if the projectile is thrown from the hero and is not a jester jump bomb, strengthens the switch into a tactile puzzle
                if ((a.Owner is Hero || a.Owner is JesterJumpBomb))
                {
                    AudioManager.PlayChainWheelSound();
                    // Restarting from frame 1 on every hit means a second hit rewinds a spin
                    // already in progress.
                    rigidPlayer.StartClip(rigidClip, 1, 453, false, 1, TimeSpan.Zero);
                    // The base trigger runs only after the animation starts, so its listeners see
                    // the gear already turning.
                    base.OnCollide(other, time);
                }

            }
        }



        public override void Update(GameTime time)
        {
            rigidPlayer.Update(time);
            
            base.Update(time);
        }
        /// <summary>
        /// The base Draw is not called, so only the animated gear is drawn.
        /// </summary>
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            DrawRigidModel(rigidModel, rigidPlayer, rigidRootPlayer, viewMatrix, projectionMatrix);
        }
        private void DrawRigidModel(Model model, RigidAnimationPlayer rigidAnimationPlayer, RootAnimationPlayer rootAnimationPlayer, Matrix viewMatrix, Matrix projectionMatrix)
        {
            Matrix[] boneTransforms = null;
            // This reads the field rather than the rigidAnimationPlayer parameter; both refer to
            // the same player.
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
                        // The bone's animated transform is applied in model space before
                        // rigidWorld places the model in the level.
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
