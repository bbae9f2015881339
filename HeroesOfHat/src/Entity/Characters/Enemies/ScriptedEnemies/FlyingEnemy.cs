/*
 * A flying enemy that patrols back and forth at constant speed between an origin and a target, and
 * knocks back and damages any hero that touches it while alive. The constructor points the
 * velocity from origin to target. Each Update runs the BumbleBear animation controller and
 * Enemy.Update, then flips direction once the enemy has gone farther from Origin than the path
 * length. HandleDeath keeps the patrol velocity in preDeathVelocity and zeroes it, and Respawn
 * gives it back. CallBaseUpdate lets a subclass run Enemy.Update without this class's patrol
 * logic.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    class FlyingEnemy : Enemy
    {
        public static readonly float DAMAGE = 10.0f;
        public static readonly float HEALTH = 10.0f;
        protected static readonly float damage = DAMAGE;
        protected Vector3 origin;
        protected Vector3 travelTarget;
        protected float distance;
        protected float speed;
        protected static readonly float KNOCK_BACK_SPEED = 8f;
        protected static readonly float KNOCK_BACK_TIME = 0.3f;
        protected static readonly float RESURRECTION_DELAY = 10f;
        protected float timeUntilResurrection = 0f;
        protected Vector3 preDeathVelocity;
        protected BumbleBearAnimationController bbac;

        /// <summary>
        /// Only scale.Y is kept; X is forced to 5 and Z to 1.5. Example: origin (0,0,0), target
        /// (10,0,0), speed 3 gives distance 10 and velocity (3,0,0). When origin equals target,
        /// distance is 0, so the zero vector is not normalized and the enemy stays still.
        /// </summary>
        public FlyingEnemy(Model model, Vector3 origin, Vector3 target, Single speed, Quaternion rotation, Vector3 scale, HeroesOfHat.Levels.WorldManager engine)
            : base(model, origin, rotation, new Vector3(5f, scale.Y, 1.5f), engine)
        {
            this.speed = speed;
            this.timeUntilResurrection = 0f;
            this.origin = origin;
            this.travelTarget = target;

            this.physicsGroup = PhysicsGroup.Kinematic;
            this.distance = (target - origin).Length();
            this.velocity = target - origin;
            if (this.distance != 0)
                this.velocity.Normalize();
            this.velocity = this.velocity * speed;
            this.Health = HEALTH;
            this.enemyState = EnemyState.Cycling;

            bbac = new BumbleBearAnimationController(this,
                WorldManager.level.Content.Load<XNAnimation.SkinnedModel>("Models/Enemy_BumbleBear"),
                WorldManager.level.Content);
            bbac.crossFadeToClip(BumbleBearAnimationState.Idle);
        }

        public override void Update(GameTime gameTime)
        {
            bbac.Update(gameTime);
            base.Update(gameTime);

            // The sound only plays while the enemy is alive and a hero is within 15 units, with
            // volume adjusted from the closest hero's distance against that same 15-unit range.
            if (IsAHeroInRange(15.0f) && enemyState != EnemyState.Dead)
            {
                Audio.AudioManager.AdjustVolume(FindDistanceToClosestHero(), 15f, Audio.AudioManager.BUMBLEBEAR_ENVIRONMENT);
                Audio.AudioManager.PlayBumbleBearSound();
            }


            // Once the death clip has finished, the body moves from the Kinematic patrol group to
            // Free; a ClientOnly enemy keeps its group.
            if (enemyState == EnemyState.Dead && bbac.animationState == BumbleBearAnimationState.Die && bbac.animationController.HasFinished)
            {
                if (physicsGroup != PhysicsGroup.ClientOnly)
                {
                    physicsGroup = PhysicsGroup.Free;
                }
            }

            // Turnaround: swapping the endpoints makes the next check measure from the far end.
            // Example: origin 0, target 10, velocity +3 along X; past X = 10 the origin becomes
            // 10, the velocity becomes -3, and it flips again past X = 0.
            if (Vector3.Distance(this.Position, this.Origin) > this.distance)
            {
                Vector3 temp = this.Origin;
                this.Origin = this.Target;
                this.Target = temp;
                this.velocity = this.velocity * -1;
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            bbac.Draw(viewMatrix, projectionMatrix);
        }

        /// <summary>
        /// Contact only hurts while alive and only when the other entity is a Hero. A hero that
        /// already has a Push effect of rank 1 or more is skipped, so staying in contact during a
        /// push adds no more damage or knockback. The push is along X, away from the enemy, and
        /// deals DAMAGE (10).
        /// </summary>
        public override void OnCollide(WorldEntity other, GameTime time)
        {
            if (enemyState != EnemyState.Dead)
            {
                Hero playerOther = other as Hero;

                if (playerOther != null)
                {
                    if (playerOther.StatusEffects.GetRank(HeroesOfHat.StatusEffects.StatusEffectType.Push) < 1)
                    {
                        float knockBackForce = this.Position.X < playerOther.Position.X ? KNOCK_BACK_SPEED : -KNOCK_BACK_SPEED;
                        HeroesOfHat.StatusEffects.LogicalStatusEffect lse =
                            HeroesOfHat.StatusEffects.LogicalStatusEffect.KnockBack(
                                HeroesOfHat.StatusEffects.StatusEffectRank.Harmful_Weak,
                                knockBackForce,
                                KNOCK_BACK_TIME);
                        playerOther.StatusEffects.AddEffect(ref lse);

                        playerOther.ApplyDamage(DAMAGE);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the patrol velocity before zeroing it, so Respawn can restore it.
        /// </summary>
        protected override void HandleDeath()
        {
            this.preDeathVelocity = this.velocity;
            this.velocity = Vector3.Zero;
            this.enemyState = EnemyState.Dead;
            this.IsDead = true;
            this.Health = 0.0f;
            bbac.crossFadeToClip(BumbleBearAnimationState.Die);
        }

        /// <summary>
        /// Swapped with Target by the turnaround in Update, so it holds whichever end the enemy
        /// last left.
        /// </summary>
        public Vector3 Origin
        {
            get
            {
                return this.origin;
            }
            set
            {
                this.origin = value;
            }
        }

        /// <summary>
        /// The end the enemy is heading toward; swapped with Origin at each turnaround.
        /// </summary>
        public Vector3 Target
        {
            get
            {
                return this.travelTarget;
            }
            set
            {
                this.travelTarget = value;
            }
        }

        public override void Respawn()
        {
            // The base clears velocity and state, so the patrol velocity is taken first; a dead
            // enemy gets back the one it had when it died.
            Vector3 patrolVelocity = enemyState == EnemyState.Dead ? this.preDeathVelocity : this.velocity;
            base.Respawn();
            this.velocity = patrolVelocity;
            // Undoes the switch to Free made after the death animation; a ClientOnly enemy stays
            // ClientOnly.
            if (physicsGroup == PhysicsGroup.Free)
            {
                physicsGroup = PhysicsGroup.Kinematic;
            }
            this.Health = HEALTH;
            this.enemyState = EnemyState.Cycling;
            bbac.crossFadeToClip(BumbleBearAnimationState.Idle);
        }

        /// <summary>
        /// Calls Enemy.Update directly, skipping this class's animation, sound and patrol steps.
        /// </summary>
        protected void CallBaseUpdate(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
