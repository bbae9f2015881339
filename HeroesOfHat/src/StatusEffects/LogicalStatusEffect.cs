/*
 * Describes timed effects on world entities as small values that pair a type, a rank, a duration
 * and three parameters with delegate behaviors. The static factories fill the parameter vector,
 * leaving unused components as NaN, and choose which private behavior runs when the effect starts,
 * while it lasts and when its time runs out. Update moves an effect from Apply to Persist to
 * Terminate. Apply runs once and Persist runs on each later update, and either one can end the
 * effect at once by returning true. Because the type is a struct, a caller has to keep and update
 * its own stored copy, as JesterJump does when it passes a Burn by ref to AddEffect.
 */
using System;
using Microsoft.Xna.Framework;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Misc;
using HeroesOfHat.Entity.Projectiles;

namespace HeroesOfHat.StatusEffects
{
    public struct LogicalStatusEffect
    {
        /// <summary>
        /// A behavior returns true to end the effect at once; data comes by ref so it can change
        /// the stored parameters.
        /// </summary>
        public delegate bool ApplyEffect(WorldEntity entity, ref Vector3 data, GameTime gameTime);

        /// <summary>
        /// Matches the number of StatusEffectType values; nothing enforces that.
        /// </summary>
        public static int TYPE_COUNT = 5;

        /// <summary>
        /// Begins already in Terminate with an endless duration, so it marks a slot of the given
        /// type without running any behavior.
        /// </summary>
        public static LogicalStatusEffect EmptyEffect(StatusEffectType type)
        {
            return new LogicalStatusEffect(type, 0, float.MaxValue, Vector3.Zero) { State = StatusEffectState.Terminate };
        }

        /// <summary>
        /// Only Y is read, as the fastest the entity may fall while the effect lasts.
        /// </summary>
        public static LogicalStatusEffect Glide(float glideSpeed, float duration)
        {
            return new LogicalStatusEffect(StatusEffectType.Glide, 0, duration, new Vector3(float.NaN, glideSpeed, float.NaN))
            {
                ApplyBehavior = behavior_Glide,
                PersistBehavior = behavior_Glide
            };
        }

        /// <summary>
        /// Registered as a Glide effect of rank 1 with no time limit. X is the jump speed, and Y
        /// and Z are the damage and duration of the burn given to enemies it touches. Persist ends
        /// it at the top of the jump.
        /// </summary>
        public static LogicalStatusEffect JesterJump(float jumpSpeed, float burnDamage, float burnDuration)
        {
            return new LogicalStatusEffect(StatusEffectType.Glide, 1, float.MaxValue, new Vector3(jumpSpeed, burnDamage, burnDuration))
            {
                ApplyBehavior = behavior_JesterJumpApply,
                PersistBehavior = behavior_JesterJumpPersist
            };
        }

        /// <summary>
        /// Same behavior as KnockBack but with rank 0.
        /// </summary>
        public static LogicalStatusEffect Dash(float horizontalVelocity, float duration)
        {
            return new LogicalStatusEffect(StatusEffectType.Push, 0, duration, new Vector3(horizontalVelocity, float.NaN, float.NaN))
            {
                ApplyBehavior = behavior_HorizontalPush,
                PersistBehavior = behavior_HorizontalPush
            };
        }

        public static LogicalStatusEffect KnockBack(StatusEffectRank rank, float horizontalVelocity, float duration)
        {
            return new LogicalStatusEffect(StatusEffectType.Push, (int)rank, duration, new Vector3(horizontalVelocity, float.NaN, float.NaN))
            {
                ApplyBehavior = behavior_HorizontalPush,
                PersistBehavior = behavior_HorizontalPush
            };
        }

        /// <summary>
        /// Sets both horizontal and vertical velocity, unlike Dash, KnockBack and PushUp, which
        /// each set one axis.
        /// </summary>
        public static LogicalStatusEffect Push(StatusEffectRank rank, Vector2 velocity, float duration)
        {
            return new LogicalStatusEffect(StatusEffectType.Push, (int)rank, duration, new Vector3(velocity.X, velocity.Y, float.NaN))
            {
                ApplyBehavior = behavior_Push,
                PersistBehavior = behavior_Push
            };
        }

        public static LogicalStatusEffect PushUp(StatusEffectRank rank, float verticalVelocity, float duration)
        {
            return new LogicalStatusEffect(StatusEffectType.Push, (int)rank, duration, new Vector3(float.NaN, verticalVelocity, float.NaN))
            {
                ApplyBehavior = behavior_VerticalPush,
                PersistBehavior = behavior_VerticalPush
            };
        }

