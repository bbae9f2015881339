/*
 * Draws a model, playing named parts of its single "Take 001" clip when the model's Tag holds one.
 * The constructor builds a RigidAnimationPlayer and starts Idle. Update advances its clock. Draw
 * combines its bone transforms with the caller's model transform; without a player it uses the
 * model's static absolute ones. Whenever a clip completes, onAnimComplete restarts Idle, so any
 * non-looping animation falls back to Idle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

using CustomModelAnimation;
using HeroesOfHat.Utility;

namespace HeroesOfHat.Entity
{
    public class RigidAnimationController
    {
        private Model model;
        /// <summary>
        /// Each vector packs a clip range as X (start) and Y (end), cast to int in playAnimation,
        /// and Z as a flag where 0 means loop; Idle is Vector3.Up, so it runs from 0 to 1 and
        /// loops.
        /// </summary>
        public Dictionary<string, Vector3> animations = new Dictionary<string, Vector3> {
            {"Idle", Vector3.Up}
        }; // A vector of Start Time, End Time, and Loop
        public RigidAnimationPlayer rigidPlayer = null;
        public ModelAnimationClip rigidClip = null;
        public string currAnimation = "";

        public RigidAnimationController(Model model)
        {
            this.model = model;
            ModelData data = this.model.Tag as ModelData;
            if (data != null && data.ModelAnimationClips != null && data.ModelAnimationClips.ContainsKey("Take 001")){
                rigidClip = data.ModelAnimationClips["Take 001"];
                // There is one slot per bone, so Draw can index GetBoneTransforms by each mesh's
                // ParentBone.Index.
                rigidPlayer = new RigidAnimationPlayer(this.model.Bones.Count);
                rigidPlayer.Completed += onAnimComplete;
                playAnimation("Idle");
            }                
        }

        /** Plays the animation with the given name */
        public void playAnimation(string name)
        {
            // A name missing from animations throws KeyNotFoundException here.
            Vector3 start_end_loop = animations[name];
            rigidPlayer.StartClip(rigidClip, (int)start_end_loop.X, (int)start_end_loop.Y, (start_end_loop.Z == 0), 1f, TimeSpan.Zero);
            currAnimation = name;
        }

        /// <summary>
        /// This handler is subscribed to Completed in the constructor; returning to Idle keeps the
        /// model animating after a one-shot clip ends.
        /// </summary>
        private void onAnimComplete(object sender, EventArgs e)
        {
            playAnimation("Idle");
        }

        /**
         * Updates the animation clocks
         */
        public void Update(GameTime gameTime)
        {
            if (rigidPlayer != null)
            {
                rigidPlayer.Update(gameTime);
            }
        }

        public void Draw(Matrix viewMatrix, Matrix projectionMatrix, Matrix modelTransform)
        {
            Matrix[] meshTransforms = null;
            if (rigidPlayer != null)
            {
                meshTransforms = rigidPlayer.GetBoneTransforms();
            }
            else
            {
                meshTransforms = new Matrix[model.Bones.Count];
                model.CopyAbsoluteBoneTransformsTo(meshTransforms);
            }
            
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.Projection = projectionMatrix;
                    effect.View = viewMatrix;

                    // Without a player the model's own absolute bone transforms are used, so
                    // modelTransform is still applied.
                    if (meshTransforms != null)
                    {
                        effect.World = meshTransforms[mesh.ParentBone.Index] * modelTransform;
                    }
                }

                mesh.Draw();
            }
        }
    }
}
