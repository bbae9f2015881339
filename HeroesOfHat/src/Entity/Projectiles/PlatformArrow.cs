using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Characters;

namespace HeroesOfHat.Entity.Projectiles
{
    /// <summary>
    /// An arrow that acts as a standable platform for a limited time and fades out near the end.
    /// </summary>
    public class PlatformArrow: Arrow
    {
        /// <summary>
        /// how long the platform should exist for
        /// </summary>
        private static readonly float PLATFORM_LIFETIME = 5f;

        /// <summary>
        /// how long the arrow wil be treated like a wall
        /// </summary>
        private float platformPhysicsGroupTime;

        /// <summary>
        /// Constructor with 0 initialization
        /// </summary>
        public PlatformArrow(){}
        
        /// <summary>
        /// keeps track of the general time to fade the object
        /// </summary>
        float FADE_TIME = 0.27f;

        /// <summary>
        /// cache to see the alpha state of the drawMesh
        /// </summary>
        Vector3 defaultDiffuse = Vector3.One;

        /// <summary>
        /// Resets the timer, lifetime and diffuse cache, so an arrow reused through Init starts
        /// fresh.
        /// </summary>
        public override void Init(WorldEntity newOwner)
        {
            base.Init(newOwner);
            physicsGroup = PhysicsGroup.Platform;
            this.platformPhysicsGroupTime = PLATFORM_LIFETIME;
            lifeTime = PLATFORM_LIFETIME;
            defaultDiffuse = Vector3.One;
        }

        public override void Update(GameTime gameTime)
        {
            // Once time runs out, the group becomes Free only when it is not already Platform.
            if (this.platformPhysicsGroupTime <= 0)
            {
                if (this.physicsGroup != PhysicsGroup.Platform)
                {
                        this.physicsGroup = PhysicsGroup.Free; 
                }
            }
            else
                this.platformPhysicsGroupTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            //cannot be thrown as a platform, remove this arrow
            if (this.physicsGroup == PhysicsGroup.Fixed  && this.IsGrounded)
            {
                RemoveProjectile();
                return;
            }

            base.Update(gameTime);
            this.StatusEffects.ApplyActiveEffects(gameTime);
       }

       public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, 
               GameTime gameTime)
       {
           var previousAlphaState = WorldManager.level.SceneManager.GraphicsDevice.BlendState;
           WorldManager.level.SceneManager.GraphicsDevice.BlendState = BlendState.NonPremultiplied; 
        
           if (!ethereal)
           {
               foreach (BasicEffect effect in drawMesh.Effects)
               {
                   // Alpha falls linearly over the last 0.27 s; 0.135 s left gives alpha 0.135.
                   if (platformPhysicsGroupTime <= FADE_TIME)
                   {
                       // Reaches 0 or below once the timer runs out.
                       effect.Alpha = 1 * platformPhysicsGroupTime;
                   }
                   else
                   {
                       effect.Alpha = 1;
                   }
                   // Divides the cached diffuse by alpha and stores the result back, so the color
                   // is compounded every frame; alpha 0 gives a division by zero.
                   effect.DiffuseColor = defaultDiffuse / effect.Alpha;
                   defaultDiffuse = effect.DiffuseColor;
                   effect.EnableDefaultLighting();
                   effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                   effect.World = this.Transform;
                   effect.View = viewMatrix;
                   effect.Projection = projectionMatrix;
               }

               drawMesh.Draw();
           }
           // Restores the blend state saved at the start so later draws are unaffected.
           WorldManager.level.SceneManager.GraphicsDevice.BlendState = 
                previousAlphaState;
       }

       #region Properties

        /// <summary>
        /// Gets a value indicating whether the platform arrow is in a wall.
        /// </summary>
        /// <value><c>true</c> if this instance is in wall; otherwise, <c>false</c>.</value>
        public bool isInWall
        {
            // True while the arrow is in the Platform group, which is how it is treated as a wall.
            get
            {
               return this.physicsGroup == PhysicsGroup.Platform;
            }
        }

       #endregion

       /// <summary>
       /// Raises the <see cref="E:CollideWithObject"/> event.
       /// </summary>
       /// <param name="other">The other object that collided with this one.</param>
       /// <param name="time">The information on how long it's been since last call.</param>
       public override void OnCollide(WorldEntity other, GameTime time)
       {
           
           //should not bounce off of enemies
           if (other == null || other.physicsGroup == PhysicsGroup.Fixed ||
               other.physicsGroup == PhysicsGroup.Platform)
           {
               // Hitting a wall, platform or nothing stops the arrow where it is instead of
               // bouncing.
               this.velocity = Vector3.Zero;
               return;
           }

           Enemy e = other as Enemy;
           // Only living enemies reach the base collision handling; other entities and dead
           // enemies are ignored.
           if(e != null && e.enemyState != EnemyState.Dead)
            base.OnCollide(other, time);
        }
   }
}
