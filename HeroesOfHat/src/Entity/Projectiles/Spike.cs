/*
 * Spawns high on its owner and is removed when it hits nothing, a fixed entity or a hero.
 */
namespace HeroesOfHat.Entity.Projectiles
{
    using HeroesOfHat.Entity.Characters;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Spike
    /// </summary>
    public class Spike : Projectile
    {
        /// <summary>
        /// Duration in Seconds
        /// </summary>
        public static readonly float SPIKE_LIFETIME = 2.0f;

        /// <summary>
        /// Initializes a new instance of the <see cref="Spike"/> class.
        /// </summary>
        public Spike()
            : base()
        {
        }

        public override void Init(WorldEntity newOwner)
        {
            base.Init(newOwner);

            // Raises the spawn point to 70% of the owner's height; for example, a height of 2 adds
            // 1.4 to Y.
            Position = new Vector3(Position.X, Position.Y + (owner.Height * 0.7f), Position.Z);
        }

        /// <summary>
        /// Removes the spike and returns true for null, fixed or hero entities; returns false for
        /// any other entity.
        /// </summary>
        public override bool DifferentBaseType(WorldEntity entity)
        {
            if (entity == null)
            {
                RemoveProjectile();
                return true;
            }
            if(entity.physicsGroup == PhysicsGroup.Fixed)
            {
                RemoveProjectile();
                return true;
            }
            if (entity is Hero)
            {
                RemoveProjectile();
                return true;
            }
            return false;
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            // Base collision handling runs only for those removing hits, so other entities get no
            // collision response from this spike.
            if (DifferentBaseType(other))
                base.OnCollide(other, time);
        }
    }
}
