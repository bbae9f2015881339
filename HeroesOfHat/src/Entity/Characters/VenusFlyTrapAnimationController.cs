/*
 * Animation and drawing wrapper for the venus fly trap enemy's skinned model. crossFadeToClip
 * selects among Idle, Charge and Shut and switches almost at once. Draw renders the model at the
 * enemy's transform at a fixed scale, with a red tint while it shows damage.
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
	public class VenusFlyTrapAnimationController : AnimatedCharacterController
	{
		public Enemy enemy;
		public float modelScale;
		public VenusFlyTrapAnimationState animationState;
		public VenusFlyTrapAnimationController(Enemy enemy, SkinnedModel model, ContentManager content)
			: base (model, content)
		{
			this.enemy = enemy;
			// crossFadeToClip resets Speed to 1 right after this, so the clip plays at speed 1.
			this.animationController.Speed = 0.55f;
			this.crossFadeToClip(VenusFlyTrapAnimationState.Idle);
		}

		/// <summary>
		/// Loop, speed and playback mode are reset on each call. Charge and Shut then turn looping
		/// off so they play once and stop, while Idle repeats. The 1 ms crossfade is effectively a
		/// cut.
		/// </summary>
		public void crossFadeToClip(VenusFlyTrapAnimationState state)
		{
			this.animationController.LoopEnabled = true;
			this.animationController.Speed = 1f;
			this.animationController.PlaybackMode = PlaybackMode.Forward;
			string clip = "";
			switch(state)
			{
				case VenusFlyTrapAnimationState.Idle:
					clip = "Idle";
					break;
				case VenusFlyTrapAnimationState.Charge:
					clip = "Charge";
					this.animationController.LoopEnabled = false;
					break;
				case VenusFlyTrapAnimationState.Shut:
					clip = "Shut";
					this.animationController.LoopEnabled = false;
					break;
			}

			animationState = state;
			this.animationController.CrossFade(this.skinnedModel.AnimationClips[clip],
											   TimeSpan.FromMilliseconds(1));
			currentAnimation = this.skinnedModel.AnimationClips[clip];
		}

		/// <summary>
		/// Scale is fixed at 2.87, and the model is half-turned about Y. Unlike
		/// EnemyAnimationController, there is no vertical offset; the model sits exactly at the
		/// enemy position.
		/// </summary>
		public void Draw(Matrix viewMatrix, Matrix projectionMatrix)
		{
			modelScale = 2.87f;
			this.skinnedModel.World = Matrix.CreateScale(modelScale) *
				Matrix.CreateFromQuaternion(enemy.Rotation) *
				Matrix.CreateRotationY(MathHelper.Pi) *
				Matrix.CreateTranslation(enemy.Position);
			
			this.skinnedModel.View = viewMatrix;
			this.skinnedModel.Projection = projectionMatrix;
			this.skinnedModel.BoneTransforms = this.animationController.SkinnedBoneTransforms;
			// Red diffuse while the damage effect shows, otherwise grey 0.8.
			if (enemy.ShowDamageEffect)
			{
				this.skinnedModel.DiffuseColor = Color.Red.ToVector3();
			}
			else
			{
				this.skinnedModel.DiffuseColor = new Vector3(0.8f);
			}
			this.skinnedModel.AmbientLightColor = Vector3.One;

			this.skinnedModel.LightEnabled = true;
			this.skinnedModel.EnabledLights = EnabledLights.Directional0;
			this.skinnedModel.PointLights[0].Color = Vector3.One;
			// The light is placed far out along +Z, at (0, 0, 100).
			this.skinnedModel.PointLights[0].Position = new Vector3(0, 0, 100);

			this.skinnedModel.Draw();
		}
	}
}
