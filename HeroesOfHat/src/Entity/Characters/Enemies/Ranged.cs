/*
 * Ranged enemy that keeps a band of horizontal distance from the nearest hero and shoots arrows on
 * a timer. Each Update first steers velocity: it closes in when farther than 10 on X, backs off
 * when nearer than 6, and follows on Z when more than 0.25 away. It then runs a two-phase cycle on
 * enemyCooldownTime and enemyChargeUpTime. During the 2 s cooldown it stands still in the Default
 * state. During the 0.8 s charge-up it moves in the Attacking state. Then Attack takes an arrow
 * from WorldManager.ArrowPool and the cycle restarts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.Levels;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Scenes;
using XNAnimation;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.Entity.Projectiles.Hero_Specific;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Entity.Characters.Enemies
{
    sealed class Ranged : Enemy
    {
        private GamePlayScene level;


        /* CONSTANTS */

        private static readonly float RANGED_ENEMY_GROUNDSPEED = 5f;
        private static readonly float RANGED_ENEMY_MAX_X_RANGE = 10;
        private static readonly float RANGED_ENEMY_MIN_X_RANGE = 6;
        private static readonly float RANGED_ENEMY_Z_RANGE = 0.25f;
        private static readonly float RANGED_ENEMY_ATTACK_WAIT = 0.8f;
        private static readonly float RANGED_ENEMY_STARTING_HEALTH = 15f;
        private static readonly float RANGED_ENEMY_ATTACK_CD = 2f;


        /**
         * Creates a ranged enemy 
         * @param model model
         * @param position position
         * @param rotation rotation
         * @param scale scale
         * @param engine engine
         */
        public Ranged(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine)
            : base(model, position, rotation, scale, engine)
        {
            level = engine.level as GamePlayScene;
            WorldManager = engine;
            physicsGroup = PhysicsGroup.Free;
            IsGrounded = false;
            Health = RANGED_ENEMY_STARTING_HEALTH;

            eac = new EnemyAnimationController(this, WorldManager.level.Content.Load<SkinnedModel>("Models/Enemy_Archer"), WorldManager.level.Content);
            eac.crossFadeToClip(EnemyAnimationState.Idle);
            rac.animations = Melee.KnightAnims;
        }

        /**
         * Updates the AI depending on its current pathing situation
         * @see Entity.WorldEntity#Update(GameTime)
         */
        public override void Update(GameTime gameTime)
        {
            //update damage timer
            base.Update(gameTime);

            Vector2 moveDir = GetMovementVector(this);
            Vector3 distanceToCenter = FindAxisDistanceToClosestHero();
       

            if (distanceToCenter.Z > RANGED_ENEMY_Z_RANGE)
            {
                velocity.Z = moveDir.Y * RANGED_ENEMY_GROUNDSPEED;
            }

            if(distanceToCenter.X > RANGED_ENEMY_MAX_X_RANGE)
            {
                velocity.X = moveDir.X * RANGED_ENEMY_GROUNDSPEED;
            }else if(distanceToCenter.X < RANGED_ENEMY_MIN_X_RANGE)
            {
                // moveDir.X is negated so the enemy moves the opposite way and opens the distance
                // again.
                velocity.X = -moveDir.X * RANGED_ENEMY_GROUNDSPEED;
            }


            if(enemyState == EnemyState.Default)
            {
                // This zeroing comes after the steering above, so the Default state cancels all
                // movement for this frame.
                velocity = Vector3.Zero;
            }

            // Example: right after an attack the cooldown is 2 and the charge-up is 0.8. The
            // second branch runs for about 2 s until the cooldown drops below 0. The third branch
            // then runs for about 0.8 s. Once both values are at or below 0, the next frame
            // attacks.
            if (enemyCooldownTime <= 0 && enemyChargeUpTime <= 0)
            {
                Attack(gameTime);
                enemyState = EnemyState.Default;
                enemyCooldownTime = RANGED_ENEMY_ATTACK_CD;
                enemyChargeUpTime = RANGED_ENEMY_ATTACK_WAIT;

            }
            else if (enemyCooldownTime >= 0)
            {
                enemyCooldownTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else if (enemyCooldownTime <= 0 && enemyChargeUpTime >= 0)
            {
                enemyChargeUpTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                enemyState = EnemyState.Attacking;

            }




        }


        private void Attack(GameTime gameTime)
        {
            eac.crossFadeToClip(EnemyAnimationState.BowShot);
            Vector3 arrowVelocity = Facing == FacingDirection.Left ? new Vector3(-1, 0, 0) : new Vector3(1, 0, 0);
            // (0, 1, 0, 0) is a half turn about Y and (0, 0, 0, 1) is the identity, so left-facing
            // arrows are turned 180 degrees relative to right-facing ones.
            Quaternion arrowRot = Facing == FacingDirection.Left ? new Quaternion(0, 1, 0, 0) : new Quaternion(0, 0, 0, 1);
            Arrow arrow = (Arrow)WorldManager.ArrowPool.Acquire(Position, arrowRot, Vector3.One * GameConstants.HERO_SCALE * 5, this, arrowVelocity, Arrow.ARROW_LIFETIME, gameTime);
            // The arrow receives 10 and its unit direction scaled by 16.
            arrow.SetValues(10, 16 * arrowVelocity);
            WorldManager.AddEntity(arrow);
        }
    }
}
