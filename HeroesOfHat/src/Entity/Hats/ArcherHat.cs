/*
 * Implements the archer hat's attack as a tap-or-hold state machine by swapping the hatControls
 * and movement delegates. A press past the cooldown that is still held switches input to
 * chargedControls and movement to chargeMovement. Releasing before the hold threshold fires a
 * normal arrow with a short backdash; releasing after it fires a platform arrow, and only one
 * platform is kept in activePlatform at a time. Both release paths restore defaultControls and
 * defaultMovement. Drawing attaches the hat mesh to the hero's head bone and the bow to its left
 * hand bone.
 */
using System;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.StatusEffects;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.VisualEffects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Entity.Hats
{
    public sealed class ArcherHat : Hat
    {
        /// <summary>
        /// Size of the dash applied against the facing direction while an arrow is shot; shootArrow
        /// picks the sign.
        /// </summary>
        public static readonly float ARCHER_BACKDASH_SPEED = 1f;
        /// <summary>
        /// Seconds that must pass after lastAttackTime before defaultControls reacts to input at
        /// all.
        /// </summary>
        private static readonly float ARCHER_COOLDOWN = .4f;
        private static readonly float ARROW_ATTACK_TIME = .25f;
        private static readonly float ARROW_SPEED = 24f;
        private static readonly float ARROW_DAMAGE = 5;
        private static readonly float PLATFORM_ATTACK_TIME = .2f;
        private static readonly float PLATFORM_HOLD_TIME = 1.5f;
        private static readonly float PLATFORM_SPEED = 4.5f;
        /// <summary>
        /// Movement speed while charging is 35% of the normal ground speed.
        /// </summary>
        private static readonly float CHARGE_SPEED = GameConstants.HERO_GROUNDSPEED * .35f;

        /// <summary>
        /// Most recent platform arrow, or null. A dead one is dropped by the movement methods, and
        /// a live one is removed when a new platform is shot.
        /// </summary>
        public PlatformArrow activePlatform;

        public ArcherHat(Model model, Hero hero, ContentManager content)
            : base(model, hero, content)
        {
            // The hat starts in its uncharged input state; only defaultControls installs
            // chargedControls.
            this.hatControls = new Controls(this.defaultControls);
            this.Weapon = content.Load<Model>("Models/ArcherBow");
        }

        protected override void defaultMovement(GameTime gameTime)
        {
            if (this.activePlatform != null && this.activePlatform.IsDead)
            {
                this.activePlatform = null;
            }
            base.defaultMovement(gameTime);
        }

        private void chargeMovement(GameTime gameTime)
        {
            // Once the button is no longer held, movement goes back to defaultMovement and that
            // method runs at once, so the hero still moves this frame.
            if (!this.isHeld)
            {
                this.movement = new Controls(this.defaultMovement);
                this.movement.Invoke(gameTime);
                return;
            }
            if (this.activePlatform != null && this.activePlatform.IsDead)
            {
                this.activePlatform = null;
            }

            Vector2 movementVec = this.Hero.owningPlayer.Input.MovementVector.Invoke();
            if (movementVec != Vector2.Zero)
            {
                #region Rotation and Facing
                // rotate
                if (movementVec.X < 0 && this.Hero.Facing != FacingDirection.Left)
                {
                    // Facing left turns the hero +90° about the up axis and facing right turns it
                    // −90°; the rotation changes only when facing flips.
                    this.Hero.Facing = FacingDirection.Left;
                    this.Hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                }
                else if (movementVec.X > 0 && this.Hero.Facing != FacingDirection.Right)
                {
                    this.Hero.Facing = FacingDirection.Right;
                    this.Hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                }
                #endregion

                if (this.Hero.IsGrounded)
                {
                    this.Hero.velocity.X = movementVec.X * CHARGE_SPEED;
                    // Pushing the stick up gives a negative Z velocity.
                    this.Hero.velocity.Z = -movementVec.Y * CHARGE_SPEED;
                }
                else
                    // in air so you don't loose velocity
                {
                    // In the air only X is set and Z keeps its value. Above CHARGE_SPEED the speed
                    // shrinks by 25% per frame but never below CHARGE_SPEED: with full stick, |X|
                    // = 2×CHARGE_SPEED becomes 1.5×, while 1.2× would become 0.9× and is raised to
                    // CHARGE_SPEED.
                    float originalXVel = Math.Abs(this.Hero.velocity.X);
                    if (originalXVel > CHARGE_SPEED) // having high initial velocity when making a mid-air movement
                    {
                        float tempXVel = Math.Max(originalXVel * 0.75f, CHARGE_SPEED);
                        this.Hero.velocity.X = movementVec.X * tempXVel;
                    }
                    else
                    {
                        this.Hero.velocity.X = movementVec.X * CHARGE_SPEED;
                    }
                }
            }
            else
            {
                // With no stick input the hero stops on X and Z at once, in the air as well as on
                // the ground.
                this.Hero.velocity.X = 0;
                this.Hero.velocity.Z = 0;
            }
        }

        /// <summary>
        /// When the hat has no model nothing is drawn, bow included; only the mesh named "DrawMesh"
        /// is drawn from the hat.
        /// </summary>
        public override void DrawOnHero(Matrix viewMatrix, Matrix projectionMatrix, float scale)
        {
            if (this.model == null) return;
            ModelMesh mesh = this.model.Meshes["DrawMesh"];
            foreach (BasicEffect effect in mesh.Effects)
            {
                // Set the effect parameters
                effect.EnableDefaultLighting();
                effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);

                Matrix headTransform = Hero.AnimationController.animationController.GetBoneAbsoluteTransform("Head");
                // Order: the hat's own scale, then the Head bone's absolute pose from the hero's
                // animation, then the hero's scale, rotation, 180° Y flip and position, so the hat
                // follows the head through every animation.
                effect.World = Matrix.CreateScale(scale)
                    * headTransform
                    * Matrix.CreateScale(GameConstants.HERO_SCALE)
                    * Matrix.CreateFromQuaternion(this.Hero.Rotation)
                    * Matrix.CreateRotationY(MathHelper.Pi)
                    * Matrix.CreateTranslation(this.Hero.Position);
                effect.View = viewMatrix;
                effect.Projection = projectionMatrix;
            }
            // Draw the mesh
            mesh.Draw();

            // weapon!
            if (this.Weapon != null)
            {
                // The bow draws the first mesh of its model with the same chain, using the L_Hand
                // bone in place of Head.
                ModelMesh weaponMesh = this.Weapon.Meshes[0];
                foreach (BasicEffect effect in weaponMesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);

                    Matrix weaponTransform = Hero.AnimationController.animationController.GetBoneAbsoluteTransform("L_Hand");
                    effect.World = Matrix.CreateScale(scale)
                        * weaponTransform
                        * Matrix.CreateScale(GameConstants.HERO_SCALE)
                        * Matrix.CreateFromQuaternion(this.Hero.Rotation)
                        * Matrix.CreateRotationY(MathHelper.Pi)
                        * Matrix.CreateTranslation(this.Hero.Position);
                    effect.View = viewMatrix;
                    effect.Projection = projectionMatrix;
                }
                weaponMesh.Draw();
            }
        }

        protected override void defaultControls(GameTime gameTime)
        {
            // Nothing happens inside the cooldown, a release included, e.g. lastAttackTime 10.0
            // blocks input until 10.4 s.
            if (gameTime.TotalGameTime.TotalSeconds - this.Hero.lastAttackTime < ARCHER_COOLDOWN) return;

            Users.Input.UserInput input = this.Hero.owningPlayer.Input;
            if (this.isReleased)
            {
                this.shootArrow(gameTime);
                return;
            }
            // Being held for one frame's elapsed time is enough to start charging: input and
            // movement switch to the charged versions, vibration starts and the start-platform
            // clip plays.
            if (input.IsHeldAtLeast(this.Button, (float)gameTime.ElapsedGameTime.TotalSeconds) == true)
            {
                this.isHeldAtLeast = true;
                this.hatControls = new Controls(this.chargedControls);
                this.movement = new Controls(this.chargeMovement);

                // ------ Start of vibration code
                input.SetVibration(1f, 1f, PLATFORM_HOLD_TIME);
                // ------ End of vibration code

                // ---------- start of animation code
                this.Hero.AnimationController.crossFadeToClip(HeroAnimationState.ArcherStartPlatform);
                // ---------- end of animation code

            }
        }

        private void chargedControls(GameTime gameTime)
        {
            Users.Input.UserInput input = this.Hero.owningPlayer.Input;
            if (this.isReleased)
            {
                if (this.isHeldAtLeast)
                {
                    // ------ Start of vibration code
                    input.EndVibration();
                    // ------ End of vibration code
                }

                // isCharged is set only after the long hold, so an earlier release from the
                // charged state still fires a normal arrow.
                if (this.isCharged)
                {
                    this.shootPlatform(gameTime);
                }
                else
                {
                    this.shootArrow(gameTime);
                }

                // The flags are cleared so the next press starts uncharged.
                if (this.isHeldAtLeast)
                {
                    input.ResetHeldTime(this.Button); // reset time to allow rechecks of 1500 miliseconds
                    this.isHeldAtLeast = false;
                    this.isCharged = false;
                }
                // reset default values
                this.hatControls = new Controls(this.defaultControls);
                // Restoring both delegates ends the charge; chargeMovement also restores movement
                // itself if it sees the release first.
                this.movement = new Controls(this.defaultMovement);
                return;
            }
            else
            {
                bool moving = false;

                // The walk or stand charge clip is chosen every frame but crossfaded only when it
                // differs from the current state, so it is not restarted each frame.
                if (input.MovementVector() != Vector2.Zero)
                {
                    // PLAY MOVING ANIMATION
                    if (this.Hero.AnimationController.animationState != HeroAnimationState.ArcherChargedWalk)
                    {
                        this.Hero.AnimationController.crossFadeToClip(HeroAnimationState.ArcherChargedWalk);
                    }
                    moving = true;
                }
                else
                {
                    if (this.Hero.AnimationController.animationState != HeroAnimationState.ArcherStartPlatform)
                    {
                        this.Hero.AnimationController.crossFadeToClip(HeroAnimationState.ArcherStartPlatform);
                    }
                }

                // Once IsHeldAtLeast passes with PLATFORM_HOLD_TIME as the threshold, isCharged is
                // set; the hold clip is used only when standing still, so walking keeps the walk
                // clip.
                if (input.IsHeldAtLeast(this.Button, (float)gameTime.ElapsedGameTime.TotalSeconds, PLATFORM_HOLD_TIME))
                {
                    //Animation
                    if (!moving)
                    {
                        this.Hero.AnimationController.crossFadeToClip(HeroAnimationState.ArcherHoldPlatform);
                    }
                    this.isCharged = true;
                    // ------ Start of vibration code
                    input.SetVibration(1f, 1f, PLATFORM_HOLD_TIME);
                    // ------ End of vibration code
                }
            }
        }

        private void shootArrow(GameTime gameTime)
        {
            // Facing right gives a negative dash and facing left a positive one, so the hero
            // slides backwards for ARROW_ATTACK_TIME while shooting.
            float backdash = this.Hero.Facing == FacingDirection.Right ? -ARCHER_BACKDASH_SPEED : ARCHER_BACKDASH_SPEED;
            LogicalStatusEffect dash = LogicalStatusEffect.Dash(backdash, ARROW_ATTACK_TIME);
            this.Hero.StatusEffects.AddEffect(ref dash);

            this.Hero.State = CharacterExclusiveState.Attacking;
            // Recording the time here starts the cooldown that defaultControls checks.
            this.Hero.lastAttackTime = gameTime.TotalGameTime.TotalSeconds;
            this.hatAttackTime = ARROW_ATTACK_TIME;

            // ---------------------- start of animation code
            this.Hero.AnimationController.crossFadeToClip(HeroAnimationState.ArcherShot);
            // ---------------------- end of animation code
            // make projectile
            Vector3 facingVector = (this.Hero.Facing == FacingDirection.Left ? new Vector3(-1f, 0f, 0f) : new Vector3(1f, 0f, 0f));
            // Facing left uses (0,1,0,0), a 180° turn about Y, and facing right uses the identity,
            // matching the ±X facing vector.
            Quaternion quaternion = this.Hero.Facing == FacingDirection.Left ? new Quaternion(0f, 1f, 0f, 0f) : new Quaternion(0f, 0f, 0f, 1f);
            Vector3 scale = this.Hero.Scale * 5f; // scale
            Arrow arrow = (Arrow)this.Hero.WorldManager.ArrowPool.Acquire(this.Hero.Position, quaternion, scale, this.Hero,
                                                                      facingVector, Arrow.ARROW_LIFETIME, gameTime);
            // Velocity is ARROW_SPEED along facing, e.g. (−24, 0, 0) when facing left; the pooled
            // arrow is set up before it is added to the world.
            arrow.SetValues(ARROW_DAMAGE, ARROW_SPEED * facingVector);
            this.Hero.WorldManager.AddEntity(arrow);
            this.Hero.owningPlayer.Input.PlayPulse(0.75f, 0.75f, 0.20f);
            // Play Sound
            AudioManager.PlayHeroArrowSound();
        }

        private void shootPlatform(GameTime gameTime)
        {
            this.Hero.State = CharacterExclusiveState.Attacking;
            this.Hero.lastAttackTime = gameTime.TotalGameTime.TotalSeconds;
            this.hatAttackTime = PLATFORM_ATTACK_TIME;

            // There is no backdash here. A live platform is removed with a smoke effect before the
            // new one is made, and the hero's grounded flag is cleared at the same moment.
            if (this.activePlatform != null && !this.activePlatform.IsDead)
            {
                this.Hero.WorldManager.level.visualEffectModule.AddEffect(VisualEffectType.SmokeEffect, this.activePlatform.Position);
                this.activePlatform.RemoveProjectile();
                this.activePlatform = null;
                this.Hero.IsGrounded = false;
            }

            Vector3 facingVector = (this.Hero.Facing == FacingDirection.Left ? new Vector3(-1f, 0f, 0f) : new Vector3(1f, 0f, 0f));
            Quaternion quaternion = this.Hero.Facing == FacingDirection.Left ? new Quaternion(0f, 1f, 0f, 0f) : new Quaternion(0f, 0f, 0f, 1f);
            PlatformArrow platform = (PlatformArrow)this.Hero.WorldManager.PlatformArrowPool.Acquire(this.Hero.Position, quaternion, Vector3.One, this.Hero,
                                                                      facingVector, Arrow.ARROW_LIFETIME, gameTime);
            // A platform moves at 4.5 units along facing instead of an arrow's 24, uses unit scale
            // instead of the arrow's 5× hero scale, and deals the same ARROW_DAMAGE.
            platform.SetValues(ARROW_DAMAGE, facingVector * PLATFORM_SPEED);
            this.activePlatform = platform;
            this.Hero.WorldManager.AddEntity(platform);

            // Play Sound
            AudioManager.PlayPlatformArrowSound();

            // -------------------- start of animation code
            this.Hero.AnimationController.crossFadeToClip(HeroAnimationState.ArcherShootPlatform);
            // -------------------- end of animation code
        }
    }
}
