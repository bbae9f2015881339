/*
 * Drives a skinned enemy model's animation and rendering. crossFadeToClip switches clips and
 * records the choice in animationState so owners can poll it. Idle loops at normal speed, while
 * Shoot plays once at triple speed, so an owner can wait for the end of Shoot. Draw rebuilds the
 * world matrix from the owning enemy's transform every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using XNAnimation;
using XNAnimation.Controllers;
using XNAnimation.Effects;
using HeroesOfHat.Entity.Characters.Enemies;

namespace HeroesOfHat.Entity.Characters
{
    public class BallistaAnimationController : AnimatedCharacterController
    {
        public Enemy enemy;
        public float modelScale;
        public BallistaAnimationState animationState;
        public BallistaAnimationController(Enemy enemy, SkinnedModel model, ContentManager content) : base(model, content)
        {
            if (animationController != null)
            {
                this.enemy = enemy;


                animationController.Speed = 0.55f;

                crossFadeToClip(BallistaAnimationState.Idle);
            }
        }
        public void crossFadeToClip(BallistaAnimationState state)
        {
            if (animationController != null)
            {
                // Every call first restores looping, speed 1 and forward playback, so settings
                // left by an earlier Shoot clip do not carry over into Idle.
                animationController.LoopEnabled = true;
                animationController.Speed = 1.0f;
                animationController.PlaybackMode = XNAnimation.Controllers.PlaybackMode.Forward;
                String animation = "";
                switch (state)
                {
                    case (BallistaAnimationState.Idle):
                        {
                            animation = "Idle";
                            break;
                        }
                    case (BallistaAnimationState.Shoot):
                        {
                            animation = "Shoot";
                            // Looping is turned off for Shoot so the clip can reach its end;
                            // Ballista.Update waits on HasFinished before it fires.
                            animationController.LoopEnabled = false;
                            animationController.Speed = 3.0f;
                            break;
                        }
                }
                animationState = state;

                // A 1 ms cross-fade makes the switch effectively immediate.
                animationController.CrossFade(skinnedModel.AnimationClips[animation], TimeSpan.FromMilliseconds(1));
                currentAnimation = skinnedModel.AnimationClips[animation];
            }
        }

        public void Draw(Matrix viewMatrix, Matrix projectionMatrix)
        {
            if (skinnedModel != null)
            {
                // XNA multiplies row vectors, so the product applies left to right: scale, the
                // enemy's own rotation, an extra -90 degree turn about Y, then translation to the
                // enemy's position.
                skinnedModel.World =
                    Matrix.CreateScale(enemy.Scale) *
                    Matrix.CreateFromQuaternion(enemy.Rotation) *
                    Matrix.CreateRotationY(-(float)Math.PI / 2.0f) *
                    Matrix.CreateTranslation(enemy.Position);
                skinnedModel.View = viewMatrix;
                skinnedModel.Projection = projectionMatrix;
                skinnedModel.BoneTransforms = animationController.SkinnedBoneTransforms;
                // The model is tinted red while the enemy shows damage and drawn in a neutral 0.8
                // grey otherwise.
                if (enemy.ShowDamageEffect)
                {
                    skinnedModel.DiffuseColor = Microsoft.Xna.Framework.Color.Red.ToVector3();
                }
                else
                {
                    skinnedModel.DiffuseColor = new Vector3(.8f, .8f, .8f);
                }
                skinnedModel.AmbientLightColor = Vector3.One;
                skinnedModel.LightEnabled = true;
                skinnedModel.EnabledLights = EnabledLights.PointLight0;
                skinnedModel.PointLights[0].Color = Vector3.One;
                // The single point light stays at the fixed point (0, 2, 2) whatever the enemy's
                // position.
                skinnedModel.PointLights[0].Position = new Vector3(0, 2, 2);

                skinnedModel.Draw();
            }
        }
    }
}
