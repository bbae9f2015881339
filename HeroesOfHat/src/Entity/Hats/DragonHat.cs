/*
 * Gives a hero the dragon hat's moves: releasing the hat button shoots a burning fireball with a
 * short recoil, and holding it while falling starts an open-ended glide. Control passes through
 * the movement and hatControls delegates. defaultControls swaps in glideMovement and glideControls
 * when a glide starts, and glideControls swaps the defaults back when the button is released.
 * Cooldowns are measured against Hero.lastAttackTime, which each attack updates, so the fireball
 * and the dash share one clock with the 0.4 second input gate. The glide is added and removed
 * through Hero.StatusEffects, and its rank decides when to do each.
 */
using HeroesOfHat.Audio;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Users.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace HeroesOfHat.Entity.Hats
{
    public sealed class DragonHat : Hat
    {
        /// <summary>
        /// The speed passed to LogicalStatusEffect.Glide; horizontal glide speed comes from
        /// DRAGON_GLIDE_SPEED_X instead.
        /// </summary>
        private static readonly float DRAGON_GLIDE_SPEED = 5.3f;
        private static readonly float DRAGON_GLIDE_SPEED_X = 10f;
        /// <summary>
        /// The minimum time since the last attack before defaultControls reacts to the button at
        /// all.
        /// </summary>
        private static readonly float DRAGON_COOLDOWN = 0.4f;
        /// <summary>
        /// Recoil speed, applied opposite the fireball's direction.
        /// </summary>
        private static readonly float DRAGON_DASH_SPEED = 5f;
        private static readonly float FIREBALL_ATTACK_TIME = 0.4f;
        private static readonly float FIREBALL_SPEED = 12f;
        private static readonly float FIREBALL_DAMAGE = 10f;
        private static readonly float FIREBALL_COOLDOWN = 0.8f;
        private static readonly float FIREBALL_DOT_TIME = 2f;
        private static readonly Vector3 FLAME_SCALE = Vector3.One * 1.2f;
        private static readonly Vector3 DASH_ATTACK_SCALE = new Vector3(1.6f, 1f, 2f);
        private static readonly float DASH_ATTACK_TIME = 0.2f;
        private static readonly float DASH_ATTACK_DAMAGE = 10f;
        private static readonly float DASH_SPEED = 30f;
        private static readonly float DASH_COOLDOWN = 1f;

        public DragonHat(Model model, Hero hero, ContentManager content) : base(model, hero, content)
        {
        }

        /// <summary>
        /// Set when a glide ends by landing or rising. It stops glideControls from restoring the
        /// glide clip and movement until the button is released.
        /// </summary>
        private bool glideCanceled;

        #region Internal Hat Logic
        private void shootFireball(GameTime gameTime)
        {
            // Fireball cooldown. Example: after a fireball at 10.0 s, a release at 10.5 s passes
            // the 0.4 s input gate but returns here, and a release at 10.9 s fires.
            if (gameTime.TotalGameTime.TotalSeconds - Hero.lastAttackTime < FIREBALL_COOLDOWN)
                return;

            // The recoil sign is opposite the projectile direction: facing right, the shot travels
            // toward +X and the hero is pushed at -5.
            float direction = Hero.Facing == FacingDirection.Right ? -DRAGON_DASH_SPEED : DRAGON_DASH_SPEED;
            LogicalStatusEffect dash = LogicalStatusEffect.Dash(direction, FIREBALL_ATTACK_TIME);
            Hero.StatusEffects.AddEffect(ref dash);
            Hero.State = CharacterExclusiveState.Attacking;
            // Stamping lastAttackTime restarts every cooldown in this class.
            Hero.lastAttackTime = gameTime.TotalGameTime.TotalSeconds;

            hatAttackTime = FIREBALL_ATTACK_TIME;

            Hero.AnimationController.crossFadeToClip(HeroAnimationState.FireBreath1);

            Vector3 projectileDir = Hero.Facing == FacingDirection.Left ? new Vector3(-1, 0, 0) : new Vector3(1, 0, 0);
            Quaternion facingQuat = Hero.Facing == FacingDirection.Left ? Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2) : Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);

            // The pooled projectile is cast to Fireball, so FireballPool must hand back Fireball
            // instances. It starts at the hero, turned a quarter turn about Up toward the facing
            // side.
            Fireball fireball = (Fireball)Hero.WorldManager.FireballPool.Acquire(Hero.Position,
                                                                                 facingQuat,
                                                                                 FLAME_SCALE,
                                                                                 Hero,
                                                                                 projectileDir,
                                                                                 Fireball.FIREBALL_LIFETIME,
                                                                                 gameTime);
            // The fireball hits for 10 damage, moves at 12 units per second along the facing axis,
            // and carries a burn of 10 damage over 2 seconds.
            LogicalStatusEffect burn = LogicalStatusEffect.Burn(StatusEffectRank.Heroic_Puzzle, FIREBALL_DAMAGE, FIREBALL_DOT_TIME);
            fireball.SetValues(FIREBALL_DAMAGE, FIREBALL_SPEED * projectileDir, burn);
            Hero.WorldManager.AddEntity(fireball);
            Hero.owningPlayer.Input.PlayPulse(0.75f, 0.75f, .3f);

            AudioManager.PlayFireSound();
        }

        private void dragonDash(GameTime gameTime)
        {
            // The dash needs a full second since the last attack. It launches at 30 units per
            // second in the facing direction for 0.2 seconds.
            if (gameTime.TotalGameTime.TotalSeconds - Hero.lastAttackTime < DASH_COOLDOWN) return;

            float direction = Hero.Facing == FacingDirection.Right ? DASH_SPEED : -DASH_SPEED;
            LogicalStatusEffect instantDash = LogicalStatusEffect.Dash(direction, DASH_ATTACK_TIME);
            Hero.StatusEffects.AddEffect(ref instantDash);
            Hero.State = CharacterExclusiveState.Attacking;
            Hero.lastAttackTime = gameTime.TotalGameTime.TotalSeconds;

            hatAttackTime = DASH_ATTACK_TIME;
            Hero.animationController.crossFadeToClip(HeroAnimationState.VikingDash);
        }
        #endregion

        #region internal State Control Delegates
        /// <summary>
        /// Default button input: shoots a fireball on release, starts a glide when held in the air
        /// </summary>
        /// <param name="gameTime">The game time</param>
        protected override void defaultControls(GameTime gameTime)
        {
            // Within 0.4 s of the last attack nothing happens, neither a fireball nor a glide.
            if (gameTime.TotalGameTime.TotalSeconds - Hero.lastAttackTime < DRAGON_COOLDOWN)
                return;

            UserInput input = Hero.owningPlayer.Input;

            // Release is checked before hold, so a tap fires on release. Once hatControls is
            // glideControls, the release branch there fires nothing.
            if (isReleased)
            {
                shootFireball(gameTime);
                return;
            }

            // Holding for at least one frame's elapsed time counts as a hold.
            if (input.IsHeldAtLeast(Button, (float)gameTime.ElapsedGameTime.TotalSeconds))
            {
                isHeldAtLeast = true;
                isCharged = true;
                // Airborne and not rising: the glide gets a float.MaxValue duration, so it lasts
                // until it is removed here or in glideControls.
                if (!Hero.IsGrounded && Hero.velocity.Y <= 0)
                {
                    hasSecondaryCondition = true;
                    LogicalStatusEffect glide = LogicalStatusEffect.Glide(DRAGON_GLIDE_SPEED, float.MaxValue);
                    input.SetVibration(0.25f, 0.25f);
                    Hero.StatusEffects.AddEffect(ref glide);
                    Hero.AnimationController.crossFadeToClip(HeroAnimationState.DragonGlide);
                    movement = glideMovement;
                    hatControls = glideControls;
                }
                else if (Hero.IsGrounded && Hero.velocity.Y <= -1)
                {
                    // A grounded hero whose vertical velocity is -1 or lower is treated as
                    // falling: IsGrounded is cleared and the same glide starts.
                    Hero.IsGrounded = false;
                    hasSecondaryCondition = true;
                    LogicalStatusEffect glide = LogicalStatusEffect.Glide(DRAGON_GLIDE_SPEED, float.MaxValue);
                    input.SetVibration(0.25f, 0.25f);
                    Hero.StatusEffects.AddEffect(ref glide);
                    Hero.AnimationController.crossFadeToClip(HeroAnimationState.DragonGlide);
                    movement = glideMovement;
                    hatControls = glideControls;
                }
                else
                {
                    // Grounded or rising: the hold is not kept, so it is tested again on later
                    // frames.
                    isHeldAtLeast = false;
                    isCharged = false;
                }
            }
        }

        public override void ResetHat(bool endVib)
        {
            // Only a rank of 0 removes the glide; glideControls treats a rank of -1 as the signal
            // to add a new one.
            if (Hero.StatusEffects.GetRank(StatusEffectType.Glide) == 0)
            {
                hasSecondaryCondition = false;
                Hero.StatusEffects.RemoveEffect(StatusEffectType.Glide);
            }
            base.ResetHat(endVib);
        }

        /// <summary>
        /// Handles button input while dashing
        /// </summary>
        /// <param name="gameTime">The game time</param>
        private void dashControls(GameTime gameTime)
        {
            UserInput input = Hero.owningPlayer.Input;

            // A Push effect clears the hold flags but does not leave dash controls; only a release
            // does that.
            if (Hero.StatusEffects.GetRank(StatusEffectType.Push) != 0)
            {
                input.ResetHeldTime(Button);
                isHeldAtLeast = false;
                hasSecondaryCondition = false;
                isCharged = false;
            }

            if (isReleased)
            {
                if (isHeldAtLeast)
                {
                    input.ResetHeldTime(Button);
                    isHeldAtLeast = false;
                    hasSecondaryCondition = false;
                    isCharged = false;
                }

                hatControls = defaultControls;
            }
        }

        /// <summary>
        /// Handles all button inputs while gliding
        /// </summary>
        /// <param name="gameTime">The game time</param>
    private void glideControls(GameTime gameTime)
        {
            UserInput input = Hero.owningPlayer.Input;
            // Vibration is reasserted on every call while gliding and ended on each path that
            // drops the glide.
            input.SetVibration(0.25f, 0.25f);

            // Restores the glide clip and movement if something else changed the animation
            // mid-glide, unless the glide was already cancelled by landing or rising.
            if (!glideCanceled && Hero.AnimationController.animationState != HeroAnimationState.DragonGlide)
            {
                Hero.AnimationController.crossFadeToClip(HeroAnimationState.DragonGlide);
                movement = glideMovement;
            }

            // Releasing ends the glide and is the only path back to defaultControls. glideCanceled
            // is cleared here, ready for the next glide.
            if (isReleased)
            {
                if (Hero.StatusEffects.GetRank(StatusEffectType.Glide) == 0)
                {
                    hasSecondaryCondition = false;
                    Hero.StatusEffects.RemoveEffect(StatusEffectType.Glide);
                }

                if (isHeldAtLeast)
                {
                    input.ResetHeldTime(Button);
                    isHeldAtLeast = false;
                    hasSecondaryCondition = false;
                    isCharged = false;
                }

                glideCanceled = false;
                input.EndVibration();
                movement = defaultMovement;
                hatControls = defaultControls;
            }
            else if (!Hero.IsGrounded && Hero.velocity.Y <= 0)
            {
                // Still falling in the air: if the secondary condition is cleared, the glide is
                // dropped and normal movement resumes; otherwise a missing glide (rank -1) is
                // added again.
                if (!hasSecondaryCondition)
                {
                    if (Hero.StatusEffects.GetRank(StatusEffectType.Glide) == 0)
                    {
                        hasSecondaryCondition = false;
                        Hero.StatusEffects.RemoveEffect(StatusEffectType.Glide);
                    }
                    movement = defaultMovement;
                    input.EndVibration();
                }
                else if (Hero.StatusEffects.GetRank(StatusEffectType.Glide) == -1)
                {
                    LogicalStatusEffect glide = LogicalStatusEffect.Glide(DRAGON_GLIDE_SPEED, float.MaxValue);
                    input.SetVibration(0.25f, 0.25f);
                    Hero.StatusEffects.AddEffect(ref glide);
                }
            }
            else
            {
                // Landed or rising: the glide and hold state are dropped but glideControls stays
                // in place, so the button must be released before another fireball or glide.
                // Example: a hero lands while holding and lets go, and that release only restores
                // defaultControls.
                if (Hero.StatusEffects.GetRank(StatusEffectType.Glide) == 0)
                {
                    hasSecondaryCondition = false;
                    Hero.StatusEffects.RemoveEffect(StatusEffectType.Glide);
                }
                if (isHeldAtLeast)
                {
                    input.ResetHeldTime(Button);
                    isHeldAtLeast = false;
                    hasSecondaryCondition = false;
                    isCharged = false;
                }

                if(Hero.IsGrounded && Hero.animationController.animationState != HeroAnimationState.Idle)
                    Hero.animationController.crossFadeToClip(HeroAnimationState.Idle);

                input.EndVibration();
                movement = defaultMovement;
                glideCanceled = true;
            }
        }
        private void glideMovement(GameTime gameTime)
        {
            // This local variable shadows the movement delegate field.
            Vector2 movement = Hero.owningPlayer.Input.MovementVector();
            if (movement != Vector2.Zero)
            {
                if (movement.X < 0 && Hero.Facing != FacingDirection.Left)
                {
                    Hero.Facing = FacingDirection.Left;
                    Hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2); // Face left
                }
                else if (movement.X > 0 && Hero.Facing != FacingDirection.Right)
                {
                    Hero.Facing = FacingDirection.Right;
                    Hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2); // Face right
                }
            }

            // The hero always drifts forward at 1 unit per second or more. Facing right, a stick
            // value of 0.5 gives 5 and a centred stick gives 1; facing left, -0.3 gives -3 and a
            // centred stick gives -1.
            if(Hero.Facing == FacingDirection.Right)
                Hero.velocity.X = MathHelper.Max(DRAGON_GLIDE_SPEED_X * movement.X, 1f);
            else
                Hero.velocity.X = MathHelper.Min(DRAGON_GLIDE_SPEED_X * movement.X, -1f);

        }
        #endregion
    }
}
