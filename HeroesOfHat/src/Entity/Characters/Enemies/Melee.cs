/*
 * Drives a melee enemy that walks across the ground plane toward the nearest hero and, once within
 * reach, swings on a cooldown. The constructor sets health and physics, creates the animation
 * controller and assigns the clip table. It needs WorldManager.level to be set already, because
 * every content load goes through that level. Each Update runs the base update first, then either
 * steers by the movement vector or, inside MELEE_ATTACK_RANGE, counts down the cooldown and calls
 * Attack. Attack takes a hitbox from WorldManager.MeleeAttackPool and adds it to the world.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using HeroesOfHat.Levels;
using HeroesOfHat.Scenes;
using HeroesOfHat.Entity.Misc;
using static HeroesOfHat.Utility.HoHConstants;
using XNAnimation.Controllers;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using XNAnimation;
using Microsoft.Win32;
using Microsoft.Xna.Framework.Media;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Entity.Projectiles;

namespace HeroesOfHat.Entity.Characters.Enemies
{
    internal sealed class Melee : Enemy
    {
        /// <summary>
        /// Multiplies each component of the movement vector to give the horizontal velocity.
        /// </summary>
        private static readonly float MELEE_ENEMY_GROUNDSPEED = 6;
        /// <summary>
        /// Compared against the X–Z distance to the nearest hero, so vertical separation is
        /// ignored.
        /// </summary>
        private static readonly float MELEE_ATTACK_RANGE = 1.5f;
        private static readonly float MELEE_ENEMY_STARTING_HEALTH = 50;
        /// <summary>
        /// Seconds between swings; the countdown only advances on frames when a hero is within
        /// range.
        /// </summary>
        private static readonly float MELEE_ENEMY_ATTACK_CD = 2.0f;

        /// <summary>
        /// Filled from WorldManager.level on the first Update rather than in the constructor.
        /// </summary>
        private GamePlayScene level;
        // for leveldata.content.load
        private Model meleeModel;
        
        /// <summary>
        /// Maps clip names to Vector3 values handed to rac; Update compares rac.currAnimation
        /// against the "Idle" and "Run" keys, so renaming those keys stops attacks.
        /// </summary>
        public static readonly Dictionary<String, Vector3> KnightAnims = new Dictionary<string, Vector3>()
        {
            { "Idle" , new Vector3(0, 1, 0)}, // idle
            { "Run" , new Vector3(50, 1700, 0)}, // running
            { "Attack" , new Vector3(2300, 3000, 1)}, // attacking
        };

        public Melee(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine)
            : base(model, position, rotation, scale, engine)
        {
            physicsGroup = PhysicsGroup.Free;
            IsGrounded = false;
            Health = MELEE_ENEMY_STARTING_HEALTH;

            // The skinned model and the content manager both come from the current level, so a
            // Melee can only be built after that level exists.
            eac = new EnemyAnimationController(this, WorldManager.level.Content.Load<SkinnedModel>("Models/Enemy_Villager"), WorldManager.level.Content);
            eac.crossFadeToClip(EnemyAnimationState.Idle);
            meleeModel = WorldManager.level.Content.Load<Model>("Models/companion_unit_cube");
            rac.animations = KnightAnims;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (level == null)
            {
                level = WorldManager.level;
            }

            Vector2 movedir = GetMovementVector(this);
            Vector3 axisdist = FindAxisDistanceToClosestHero();
            // 2D distance to closet hero ignoring y axis
            double distanceToClosestHero = Math.Sqrt(Math.Pow(axisdist.X, 2) + Math.Pow(axisdist.Z, 2));
            // Example: an axis distance of (3, 10, 4) gives 5, which is above 1.5, so the enemy
            // keeps moving. Out of range, the 2D movement Y becomes world Z; in range, this method
            // leaves velocity as it was.
            if (distanceToClosestHero > MELEE_ATTACK_RANGE)
            {
                velocity.X = movedir.X * MELEE_ENEMY_GROUNDSPEED;
                velocity.Z = movedir.Y * MELEE_ENEMY_GROUNDSPEED;
            }
            else
            {
                // Trace: a swing sets the cooldown to 2.0. At 60 fps each in-range frame subtracts
                // about 0.0167, so after about 120 such frames the state returns to Default and
                // the next qualifying frame can swing again. When the state is not AttackCD, the
                // timer is held at its full value.
                if (enemyState == EnemyState.AttackCD)
                {
                    enemyCooldownTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (enemyCooldownTime <= 0)
                    {
                        enemyState = EnemyState.Default;
                    }
                }
                else
                {
                    enemyCooldownTime = MELEE_ENEMY_ATTACK_CD;
                }
                // attack here
                if(rac.currAnimation == "Idle" || rac.currAnimation == "Run")
                    if(enemyState != EnemyState.AttackCD) {
                        // A swing starts only while rac reports Idle or Run and no cooldown is
                        // running.
                        Attack(gameTime);
                        enemyState = EnemyState.AttackCD;
                        enemyCooldownTime = MELEE_ENEMY_ATTACK_CD;
                    }
            }
        }

        private void Attack(GameTime gameTime)
        {
            eac.crossFadeToClip(EnemyAnimationState.SwordAttack);
            // Facing left gives −X and a 180° turn about Y (quaternion (0,1,0,0)); otherwise it
            // gives +X and the identity rotation.
            Vector3 direction = (this.Facing == FacingDirection.Left) ? new Vector3(-1, 0, 0) : new Vector3(1, 0, 0);
            Quaternion rotation = (this.Facing == FacingDirection.Left) ? new Quaternion(0, 1, 0, 0) : new Quaternion(0, 0, 0, 1);
            float meleeOffset = HatConstants.MELEE_AREA_OF_EFFECT_OFFSET;
            Vector3 zone = new Vector3(HatConstants.AREA_OF_EFFECT_X, HatConstants.AREA_OF_EFFECT_Y, HatConstants.AREA_OF_EFFECT_Z);
            // The hitbox is acquired from a pool, passing position, rotation, extent, owner,
            // direction and gameTime.
            var attack = (MeleeAttack)WorldManager.MeleeAttackPool.Acquire(Position, rotation, zone, this,
                direction, 0.2f, gameTime);
            // The hitbox carries the enemy's current velocity and no status effects.
            attack.SetValues(3f, velocity, new LogicalStatusEffect[0]);

            WorldManager.AddEntity(attack);
        }
    }
}
