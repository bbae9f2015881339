/*
 * A patrolling flying enemy that also fires stingers at heroes. FlyingEnemy.Update still runs each
 * frame for patrol, contact damage and sound, and then a three-state cycle runs: Cycling counts
 * down the shoot interval, ChargingUP plays the charge clips for 1.5 seconds, and Attacking fires
 * one stinger and returns to Cycling. The shoot interval is scaled by 0.8 when the enemy is built
 * and again at each change of HardcoreMode. A dead enemy is in the Dead state, which matches no
 * case, so it stops shooting.
 */
using System;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.StatusEffects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAnimation;
using XNAnimation.Effects;

namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    class FlyingShootingEnemy : FlyingEnemy
    {
        public static readonly float PROJECTILE_DAMAGE = 10f;
        private static readonly float SHOOTING_HEALTH = 30f;
        private static readonly float ATTACK_DISTANCE = 15.0f;
        private static readonly float CHARGE_UP_TIME = 1.5f;

        private bool wasHardcore;
        private float shootInterval, timeLeftOfShootInterval;

        public FlyingShootingEnemy(Model model, Vector3 origin, Vector3 target, Single speed, Quaternion rotation, Vector3 scale, float shootInterval, HeroesOfHat.Levels.WorldManager engine)
            : base(model, origin, target, speed, rotation, new Vector3(scale.X, scale.Y, 5f), engine)
        {
            // The interval is clamped to at least 1 second and then scaled: 0.5 becomes 1 then
            // 0.8, and 3 becomes 2.4. The first countdown uses the raw argument (3 in that
            // example); later countdowns reload from the scaled field.
            this.shootInterval = shootInterval >= 1f ? shootInterval : 1f;
            wasHardcore = HeroesOfHat.Utility.HoHConstants.GameConstants.HardcoreMode;
            this.shootInterval *= 0.8f;
            this.timeLeftOfShootInterval = shootInterval;
            this.enemyChargeUpTime = 0f;

            // Same velocity setup as the base constructor; Health is raised from the base 10 to
            // 30.
            this.distance = (target - origin).Length();
            this.velocity = target - origin;
            if (this.distance != 0)
                this.velocity.Normalize();
            this.velocity = this.velocity * speed;
            this.Health = SHOOTING_HEALTH;
            this.enemyState = EnemyState.Cycling;
        }



        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            base.Update(gameTime);

            if (IsAHeroInRange(15.0f) && enemyState != EnemyState.Dead)
            {
                Audio.AudioManager.AdjustVolume(FindDistanceToClosestHero(), 15f, Audio.AudioManager.BUMBLEBEAR_ENVIRONMENT);
                Audio.AudioManager.PlayBumbleBearSound();
            }

            //Adjusts the shoot interval on difficulty change.
            if(this.wasHardcore != HeroesOfHat.Utility.HoHConstants.GameConstants.HardcoreMode)
            {
                this.shootInterval *= 0.8f;
                wasHardcore = HeroesOfHat.Utility.HoHConstants.GameConstants.HardcoreMode;
            }

            switch (enemyState)
            {
                // Fires in the frame after the charge completes, then clears the charge timer for
                // the next cycle.
                case EnemyState.Attacking:
                    this.enemyChargeUpTime = 0f;
                    this.bbac.crossFadeToClip(BumbleBearAnimationState.ShootRelease);
                    this.Shoot(gameTime);
                    this.enemyState = EnemyState.Cycling;
                    break;
                // The countdown keeps running below zero while no hero is within 15 units, so a
                // shot starts charging as soon as one comes into range.
                case EnemyState.Cycling:
                    this.timeLeftOfShootInterval -= elapsed;
                    if (this.FindDistanceToClosestHero() <= ATTACK_DISTANCE && this.timeLeftOfShootInterval <= 0)
                    {
                        this.timeLeftOfShootInterval = shootInterval;
                        this.enemyState = EnemyState.ChargingUP;
                        this.bbac.crossFadeToClip(BumbleBearAnimationState.Charge);
                    }
                    break;
                // The one-shot Charge clip is followed by the looping ChargeRemain hold until 1.5
                // seconds of charge have built up.
                case EnemyState.ChargingUP:
                    if (this.bbac.animationState == BumbleBearAnimationState.Charge && this.bbac.animationController.HasFinished)
                    {
                        this.bbac.crossFadeToClip(BumbleBearAnimationState.ChargeRemain);
                    }
                    this.enemyChargeUpTime += elapsed;
                    if (this.enemyChargeUpTime >= CHARGE_UP_TIME)
                    {
                        this.enemyState = EnemyState.Attacking;
                    }
                    break;
            }
        }

        /// <summary>
        /// Aims at half the height of a randomly chosen hero. If that point is exactly at the
        /// enemy's position, the shooting vector is zero and no stinger is fired. The stinger is
        /// rotated from +X onto the aim, drawn at twice the enemy's scale, flies at twice the
        /// patrol speed (3 gives 6), and carries no status effects.
        /// </summary>
        private void Shoot(GameTime gameTime)
        {
            Hero temp = FindRandomHero();
            Vector3 lookAtVector = temp.Position;
            Vector3 lookAtModelVector = Vector3.Add(lookAtVector, new Vector3(0, temp.Height * 0.5f, 0));
            Vector3 shootingVector = lookAtModelVector - Position;
            if (shootingVector != Vector3.Zero)
            {
                shootingVector.Normalize();
                Quaternion newRotation = GetProjectileRotation(new Vector3(1, 0, 0), shootingVector);
                Stinger stinger = (Stinger)WorldManager.StingerPool.Acquire(Position, newRotation, Scale * 2f, this, shootingVector, Stinger.STINGER_LIFETIME, gameTime);
                Vector3 stingerVelocity = shootingVector * (speed * 2f);
                stinger.SetValues(PROJECTILE_DAMAGE, stingerVelocity, new LogicalStatusEffect[0]);
                WorldManager.AddEntity(stinger);
                bbac.crossFadeToClip(BumbleBearAnimationState.Idle);
            }
        }

        /// <summary>
        /// The base restores the old velocity, but it is rebuilt here toward the current Target,
        /// which turnarounds may have swapped. A zero-length path sends the enemy straight back
        /// into its death state instead. The physics group is set to Kinematic whatever it was
        /// before.
        /// </summary>
        public override void Respawn()
        {
            base.Respawn();
            physicsGroup = PhysicsGroup.Kinematic;
            this.enemyChargeUpTime = 0f;
            this.distance = (this.Target - this.Origin).Length();
            if (distance != 0)
            {
                this.velocity = this.Target - this.Origin;
                this.velocity.Normalize();
                this.velocity = this.velocity * speed;
                this.Health = SHOOTING_HEALTH;
                this.enemyState = EnemyState.Cycling;
                this.bbac.crossFadeToClip(BumbleBearAnimationState.Idle);
            }
            else
            {
                HandleDeath();
            }
        }

    }
}
