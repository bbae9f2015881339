/*
 * Projectile fired from 70% of the owner's height. DifferentBaseType decides which hits count and
 * removes the arrow on each counted hit; OnCollide then spawns a spark before passing the hit to
 * the base projectile handler.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.VisualEffects;
using HeroesOfHat.Utility;

namespace HeroesOfHat.Entity.Projectiles
{
    public class Arrow : Projectile
    {
        public static readonly float ARROW_LIFETIME = 4f;

        public Arrow()
        {
        }

        public override void Init(WorldEntity newOwner)
        {
            base.Init(newOwner);
            this.Position = new Vector3(Position.X, Position.Y + (owner.Height*.7f), Position.Z);
        }

        /// <summary>
        /// Counted hits are: a null entity; a living Hero hit by an arrow not owned by a Hero; a
        /// living Enemy or any Trigger hit by a hero's arrow; and any Platform. Anything else,
        /// including dead targets, returns false and the arrow carries on.
        /// </summary>
        public override bool DifferentBaseType(WorldEntity entity) //intended for enemy/hero interaction
        {
            if (entity == null)
            {
                RemoveProjectile();
                return true;
            }
            else if (entity is Hero && !(owner is Hero))
            {
                if(entity.IsDead)
                {
                    return false;
                }
                RemoveProjectile();
                return true;
            }
            else if (entity is Enemy && owner is Hero)
            {
                if (entity.IsDead)
                {
                    return false;
                }
                RemoveProjectile();
                return true;
            }
            else if (entity is Trigger && owner is Hero)
            {
                RemoveProjectile();
                return true;
            }
            else if (entity is Platform)
            {
                RemoveProjectile();
                return true;
            }

            return false;
        }

        public override Vector3 CollisionPoint
        {
            get
            {
                // Picks the arrow's leading X face from the sign of velocity.X; a zero velocity is
                // treated as moving toward negative X.
                if (velocity.X > 0)
                {
                    return new Vector3(AABB.Max.X, Position.Y, Position.Z);
                }
                else
                {
                    return new Vector3(AABB.Min.X, Position.Y, Position.Z);
                }
            }
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            if (DifferentBaseType(other))
            {
                // RemoveProjectile has already run inside DifferentBaseType by this point.
                WorldManager.level.visualEffectModule.AddEffect(VisualEffectType.Spark, Position);
                base.OnCollide(other, time);
            }
        }
    }
}