        /// <summary>
        /// Stores damage per second, so 10 damage over 4 seconds gives 2.5. A duration of 0 makes
        /// this division give infinity, or NaN when damage is also 0.
        /// </summary>
        public static LogicalStatusEffect Burn(StatusEffectRank rank, float damage, float duration)
        {
            var dps = damage / duration;
            return new LogicalStatusEffect(StatusEffectType.DoT, (int)rank, duration, new Vector3(dps, float.NaN, float.NaN))
            {
                ApplyBehavior = behavior_Dot,
                PersistBehavior = behavior_Dot
            };
        }

        /// <summary>
        /// Ends through behavior_EndStun when the timer runs out, which sets the hero back to
        /// Ready.
        /// </summary>
        public static LogicalStatusEffect TailStun(StatusEffectRank rank, float duration)
        {
            return new LogicalStatusEffect(StatusEffectType.Stun, (int)rank, duration, new Vector3(float.NaN, float.NaN, float.NaN))
            {
                ApplyBehavior = behavior_Stun,
                PersistBehavior = behavior_Stun,
                TerminateBehavior = behavior_EndStun
            };
        }

        /// <summary>
        /// Same as TailStun but with a fixed rank of 1.
        /// </summary>
        public static LogicalStatusEffect SlapStun(float duration)
        {
            return new LogicalStatusEffect(StatusEffectType.Stun, 1, duration, new Vector3(float.NaN, float.NaN, float.NaN))
            {
                ApplyBehavior = behavior_Stun,
                PersistBehavior = behavior_Stun,
                TerminateBehavior = behavior_EndStun
            };
        }

