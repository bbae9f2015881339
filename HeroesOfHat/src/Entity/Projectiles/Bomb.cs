#region Using Statements

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using HeroesOfHat.VisualEffects;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Levels;
using HeroesOfHat.Audio;

#endregion

namespace HeroesOfHat.Entity.Projectiles
{
    /// <summary>
    /// Blinks from yellow to red faster as its life runs out. Detonation is deferred:
    /// RemoveProjectile only flags it, and the next Update spawns the explosion.
    /// </summary>
    public class Bomb : Projectile
    {
        #region Fields

        // Misc
        private Vector3 fade_color;     // The container to keep track of the blink colors
        private float savedTime;        // The time until we next change the color
        private float blinkTime;        // How fast the bomb blinks

        // Blow up mechanics
        private bool hasHit;            // If we have hit an enemy, we blow up
        protected float radius;         // The radius of the explosion
        protected bool isDetonated;     // If we have blown up, we remove the bullet at the end of this tick

        // Context
        public bool explodeOnContact;   // If explosion occurs on collision or only on expiration

        #endregion // Fields

        #region Constructors

        public Bomb()
        {
        }

        #endregion // Constructors

        #region Methods

        #region Init
        public override void Init(WorldEntity newOwner)
        {
            base.Init(newOwner);

            // Bump the position a bit to put it where the hero is
            Position = new Vector3(Position.X, Position.Y + (owner.Height * 0.7f), Position.Z);
            physicsGroup = PhysicsGroup.Free;

            isDetonated = false;

            explodeOnContact = true; // Default is to explode when hitting something

            // Restarts the blink timer so the first colour change waits a full interval.
            savedTime = 0;

            // Reset the bomb's visuals to avoid any remainder from previous bombs
            foreach (BasicEffect e in drawMesh.Effects)
            {
                e.Alpha = 1;
            }
            // Blinking starts from yellow, (1,1,0). Only the green channel is toggled later.
            fade_color = Color.Yellow.ToVector3();
        }

        /// <summary>
        /// Method to quickly initialize projectile or change its properties.
        /// </summary>
        /// <param name="directDamage"></param>
        /// <param name="radius"></param>
        /// <param name="velocity"></param>
        /// <param name="passableEffects"></param>
        public void SetValues(float directDamage, float radius, Vector3 velocity, params LogicalStatusEffect[] passableEffects)
        {
            this.directDamage = directDamage;
            this.velocity = velocity;
            this.lifeTime = lifeTime;
            this.radius = radius;

            foreach (LogicalStatusEffect logE in passableEffects)
            {
                this.statusEffectsToPass[(int)logE.Type] = logE;
            }
        }

        public void SetValues(float directDamage, float radius, Vector3 velocity, float lifeTime, params LogicalStatusEffect[] passableEffects)
        {
            this.directDamage = directDamage;
            this.velocity = velocity;
            this.lifeTime = lifeTime;
            this.radius = radius;

            foreach (LogicalStatusEffect logE in passableEffects)
            {
                this.statusEffectsToPass[(int)logE.Type] = logE;
            }
        }
        #endregion

        #region Draw
        /// <summary>
        /// Override draw method for bomb, manages fading of bomb color as it gets closer to its
        /// lifespan.
        /// </summary>
        /// <param name="viewMatrix"></param>
        /// <param name="projectionMatrix"></param>
        /// <param name="gameTime"></param>
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Determine time between blinks and colors
            savedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The fraction of lifetime left: 1 at spawn, 0 at the end. With lifeTime 3 and 1.5 s
            // left this is 0.5, so blinks come every 0.125 s instead of every 0.25 s.
            blinkTime = (float)(deathClock - gameTime.TotalGameTime.TotalSeconds) / lifeTime;

            // Make the blinks move faster as it gets closer to its end
            // First color it cycles through is yellow
            // If it's at 0 (yellow), the next bright is red
            // If it's at 1 (red), the next bright is yellow
            if (savedTime >= (0.25f * blinkTime))
            {
                savedTime = 0;

                // Green is toggled while red stays 1, so the colour alternates yellow (1,1,0) ↔
                // red (1,0,0).
                if (fade_color.Y == 0)
                {
                    fade_color.X = 1;
                    fade_color.Y = 1;
                }
                else
                {
                    fade_color.X = 1;
                    fade_color.Y = 0;
                }
            }

            // Draw bomb
            if (!ethereal)
            {
                // The blend state is saved and restored, so the non-premultiplied blend only
                // affects this mesh.
                BlendState PrevState = WorldManager.level.SceneManager.GraphicsDevice.BlendState;
                WorldManager.level.SceneManager.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                foreach (BasicEffect e in drawMesh.Effects)
                {
                    e.EnableDefaultLighting();
                    e.Alpha = 1;
                    e.DiffuseColor = fade_color;
                    // trying to disable highlight
                    e.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);

                    e.World = Transform;
                    e.View = viewMatrix;
                    e.Projection = projectionMatrix;
                }
                drawMesh.Draw();
                WorldManager.level.SceneManager.GraphicsDevice.BlendState = PrevState;
            }
        }
        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // IsDead is set before anything else, so the explosion spawns only once. Later
            // RemoveProjectile calls also return early.
            if (isDetonated && !IsDead)
            {
                IsDead = true;

                // The explosion is centred one unit above the bomb, and its scale is the blast
                // radius on every axis.
                Explosion explosion = (Explosion)WorldManager.ExplosionPool.Acquire(
                    Position + Vector3.Up, Rotation, new Vector3(radius), this, Vector3.Zero, Explosion.EXPLOSION_LIFETIME, gameTime);

                // Set the direct damage and the status effects to pass on
                explosion.SetValues(directDamage, Vector3.Zero, statusEffectsToPass);

                WorldManager.AddEntity(explosion);
                AudioManager.PlayExplosionSound();

                // Calls the base removal directly, because this class's override would only set
                // the flag again.
                base.RemoveProjectile();
            }
        }

        #endregion

        #region Collision

        /// <summary>
        /// Only a non-enemy contact flags detonation here. Enemy contact is left to subclasses such
        /// as JesterJumpBomb.
        /// </summary>
        public override void OnCollide(WorldEntity other, GameTime time)
        {
            // Bombs may not always explode immediately upon touching enemies (should be overriden (see: JesterJumpBomb)
            if (explodeOnContact && !(other is Enemy))
            {
                RemoveProjectile();
            }
        }

        /// <summary>
        /// Overrides the default behavior when a projectile is supposed to remove itself. Instead
        /// of a normal removal, it sets the fields and waits until the next update to trigger the
        /// actual removal
        /// </summary>
        public override void RemoveProjectile()
        {
            // Don't remove if we're dead
            if (IsDead) return;

            // Set the blow up behavior to active -- IN the next frame, the update will complete the explosion
            isDetonated = true;
        }
        #endregion // Collision

        #endregion // Methods

        #region Properties
        /// <summary>
        /// Collision is measured from the bottom of the bounding box, so ground contact is judged
        /// at the bomb's base.
        /// </summary>
        public override Vector3 CollisionPoint
        {
            get
            {
                Vector3 pos = Position;
                pos.Y = this.AABB.Min.Y;
                return pos;
            }
        }

        /// <summary>
        /// Whether or not the bomb detonates when it hits something
        /// </summary>
        public bool ExplodeOnContact
        {
            get { return explodeOnContact; }
            set { explodeOnContact = value; }
        }

        public bool IsDetonated
        {
            get { return isDetonated; }
        }

        // Constants
        public static readonly float BOMB_LIFETIME = 3f;
        #endregion // Getters
    }
}
