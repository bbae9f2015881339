/*
 * A projectile that starts at 70% of its owner's height and is removed as soon as it hits
 * something it reacts to. Its DifferentBaseType keeps the base rules minus the SkeletonKey case,
 * but it also removes the projectile and lets dead heroes or enemies pass through. OnCollide only
 * runs the base damage and effect logic when that check returns true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.Scenes;
using HeroesOfHat.Utility;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Misc;

namespace HeroesOfHat.Entity.Projectiles
{
    public class Stinger : Projectile
    {
        public static readonly float STINGER_LIFETIME = 4.0f;

        public Stinger()
            : base()
        { }

        public override void Init(WorldEntity newOwner)
        {
            base.Init(newOwner);
            // Raises whatever Position holds when Init is called, e.g. an owner 2 units tall lifts
            // the stinger by 1.4 on Y.
            this.Position = new Vector3(this.Position.X, this.Position.Y + owner.Height * 0.7f, this.Position.Z);
        }

        public override bool DifferentBaseType(WorldEntity entity)
        {
            if (entity == null)
            {
                // With a null entity the stinger is removed; base.OnCollide then returns at once
                // because it ignores null.
                this.RemoveProjectile();
                return true;
            }
            if (entity is Hero && !(this.owner is Hero))
            {   
                // A dead target returns false, so the stinger flies through a corpse without being
                // removed or dealing damage.
                if (entity.IsDead)
                {
                    return false;
                }
                this.RemoveProjectile();
                return true;
            }
            if (entity is Enemy && this.owner is Hero)
            {
                if (entity.IsDead)
                {
                    return false;
                }
                this.RemoveProjectile();               
                return true;
            }
            // Triggers only stop a hero's stinger, and unlike a character they are never skipped
            // for being dead.
            if (entity is Trigger && this.owner is Hero)
            {
                this.RemoveProjectile();
                return true;
            }
            if (entity is Platform)
            {
                this.RemoveProjectile();
                return true;
            }
            return false;
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            if (this.DifferentBaseType(other))
                base.OnCollide(other, time);
        }
    }
}
