/*
 * Gear switch trigger that reacts only to projectiles fired by a hero or by a JesterJumpBomb. Such
 * a hit plays the chain-wheel sound, restarts the gear animation, and then hands the collision to
 * the base trigger. The model is GearSwitch loaded from the level's content, and its world matrix
 * is built once from the constructor's transform. Update advances the rigid player and Draw poses
 * each mesh by its parent bone. ResetPosition is stored as given and is not read in this class.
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
using HeroesOfHat.Entity.Projectiles.Hero_Specific;
using HeroesOfHat.Levels;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Entity.Triggers
{
    class KeyResetSwitch : Trigger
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
        public Vector3 ResetPosition;

        public KeyResetSwitch(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager manager, Vector3 resetPos) 
            : base(m, pos,rot, new Vector3(2.2f, 2.2f, 5.0f),manager)
        {
                drawable = manager.level.Content.Load<Model>("Models/GearSwitch");

                rigidModel = drawable;

                rigidWorld = Matrix.CreateScale(scl) * Matrix.CreateFromQuaternion(rot) *
                       Matrix.CreateTranslation(pos);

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
                            // Started with 3.0 as the fifth argument, unlike the 1.0 used when a
                            // hit restarts the clip.
                            rigidPlayer.StartClip(rigidClip, 0, 1, false, 3.0f, TimeSpan.Zero);
                        }
                    }
                }

                ResetPosition = resetPos;
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            // Filters in order: non-projectiles, JesterJumpBomb projectiles themselves, and
            // projectiles whose owner is neither a Hero nor a JesterJumpBomb all return with no
            // effect.
            Projectile otherProj = other as Projectile;

            if (otherProj == null)
            {
                return;
            }

            if (otherProj is JesterJumpBomb)
            {
                return;
            }

            if (!(otherProj.Owner is Hero) && !(otherProj.Owner is JesterJumpBomb))
            {
                return;
            }


            AudioManager.PlayChainWheelSound();
            // Runs on every accepted hit and needs rigidPlayer and rigidClip to have been set up
            // in the constructor.
            rigidPlayer.StartClip(rigidClip, 1, 453, false, 1.0f, TimeSpan.Zero);

            base.OnCollide(other, time);
            
        }

        public override void Update(GameTime time)
        {
            // rigidPlayer is null unless the model carried a "Take 001" model clip.
            rigidPlayer.Update(time);
            

            base.Update(time);
        }

        // Helper method for drawing a model with a rigid animation.
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            DrawRigidModel(rigidModel, rigidPlayer, rigidRootPlayer, viewMatrix, projectionMatrix);
        }


        private void DrawRigidModel(Model model, RigidAnimationPlayer rigidAnimationPlayer,
            RootAnimationPlayer rootAnimationPlayer, Matrix viewMatrix, Matrix projectionMatrix)
        {
            // Bone transforms come from the rigidPlayer field. Each mesh's parent bone transform
            // is applied before rigidWorld, or rigidWorld is used alone when there are no
            // transforms.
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
