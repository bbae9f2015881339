/*
 * Wraps an XNAnimation skinned model with one AnimationController built over its skeleton bones,
 * and advances that controller once per Update call. Nothing here fills absoluteBoneTransforms; it
 * only gets one slot per skeleton bone.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XNAnimation.Controllers;
using XNAnimation;

namespace HeroesOfHat.Entity.Characters
{
    public class AnimatedCharacterController
    {
        public Matrix[] absoluteBoneTransforms;

        public SkinnedModel skinnedModel;

        public ContentManager content;

        public AnimationClip currentAnimation;

        public AnimationController animationController;

        public AnimatedCharacterController(SkinnedModel skinnedModel, ContentManager content)
        {
            // With a null model every field stays null, and Update skips the controller, so a
            // controller built without a model does nothing.
            if (skinnedModel != null)
            {
                this.skinnedModel = skinnedModel;
                this.content = content;

                this.absoluteBoneTransforms = new Matrix[skinnedModel.SkeletonBones.Count];

                animationController = new AnimationController(skinnedModel.SkeletonBones);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (skinnedModel != null)
            {
                // Advances playback by this frame's elapsed time, with the identity matrix as the
                // parent transform so the pose gets no extra root offset.
                animationController.Update(gameTime.ElapsedGameTime, Matrix.Identity);
            }
        }
    }
}
