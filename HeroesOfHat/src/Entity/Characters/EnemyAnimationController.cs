/*
 * Animation and drawing wrapper for a skinned enemy model. crossFadeToClip maps an
 * EnemyAnimationState to a clip name and switches to it almost at once. Draw places the model at
 * the enemy's position and rotation, lights it, and tints it red while the enemy shows its damage
 * effect.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using XNAnimation.Controllers;
using XNAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using XNAnimation.Effects;
using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.Entity.Characters
{
    public class EnemyAnimationController : AnimatedCharacterController
    {
        public Enemy enemy;
        public float modelScale;
        public EnemyAnimationState animationState = EnemyAnimationState.Idle;

        public EnemyAnimationController(Enemy enemy, SkinnedModel model, ContentManager content)
            : base (model, content)
        {
            this.enemy = enemy;
            // crossFadeToClip sets Speed back to 1 straight after this, so playback begins at
            // speed 1.
            this.animationController.Speed = 0.55f;
            this.crossFadeToClip(EnemyAnimationState.Run);
        }

        /// <summary>
        /// Each switch first resets looping on, speed 1 and forward playback. The 1 ms crossfade
        /// makes the change effectively instant. Walk is the clip used for the Run state.
        /// </summary>
        public void crossFadeToClip(EnemyAnimationState state)
        {
            this.animationController.LoopEnabled = true;
            this.animationController.Speed = 1f;
            this.animationController.PlaybackMode = PlaybackMode.Forward;
            string clip = "";

            switch (state)
            {
                case EnemyAnimationState.Run:
                    clip = "Walk";
                    break;
                case EnemyAnimationState.Idle:
                    clip = "Idle";
                    break;
                case EnemyAnimationState.BowShot:
                    clip = "BowShot";
                    break;
                case EnemyAnimationState.SwordAttack:
                    clip = "SwordAttack";
                    break;
            }

            animationState = state;
            this.animationController.CrossFade(this.skinnedModel.AnimationClips[clip],
                                               TimeSpan.FromMilliseconds(1));
            currentAnimation = this.skinnedModel.AnimationClips[clip];
        }

        /// <summary>
        /// The final modelScale is always 5. Order: scale, enemy rotation, a half turn about Y to
        /// reverse the model's facing, then translation to the enemy position raised 1.6 units.
        /// </summary>
        public void Draw(Matrix viewMatrix, Matrix projectionMatrix)
        {
            modelScale = GameConstants.HERO_SCALE;
            modelScale = 5f;
            this.skinnedModel.World = Matrix.CreateScale(modelScale) *
                Matrix.CreateFromQuaternion(enemy.Rotation) * Matrix.CreateRotationY(MathHelper.Pi) *
                Matrix.CreateTranslation(enemy.Position + new Vector3(0f, 1.6f, 0f));
            
            this.skinnedModel.View = viewMatrix;
            this.skinnedModel.Projection = projectionMatrix;
            this.skinnedModel.BoneTransforms = this.animationController.SkinnedBoneTransforms;

            // Red diffuse while the damage effect is on, otherwise a fixed grey of 0.8.
            if (enemy.ShowDamageEffect)
            {
                this.skinnedModel.DiffuseColor = Color.Red.ToVector3();
            }
            else
            {
                this.skinnedModel.DiffuseColor = new Vector3(0.8f);
            }
            this.skinnedModel.AmbientLightColor = Vector3.One;

            // The light colour and position are set on every draw before the model is rendered.
            this.skinnedModel.LightEnabled = true;
            this.skinnedModel.EnabledLights = EnabledLights.Directional0;
            this.skinnedModel.PointLights[0].Color = Vector3.One;
            this.skinnedModel.PointLights[0].Position = new Vector3(0, 2, 2);

            this.skinnedModel.Draw();
        }

    }
}
