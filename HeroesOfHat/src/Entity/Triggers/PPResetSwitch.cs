/*
 * Gear switch that reacts to projectiles fired by heroes. On a hit it plays a chain-wheel sound,
 * restarts its gear animation and passes the hit on to the Trigger base class. The constructor
 * loads the GearSwitch model. When the model's ModelData tag holds "Take 001" clips, it creates
 * and starts a root player and a rigid animation player. Update advances the rigid player each
 * frame. Draw renders each mesh with its animated bone transform combined with the switch's world
 * matrix.
 */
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
    class PPResetSwitch : Trigger
    {
        private Model drawable;
        private Model rigidModel;
        private Matrix rigidWorld;
        private RootAnimationPlayer rigidRootPlayer;
        private ModelAnimationClip rigidRootClip;
        private RigidAnimationPlayer rigidPlayer;
        private ModelAnimationClip rigidClip;
        private Boolean isPlaying = false;
        /// <summary>
        /// The base receives a fixed scale of (2.2, 2.2, 5.0), and scl is used only in rigidWorld,
        /// so the drawn size and the size given to Trigger can differ.
        /// </summary>
        public PPResetSwitch(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager manager) : base(m, pos, rot, new Vector3(2.2f,2.2f,5.0f), manager)
        {
            
            // The model drawn here is always GearSwitch, whatever m is.
            drawable = manager.level.Content.Load<Model>("Models/GearSwitch");

            rigidModel = drawable;
            // Row-vector order: scale first, then rotation, then translation to pos.
            rigidWorld = Matrix.CreateScale(scl) * Matrix.CreateFromQuaternion(rot) * Matrix.CreateTranslation(pos);
            //load in the animations
            ModelData data = rigidModel.Tag as ModelData;

            if (data != null)
            {
                // This block animates the root of the model transformations.
                if (data.RootAnimationClips != null && data.RootAnimationClips.ContainsKey("Take 001"))
                {
                    // We create the root animation player to get the root transformation matrix
                    // of the specified clip.
                    rigidRootClip = data.RootAnimationClips["Take 001"];
                    rigidRootPlayer = new RootAnimationPlayer();
                    // The root player is started with the loaded root clip.
                    rigidRootPlayer.StartClip(rigidRootClip, 0, 1, false, 1, TimeSpan.Zero);
                }

                // This block animates the rigid body transformations of the model.
                if (data.ModelAnimationClips != null && data.ModelAnimationClips.ContainsKey("Take 001"))
                {
                    rigidClip = data.ModelAnimationClips["Take 001"];
                    // Update and Draw use rigidPlayer directly, so the model must carry a "Take
                    // 001" model clip for this player to exist.
                    rigidPlayer = new RigidAnimationPlayer(rigidModel.Bones.Count);
                    rigidPlayer.StartClip(rigidClip, 0, 1, false, 3, TimeSpan.Zero);
                }
            }
        }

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
                    // The hit restarts the clip with arguments that differ from the constructor's.
                    // base.OnCollide runs the Trigger's own handling only after the sound and
                    // animation have started.
                    rigidPlayer.StartClip(rigidClip, 1, 453, false, 1, TimeSpan.Zero);
                    base.OnCollide(other, time);
                }

            }
        }



        public override void Update(GameTime time)
        {
            // The rigid player is advanced before the base update.
            rigidPlayer.Update(time);
            
            base.Update(time);
        }
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            DrawRigidModel(rigidModel, rigidPlayer, rigidRootPlayer, viewMatrix, projectionMatrix);
        }
        private void DrawRigidModel(Model model, RigidAnimationPlayer rigidAnimationPlayer, RootAnimationPlayer rootAnimationPlayer, Matrix viewMatrix, Matrix projectionMatrix)
        {
            Matrix[] boneTransforms = null;
            // With no rigid player the bone transforms stay null and every mesh falls back to
            // rigidWorld.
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
                        // Each mesh takes its parent bone's animated transform first and the
                        // switch's world matrix second, so the gear parts move relative to the
                        // placed switch.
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
