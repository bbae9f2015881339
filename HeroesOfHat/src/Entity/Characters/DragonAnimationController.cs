/*
 * Drives and draws the skinned dragon model for one Enemy. crossFadeToClip turns a
 * DragonAnimationState into the clip of the same name, sets looping, speed and direction, and
 * records the state. The two Draw overloads place the model at the enemy and load the controller's
 * current bone poses into it before drawing. The constructor starts the dragon in Fly, so a clip
 * is already active before the first Draw. The enemy reference is read on every draw for position,
 * rotation or transform, and for the hit flash flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XNAnimation;
using System;
using XNAnimation.Controllers;
using XNAnimation.Effects;

namespace HeroesOfHat.Entity.Characters
{
    public class DragonAnimationController : AnimatedCharacterController
    {
        /// <summary>
        /// Last state passed to crossFadeToClip; the Idle initializer is replaced by Fly as soon as
        /// the constructor runs.
        /// </summary>
        public DragonAnimationState animationState = DragonAnimationState.Idle;
        public Enemy enemy;
        /// <summary>
        /// Scale used by the three-argument Draw; it changes only when that Draw receives a nonzero
        /// scale, and it stays 0 until then.
        /// </summary>
        public float modelScale;

        public DragonAnimationController(Enemy enemy, SkinnedModel model, ContentManager content)
            : base(model, content)
        {
            this.enemy = enemy;  // Note: this.enemy and "enemy" have different scope
            animationController.Speed = 0.55f;
            this.crossFadeToClip(DragonAnimationState.Fly);
        }

        #region control scene blending
        /// <summary>
        /// Every call first restores looping on, speed 1 and forward playback, so a new clip never
        /// inherits settings from the previous one. Only Fly and Idle keep looping; every other
        /// listed state turns looping off and plays once. The clip key is the enum member's name,
        /// e.g. TailSwipe looks up "TailSwipe".
        /// </summary>
        public void crossFadeToClip(DragonAnimationState state)
        {
            animationController.LoopEnabled = true;
            animationController.Speed = 1f;
            animationController.PlaybackMode = PlaybackMode.Forward;
            string animationName = "";

            switch (state)
            {
                case DragonAnimationState.Fly:
                    animationName = "Fly";
                    break;
                case DragonAnimationState.Idle:
                    animationName = "Idle";
                    break;
                case DragonAnimationState.Land:
                    animationController.LoopEnabled = false;
                    animationName = "Land";
                    break;
                case DragonAnimationState.FireBlowStand:
                    animationController.LoopEnabled = false;
                    animationName = "FireBlowStand";
                    break;
                case DragonAnimationState.FireBlowStraightAhead:
                    animationController.LoopEnabled = false;
                    animationName = "FireBlowStraightAhead";
                    break;
                case DragonAnimationState.FireBlowDown:
                    animationController.LoopEnabled = false;
                    animationName = "FireBlowDown";
                    break;
                case DragonAnimationState.FireBlowAllDirection:
                    animationController.LoopEnabled = false;
                    animationName = "FireBlowAllDirection";
                    break;
                case DragonAnimationState.HitAbove:
                    animationController.LoopEnabled = false;
                    animationName = "HitAbove";
                    break;
                case DragonAnimationState.HeadBob:
                    animationController.LoopEnabled = false;
                    animationName = "HeadBob";
                    break;
                case DragonAnimationState.GetUp:
                    animationController.LoopEnabled = false;
                    animationName = "GetUp";
                    break;
                case DragonAnimationState.GetUp2:
                    animationController.LoopEnabled = false;
                    animationName = "GetUp2";
                    break;
                case DragonAnimationState.SlamDown:
                    animationController.LoopEnabled = false;
                    animationName = "SlamDown";
                    break;
                case DragonAnimationState.RearUpWingBat:
                    animationController.LoopEnabled = false;
                    animationName = "RearUpWingBat";
                    break;
                case DragonAnimationState.BiteAttack:
                    animationController.LoopEnabled = false;
                    animationName = "BiteAttack";
                    break;
                case DragonAnimationState.FireBall:
                    animationController.LoopEnabled = false;
                    animationName = "FireBall";
                    break;
                case DragonAnimationState.SitDown:
                    animationController.LoopEnabled = false;
                    animationName = "SitDown";
                    break;
                case DragonAnimationState.DeepBreath:
                    animationController.LoopEnabled = false;
                    animationName = "DeepBreath";
                    break;
                case DragonAnimationState.Die:
                    animationController.LoopEnabled = false;
                    animationName = "Die";
                    break;
                case DragonAnimationState.TailSwipe:
                    animationController.LoopEnabled = false;
                    animationName = "TailSwipe";
                    break;
                case DragonAnimationState.TakeOff:
                    animationController.LoopEnabled = false;
                    animationName = "TakeOff";
                    break;
            }

            this.animationState = state;
            // The 1 ms crossfade makes the switch practically immediate rather than a visible
            // blend, and currentAnimation is set to the same clip looked up here.
            animationController.CrossFade(skinnedModel.AnimationClips[animationName], TimeSpan.FromMilliseconds(1));
            this.currentAnimation = skinnedModel.AnimationClips[animationName];
        }
        #endregion

        #region draw
        /// <summary>
        /// Passing 0 reuses the last stored scale, e.g. Draw(v, p, 2f) followed by Draw(v, p, 0)
        /// draws at scale 2 both times.
        /// </summary>
        public void Draw(Matrix viewMatrix, Matrix projectionMatrix, float scale)
        {
            if (scale != 0)
            {
                this.modelScale = scale;
            }

            // XNA matrices apply left to right: scale the model, turn it by the enemy's rotation,
            // flip it 180° about Y, then move it to the enemy position lifted 1.6 units on Y.
            skinnedModel.World = Matrix.CreateScale(this.modelScale) * Matrix.CreateFromQuaternion(enemy.Rotation)
                * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(this.enemy.Position + new Vector3(0, 1.6f, 0));
            skinnedModel.View = viewMatrix;
            skinnedModel.Projection = projectionMatrix;
            // The bone poses come from the animation controller, so the clip chosen in
            // crossFadeToClip is what appears on screen.
            skinnedModel.BoneTransforms = animationController.SkinnedBoneTransforms;

            // Show hit flashes
            if (enemy.ShowDamageEffect)
                skinnedModel.DiffuseColor = Color.Red.ToVector3();
            else
                skinnedModel.DiffuseColor = new Vector3(0.8f);

            skinnedModel.AmbientLightColor = new Vector3(0.3f, 0.3f, 0.3f);

            skinnedModel.LightEnabled = true;
            skinnedModel.EnabledLights = EnabledLights.Zero;

            skinnedModel.PointLights[0].Color = Vector3.One;
            skinnedModel.PointLights[0].Position = new Vector3(0, 100, 0);

            skinnedModel.Draw();
        }

        /// <summary>
        /// Uses the enemy's own Transform as the world matrix, so none of the scale, flip or 1.6
        /// lift from the other overload apply here; the shading and hit flash are the same.
        /// </summary>
        public void Draw(Matrix viewMatrix, Matrix projectionMatrix)
        {
            skinnedModel.World = this.enemy.Transform;
            skinnedModel.View = viewMatrix;
            skinnedModel.Projection = projectionMatrix;
            skinnedModel.BoneTransforms = animationController.SkinnedBoneTransforms;

            // Show hit flashes
            if (enemy.ShowDamageEffect)
                skinnedModel.DiffuseColor = Color.Red.ToVector3();
            else
                skinnedModel.DiffuseColor = new Vector3(0.8f);

            skinnedModel.AmbientLightColor = new Vector3(0.3f, 0.3f, 0.3f);

            skinnedModel.LightEnabled = true;
            skinnedModel.EnabledLights = EnabledLights.Zero;

            skinnedModel.PointLights[0].Color = Vector3.One;
            skinnedModel.PointLights[0].Position = new Vector3(0, 100, 0);

            skinnedModel.Draw();
        }
        #endregion
    }
}
