/*
 * Plays the snail enemy's skinned animations. crossFadeToClip maps a SnailAnimationState to a
 * named clip together with its loop flag and speed, and Draw renders the skinned model at the
 * enemy's Transform using the controller's current bone transforms. The constructor and
 * crossFadeToClip return early when animationController is null, and Draw does the same when
 * skinnedModel is null.
 */
using HeroesOfHat.Entity.Characters.Enemies;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XNAnimation;
using XNAnimation.Controllers;
using XNAnimation.Effects;

namespace HeroesOfHat.Entity.Characters
{
    public class SnailAnimationController : AnimatedCharacterController
    {
        public Enemy enemy;
        public float modelScale;

        public SnailAnimationState animationState;

        public SnailAnimationController(Enemy enemy, SkinnedModel model, ContentManager content)
                : base(model, content)
        {
            // With no controller, enemy is left unset and no clip is chosen.
            if (animationController == null)
                return;

            this.enemy = enemy;
            // crossFadeToClip below sets Speed back to 1 for Idle, so this value does not survive
            // the constructor.
            animationController.Speed = 0.55f;
            crossFadeToClip(SnailAnimationState.Idle);
        }

        /// <summary>
        /// Transforms between provided animation clip to target
        /// </summary>
        /// <param name="state">The target animation state</param>
        public void crossFadeToClip(SnailAnimationState state)
        {
            if (animationController == null)
                return;

            // The controller is reset to looping forward at speed 1 first, so a state without its
            // own case keeps these settings.
            animationController.LoopEnabled = true;
            animationController.Speed = 1f;
            animationController.PlaybackMode = PlaybackMode.Forward;

            string anim = "";
            switch (state)
            {
                case SnailAnimationState.Idle:
                    anim = "Idle";
                    animationController.LoopEnabled = true;
                    animationController.Speed = 1f;
                    break;
                case SnailAnimationState.Crawl:
                    anim = "Crawl";
                    animationController.LoopEnabled = true;
                    animationController.Speed = 1f;
                    break;
                // Plays once at 1.5 times the normal speed.
                case SnailAnimationState.ChargeUp:
                    anim = "ChargeUp";
                    animationController.LoopEnabled = false;
                    animationController.Speed = 1.5f;
                    break;
                case SnailAnimationState.Release:
                    anim = "Release";
                    animationController.LoopEnabled = false;
                    animationController.Speed = 1f;
                    break;
                case SnailAnimationState.Die:
                    anim = "Die";
                    animationController.LoopEnabled = false;
                    animationController.Speed = 1f;
                    break;
                // Shoot reuses the Release clip, played at triple speed without looping.
                case SnailAnimationState.Shoot:
                    anim = "Release";
                    animationController.LoopEnabled = false;
                    animationController.Speed = 3f;
                    break;
                default:
                    break;
            }


            animationState = state;
            // A 1 ms cross-fade is effectively an immediate cut. The clip is looked up by name in
            // the model's AnimationClips.
            animationController.CrossFade(skinnedModel.AnimationClips[anim], System.TimeSpan.FromMilliseconds(1));
            currentAnimation = skinnedModel.AnimationClips[anim];
        }

        /// <summary>
        /// Basic drawing procedure.
        /// </summary>
        /// <param name="viewMatrix"></param>
        /// <param name="projectionMatrix"></param>
        public void Draw(Matrix viewMatrix, Matrix projectionMatrix)
        {
            if (skinnedModel == null)
                return;

            // The model is placed by the enemy's Transform on every draw, so the animation follows
            // the enemy's movement.
            skinnedModel.World = enemy.Transform;
            skinnedModel.View = viewMatrix;
            skinnedModel.Projection = projectionMatrix;
            skinnedModel.BoneTransforms = animationController.SkinnedBoneTransforms;
            // Tinted red while the enemy shows its damage effect, otherwise a light grey.
            if (enemy.ShowDamageEffect)
                skinnedModel.DiffuseColor = Color.Red.ToVector3();
            else
                skinnedModel.DiffuseColor = new Vector3(.8f, .8f, .8f);

            skinnedModel.AmbientLightColor = new Vector3(1, 1, 1);
            skinnedModel.LightEnabled = true;
            skinnedModel.EnabledLights = EnabledLights.One;
            skinnedModel.PointLights[0].Color = new Vector3(1, 1, 1);
            // The single point light sits at a fixed world position, not one relative to the
            // enemy.
            skinnedModel.PointLights[0].Position = new Vector3(0, 2, 2);

            skinnedModel.Draw();
        }
    }
}
