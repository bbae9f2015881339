/*
 * Floating pickup that spins and bobs around its spawn point until a hero touches it. After the
 * touch it gets an upward velocity, spins faster and fades out. It removes itself through
 * WorldManager.RemoveCollectable after 0.75 seconds. Draw switches to non-premultiplied blending
 * so the fading alpha shows, and restores the previous blend state afterwards.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Entity
{
    public class Collectable : WorldEntity
    {


        private bool shineGet = false; //if its aequired
        public bool isCollected = false;
        private Vector3 initPosition;
        public bool isFinished = false;
        public bool isTouched = false;
        /// <summary>
        /// Seconds left between the touch and removal.
        /// </summary>
        private float counter = .75f;
        /// <summary>
        /// Opacity, lowered by elapsed time in Draw after the touch, so it is about 0.25 when
        /// removal happens.
        /// </summary>
        private float alpha = 1;
        private int number;
        public Collectable(int number, Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager manager)
            : base(model, position, rotation, scale, manager)
        {
            this.number = number;
            this.initPosition = this.Position;
            physicsGroup = PhysicsGroup.Trigger;
            this.isCollected = false;
        }

        public override void Update(GameTime gameTime)
        {
          if(isTouched)
            {
                // CreateFromAxisAngle takes radians, so this spins at 45 rad/s once touched,
                // against 3 rad/s while waiting.
                this.Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Up, 45f * (float)gameTime.ElapsedGameTime.TotalSeconds);
                if(counter <= 0)
                {
                    this.WorldManager.RemoveCollectable(this);
                }
                else
                {
                    counter -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
            }
            else
            {
                this.Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Up, 3f * (float)gameTime.ElapsedGameTime.TotalSeconds);
                // The bob is a sine of total game time, with amplitude 1 and period pi seconds
                // around the initial height. Position is only pinned here while untouched.
                this.Position
                    = new Vector3(initPosition.X, initPosition.Y + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 2),
                    initPosition.Z);
            }
            base.Update(gameTime);
        }


        public override void OnCollide(WorldEntity other, GameTime time)
        {
            if (other is Hero)
            {
                this.isCollected = true;
                this.isTouched = true;
                // Leaving the Trigger group and setting an upward velocity of 8 starts the
                // fly-off.
                this.physicsGroup = PhysicsGroup.Free;
                this.velocity = Vector3.UnitY * 8;
                AudioManager.PlaySound(AudioManager.ITEM_PICK_UP);
            }
        }





        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Saved so the previous blend state comes back at the end of Draw and later draws are
            // not left with non-premultiplied blending.
            var rastState = this.WorldManager.level.SceneManager.GraphicsDevice.BlendState;
            this.WorldManager.level.SceneManager.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            if (this.isTouched)
            {
                alpha -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }       
            foreach (BasicEffect effect in drawMesh.Effects)
            {
                effect.EnableDefaultLighting();
                effect.Alpha = alpha;
                effect.AmbientLightColor = new Vector3(.33f, .33f, .33f);
                effect.World = Transform;
                
                effect.View = viewMatrix;
                effect.Projection = projectionMatrix;
            }
            drawMesh.Draw();
            this.WorldManager.level.SceneManager.GraphicsDevice.BlendState = rastState;
        }
    }

}
