/*
 * Drives and draws the skinned, animated model of one enemy. crossFadeToClip maps a
 * BumbleBearAnimationState to a named clip and sets looping and playback on the shared animation
 * controller. It also records the state and the current clip. Draw builds the world matrix from
 * the enemy's rotation and position, then renders the model with the controller's current bone
 * transforms. The constructor starts the Idle clip, so Draw has bone data from the start.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using XNAnimation;
using XNAnimation.Controllers;

namespace HeroesOfHat.Entity.Characters
{
    public class BumbleBearAnimationController : AnimatedCharacterController
    {
        public Enemy enemy;

        /// <summary>
        /// Last state passed to crossFadeToClip, so other code can tell which clip was requested.
        /// </summary>
        public BumbleBearAnimationState animationState;

        public float modelScale = 2.87f;

        public BumbleBearAnimationController(Enemy enemy, SkinnedModel model, ContentManager content)
            : base(model, content)
        {
            this.enemy = enemy;

            animationController.Speed = 0.55f;

            crossFadeToClip(BumbleBearAnimationState.Idle);
        }

        /// <summary>
        /// Each call first resets to looping, speed 1.0 and forward playback, so settings from the
        /// previous clip never carry over. The one-shot clips (Sting, ShootRelease, Charge and Die)
        /// then turn looping off, while Idle and ChargeRemain keep it.
        /// </summary>
        public void crossFadeToClip(BumbleBearAnimationState state)
        {
            animationController.LoopEnabled = true;
            animationController.Speed = 1.0f;
            animationController.PlaybackMode = PlaybackMode.Forward;
            string clipName = "";

            
            switch (state)
            {
                case BumbleBearAnimationState.Idle:
                    clipName = "Idle";
                    break;
                case BumbleBearAnimationState.Sting:
                    clipName = "Sting";
                    animationController.LoopEnabled = false;
                    break;
                case BumbleBearAnimationState.ShootRelease:
                    clipName = "ShootRelease";
                    animationController.LoopEnabled = false;
                    break;
                case BumbleBearAnimationState.Charge:
                    clipName = "Charge";
                    animationController.LoopEnabled = false;
                    break;
                case BumbleBearAnimationState.ChargeRemain:
                    clipName = "ChargeRemain";
                    animationController.LoopEnabled = true;
                    break;
                case BumbleBearAnimationState.Die:
                    clipName = "Die";
                    animationController.LoopEnabled = false;
                    break;
                default:
                    break;
            }
            animationState = state;
            // A 1 ms cross-fade makes the switch to the new clip practically immediate.
            this.animationController.CrossFade(this.skinnedModel.AnimationClips[clipName], System.TimeSpan.FromMilliseconds(1));
            this.currentAnimation = this.skinnedModel.AnimationClips[clipName];
        }



        public void Draw(Matrix viewMatrix, Matrix projectionMatrix)
        {
            // The matrices apply left to right: scale by 2.87, turn by the enemy's rotation, add a
            // half turn about Y, then move to the enemy's position.
            skinnedModel.World = 
                Matrix.CreateScale(modelScale) * 
                Matrix.CreateFromQuaternion(enemy.Rotation) *
                Matrix.CreateRotationY(MathHelper.Pi) *
                Matrix.CreateTranslation(enemy.Position);

            skinnedModel.View = viewMatrix;
            skinnedModel.Projection = projectionMatrix;
            skinnedModel.BoneTransforms = animationController.SkinnedBoneTransforms;
            // Tints the model red while the enemy shows its damage effect, and a plain 0.8 grey
            // otherwise.
            if (enemy.ShowDamageEffect)
            {
                skinnedModel.DiffuseColor = Color.Red.ToVector3();
            }
            else
            {
                skinnedModel.DiffuseColor = new Vector3(0.8f);
            }
            skinnedModel.AmbientLightColor = Vector3.One;
            skinnedModel.LightEnabled = true;
            skinnedModel.EnabledLights = XNAnimation.Effects.EnabledLights.None;
            skinnedModel.PointLights[0].Color = Vector3.One;
            skinnedModel.PointLights[0].Position = new Vector3(0, 0, 100);
            skinnedModel.Draw();
        }
    }
}
