/*
 * Runs the jester hat's bomb ability by swapping the hatControls and movement delegates between
 * states. A press that is released before the hold check passes places a bomb at the hero. A held
 * press enters a charge state that aims an arrow. Releasing after THROW_HOLDTIME throws the bomb
 * along that aim; releasing sooner places it. After either, the next release removes the live
 * bomb. The shared fields setBomb, throwDirection and lastAttackTime carry state between these
 * steps, and the cooldown computed in Update gates placing and the in-hand bomb drawing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Utility;
using HeroesOfHat.Users.Input;

namespace HeroesOfHat.Entity.Hats
{
    public sealed class JesterHat : Hat
    {
        /// <summary>
        /// Launch speed, burn damage and burn duration together build the JesterJump effect that
        /// every placed or thrown bomb carries.
        /// </summary>
        private static readonly float JESTER_LAUNCH_SPEED = 24f;
        /// <summary>
        /// Used as the pool lifetime for both placed and thrown bombs.
        /// </summary>
        private static readonly float PLACEBOMB_LIFE_TIME = 3.0f;
        /// <summary>
        /// Measured in Update from lastAttackTime, which both placeBomb and throwBomb stamp.
        /// </summary>
        private static readonly float PLACEBOMB_COOLDOWN = 2.0f;
        /// <summary>
        /// Seconds the button must stay held before a release throws instead of places; also the
        /// length of each charge vibration.
        /// </summary>
        private static readonly float THROW_HOLDTIME = 1.0f;
        /// <summary>
        /// Multiplies the unit aim vector; throwBomb uses it for both the X and Y components.
        /// </summary>
        private static readonly float THROW_SPEED = 24.0f;
        private static readonly float THROW_ATTACK_TIME = 0.25f;
        private static readonly float BURN_DAMAGE = 5f;
        private static readonly float BURN_DURATION = 1f;
        /// <summary>
        /// The live bomb. While it is set and not detonated, defaultControls hands control to
        /// detonationControls. It is cleared by defaultMovement once the bomb has detonated, or by
        /// detonateBomb.
        /// </summary>
        public Bomb setBomb;
        /// <summary>
        /// Recomputed on every Update, then read by placeBomb and DrawOnHero.
        /// </summary>
        private bool canuse = true;
        private double lastAttackTime = 0;
        /// <summary>
        /// Aim in the X/Y plane, with X horizontal and positive Y upward. chargeMovement keeps it
        /// unit length, and Zero means no aim has been built yet.
        /// </summary>
        public Vector2 throwDirection;

        public JesterHat(Model model, Hero hero, ContentManager content)
            : base(model, hero, content)
        {
            throwDirection = Vector2.Zero;
            // The bomb model is drawn in the hero's right hand by DrawOnHero.
            this.Weapon = content.Load<Model>("Models/RedBomb");
        }

        protected override void defaultMovement(GameTime gameTime)
        {
            // Dropping a bomb that blew up by itself lets detonationControls see null and fall
            // back to defaultControls.
            if (setBomb != null && setBomb.IsDetonated)
            {
                hasSecondaryCondition = false;
                setBomb = null;
            }
            Hero.defaultMovement(Hero, gameTime);
        }

        private void chargeMovement(GameTime gameTime)
        {
            // Only horizontal velocity is zeroed, so a grounded hero stands still while charging.
            // Y is kept so gravity and jumps still act.
            if (Hero.IsGrounded)
            {
                Hero.velocity.X = 0;
                Hero.velocity.Z = 0;
            }

            Vector2 movementVector = Hero.owningPlayer.Input.MovementVector();
            if (movementVector != Vector2.Zero)
            {
                // The stick's X sign turns the hero, and the rotation is only rebuilt when the
                // facing actually changes.
                if (movementVector.X < 0)
                {
                    if (Hero.Facing != FacingDirection.Left)
                    {
                        Hero.Facing = FacingDirection.Left;
                        Hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                    }
                }
                else if (movementVector.X > 0)
                {
                    if (Hero.Facing != FacingDirection.Right)
                    {
                        Hero.Facing = FacingDirection.Right;
                        Hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                    }
                }
                movementVector.Normalize();
                throwDirection = movementVector;
                // Downward aims are flattened to a horizontal throw. For example, (0.6, -0.8)
                // becomes (1, 0), and straight down (0, -1) also becomes (1, 0) because X < 0
                // fails.
                if (throwDirection.Y<0)
                {
                    throwDirection.X =  (throwDirection.X < 0) ? -1.0f : 1.0f;
                    throwDirection.Y = 0f;
                }

            }
            else
            {
                // With the stick idle, the aim drifts toward horizontal at 0.25 per second on each
                // axis. At 60 fps, (0, 1) becomes (0.0042, 0.9958) before normalizing. Once Y
                // would go negative, the aim snaps to a pure horizontal unit vector, so a Zero aim
                // snaps on the first frame.
                if (Hero.Facing == FacingDirection.Right)
                {
                    float yTerm = (float)gameTime.ElapsedGameTime.TotalSeconds * 0.25f;
                    throwDirection.X += yTerm;
                    throwDirection.Y -= yTerm;
                    if (throwDirection.Y < 0)
                    {
                        throwDirection = Vector2.UnitX;
                    }
                    else
                    {
                        throwDirection.Normalize();
                    }
                   
                }
                else
                {
                    float yTerm = (float)gameTime.ElapsedGameTime.TotalSeconds * 0.25f;
                    throwDirection.X -= yTerm;
                    throwDirection.Y -= yTerm;
                    
                    if (throwDirection.Y < 0)
                    {
                        throwDirection = -Vector2.UnitX;
                    }
                    else
                    {
                        throwDirection.Normalize();
                    }
                }
                // Forces the X sign to match the facing, so the aim never points behind the hero.
                if (Hero.Facing == FacingDirection.Right)
                {
                    throwDirection.X = Math.Abs(throwDirection.X);
                }
                else
                {
                    throwDirection.X = -Math.Abs(throwDirection.X);
                }
            }
        }

        protected override void defaultControls(GameTime gameTime)
        {
            UserInput input = Hero.owningPlayer.Input;

            // The delegate is swapped and also called in the same frame, so a press while a bomb
            // is live is handled without a one-frame delay.
            if (setBomb != null && !setBomb.IsDetonated)
            {
                hatControls = this.detonationControls;
                hatControls(gameTime);
            }
            else if (isReleased)
            {
                placeBomb(gameTime);
                
                hatControls = this.detonationControls;
            }
            else if (input.IsHeldAtLeast(Button, (float)gameTime.ElapsedGameTime.TotalSeconds))
            {
                isHeldAtLeast = true;
                hatControls = chargedControls;
                movement = chargeMovement;
                Hero.JesterArrow.IsActive = true;
                input.SetVibration(1f, 1f, THROW_HOLDTIME);
                
            }
        }

        public override void ResetHat(bool endVib)
        {
            // Hiding the aim arrow is the only thing this override adds before the base reset.
            Hero.JesterArrow.IsActive = false;
            base.ResetHat(endVib);
        }

        private void chargedControls(GameTime gameTime)
        {
            UserInput input = Hero.owningPlayer.Input;
            if (isReleased)
            {
                if (isHeldAtLeast)
                {
                    input.EndVibration();
                }
                // isCharged is only set once the hold reached THROW_HOLDTIME, so a shorter hold
                // places the bomb at the hero instead of throwing it.
                if (isCharged)
                {
                    throwBomb(gameTime);
                    // Clearing the aim means the next charge starts from Zero, which
                    // chargeMovement snaps to a horizontal throw.
                    throwDirection = Vector2.Zero;
                }
                else
                {
                    placeBomb(gameTime);
                }
                if (isHeldAtLeast)
                {
                    input.ResetHeldTime(Button);
                    isHeldAtLeast = false;
                    isCharged = false;
                }
                // Leaving the charge state undoes everything defaultControls switched on when the
                // charge began.
                Hero.JesterArrow.IsActive = false;
                hatControls = detonationControls;
                movement = defaultMovement;

            }
            else
            {
                // The check keeps the clip from being crossfaded again on every frame of the hold.
                if (Hero.AnimationController.animationState != HeroAnimationState.ThrowingBombStart)
                {
                    Hero.AnimationController.crossFadeToClip(HeroAnimationState.ThrowingBombStart);
                }
                // The hold has reached THROW_HOLDTIME. From now on a release throws, and the
                // vibration is restarted to signal the full charge.
                if (input.IsHeldAtLeast(Button, (float)gameTime.ElapsedGameTime.TotalSeconds, THROW_HOLDTIME))
                {
                    isCharged = true;
                    input.SetVibration(1f, 1f, THROW_HOLDTIME);
                }
            }
        }

        private void detonationControls(GameTime gameTime)
        {
            // A release while a bomb is out removes it and returns to defaultControls.
            if (isReleased)
            {
                detonateBomb(gameTime);
                hatControls = defaultControls;

            }
            else 
            {
                // The bomb has vanished without a release (for example, it exploded on its own),
                // so the state is reverted.
                if (setBomb == null)
                {
                    hasSecondaryCondition = false;
                    hatControls = defaultControls;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Example: after a bomb at 10.0 s, the check at 11.5 s gives 1.5 < 2, so canuse is
            // false and base.Update is skipped. At 12.0 s the difference is 2.0, so canuse becomes
            // true and the base update runs again.
            if (gameTime.TotalGameTime.TotalSeconds - lastAttackTime < PLACEBOMB_COOLDOWN)
            {
                canuse = false;
                return;
            }
            else
            {
                canuse = true;
            }
            base.Update(gameTime);
        }

        public override void DrawOnHero( Matrix viewMatrix,  Matrix projectionMatrix, float scale)
        {
            if (model == null)
            {
                return;
            }
            // The hat mesh is placed on the animated Head bone.
            ModelMesh heroMesh = model.Meshes["DrawMesh"];
            foreach (BasicEffect be in heroMesh.Effects)
            {

                be.EnableDefaultLighting();
                be.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                Matrix boneAbsolute = Hero.AnimationController.animationController.GetBoneAbsoluteTransform("Head");
                // The matrices apply right-to-left in world order: the hat scale, then the bone
                // pose, then the hero's scale, facing rotation, a half turn about Y, and the
                // hero's position.
                be.World = Matrix.CreateScale(scale) * boneAbsolute * 
                           Matrix.CreateScale(HoHConstants.GameConstants.HERO_SCALE) * Matrix.CreateFromQuaternion(Hero.Rotation) 
                           * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(Hero.Position);
                 
                be.View = viewMatrix;
                be.Projection = projectionMatrix;
            }
            heroMesh.Draw();
            
            if (Weapon != null)
            {
                // The in-hand bomb shows when it could be used and no place or throw clip is
                // playing. It always shows during ThrowingBombStart or ThrowingBombHold, even
                // while the cooldown is running.
                if ((canuse && (Hero.AnimationController.animationState != HeroAnimationState.PlacingBomb &&
                Hero.AnimationController.animationState != HeroAnimationState.ThrowingBomb)) 
                || (Hero.AnimationController.animationState == HeroAnimationState.ThrowingBombStart || Hero.AnimationController.animationState == HeroAnimationState.ThrowingBombHold))
                {
                    ModelMesh weaponMesh = Weapon.Meshes["DrawMesh"];
                    foreach (BasicEffect be in weaponMesh.Effects)
                    {

                        be.EnableDefaultLighting();
                        be.Alpha = 1f;
                        // The yellow tint is set on every draw, since the effects are reconfigured
                        // each frame.
                        be.DiffuseColor = Color.Yellow.ToVector3();
                        be.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                        // The bomb uses the same transform chain as the hat, anchored to the
                        // R_Hand bone instead of Head.
                        Matrix boneAbsolute = Hero.AnimationController.animationController.GetBoneAbsoluteTransform("R_Hand");
                        be.World = Matrix.CreateScale(scale) * boneAbsolute * Matrix.CreateScale(HoHConstants.GameConstants.HERO_SCALE) * Matrix.CreateFromQuaternion(Hero.Rotation)
                                   * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(Hero.Position);
                        
                        be.View = viewMatrix;
                        be.Projection = projectionMatrix;
                    }
                    weaponMesh.Draw();
                }
            }


        }

        private void placeBomb(GameTime gameTime)
        {
            // During the cooldown nothing is placed and setBomb is left untouched.
            if (!canuse) return;
            hasSecondaryCondition = true;
            lastAttackTime = gameTime.TotalGameTime.TotalSeconds;
            Vector3 heroFacing = (Hero.Facing == FacingDirection.Left) ? new Vector3(-1f, 0f, 0f) : new Vector3(1f, 0f, 0f);
            // (0,1,0,0) is a half turn about Y, and (0,0,0,1) is the identity, so the bomb model
            // faces the same way as the hero.
            Quaternion rot = (Hero.Facing == FacingDirection.Left) ? new Quaternion(0f, 1f, 0f, 0f) : new Quaternion(0f, 0f, 0f, 1f);
            Bomb bomb = (Bomb)Hero.WorldManager.JesterJumpBombPool.Acquire(Hero.Position, rot, Vector3.One, Hero, heroFacing, PLACEBOMB_LIFE_TIME, gameTime);
            // The bomb inherits the hero's in-plane motion, and Z is dropped so it stays on the
            // play plane.
            Vector3 newVelocity = new Vector3(Hero.velocity.X, Hero.velocity.Y, 0f);
            LogicalStatusEffect statusEffect = LogicalStatusEffect.JesterJump(JESTER_LAUNCH_SPEED, BURN_DAMAGE, BURN_DURATION);
            bomb.SetValues(0f, 2.5f, newVelocity, new LogicalStatusEffect[] { statusEffect });
            bomb.ExplodeOnContact = false;
            Hero.owningPlayer.Input.PlayPulse(0.75f, 0.75f, 0.2f);
            Hero.WorldManager.AddEntity(bomb);
            Hero.AnimationController.crossFadeToClip(HeroAnimationState.PlacingBomb);
            // setBomb is assigned last, after the bomb is fully configured and added to the world.
            setBomb = bomb;
        }

        private void throwBomb(GameTime gameTime)
        {
            hasSecondaryCondition = true;
            // Marks the hero as attacking for THROW_ATTACK_TIME and adds a Dash effect of the same
            // length while the throw plays.
            Hero.State = CharacterExclusiveState.Attacking;
            lastAttackTime = gameTime.TotalGameTime.TotalSeconds;
            hatAttackTime = THROW_ATTACK_TIME;
            LogicalStatusEffect dash = LogicalStatusEffect.Dash(0f, THROW_ATTACK_TIME);
            Hero.StatusEffects.AddEffect(ref dash);
            Vector3 heroFacing = (Hero.Facing == FacingDirection.Left) ? new Vector3(-1f, 0f, 0f) : new Vector3(1f, 0f, 0f);
            // A throw with no aim goes straight ahead along the facing.
            if (throwDirection == Vector2.Zero)
            {
                throwDirection = new Vector2(heroFacing.X, 0f);
            } 
            Quaternion rot = (Hero.Facing == FacingDirection.Left) ? new Quaternion(0f, 1f, 0f, 0f) : new Quaternion(0f, 0f, 0f, 1f);
            // Example: an aim of (0.6, 0.8) gives a velocity of (14.4, 19.2, 0).
            Vector3 newSpeed = new Vector3(throwDirection.X * THROW_SPEED, throwDirection.Y * THROW_SPEED, 0f);
            Bomb bomb = (Bomb)Hero.WorldManager.JesterJumpBombPool.Acquire(Hero.Position, rot, Vector3.One, Hero, heroFacing, PLACEBOMB_LIFE_TIME, gameTime);
            LogicalStatusEffect jStatusEffect = LogicalStatusEffect.JesterJump(JESTER_LAUNCH_SPEED, BURN_DAMAGE, BURN_DURATION);
            bomb.SetValues(0f, 2.5f, newSpeed, new LogicalStatusEffect[] { jStatusEffect });
            bomb.ExplodeOnContact = false;
            Hero.WorldManager.AddEntity(bomb);
            setBomb = bomb;
            Hero.AnimationController.crossFadeToClip(HeroAnimationState.ThrowingBomb);

        }

        private void detonateBomb(GameTime gameTime)
        {
            if (setBomb != null)
            {
                
                hasSecondaryCondition = false;
                // The bomb already exploded by itself, so there is nothing to remove.
                if (setBomb.IsDetonated)
                {
                    //if exploded by themselves
                    setBomb = null;
                    return;
                }


                // This stamps the hero's lastAttackTime, not the hat's, so a detonation does not
                // restart the hat's placement cooldown.
                Hero.lastAttackTime = gameTime.TotalGameTime.TotalSeconds;
                Hero.owningPlayer.Input.PlayPulse(0.75f, 0.75f, 0.2f);

                setBomb.RemoveProjectile();
                setBomb = null;
            }
        }

    }
}
