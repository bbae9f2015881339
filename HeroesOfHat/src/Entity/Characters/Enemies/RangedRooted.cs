#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Scenes;
using HeroesOfHat.Levels;
using HeroesOfHat.Utility;
using static HeroesOfHat.Utility.HoHConstants;

#endregion

/**
 * A ranged enemy that lines up with the nearest hero and fires arrows at it
 */ 
namespace HeroesOfHat.Entity.Characters.Enemies
{
    /// <summary>
    /// Stays rooted in X and Y, moving only along Z to line up with the nearest hero within 15
    /// units, then fires on a cooldown.
    /// </summary>
    sealed class RangedRooted : Enemy
    {
        private static readonly float RANGED_ENEMY_GROUNDSPEED = 5f;
        private static readonly float RANGED_ENEMY_Z_RANGE = .25f;
        private static readonly float RANGED_ENEMY_STARTING_HEALTH = 15f;
        private static readonly float RANGED_ENEMY_ATTACK_CD = 2f;

        // other private variables
        private GamePlayScene level;
        private float distanceToHero;
        private Hero nearestHero;

        // Ctor

        public RangedRooted(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager manager)
            : base(model, position, rotation, scale, manager)
        {
            this.level = manager.level;
            this.enemyCooldownTime = RANGED_ENEMY_ATTACK_CD;
            this.distanceToHero = 0f;
            Health = RANGED_ENEMY_STARTING_HEALTH;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (level.Heroes.Count > 0)
            {
                nearestHero = FindClosestHero();
                // nearestHero is kept from earlier frames when the hero list empties, so the enemy
                // can keep tracking a stale hero.
                distanceToHero = Vector3.Distance(nearestHero.Position, Position);
            }
            // It stands still on Z unless the branch below moves it to line up with a hero.
            this.velocity.Z = 0;
            if (nearestHero != null && distanceToHero < 15f)
            {
                float zDiff = Math.Abs(nearestHero.Position.Z - Position.Z);
                // need to move
                if (zDiff > RANGED_ENEMY_Z_RANGE)
                {
                    if (nearestHero.Position.Z > Position.Z)
                    {
                        this.velocity = new Vector3(0, 0, RANGED_ENEMY_GROUNDSPEED);
                    }
                    else
                    {
                        this.velocity = new Vector3(0, 0, -RANGED_ENEMY_GROUNDSPEED);
                    }
                }
                else // Z Diff meets threshold to attack
                {
                    // The cooldown only ticks while lined up, and firing requires it to drop below
                    // zero. From 2, at 60 frames per second, that is about 121 frames between
                    // arrows.
                    if (enemyCooldownTime < 0)
                    {
                        Attack(gameTime);
                        enemyCooldownTime = RANGED_ENEMY_ATTACK_CD;
                    }
                    else
                    {
                        enemyCooldownTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                }
            }
        }

        public void Attack(GameTime gameTime)
        {
            // Aim is a unit direction, so arrows fly at 16 whatever the distance; a hero at this X
            // and Y gives no direction, and the arrow then flies the way the enemy faces.
            Vector3 aim = new Vector3(nearestHero.Position.X - this.Position.X, nearestHero.Position.Y - this.Position.Y, 0);
            aim = aim == Vector3.Zero ? (Facing == FacingDirection.Left ? -Vector3.UnitX : Vector3.UnitX) : Vector3.Normalize(aim);

            // The left-facing quaternion is a half turn about Y and the other is identity,
            // flipping the arrow model to match facing.
            Quaternion facingQuaternion = (Facing == FacingDirection.Left)
                ? new Quaternion(0, 1, 0, 0)
                : new Quaternion(0, 0, 0, 1);
            
            Arrow arrow = (Arrow)WorldManager.ArrowPool.Acquire(this.Position, facingQuaternion, Vector3.One * GameConstants.HERO_SCALE * 5f, this, aim, Arrow.ARROW_LIFETIME, gameTime);

            // values
            float damage = 10f;
            Vector3 velocity = 16f * aim;
            LogicalStatusEffect[] effects = new LogicalStatusEffect[0];
            arrow.SetValues(damage, velocity, effects);
            WorldManager.AddEntity(arrow);

        }

    }
}
