/*
 * Base for projectiles that are revived by Init, timed out by Update, and removed through
 * RemoveProjectile, which clears their status effects and takes them out of the world manager. A
 * caller sets up a shot with Init (owner, physics group, hit list) and SetValues (damage,
 * velocity, optional lifetime, effects to pass on). On each collision OnCollide hits each entity
 * at most once per Init, applies direct damage by owner and target type, then copies the stored
 * status effects onto the target. DifferentBaseType holds the rule for which entities a projectile
 * reacts to; subclasses such as Stinger use it to gate OnCollide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.Scenes;
using HeroesOfHat.Utility;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Misc;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Entity.Projectiles.Hero_Specific;

namespace HeroesOfHat.Entity.Projectiles
{
    public abstract class Projectile : WorldEntity
    {
        protected float directDamage;

        public float lifeTime;

        internal double deathClock;

        protected LogicalStatusEffect[] statusEffectsToPass;

        protected List<WorldEntity> collectionOfCollidedEntities;

        protected WorldEntity owner;

        public bool ethereal = false;
  
        public Projectile()
            : base()
        {
            // One slot per StatusEffectType, indexed by the enum's integer value, so SetValues can
            // overwrite a type's slot directly.
            this.statusEffectsToPass = new LogicalStatusEffect[LogicalStatusEffect.TYPE_COUNT];
            this.collectionOfCollidedEntities = new List<WorldEntity>();
            // A new projectile starts dead and only comes alive in Init.
            this.IsDead = true;
            // Every slot gets an empty effect so the loop in OnCollide never sees a null entry.
            for (int i = 0; i < statusEffectsToPass.Length; i++)
                this.statusEffectsToPass[i] = LogicalStatusEffect.EmptyEffect((StatusEffectType)i);
            this.StatusEffects.IsEnabled = true;
        }

        public virtual void Init(WorldEntity newOwner)
        {
            this.IsGrounded = false;
            this.IsDead = false;
            this.owner = newOwner;
            this.physicsGroup = PhysicsGroup.Projectile;
            this.StatusEffects.ClearAllStatusEffects(false);
            this.StatusEffects.ImmuneToAll();

            this.collectionOfCollidedEntities.Clear();
            // Seeding the hit list with the owner means the projectile never damages or affects
            // whoever fired it.
            this.collectionOfCollidedEntities.Add(newOwner);
            this.physicsGroup = PhysicsGroup.Projectile;
            // NaN marks the death clock as unset; the first Update fills it in, because game time
            // isn't available here.
            this.deathClock = Double.NaN;
        }

        public override void Update(GameTime gameTime)
        {
            // Example: lifeTime 4 and the first Update at 10.0 s total game time give deathClock
            // 14.0; the projectile is removed on the first Update after 14.0 s.
            if (double.IsNaN(this.deathClock))
                this.deathClock = gameTime.TotalGameTime.TotalSeconds + this.lifeTime;
            if (gameTime.TotalGameTime.TotalSeconds > this.deathClock)
            {
                this.RemoveProjectile();
                // Return right after removal so no status effects are applied to a removed
                // projectile.
                return;
            }
            this.StatusEffects.ApplyActiveEffects(gameTime);
        } 

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            // Other projectiles never collide with each other, and an entity already in the list
            // is skipped, so one shot hits each target once.
            if (other == null || other is Projectile || this.collectionOfCollidedEntities.Contains(other))
                return;
            this.collectionOfCollidedEntities.Add(other);
            {
                Character target = other as Character;
                if (target != null)
                {
                    if (other is Enemy)
                    {
                        // A plain Bomb's projectile does not hurt enemies, and this return also
                        // skips passing status effects on; a JesterJumpBomb's projectile still
                        // does both.
                        if (this.owner is Bomb && !(this.owner is JesterJumpBomb))
                            return; 
                        target.ApplyDamage(this.directDamage);
                    }
                    else
                    {
                        // Non-enemy characters are treated as heroes: they take damage unless the
                        // owner is a JesterJumpBomb, and they always play the Impact animation.
                        if (!(this.owner is JesterJumpBomb))
                            target.ApplyDamage(this.directDamage);

                        ((Hero)other).AnimationController.crossFadeToClip(HeroAnimationState.Impact);
                    }
                }
                if (!other.StatusEffects.IsEnabled)
                    return;

                for (int i = 0; i < statusEffectsToPass.Length; i++)
                {
                    // Terminated effects and effect types the target is immune to are not passed
                    // on; an effect is added by ref straight from this projectile's slot.
                    if (statusEffectsToPass[i].State != StatusEffectState.Terminate && !other.StatusEffects.HasImmunity(statusEffectsToPass[i].Type))
                        other.StatusEffects.AddEffect(ref this.statusEffectsToPass[i]);
                }
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // An ethereal projectile still updates and collides but is never drawn.
            if (!ethereal)
            {
                foreach(BasicEffect effect in drawMesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                    effect.World = Transform;
                    effect.View = viewMatrix;
                    effect.Projection = projectionMatrix;
                }
                drawMesh.Draw();
            }
        }

        public override Vector3 CollisionPoint
        {
            get 
            {
                // The collision point is the leading edge: half the width ahead along the
                // direction of travel, e.g. velocity (3,0,4) normalises to (0.6,0,0.8) and width 2
                // puts it at Position + (0.6,0,0.8).
                Vector3 p = velocity;
                p.Normalize();
                return this.Position + p * (this.Width * 0.5f); 
            }
        }

        public WorldEntity Owner
        {
            get { return this.owner; }
        }

        public void SetValues(float directDamage, Vector3 velocity, params LogicalStatusEffect[] passableEffects)
        {
            this.directDamage = directDamage;
            this.velocity = velocity;
            // Only the slots for the types passed in are overwritten; every other slot keeps
            // whatever it held before.
            foreach (LogicalStatusEffect effect in passableEffects)
            {
                this.statusEffectsToPass[(int)effect.Type] = effect;
            }
        }
        /// <summary>
        /// Same as the overload above but also sets lifeTime, which Update reads when it first sets
        /// the death clock.
        /// </summary>
        public void SetValues(float directDamage, Vector3 velocity, float lifeTime, params LogicalStatusEffect[] passableEffects)
        {
            this.directDamage = directDamage;
            this.velocity = velocity;
            this.lifeTime = lifeTime;
            for (int i = 0; i < passableEffects.Length; i++)
            {
                this.statusEffectsToPass[(int)passableEffects[i].Type] = passableEffects[i];
            }
        }

        public virtual void RemoveProjectile()
        {
            this.StatusEffects.ClearAllStatusEffects(true);
            this.WorldManager.RemoveEntity(this);
        }

        /// <summary>
        /// Returns true for entities a shot should react to: null, a hero when the owner isn't a
        /// hero, an enemy or trigger when the owner is a hero, any platform, and any SkeletonKey.
        /// </summary>
        public virtual bool DifferentBaseType(WorldEntity entity)
        {
            if (entity == null)
                return true;
            if (entity is Hero && !(this.owner is Hero))
                return true;
            if (entity is Enemy && this.owner is Hero)
                return true;
            if (entity is Trigger && this.owner is Hero)
                return true;
            if (entity is Platform)
                return true;
            if (entity is SkeletonKey)
                return true;
            return false;
        }
    }
}
