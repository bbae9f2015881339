/*
 * Drives a snail enemy that patrols back and forth along a line, closes in on a hero in view, then
 * stops, charges up and fires bursts of five spikes. Update first runs the base enemy update:
 * status effects, Animate, and the death check that calls HandleDeath. It then steps the snail
 * animation controller and, while the snail is alive, advances a Cycling, Charging, Attacking,
 * Cycling loop that also sets velocity and facing. Shoot is called only from Attacking and leaves
 * the Shoot clip playing, which Attacking later swaps back to ChargeUp. Respawn restarts the loop
 * and HandleDeath ends it.
 */
using System;
using Microsoft.Xna.Framework;
using XNAnimation;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.StatusEffects;
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    class Snail : Enemy
    {

        /// <summary>
        /// Distances are in world units and times in seconds. A hero within VIEW_DISTANCE is chased
        /// and faced; one within CHARGE_DISTANCE makes the snail stop and charge.
        /// </summary>
        private static readonly float VIEW_DISTANCE = 6.0f;
        private static readonly float CHARGE_DISTANCE = 3.0f;
        private static readonly float PROJECTILE_DAMAGE = 20.0f;
        private static readonly float PROJECTILE_SPEED = 5.0f;
        private static readonly float CHARGE_UP_TIME = 1.0f;
        private static readonly float TOUCH_DAMAGE = 30.0f;
        private static readonly float KNOCK_BACK_SPEED = 8.0f;
        private static readonly float KNOCK_BACK_TIME = 0.3f;
        private static readonly float HEALTH = 40.0f;
        private static readonly float TIME_BETWEEN_BURSTS = 1.0f;
        private static readonly int MAX_BURSTS = 3;
        /// <summary>
        /// Start of the current patrol leg, moved to the turning point on each reversal, so with no
        /// hero around the snail swings roughly between its spawn point and travelDistance along
        /// the initial direction; chasing moves the snail without updating it.
        /// </summary>
        private Vector3 origin;
        private float travelDistance;
        /// <summary>
        /// Normalized in the constructor; the central spike flies along it, and comparing it with
        /// Vector3.Up or Down picks the chase mode in Update.
        /// </summary>
        private Vector3 shootingDirection;
        public Vector3 currentDirection;
        private float speed;
        private SnailAnimationController snailAnimationController;
        /// <summary>
        /// Charging sets this to 0, so the first burst of an attack waits only on the ChargeUp
        /// clip.
        /// </summary>
        private float timeBeforeNextBurst = TIME_BETWEEN_BURSTS;
        /// <summary>
        /// Overwritten with a value from 1 to 3 each time charging completes, since
        /// Next(MAX_BURSTS) returns 0 to 2.
        /// </summary>
        private int numberOfBursts = 3;

        public Snail(SkinnedModel model, Vector3 position, Quaternion rotation, Vector3 scale, Vector3 initialTravelDirection, float travelDistance, Vector3 up, float speed, WorldManager manager)
            : base (model, position, rotation, scale, manager)
        {                                
            this.snailAnimationController = new SnailAnimationController(this, model, WorldManager.level.Content);
            this.snailAnimationController.crossFadeToClip(SnailAnimationState.Idle);
            // Normalize works on the local copy, so currentDirection is a unit vector and the
            // starting velocity has magnitude speed.
            initialTravelDirection.Normalize();
            this.currentDirection = initialTravelDirection;
            this.enemyState = EnemyState.Cycling;
            this.origin = this.Position;
            this.travelDistance = travelDistance;
            this.shootingDirection = up;
            this.shootingDirection.Normalize();
            this.speed = speed;
            this.velocity = this.currentDirection * speed;
            this.enemyChargeUpTime = 0.0f;
            this.Facing = FacingDirection.Right;
            this.physicsGroup = PhysicsGroup.Free;
            this.Health = HEALTH;
        }

        public override void Respawn()
        {
            // The base call sets the state to Default, clears IsDead, zeros velocity and clears
            // status effects; the state is then forced to Cycling, whose no-hero branch restores
            // the patrol velocity on the next update. origin is not reset, so the next leg is
            // measured from the last turning point.
            base.Respawn();

            Health = HEALTH;
            enemyState = EnemyState.Cycling;
            snailAnimationController.crossFadeToClip(SnailAnimationState.Idle);
        }

        public override void Update(GameTime gameTime)
        {
            // The base update also runs the death check, which can call HandleDeath in this same
            // frame before the IsDead test below.
            base.Update(gameTime);
            this.snailAnimationController.Update(gameTime);
            
            if (!IsDead)
            {
                float sec = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // he is only meaningful when heroInvolved is true; it is the first hero found
                // within view, not necessarily the closest.
                Hero he;
                bool heroInvolved = false;
                if (IsAHeroInRange(VIEW_DISTANCE, out he))
                {
                    heroInvolved = true; 
                }
                switch (enemyState)
                {
                    case EnemyState.Charging:
                        if (this.snailAnimationController.animationState != SnailAnimationState.ChargeUp)
                        {
                            this.snailAnimationController.crossFadeToClip(SnailAnimationState.ChargeUp);
                        }
                        // Charging does not look at the hero again; after one second of
                        // accumulated frame time the attack starts regardless.
                        enemyChargeUpTime += sec;
                        if (enemyChargeUpTime >= CHARGE_UP_TIME)
                        {

                            enemyState = EnemyState.Attacking;
                            numberOfBursts = Enemy.random.Next(MAX_BURSTS) + 1;
                            timeBeforeNextBurst = 0.0f;
                        }                        
                        break;
                    case EnemyState.Cycling:
                        {
                            if (this.snailAnimationController.animationState != SnailAnimationState.Crawl)
                            {
                                this.snailAnimationController.crossFadeToClip(SnailAnimationState.Crawl);
                            }                            
                            // Distance is measured in 3D, Y included. Example: origin (0,0,0),
                            // travelDistance 4, direction (1,0,0): once X passes 4 the origin
                            // moves there and the direction becomes (-1,0,0). Only X and Z
                            // velocity are set, so any vertical velocity is kept.
                            if (Vector3.Distance(this.Position, this.origin) > this.travelDistance)
                            {
                                this.origin = Position;
                                this.currentDirection *= -1;
                                this.velocity.X = this.currentDirection.X * this.speed;
                                this.velocity.Z = this.currentDirection.Z * this.speed;

                            }
                            if (heroInvolved && IsThisHeroInRange(he, CHARGE_DISTANCE))
                            {
                                this.velocity.X = 0;
                                this.velocity.Z = 0;
                                enemyState = EnemyState.Charging;
                                enemyChargeUpTime = 0.0f;
                                heroInvolved = true;
                            }
                            else if (heroInvolved)
                            {
                                // With a vertical shooting direction the snail heads straight at
                                // the hero at 1.7 times speed; otherwise X is dropped before
                                // normalizing at twice speed. Only X and Z reach velocity.
                                // Example, floor snail with speed 1 and the hero 3 units along +X:
                                // velocity.X becomes 1.7.
                                Vector3 vel = he.Position - this.Position;
                                if (vel != Vector3.Zero)
                                {
                                    if (this.shootingDirection == Vector3.Up || this.shootingDirection == Vector3.Down)
                                    {
                                        vel.Normalize();
                                        vel = vel * (speed * 1.7f);
                                    }
                                    else
                                    {
                                        vel.X = 0; vel.Normalize(); vel = vel * (speed * 2);
                                        vel.X = 0;
                                    }
                                    this.velocity.X = vel.X;
                                    this.velocity.Z = vel.Z;
                                    break;
                                }
                            }
                            // Restores patrol velocity whenever no hero is in view, which also
                            // recovers from the zero horizontal velocity left by charging and
                            // attacking.
                            if (!heroInvolved)
                            {
                                this.velocity.X = this.currentDirection.X * this.speed;
                                this.velocity.Z = this.currentDirection.Z * this.speed;
                                
                            }
                            break;
                        }
                    case EnemyState.Attacking:                        
                        if (this.snailAnimationController.animationState == SnailAnimationState.Shoot && this.snailAnimationController.animationController.HasFinished)
                        {
                            this.snailAnimationController.crossFadeToClip(SnailAnimationState.ChargeUp);
                        }
                        if (numberOfBursts > 0)
                        {                            
                            timeBeforeNextBurst -= sec;
                            // A burst needs the timer to run out and the controller to report
                            // HasFinished while in ChargeUp. Shoot then switches to the Shoot
                            // clip, so bursts are at least TIME_BETWEEN_BURSTS apart and also wait
                            // on both clips.
                            if (timeBeforeNextBurst <= 0.0f && this.snailAnimationController.animationState == SnailAnimationState.ChargeUp && this.snailAnimationController.animationController.HasFinished)
                            {
                                numberOfBursts--;
                                timeBeforeNextBurst = TIME_BETWEEN_BURSTS;
                                AudioManager.PlaySound(AudioManager.SNAIL_SHOOT);
                                Shoot(gameTime);
                            }
                        }
                        else
                        {
                            // The snail returns to patrol on the next frame; its horizontal
                            // velocity stays zero until the Cycling branch sets it.
                            enemyChargeUpTime = 0.0f;
                            enemyState = EnemyState.Cycling;
                        }
                        break;                    
                    case EnemyState.ChargingUP:
                        break;
                }
                float facingX;
                // With a hero in view the snail faces it by X alone, even while charging or
                // attacking.
                if (heroInvolved)
                {
                    if (he.Position.X < Position.X)
                    {
                        facingX = -1.0f;
                    }
                    else
                    {
                        facingX = 1.0f;
                    }
                }
                else
                {
                    // Keeps currentDirection in step with the real horizontal motion. Example:
                    // direction (1,0,0) with velocity.X -2 gives a product of -2, so the direction
                    // becomes (-1,0,0). A zero facingX, as for travel along Z only, leaves Facing
                    // and Rotation unchanged.
                    this.currentDirection = (currentDirection.X * velocity.X < 0) ? currentDirection * -1 : currentDirection;
                    facingX = currentDirection.X;
                }
                if (facingX > 0)
                {
                    this.Facing = FacingDirection.Right;
                    // (0,1,0,0) is a half turn about Y; facing left uses the identity quaternion.
                    this.Rotation = new Quaternion(0f, 1.0f, 0f, 0f);
                }
                else if (facingX < 0)
                {
                    this.Facing = FacingDirection.Left;
                    this.Rotation = new Quaternion(0f, 0f, 0f, 1.0f);
                }
            }
        }
                

        /// <summary>
        /// Fires five spikes, each dealing 20 damage and moving at 5 units per second. One goes
        /// along shootingDirection from the centre, two go at 45 degrees either side of it about
        /// the Z axis, and one goes to each side from the lower corners of the body.
        /// </summary>
        private void Shoot(GameTime gameTime)
        {
            // Shooting facing direction
            Quaternion spikeRotation = GetProjectileRotation(Vector3.Right, shootingDirection);
            Vector3 spikeScale = this.Scale;
            Spike spike = (Spike)WorldManager.SpikePool.Acquire(base.Position, spikeRotation, spikeScale, this, shootingDirection, Spike.SPIKE_LIFETIME, gameTime);
            spike.SetValues(PROJECTILE_DAMAGE, shootingDirection * PROJECTILE_SPEED, new LogicalStatusEffect[] { });
            WorldManager.AddEntity(spike);

            // Get 45 degree directions
            Vector3 rotated = Vector3.Transform(shootingDirection, Matrix.CreateRotationZ(MathHelper.PiOver4));
            Vector3 rotatedCounter = Vector3.Transform(shootingDirection, Matrix.CreateRotationZ(-MathHelper.PiOver4));

            // Get 45 degree rotations
            Quaternion rotatedRotation = GetProjectileRotation(Vector3.Right, rotated);
            Quaternion rotatedCounterRotation = GetProjectileRotation(Vector3.Right, rotatedCounter);

            // A spike in the 45 degree upper direction
            Spike upperSpike = (Spike)WorldManager.SpikePool.Acquire(base.Position + rotated, rotatedRotation, spikeScale, this, rotated, Spike.SPIKE_LIFETIME, gameTime);
            upperSpike.SetValues(PROJECTILE_DAMAGE, rotated * PROJECTILE_SPEED, new LogicalStatusEffect[] { });
            WorldManager.AddEntity(upperSpike);

            // A spike in the 45 degree downwards direction
            Spike lowerSpike = (Spike)WorldManager.SpikePool.Acquire(base.Position + rotatedCounter, rotatedCounterRotation, spikeScale, this, rotatedCounter, Spike.SPIKE_LIFETIME, gameTime);
            lowerSpike.SetValues(PROJECTILE_DAMAGE, rotatedCounter * PROJECTILE_SPEED, new LogicalStatusEffect[] { });
            WorldManager.AddEntity(lowerSpike);

            this.snailAnimationController.crossFadeToClip(SnailAnimationState.Shoot);

            // A spike in left
            Vector3 left = Position;
            left.X -= Width * 0.5f; left.Y -= Height * 0.5f;
            // A half turn about Forward points this spike opposite to the right-hand one, which
            // keeps the identity rotation.
            Quaternion rot = Quaternion.CreateFromAxisAngle(Vector3.Forward, -MathHelper.Pi);
            Spike spikeLeft = (Spike)WorldManager.SpikePool.Acquire(left, rot, spikeScale, this, Vector3.Left, Spike.SPIKE_LIFETIME, gameTime);
            spikeLeft.SetValues(PROJECTILE_DAMAGE, Vector3.Left * PROJECTILE_SPEED, new LogicalStatusEffect[] { });
            WorldManager.AddEntity(spikeLeft);

            // A spike in right
            Vector3 right = Position;
            right.X += Width * 0.5f; right.Y -= Height * 0.5f;
            Spike spikeRight = (Spike)WorldManager.SpikePool.Acquire(right, Quaternion.Identity, spikeScale, this, Vector3.Right, Spike.SPIKE_LIFETIME, gameTime);
            spikeRight.SetValues(PROJECTILE_DAMAGE, Vector3.Right * PROJECTILE_SPEED, new LogicalStatusEffect[] { });
            WorldManager.AddEntity(spikeRight);
        }

        /// <summary>
        /// Only the snail's own controller is drawn; the base eac drawing is bypassed.
        /// </summary>
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            this.snailAnimationController.Draw(viewMatrix, projectionMatrix);
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            // Touching a living snail deals 30 damage to a hero and knocks it away along X, unless
            // the hero already has a Push effect of rank 1 or more. Example: snail at X 2 and hero
            // at X 5 give a speed of +8 for 0.3 seconds, pushing the hero further right.
            if (!IsDead)
            {
                Hero hero = other as Hero;
                if (hero != null)
                {
                    if (hero.StatusEffects.GetRank(StatusEffectType.Push) < 1)
                    {
                        float kbSpeed = (this.Position.X < hero.Position.X) ? KNOCK_BACK_SPEED : -KNOCK_BACK_SPEED;
                        LogicalStatusEffect knockBack = LogicalStatusEffect.KnockBack(StatusEffectRank.Harmful_Weak, kbSpeed, KNOCK_BACK_TIME);
                        hero.StatusEffects.AddEffect(ref knockBack);
                        hero.ApplyDamage(TOUCH_DAMAGE);
                    }
                }
            }
        }


        /// <summary>
        /// Unlike the base version, this override does not flip Facing or Rotation from velocity,
        /// since Update sets both; it only drives eac when one is present.
        /// </summary>
        protected override void Animate(GameTime gameTime)
        {
            if (eac != null)
            {
                //set animation state to idle when not moving.
                if (velocity.X == 0.0f && velocity.Z == 0.0f && IsGrounded)
                {
                    if (eac.animationState == EnemyAnimationState.Run && eac.animationState != EnemyAnimationState.SwordAttack && eac.animationState != EnemyAnimationState.BowShot && eac.animationState != EnemyAnimationState.Toss)
                    {
                        eac.crossFadeToClip(EnemyAnimationState.Idle);
                    }
                }
                //set animation state to running when moving.
                else if (eac.animationState == EnemyAnimationState.Idle && eac.animationState != EnemyAnimationState.SwordAttack && eac.animationState != EnemyAnimationState.Run)
                {
                    eac.crossFadeToClip(EnemyAnimationState.Run);
                }
            }

            if (eac != null)
            {
                eac.Update(gameTime);
            }
        }

        /// <summary>
        /// Reached from the base update once Health is 0 or below. IsDead stops both the state
        /// machine in Update and touch damage in OnCollide, and Health stays at 0 until Respawn
        /// restores HEALTH.
        /// </summary>
        protected override void HandleDeath()
        {
            this.enemyState = EnemyState.Dead;
            this.IsDead = true;
            this.Health = 0;
            this.snailAnimationController.crossFadeToClip(SnailAnimationState.Die);
        }
    }
}