        /// <summary>
        /// Sets Stunned again on every Apply and Persist update, so the hero stays stunned even if
        /// other code changes its state. Any entity that is not a Hero ends the effect immediately.
        /// </summary>
        private static bool behavior_Stun(WorldEntity entity, ref Vector3 data, GameTime gameTime)
        {
            var hero = entity as Hero;
            if (hero != null)
            {
                hero.State = CharacterExclusiveState.Stunned;
            }
            else {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Update ignores this return value and sets Terminate itself.
        /// </summary>
        private static bool behavior_EndStun(WorldEntity entity, ref Vector3 data, GameTime gameTime)
        {
            var hero = entity as Hero;
            if (hero != null)
            {
                hero.State = CharacterExclusiveState.Ready;
            }
            return true;
        }

        /// <summary>
        /// Overwrites X on every update and clears Z, leaving Y to whatever else moves the entity,
        /// such as falling.
        /// </summary>
        private static bool behavior_HorizontalPush(WorldEntity entity, ref Vector3 data, GameTime gameTime)
        {
            entity.velocity.Z = 0;
            entity.velocity.X = data.X;
            return false;
        }

        /// <summary>
        /// Overwrites Y on every update and clears Z, leaving X untouched.
        /// </summary>
        private static bool behavior_VerticalPush(WorldEntity entity, ref Vector3 data, GameTime gameTime)
        {
            entity.velocity.Z = 0;
            entity.velocity.Y = data.Y;
            return false;
        }

        private static bool behavior_Push(WorldEntity entity, ref Vector3 data, GameTime gameTime)
        {
            entity.velocity.X = data.X;
            entity.velocity.Y = data.Y;
            entity.velocity.Z = 0;
            return false;
        }
    
        private static bool behavior_Glide(WorldEntity entity, ref Vector3 data, GameTime gameTime)
        {
            // Only acts while falling. Any fall faster than the glide value is replaced with
            // -data.Y; e.g. with data.Y = 2, a velocity of -5 becomes -2.
            if (entity.velocity.Y < 0)
            {
                entity.velocity.Y = entity.velocity.Y < -data.Y ? -data.Y : entity.velocity.Y;
            }
            return false;
        }

        /// <summary>
        /// Spreads the damage over frames. At 2.5 per second and a 1/60 second frame, each update
        /// deals about 0.042, which adds up to 10 over 4 seconds. Entities that are not Characters
        /// take no damage but keep the effect.
        /// </summary>
        private static bool behavior_Dot(WorldEntity entity, ref Vector3 data, GameTime gameTime)
        {
            var character = entity as Character;
            if (character != null)
            {
                character.ApplyDamage(data.X * (float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            return false;
        }

        /// <summary>
        /// Heroes and SkeletonKeys are launched upward at data.X and move on to Persist. An Enemy
        /// whose status effects are enabled gets a weak Burn from data.Y and data.Z instead. The
        /// jump effect on that enemy then ends right away, as it does for any other entity.
        /// </summary>
        private static bool behavior_JesterJumpApply(WorldEntity entity, ref Vector3 data, GameTime gameTime)
        {
            var hero = entity as Hero;
            if (hero != null)
            {
                hero.velocity.Y = data.X;
                hero.IsGrounded = false;
                hero.animationController.crossFadeToClip(HeroAnimationState.BombBlast);
                return false;
            }
            var key = entity as SkeletonKey;
            if (key != null)
            {
                key.velocity.Y = data.X;
                key.IsGrounded = false;
                return false;
            }
            if (entity.StatusEffects.IsEnabled && entity is Enemy)
            {
                var burn = Burn(StatusEffectRank.Harmful_Weak, data.Y, data.Z);
                entity.StatusEffects.AddEffect(ref burn);
            }
            return true;
        }

        /// <summary>
        /// Ends the effect once the entity stops rising; with its endless duration, this is the
        /// only way a JesterJump ends.
        /// </summary>
        private static bool behavior_JesterJumpPersist(WorldEntity entity, ref Vector3 data, GameTime gameTime)
        {
            if (entity.velocity.Y <= 0)
            {
                return true;
            }
            return false;
        }

        private static bool behavior_ReflectAll(WorldEntity entity, ref Vector3 data, GameTime gameTime)
        {
            if (entity is Projectile)
            {
                entity.velocity.X = -entity.velocity.X;
                entity.Rotation = -entity.Rotation;
                return false;
            }
            return true;
        }









        public StatusEffectType Type;

        public StatusEffectState State;

        /// <summary>
        /// Taken from StatusEffectRank values in the factories, or set to a plain 0 or 1.
        /// </summary>
        public int Rank;

        public ApplyEffect ApplyBehavior;

        public ApplyEffect PersistBehavior;

        public ApplyEffect TerminateBehavior;

        /// <summary>
        /// Parameters for the behaviors; which components are read depends on the factory, and
        /// unused ones are NaN.
        /// </summary>
        public Vector3 BehaviorModifierData;

        /// <summary>
        /// Total duration of the effect
        /// </summary>
        public float Duration;
        /// <summary>
        /// Duration the effect has remaining
        /// </summary>
        private float timer;

        /// <summary>
        /// Starts in Apply with the full timer and no behaviors; the factories set the behaviors
        /// through object initializers.
        /// </summary>
        public LogicalStatusEffect(StatusEffectType type, int rank, float duration, Vector3 data)
        {
            this.Type = type;
            this.Rank = rank;
            this.Duration = duration;
            this.timer = duration;
            this.State = StatusEffectState.Apply;
            this.ApplyBehavior = null;
            this.PersistBehavior = null;
            this.TerminateBehavior = null;
            this.BehaviorModifierData = data;
        }

        /// <summary>
        /// Call once per frame. An Apply or Persist behavior that returns true ends the effect
        /// before the timer counts down and without running TerminateBehavior.
        /// </summary>
        public void Update(WorldEntity entity, GameTime gameTime)
        {
            switch (State)
            {
                case StatusEffectState.Apply:
                    {
                        if (ApplyBehavior != null)
                        {
                            var done = ApplyBehavior(entity, ref BehaviorModifierData, gameTime);
                            if (done)
                            {
                                State = StatusEffectState.Terminate;
                                return;
                            }
                        }
                        // Without an ApplyBehavior the effect still goes to Persist, and the timer
                        // counts down on this same update.
                        State = StatusEffectState.Persist;
                    } break;

                case StatusEffectState.Persist:
                    {
                        if (PersistBehavior != null)
                        {
                            var done = PersistBehavior(entity, ref BehaviorModifierData, gameTime);
                            if (done)
                            {
                                State = StatusEffectState.Terminate;
                                return;
                            }
                        }
                    } break;
            }

            // There is no case for Terminate, so the timer keeps counting down in that state as
            // well.
            timer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (timer <= 0)
            {
                if (TerminateBehavior != null)
                {
                    TerminateBehavior(entity, ref BehaviorModifierData, gameTime);
                }
                State = StatusEffectState.Terminate;
            }
        }

        public void RefreshEffect()
        {
            // Restarts the full duration and returns to Apply, so ApplyBehavior runs again on the
            // next update.
            timer = Duration;
            State = StatusEffectState.Apply;
        }

        public void RefreshEffect(float duration)
        {
            // Replaces the stored duration as well, so later refreshes without an argument use
            // this value.
            Duration = duration;
            timer = duration;
            State = StatusEffectState.Apply;
        }

        /// <summary>
        /// Copies the type, rank, duration, parameters and behaviors, but the copy starts again in
        /// Apply with a full timer whatever state this one is in.
        /// </summary>
        public LogicalStatusEffect Clone()
        {
            return new LogicalStatusEffect(Type, Rank, Duration, BehaviorModifierData)
            {
                ApplyBehavior = ApplyBehavior,
                PersistBehavior = PersistBehavior,
                TerminateBehavior = TerminateBehavior
            };
        }
    }
}
