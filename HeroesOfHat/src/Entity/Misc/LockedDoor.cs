/*
 * A door that stays in place until a SkeletonKey touches it, then changes physics group and plays
 * its opening sound and animation once. The constructor loads its own drawing model from content,
 * bakes a world matrix from the construction arguments and, when the model's tag holds a "Take
 * 001" clip, starts root and rigid animation players. Update advances the rigid player each frame,
 * OnCollide restarts its clip on first key contact, and Draw places each mesh with that player's
 * bone transforms.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Utility;
using XNAnimation;
using XNAnimation.Effects;
using XNAnimation.Controllers;
using HeroesOfHat.Entity.Misc;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Entity.Misc
{
    /// <summary>
    /// Door that opens when a skeleton key reaches it.
    /// </summary>
    public class LockedDoor : WorldEntity
    {
       private bool locked;

        /// <summary>
        /// Loaded from content in the constructor; the model argument goes only to the base class,
        /// while this one is what Draw renders.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Model drawable;
       //rigid animations
        Model rigidModel;
        /// <summary>
        /// Composed once as scale, then rotation, then translation, so drawing uses the placement
        /// given at construction even if Position changes later.
        /// </summary>
        Matrix rigidWorld;
        CustomModelAnimation.RootAnimationPlayer rigidRootPlayer;
        CustomModelAnimation.ModelAnimationClip rigidRootClip;

        /// <summary>
        /// Produces per-bone transforms for the "Take 001" clip; it stays null when the model's tag
        /// has no such clip.
        /// </summary>
        CustomModelAnimation.RigidAnimationPlayer rigidPlayer;
        CustomModelAnimation.ModelAnimationClip rigidClip;
        bool hasOpened;



        public LockedDoor(Model model, Vector3 position, Quaternion rotation,
                Vector3 scale, WorldManager manager)
                : base(model, position, rotation,scale, manager)
            {
                   // Starts in the Fixed group; OnCollide moves it to Free once a key touches it.
                   physicsGroup = PhysicsGroup.Fixed;

                   locked = true;

                this.drawable = manager.level.Content.Load<Microsoft.Xna.Framework.Graphics.Model>("Models/DoubleDoors");
                ///*******rigid model********
                rigidModel = this.drawable;
                    rigidWorld = Matrix.CreateScale(scale) *
                  Matrix.CreateFromQuaternion(rotation) *
                        Matrix.CreateTranslation(position);
                    // Animation data is read from the model's Tag; if the tag is not a ModelData,
                    // as yields null and no players are created.
                    CustomModelAnimation.ModelData tag =
                        this.rigidModel.Tag as CustomModelAnimation.ModelData;
                    if (tag != null)
                    {
                        // Root and rigid clips are looked up separately under the same name, so a
                        // model may get either player, both or neither.
                        if (tag.RootAnimationClips != null &&
                                    tag.RootAnimationClips.ContainsKey("Take 001"))
                        {
                            this.rigidRootClip = tag.RootAnimationClips["Take 001"];

                            this.rigidRootPlayer = new CustomModelAnimation.RootAnimationPlayer();
                            this.rigidRootPlayer.StartClip(this.rigidRootClip, 0, 1, true,
                                1.0f, TimeSpan.Zero);
                        }
                        if (tag.ModelAnimationClips != null &&
                            tag.ModelAnimationClips.ContainsKey("Take 001"))
                        {
                            this.rigidClip = tag.ModelAnimationClips["Take 001"];
                            this.rigidPlayer =
                                new CustomModelAnimation.RigidAnimationPlayer(this.rigidModel.Bones.Count);
                            this.rigidPlayer.StartClip(this.rigidClip, 0, 1, true, 1.0f, TimeSpan.Zero);
                        }
                    }
                }

            public override void Update(GameTime gameTime)
            {
                // Advanced every frame whether or not the door has opened, so the clip started in
                // OnCollide plays out over later updates.
                this.rigidPlayer.Update(gameTime);
                base.Update(gameTime);
            }

             public override void OnCollide(WorldEntity other, GameTime time)
               {
                if (other is SkeletonKey)
                 {
                    locked = false;
                 
                    physicsGroup = PhysicsGroup.Free;
                    // hasOpened is never reset, so the sound and opening clip play only once even
                    // if the key keeps touching.
                    if (!hasOpened)
                    {
                        AudioManager.PlaySound(AudioManager.DOOR);
                        this.hasOpened = true;
                        // Restarts the same clip with arguments 0, 200 and false instead of the
                        // constructor's 0, 1 and true.
                        this.rigidPlayer.StartClip(this.rigidClip,0,200, false, 1.0f, TimeSpan.Zero);    
                    }
                 }
                
                
               }


            /// <summary>
            /// Draws the LockedDoor.
            /// </summary>
            /// <param name="viewMatrix">The view matrix.</param>
            /// <param name="projectionMatrix">The projection matrix.</param>
            /// <param name="gameTime">Time passed since the last call to Draw.</param>
            public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix,
                        GameTime gameTime)
            {
                this.DrawRigidModel(this.rigidModel, this.rigidPlayer,
                        this.rigidRootPlayer, viewMatrix, projectionMatrix);
            }
            /// <summary>
            /// Draws the rigid model.
            /// </summary>
            /// <param name="model">The model.</param>
            /// <param name="rigidAnimationPlayer">The rigid animation player.</param>
            /// <param name="rootAnimationPlayer">The root animation player.</param>
            /// <param name="viewMatrix">The view matrix.</param>
            /// <param name="projectionMatrix">The projection matrix.</param>
            private void DrawRigidModel(Model model,
                    CustomModelAnimation.RigidAnimationPlayer rigidAnimationPlayer,
                    CustomModelAnimation.RootAnimationPlayer rootAnimationPlayer,
                    Matrix viewMatrix, Matrix projectionMatrix)
            {
                // With no rigid player, bones stays null and every mesh falls back to the static
                // rigidWorld.
                Matrix[] bones = null;
                if (rigidPlayer != null)
                {
                    bones = rigidPlayer.GetBoneTransforms();
                }
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        effect.Projection = projectionMatrix;
                        effect.View = viewMatrix;
                        // A mesh's animated transform is found by its parent bone index and then
                        // placed in the world; a mesh under bone 2 uses bones[2] * rigidWorld.
                        if (bones != null)
                            effect.World = bones[mesh.ParentBone.Index] * rigidWorld;
                        else
                            effect.World = rigidWorld;
                    }
                    mesh.Draw();
                }
            }
        }
}
