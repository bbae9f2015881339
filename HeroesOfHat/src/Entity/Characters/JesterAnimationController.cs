/*
 * Plays and draws the skinned model for one Enemy. crossFadeToClip turns a JesterAnimationState
 * into a clip name and its playback settings, then records the state. The constructor starts the
 * Toss clip. Draw builds the world matrix from the enemy's rotation and position on every call. It
 * tints the model red while the enemy's ShowDamageEffect is set.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using XNAnimation;
using XNAnimation.Controllers;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;

namespace HeroesOfHat.Entity.Characters
{
    public class JesterAnimationController : AnimatedCharacterController
    {
        public Enemy enemy;
        public float modelScale;
        public JesterAnimationState animationState;

        public JesterAnimationController(Enemy enemy, SkinnedModel model, ContentManager content)
            : base(model, content)
        {
            this.enemy = enemy;
            // crossFadeToClip on the next line sets Speed again, so the first Toss clip runs at
            // 3.0.
            animationController.Speed = 0.55f;
            crossFadeToClip(JesterAnimationState.Toss);
        }

        public void crossFadeToClip(JesterAnimationState state)
        {
            // Loop, speed and direction are reset on every call, so settings from the previous
            // clip do not carry over. Each case then overrides only what differs. Idle loops at
            // 1.0, Toss plays once at 3.0, and Victory and Die play once at 1.0.
            animationController.LoopEnabled = true;
            animationController.Speed = 1.0f;
            animationController.PlaybackMode = PlaybackMode.Forward;
            String key = "";
            switch (state)
            {
                case JesterAnimationState.Idle: key = "Idle";
                    break;
                case JesterAnimationState.Toss:
                    key = "Toss";
                    animationController.LoopEnabled = false;
                    animationController.Speed = 3.0f;
                    break;
                case JesterAnimationState.Victory:
                    key = "Victory";
                    animationController.LoopEnabled = false;
                    break;
                case JesterAnimationState.Die:
                    key = "Die";
                    animationController.LoopEnabled = false;
                    break;
            }
            animationState = state;
            // A 1 ms crossfade swaps clips almost at once. currentAnimation is set to the same
            // clip so it matches what is now playing.
            animationController.CrossFade(skinnedModel.AnimationClips[key], TimeSpan.FromMilliseconds(1));
            currentAnimation = skinnedModel.AnimationClips[key];
        }

        public void Draw(Matrix viewMatrix, Matrix projectionMatrix)
        {
            //rotate and translate model in case character is moving (running) or jumping
            modelScale = 1.0f;
            // XNA applies these matrices left to right to row vectors. The model is scaled, turned
            // by the enemy's rotation, given a fixed -90 degree turn about Y, and then moved to
            // the enemy's position lowered by one unit.
            skinnedModel.World = Matrix.CreateScale(modelScale) *
                                Matrix.CreateFromQuaternion(enemy.Rotation) *
                                Matrix.CreateRotationY(MathHelper.ToRadians(-90.0f)) *
                                Matrix.CreateTranslation(enemy.Position +
                                                          new Vector3(0, -1.0f, 0));

            //set View and projection matrices
            skinnedModel.View = viewMatrix;
            skinnedModel.Projection = projectionMatrix;

            //get the world matrices from the SkinningController and set them to the model
            skinnedModel.BoneTransforms = animationController.SkinnedBoneTransforms;
            // The colour is chosen on every draw, so the red tint clears as soon as
            // ShowDamageEffect turns false and the 0.8 grey returns.
            if (this.enemy.ShowDamageEffect)
            {
                skinnedModel.DiffuseColor = Color.Red.ToVector3();
            }
            else
            {
                skinnedModel.DiffuseColor = new Vector3(0.8f);
            }

            // Ambient light is full white, and point light 0 is given a white colour at (0, 2, 2).
            skinnedModel.AmbientLightColor = Vector3.One;
            skinnedModel.LightEnabled = true;
            skinnedModel.EnabledLights = XNAnimation.Effects.EnabledLights.None;
            skinnedModel.PointLights[0].Color = Vector3.One;
            skinnedModel.PointLights[0].Position = new Vector3(0.0f, 2.0f, 2.0f);

            //draw model
            skinnedModel.Draw();
        }
    }

    
}
