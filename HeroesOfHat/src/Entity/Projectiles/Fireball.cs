/*
 * Projectile launched from the owner's full height. Platform and null hits remove it at once,
 * while other hits go through DifferentBaseType before the base collision handling. Every removal
 * leaves a smoke effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using HeroesOfHat.Utility;
using HeroesOfHat.VisualEffects;

namespace HeroesOfHat.Entity.Projectiles
{
    class Fireball : Projectile
    {
        public static readonly float FIREBALL_LIFETIME = 2.0f;

        public Fireball()
        {
        }

        /// <summary>
        /// We get information from what the bolt is shot from
        /// This is dependent on if bolt is from a hero or an enemy.
        /// </summary>
        public override void Init(WorldEntity newOwner)
        {
            base.Init(newOwner);
            
            this.Position = new Vector3(Position.X , Position.Y + owner.Height, Position.Z);
        }

        public override void OnCollide(WorldEntity other, GameTime time){

            // These hits skip base.OnCollide entirely, so they only cause removal.
            if (other is Platform || other == null)
            {
                RemoveProjectile();
                return;
            }

            if (DifferentBaseType(other))
            {
                base.OnCollide(other, time);
            }
        }

        public override void RemoveProjectile()
        {
            WorldManager.level.visualEffectModule.AddEffect(VisualEffectType.SmokeEffect, Position);
            base.RemoveProjectile();
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Spins about X at 5 radians per second of frame time, accumulated into Rotation while
            // drawing; at 60 frames per second that is about 0.083 radians per frame.
            Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, 5f * (float)gameTime.ElapsedGameTime.TotalSeconds) * Rotation;
            base.Draw(ref viewMatrix, ref projectionMatrix, gameTime);   
        }
    }
}
