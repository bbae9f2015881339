using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    /// <summary>
    /// Flying enemy that charges up and rams a hero when it is within a certain proximity to it.
    /// </summary>
    internal class FlyingRammingEnemy : FlyingEnemy
    {
        private static readonly float RAMMING_DAMAGE = 35f;
        private static readonly float ATTACK_THRESHOLD = 15f;
        private static readonly float ATTACK_SPEED_MULTIPLIER = 2.8f;
        private static readonly float ATTACK_COOLDOWN_TIME = 1.5f;
        private static readonly float RAMMING_HEALTH = 20f;
        private static readonly float CHARGE_UP_TIME = 1.5f;

        private Vector3 originalOrigin, originalTarget;
        private float originalDistance;
        private Vector3 pointOfDeparture;

        private Hero targetHero;

        public bool collisionWithHeroDetected;

        /// <summary>
        /// Constructor for a flying enemy that cycles between two points.
        /// The enemy will attack the player that gets near it and will stop cycling.
        /// </summary>
        /// <param name="model">Model with which to create the enemy.</param>
        /// <param name="origin">Initial cycle origin where the enemy will start.</param>
        /// <param name="target">Cycle target where the enemy will finish.</param>
        /// <param name="speed">Movement speed of the enemy.</param>
        /// <param name="rotation">Rotation of the enemy model to adjust for the axis.</param>
        /// <param name="scale">Scale to adjust the model size.</param>
        /// <param name="engine">Engine where the enemy is created.</param>
        public FlyingRammingEnemy(Model model, Vector3 origin, Vector3 target, float speed, Quaternion rotation, Vector3 scale, WorldManager engine)
            : base(model, origin, target, speed, rotation, scale, engine)
        {
            // The enemy always starts on its patrol route; the first attack still waits for the
            // cooldown set below to run out.
            enemyState = EnemyState.Cycling;
            this.originalOrigin = origin;
            this.originalTarget = target;
            // Kept so the patrol length can be restored after attacks and returns overwrite
            // distance with the length of their own legs.
            originalDistance = Vector3.Distance(originalTarget, originalOrigin);
            Health = RAMMING_HEALTH;
            this.enemyCooldownTime = ATTACK_COOLDOWN_TIME;
        }

        public override void Update(GameTime gameTime)
        {
            bbac.Update(gameTime);
            CallBaseUpdate(gameTime);

            // The sound plays within a fixed 15 units, the same value as ATTACK_THRESHOLD, and its
            // volume is scaled by the distance to the closest hero.
            if (IsAHeroInRange(15f) && enemyState != EnemyState.Dead)
            {
                AudioManager.AdjustVolume(FindDistanceToClosestHero(), 15f, AudioManager.BUMBLEBEAR_ENVIRONMENT);
                AudioManager.PlayBumbleBearSound();
            }

            switch (enemyState)
            {
                case EnemyState.Dead:
                    // Once the death clip has finished, the body is handed to free physics so it
                    // can fall, unless it has been made Fixed.
                    if (bbac.animationState == BumbleBearAnimationState.Die && bbac.animationController.HasFinished && physicsGroup != PhysicsGroup.Fixed)
                    {
                        physicsGroup = PhysicsGroup.Free;
                    }

                    break;
                case EnemyState.Attacking:
                    Attack();
                    break;
                case EnemyState.Cycling:
                    if (bbac.animationState != BumbleBearAnimationState.Idle && bbac.animationController.HasFinished)
                    {
                        bbac.crossFadeToClip(BumbleBearAnimationState.Idle);
                    }

                    Cycle(gameTime);
                    break;
                case EnemyState.ChargingUP:
                    ChargeUp(gameTime);
                    break;
                case EnemyState.Returning:
                    // Cleared on every Returning frame so a hit registered during the attack does
                    // not carry over past the retreat.
                    this.collisionWithHeroDetected = false;
                    Return();
                    break;
            }
        }

        public override void Respawn()
        {
            base.Respawn();

            Health = RAMMING_HEALTH;
            this.physicsGroup = PhysicsGroup.Kinematic;

            Origin = originalOrigin;
            Target = originalTarget;

            originalDistance = Vector3.Distance(originalTarget, originalOrigin);
            // A route whose two points coincide gives no direction to fly in, so the enemy is
            // treated as dead instead of cycling with a zero velocity.
            if (originalDistance == 0)
            {
                HandleDeath();
            }
            else
            {
                velocity = Target - Origin;
                velocity.Normalize();
                velocity *= speed;
                enemyState = EnemyState.Cycling;

                bbac.crossFadeToClip(BumbleBearAnimationState.Idle);
            }
        }

        /// <summary>
        /// Behavour of the enemy to be called when on its normal cycle.
        /// The enemy will start charging up if a hero gets close and the attack cooldown has elapsed.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        private void Cycle(GameTime gameTime)
        {
            // The cooldown only counts down while cycling, so time spent charging, attacking or
            // returning does not shorten it.
            enemyCooldownTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (IsAHeroInRange(ATTACK_THRESHOLD, out targetHero) && enemyCooldownTime <= 0)
            {
                TransitionToChargingUp();
            }
            else
            {
                // Switch target and origin when we have reached the destination
                float distanceFromOrigin = Vector3.Distance(Position, Origin);
                // The ends swap once the enemy has travelled the full leg length from Origin;
                // reversing velocity keeps its speed and turns it toward the new Target.
                if (distanceFromOrigin >= distance)
                {
                    Vector3 temp = Origin;
                    Origin = Target;
                    Target = temp;
                    velocity *= -1;
                }
            }
        }

        /// <summary>
        /// Behavour of the enemy to be called when on its charging up.
        /// The enemy will wait up the charge up and then go to attack when its finished.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        private void ChargeUp(GameTime gameTime)
        {
            if (bbac.animationState == BumbleBearAnimationState.Charge && bbac.animationController.HasFinished)
            {
                bbac.crossFadeToClip(BumbleBearAnimationState.ChargeRemain);
            }

            // The charge-up time only runs in this state and is reset to zero when charging
            // starts, so each charge waits the full 1.5 seconds.
            enemyChargeUpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (enemyChargeUpTime >= CHARGE_UP_TIME)
            {
                TransitionToAttacking();
            }
        }

        /// <summary>
        /// Behavour of the enemy to be called when on its Hero track and attacking.
        /// The enemy will return to its original location once the Hero is reached OR once 
        /// the "Return" portion of the track reaches its furthest point.
        /// </summary>
        private void Attack()
        {
            // The ram ends once the enemy overshoots the hero's recorded position; a collision may
            // end it sooner through OnCollide.
            float distanceFulfilled = Vector3.Distance(Position, Origin);

            if (distanceFulfilled > distance)
            {
                TransitionToReturning();
            }
        }

        /// <summary>
        /// Behavour of the enemy to be called when on its return.
        /// The enemy will go back to its original cycling track and start active cycling again once it arrives there.
        /// </summary>
        private void Return()
        {
            // A zero velocity means nothing is moving the enemy toward its departure point, so the
            // return leg is worked out again from where it is now.
            if (velocity == Vector3.Zero)
            {
                TransitionToReturning();
            }

            float distanceFulfilled = Vector3.Distance(Origin, Position);
            // The enemy counts as back once it has covered the return leg measured from where the
            // ram ended.
            if (distanceFulfilled >= distance)
            {
                TransitionToCycling();
            }
        }

        /// <summary>
        /// Changes the state to ChargingUP.
        /// </summary>
        private void TransitionToChargingUp()
        {
            bbac.crossFadeToClip(BumbleBearAnimationState.Charge);
            enemyState = EnemyState.ChargingUP;
            enemyChargeUpTime = 0;
            // The enemy hovers in place while it charges.
            this.velocity = Vector3.Zero;
        }

        /// <summary>
        /// Changes the state to Cycling.
        /// </summary>
        private void TransitionToCycling()
        {
            enemyState = EnemyState.Cycling;
            enemyCooldownTime = ATTACK_COOLDOWN_TIME;

            // The enemy heads back to whichever patrol end is farther away, and that end becomes
            // Target so the leg check in Cycle measures from the nearer end.
            float distance1 = Vector3.Distance(originalTarget, Position);
            float distance2 = Vector3.Distance(originalOrigin, Position);

            Vector3 vel;
            if (distance1 > distance2)
            {
                vel = (originalTarget - Position);
                Origin = originalOrigin;
                Target = originalTarget;
            }
            else
            {
                vel = (originalOrigin - Position);
                Origin = originalTarget;
                Target = originalOrigin;
            }
            // The patrol length has to be restored because attacks and returns replaced distance
            // with the length of their own legs.
            this.distance = originalDistance;
            velocity = vel;
            if (velocity != Vector3.Zero)
            {
                velocity.Normalize();
                velocity *= speed;
            }
            else
            {
                Teleport();
            }
        }

        /// <summary>
        /// Changes the state to Returning.
        /// </summary>
        private void TransitionToReturning()
        {
            enemyState = EnemyState.Returning;

            // The return leg runs from where the ram stopped back to where the charge began, at
            // the same boosted speed as the attack.
            Origin = Position;
            Target = pointOfDeparture;
            distance = Vector3.Distance(Origin, Target);

            velocity = Target - Origin;

            // There is nowhere to return to if the enemy is already at its point of departure
            if (velocity != Vector3.Zero)
            {
                velocity.Normalize();
                velocity *= speed * ATTACK_SPEED_MULTIPLIER;
                bbac.crossFadeToClip(BumbleBearAnimationState.Idle);
            }
            else  // In that situation, TP back to spawn
            {
                Teleport();
            }
        }

        /// <summary>
        /// Changes the state to Attacking.
        /// </summary>
        private void TransitionToAttacking()
        {
            enemyState = EnemyState.Attacking;

            // The start of the ram is saved so that Returning can fly back to it.
            pointOfDeparture = Position;

            Origin = pointOfDeparture;
            // The enemy aims at the middle of the hero's height, not at its feet.
            Target = new Vector3(targetHero.Position.X, targetHero.Position.Y + targetHero.Height * 0.5f, targetHero.Position.Z);
            distance = Vector3.Distance(Target, Origin);

            velocity = Target - Origin;

            // If the hero is exactly at the start point there is no direction to ram in, so the
            // enemy goes back to patrolling.
            if (velocity == Vector3.Zero)
            {
                TransitionToCycling();
            }
            else
            {
                velocity.Normalize();
                velocity *= speed * ATTACK_SPEED_MULTIPLIER;
            }
        }

        /// <summary>
        /// Deals damage to the hit Hero and knocks the hero back.
        /// </summary>
        private void HitHero()
        {
            // The ram only lands when the hero's current push is below rank 2; a push of that rank
            // or higher blocks both the knockback and the damage.
            if (targetHero.StatusEffects.GetRank(StatusEffectType.Push) < 2)
            {
                // The knockback is horizontal only and points away from the enemy along X.
                float knockbackDirection = Position.X < targetHero.Position.X ? KNOCK_BACK_SPEED : -KNOCK_BACK_SPEED;
                LogicalStatusEffect push = LogicalStatusEffect.KnockBack(StatusEffectRank.Harmful_Strong, knockbackDirection, KNOCK_BACK_TIME);
                targetHero.StatusEffects.AddEffect(ref push);
                targetHero.ApplyDamage(RAMMING_DAMAGE);
            }
        }

        /// <summary>
        /// Teleport the enemy back in case the cycle is messed up.
        /// </summary>
        private void Teleport()
        {
            // The enemy snaps back to the original route; a zero-length route is treated as a
            // death.
            enemyState = EnemyState.Cycling;

            Origin = originalOrigin;
            Target = originalTarget;
            distance = originalDistance;

            velocity = Target - Origin;

            if (velocity == Vector3.Zero)
            {
                HandleDeath();
            }
            else
            {
                velocity.Normalize();
                velocity *= speed;
            }
        }

        #region ICollidable Overrides

        private void TurnAround()
        {
            // Multiplying by 1 leaves velocity as it is.
            velocity = velocity * 1;
        }

        /// <summary>
        /// Called when this instance collides with the specified other.
        /// </summary>
        /// <param name="other">The other collidable.</param>
        public override void OnCollide(WorldEntity other, GameTime time)
        {
            switch (enemyState)
            {
                case EnemyState.Attacking:
                    Hero h = other as Hero;

                    if (h != null)
                    {
                        collisionWithHeroDetected = true;
                        targetHero = h;
                        HitHero();
                        // Any ram that hits a hero ends the attack and sends the enemy back.
                        TransitionToReturning();
                    }
                    else if (other is Projectile)
                    {

                    }
                    else
                    {
                        TransitionToReturning();
                    }

                    break;
                case EnemyState.Cycling:
                    h = other as Hero;
                    Projectile projectile = other as Projectile;

                    // A shot from a hero provokes a charge at the shooter right away, without
                    // waiting for the cooldown.
                    if (projectile != null)
                    {
                        h = projectile.Owner as Hero;

                        if (h != null)
                        {
                            targetHero = h;
                            TransitionToChargingUp();
                        }
                    }
                    else if (h != null)
                    {
                        // Touching a patrolling enemy hurts the hero, but the enemy keeps its
                        // route.
                        collisionWithHeroDetected = true;
                        targetHero = other as Hero;
                        HitHero();
                    }

                    break;
                case EnemyState.ChargingUP:
                    projectile = other as Projectile;
                    h = other as Hero;

                    if (h != null)
                    {
                        collisionWithHeroDetected = true;
                        targetHero = h;
                        HitHero();
                        TransitionToCycling();
                    }
                    else if (projectile != null)
                    {
                        h = projectile.Owner as Hero;

                        if (h != null)
                        {
                            targetHero = h;
                            // A hero's shot during the charge starts the ram at once, even before
                            // the charge time is up.
                            TransitionToAttacking();
                        }
                    }
                    else
                    {
                        TransitionToCycling();
                    }
                    break;
            }
        }

        #endregion
    }
}
