/*
 * Runs a player-controlled character whose behavior each frame comes from three linked lists of
 * handler delegates, one each for movement, interaction and control, and HandleInput calls only
 * the last node of each list. The first node holds the base behavior: either the default methods
 * here or the active hat's handlers, which the hat buttons swap in by overwriting that node, while
 * ResetAllHandlers cuts each list back to that one node. HandleInput first blocks heroes that are
 * stunned, dead or playing an animation, then handles the pet recall and the slap before it calls
 * the handlers. Update checks for death and updates the hat and billboards, and Draw advances the
 * animation and draws the model, hat and billboards. The State setter hides the billboards on
 * death and resets the hat on death or stun.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Hats;
using HeroesOfHat.Users;
using Microsoft.Xna.Framework.Input;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.VisualEffects;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.UI;
using HeroesOfHat.UI.Billboarding;
using XNAnimation;
using HeroesOfHat.Audio;
using HeroesOfHat.Entity.Platforms;

namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    /// Distinguished character controlled by a player.
    /// </summary>
    public sealed class Hero : Character
    {
        /// <summary>
        /// Seconds after lastAttackTime during which the hero stays Attacking; defaultInteraction
        /// blocks jumping until this time has passed, then sets the hero back to Ready and Idle.
        /// </summary>
        public static readonly float SLAP_ATTACK_TIME = 0.5f;
        public static readonly float SLAP_STUN_TIME = 1.5f;

        public UIExpressionModule ExpressionModule;
        public HeroBillboard InfoBillboard;
        public HeroEffectBillboard EffectBillboard;
        public JesterArrowBillboard JesterArrow;
        public Player owningPlayer;
        public HeroAnimationController animationController;
        public int Lives;
        /// <summary>
        /// Three hat slots, chosen with the Hat1, Hat2 and Hat3 buttons in that order; pressing the
        /// button for a null slot does nothing.
        /// </summary>
        public Hat[] hatCollection;
        /// <summary>
        /// Null while the default handlers are in use; otherwise this hat's three handlers sit in
        /// the first node of each handler list.
        /// </summary>
        public Hat activeHat;
        public Color Color { get; set; }
        /// <summary>
        /// Total game seconds at which the current slap began, compared against SLAP_ATTACK_TIME.
        /// </summary>
        public double lastAttackTime;
        /// <summary>
        /// Horizontal speed kept while airborne; defaultMovement shrinks it by 4% on each call and
        /// adds it to the stick speed only while it is larger than that speed.
        /// </summary>
        public float BounceVelocityX;
        /// <summary>
        /// Set when a jump starts and cleared once vertical speed drops to half the jump speed or
        /// the button is released, so a short press gives a lower jump.
        /// </summary>
        public bool JumpFlag;
        /// <summary>
        /// Only the Last node of each list is called per frame, so a node added after the base one
        /// takes over until it is removed; hat changes only ever rewrite the First node.
        /// </summary>
        public LinkedList<HeroInputDelegate> MovementHandler = new LinkedList<HeroInputDelegate>();
        public LinkedList<HeroInputDelegate> ControlHandler = new LinkedList<HeroInputDelegate>();
        public LinkedList<HeroInputDelegate> InteractionHandler = new LinkedList<HeroInputDelegate>();

        public delegate void HeroInputDelegate(Hero hero, GameTime gameTime);

        /// <summary>
        /// Starting at -1 lets the first recall pass the 0.25 second cooldown even at game time 0,
        /// since 0 - (-1) = 1.
        /// </summary>
        public double lastRecallTime = -1;

        public Hero(SkinnedModel model, Vector3 position, Player owningPlayer, WorldManager engine, Color heroColor, ContentManager content) :
            base(model, position, Quaternion.Identity, new Vector3(1.3f, 2f, 1.3f), engine)
    {
            this.owningPlayer = owningPlayer;
            Color = heroColor;
            this.Health = GameConstants.HERO_STARTING_HEALTH;
            this.Lives = GameConstants.HERO_CHECKPOINT_LIVES;


            activeHat = null;
            physicsGroup = PhysicsGroup.Free;
            IsGrounded = false;

            hatCollection = new Hat[3];
            animationController = new HeroAnimationController(this, model, content);

            for (int i = 0; i < 3; i++)
            {
                animationController.crossFadeToClip(HeroAnimationState.Idle);
            }

            // Each list starts with a single default node, so First and Last are the same node
            // until something is appended.
            MovementHandler.AddLast(defaultMovement);
            InteractionHandler.AddLast(defaultInteraction);
            ControlHandler.AddLast(defaultControl);
            // Facing left goes with a quarter turn about the up axis; defaultMovement uses the
            // same pair for left and the negative angle for right.
            Facing = FacingDirection.Left;
            Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);

            ExpressionModule = new UIExpressionModule(GoblinExpression.Excitement);

            // The billboards take the level's graphics device and content, so they are only built
            // when a world manager exists.
            if (WorldManager != null)
            {
                InfoBillboard = new HeroBillboard(this, WorldManager.level.SceneManager.GraphicsDevice, WorldManager.level.Content);
                EffectBillboard = new HeroEffectBillboard(this);
                JesterArrow = new JesterArrowBillboard(this);
            }
        }

        /// <summary>
        /// Turns the hero toward the stick's horizontal direction, sets velocity X and Z from the
        /// stick and switches between the Run and Idle clips; nothing happens during the victory
        /// dance, and a zero stick leaves velocity untouched.
        /// </summary>
        public void defaultMovement(Hero hero, GameTime gameTime)
        {
            //movement

            Vector2 leftStick = owningPlayer.Input.MovementVector();   //leftstick = Direction

            if (animationController.animationState != HeroAnimationState.VictoryDance)
            {
                if (leftStick != Vector2.Zero)
                {
                    // Facing changes only on a nonzero X, so purely vertical stick input keeps the
                    // previous facing and rotation.
                    if (leftStick.X < 0)
                    {
                        if (Facing != FacingDirection.Left)
                        {
                            this.Facing = FacingDirection.Left;
                            Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                        }
                    }
                    else if (leftStick.X > 0)
                    {
                        if (Facing != FacingDirection.Right)
                        {
                            this.Facing = FacingDirection.Right;
                            Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                        }
                    }
                    if (IsGrounded)
                    {
                        velocity.X = ((leftStick.X) * GameConstants.HERO_GROUNDSPEED); //axis to the right
                    }
                    else
                    {
                        // Air control compares magnitudes: with a bounce of 10 and a stick speed
                        // of 4, velocity.X becomes 14, and once the decaying bounce falls below 4,
                        // only the stick's 4 is used.
                        BounceVelocityX *= 0.96f;       // 4% Reibung

                        if (Math.Abs(leftStick.X * GameConstants.HERO_GROUNDSPEED) < Math.Abs(BounceVelocityX))
                            velocity.X = BounceVelocityX + leftStick.X * GameConstants.HERO_GROUNDSPEED;
                        else
                            velocity.X = ((leftStick.X) * GameConstants.HERO_GROUNDSPEED);
                    }

                    // Pushing the stick up (positive Y) gives a negative Z velocity.
                    velocity.Z = (-leftStick.Y) * GameConstants.HERO_GROUNDSPEED; //axis up

                    if (IsGrounded)
                    {
                        if (animationController.animationState != HeroAnimationState.Run)  //avoid flickering
                        {
                            animationController.crossFadeToClip(HeroAnimationState.Run);
                        }
                    }
                    // Playback speed is 0.19 per unit of horizontal speed, capped at 1.8: a
                    // velocity.X of 5 gives 0.95, and 10 gives 1.9, which is clamped to 1.8;
                    // motion along Z does not count.
                    if (animationController.animationState == HeroAnimationState.Run)
                    {
                        float addConstant = .19f;
                        float a = System.Math.Abs(velocity.X) * addConstant;
                        float max = 1.8f;
                        if (a > max)
                            a = max;
                        animationController.animationController.Speed = a;
                    }

                }
                else
                {
                    // Only a grounded, running hero drops to Idle; in the air the current clip
                    // keeps playing, and velocity is not reset here.
                    if (IsGrounded && animationController.animationState == HeroAnimationState.Run)
                    {
                        animationController.crossFadeToClip(HeroAnimationState.Idle);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the hero in the slap for SLAP_ATTACK_TIME, then handles starting a jump and
        /// cutting it short when the button is released early.
        /// </summary>
        public void defaultInteraction(Hero hero, GameTime gameTime)
        {
            if (State == CharacterExclusiveState.Attacking)
            {
                // Before the slap time has passed, the early return blocks jumping for the rest of
                // the slap.
                if (gameTime.TotalGameTime.TotalSeconds - lastAttackTime > SLAP_ATTACK_TIME)
                {
                    State = CharacterExclusiveState.Ready;
                    this.AnimationController.crossFadeToClip(HeroAnimationState.Idle);
                }
                else
                {
                    return;
                }
            }

            //handles jump
            if (IsGrounded)
            {
                // Starting a jump returns right away, so the release check below first runs on the
                // next call.
                if (owningPlayer.Input.IsPressed(owningPlayer.Input.Layout.Jump))
                {
                    JumpFlag = true;
                    velocity.Y = (GameConstants.HERO_JUMPSPEED);
                    IsGrounded = (false);
                    animationController.crossFadeToClip(HeroAnimationState.Jump);
                    return;
                }
            }
            if (JumpFlag)
            {
                // Keep jumping until jump is reached
                if (velocity.Y <= GameConstants.HERO_JUMPSPEED * 0.5f)
                {
                    JumpFlag = false;
                }
                else if (owningPlayer.Input.IsReleased(owningPlayer.Input.Layout.Jump) && velocity.Y > GameConstants.HERO_JUMPSPEED * 0.5f)
                {
                    JumpFlag = false;
                    velocity.Y = GameConstants.HERO_JUMPSPEED * 0.5f;
                }
            }
        }

        /// <summary>
        /// Only a Ready hero can change hats; Hat1 takes priority over Hat2, and Hat2 over Hat3,
        /// when several are pressed in the same frame, and choosing an empty slot or the hat
        /// already worn does nothing.
        /// </summary>
        public void defaultControl(Hero hero, GameTime gameTime)
        {
            if (State != CharacterExclusiveState.Ready) return;
            //hat change
            if (owningPlayer.Input.IsPressed(owningPlayer.Input.Layout.Hat1))    //first hat is selected
            {
                if (hatCollection[0] == null) return;
                if (hatCollection[0] != activeHat)
                {
                    // The old hat is reset before the swap, and the new hat's control handler runs
                    // at once, in the same frame.
                    if (activeHat != null) activeHat.ResetHat(true);
                    activeHat = hatCollection[0];
                    // Only the First node is replaced, so if another handler has been appended,
                    // that node keeps running instead of the hat's until it is removed.
                    this.MovementHandler.First.Value = activeHat.heroMovementHandler;
                    this.InteractionHandler.First.Value = activeHat.heroInteractionHandler;
                    this.ControlHandler.First.Value = activeHat.heroControlHandler;
                    activeHat.heroControlHandler(this, gameTime);
                }
            }
            else if (owningPlayer.Input.IsPressed(owningPlayer.Input.Layout.Hat2))
            {
                if (hatCollection[1] == null) return;
                if (hatCollection[1] != activeHat)
                {
                    if (activeHat != null) activeHat.ResetHat(true);
                    activeHat = hatCollection[1];
                    this.MovementHandler.First.Value = activeHat.heroMovementHandler;
                    this.InteractionHandler.First.Value = activeHat.heroInteractionHandler;
                    this.ControlHandler.First.Value = activeHat.heroControlHandler;
                    activeHat.heroControlHandler(this, gameTime);
                }
            }
            else if (owningPlayer.Input.IsPressed(owningPlayer.Input.Layout.Hat3))
            {
                if (hatCollection[2] == null) return;
                if (hatCollection[2] != activeHat)
                {
                    if (activeHat != null) activeHat.ResetHat(true);
                    activeHat = hatCollection[2];
                    this.MovementHandler.First.Value = activeHat.heroMovementHandler;
                    this.InteractionHandler.First.Value = activeHat.heroInteractionHandler;
                    this.ControlHandler.First.Value = activeHat.heroControlHandler;
                    activeHat.heroControlHandler(this, gameTime);
                }
            }
        }

        /// <summary>
        /// Updates the Hero.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // The base update runs before the death check, so health changes it makes are seen
            // this frame.
            base.Update(gameTime);

            // Check if dead
            if (Health <= 0 && State != CharacterExclusiveState.Dead)
            {
                // The State != Dead guard makes this run only once; setting Dead through the
                // overridden setter also hides the billboards and resets the hat.
                ShowDamageEffect = false;
                State = CharacterExclusiveState.Dead;
                IsDead = true;
                animationController.crossFadeToClip(HeroAnimationState.Die);
            }

            if (activeHat != null) activeHat.Update(gameTime);

            InfoBillboard.Update(gameTime);
            EffectBillboard.Update(gameTime);

            JesterArrow.Update(gameTime);
        }

        /// <summary>
        /// Handles user/AI input.
        /// </summary>
        /// <param name="gameTime"></param>
        public void HandleInput(GameTime gameTime)
        {
            // The expression updates even when the checks below block all other input.
            ExpressionModule.UpdateExpression(this, gameTime);

            // Stunned, dead or animating heroes get no input, and a dead hero is forced into the
            // Die clip unless it is doing the victory dance.
            if (State == CharacterExclusiveState.Stunned || State == CharacterExclusiveState.Dead || State == CharacterExclusiveState.PlayingAnimation)
            {
                if (this.AnimationController.animationState != HeroAnimationState.VictoryDance
                    && this.State == CharacterExclusiveState.Dead && this.AnimationController.animationState != HeroAnimationState.Die)
                    this.AnimationController.crossFadeToClip(HeroAnimationState.Die);
                return;
            }
            // Releasing the left shoulder, at most once per 0.25 seconds, pulls every other hero
            // that is neither dead nor stunned to this hero's position, with a sound, smoke and a
            // raised-arms pose; a press within the cooldown falls through to the slap and the
            // handlers.
            if (owningPlayer.Input.IsReleased(Buttons.LeftShoulder)) // recall all pets
            {
                if (gameTime.TotalGameTime.TotalSeconds - lastRecallTime >= 0.25f)
                {
                    AudioManager.PlayAppearSound();
                    WorldManager.level.visualEffectModule.AddEffect(VisualEffectType.SmokeEffect, new Vector3(this.Position.X, this.Position.Y + 2, this.Position.Z + 0.8f));
                    this.AnimationController.crossFadeToClip(HeroAnimationState.RaiseArms);
                    lastRecallTime = gameTime.TotalGameTime.TotalSeconds;
                    foreach (Hero hero in WorldManager.level.Heroes)
                    {
                        if (hero.State != CharacterExclusiveState.Dead && hero.State != CharacterExclusiveState.Stunned && hero != this)
                        {
                            // A last movement node whose delegate is bound to a Trigger instance
                            // is removed first, so that hero's earlier movement handler runs again
                            // after the move.
                            if (hero.MovementHandler.Last.Value.Target is Entity.Triggers.Trigger)
                                hero.MovementHandler.RemoveLast();
                            this.WorldManager.moveEntity(hero, Position);
                        }
                    }
                    // The recall ends this frame's input handling, skipping the slap and the
                    // handlers.
                    return;
                }

            }
            // Apply SLAP!
            if (owningPlayer.Input.IsReleased(Buttons.RightShoulder) && State != CharacterExclusiveState.Attacking)
            {
                State = CharacterExclusiveState.Attacking;
                lastAttackTime = gameTime.TotalGameTime.TotalSeconds;
                Vector3 offPos = (Facing == FacingDirection.Left) ? Vector3.Left * 0.5f : Vector3.Right * 0.5f;
                var attack = (MeleeAttack)WorldManager.MeleeAttackPool.Acquire(Position + offPos, Quaternion.Identity, Vector3.One, this, offPos, 0.1f, gameTime);
                WorldManager.AddEntity(attack);
                owningPlayer.Input.PlayPulse(0.75f, 0.75f, 0.1f);
                AudioManager.PlaySwooshSound();
                AnimationController.crossFadeToClip(HeroAnimationState.Slap);
            }

            // The order is movement, interaction, control, and only each list's last node runs; a
            // hat swap made by the control handler takes effect for movement and interaction on
            // the next frame.
            MovementHandler.Last.Value(this, gameTime);
            InteractionHandler.Last.Value(this, gameTime);
            ControlHandler.Last.Value(this, gameTime);
        }
        public Player OwningPlayer { get { return owningPlayer; } }
        public HeroAnimationController AnimationController { get { return animationController; } }
        /// <summary>
        /// Draws the Hero.
        /// </summary>
        /// <param name="viewMatrix"></param>
        /// <param name="projectionMatrix"></param>
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // The animation is advanced here in Draw rather than in Update, so it moves forward
            // once per drawn frame.
            animationController.Update(gameTime);
            this.animationController.Draw(viewMatrix, projectionMatrix, 0);

            if (activeHat != null)
            {
                activeHat.DrawOnHero(viewMatrix, projectionMatrix, 1);
            }
            // The billboards are drawn after the model and hat with the default depth-stencil
            // state, whatever state the earlier draws left on the device.
            WorldManager.level.SceneManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            InfoBillboard.Draw(ref viewMatrix, ref projectionMatrix, gameTime);
            EffectBillboard.Draw(ref viewMatrix, ref projectionMatrix, gameTime);
            JesterArrow.Draw(ref viewMatrix, ref projectionMatrix, gameTime);
        }

        /// <summary>
        /// Only a flying ramming enemy is handled: its collision handler is called from the hero's
        /// side unless it has already flagged a hit on a hero, and other entities are ignored here
        /// without a base call.
        /// </summary>
        public override void OnCollide(WorldEntity other, GameTime gameTime)
    {
            FlyingRammingEnemy fre;
        fre = other as FlyingRammingEnemy;
            if (fre != null && fre.collisionWithHeroDetected == false)
                fre.OnCollide(this, gameTime);
        }

        public override void ApplyDamage(float damage)
        {
            // In hardcore mode damage is raised by 20%, so 10 becomes 12; the sound and the pain
            // expression follow in either mode.
            if (GameConstants.HardcoreMode)
                base.ApplyDamage(damage * 1.2f);
            else
                base.ApplyDamage(damage);

            AudioManager.PlayDutchSound();

            ExpressionModule.SetExpression(GoblinExpression.Pain);
        }

        /// <summary>
        /// Drops every appended handler and leaves exactly one node per list: the active hat's
        /// handlers, after resetting the hat, or the defaults.
        /// </summary>
        public void ResetAllHandlers()
        {
            ControlHandler.Clear();
            InteractionHandler.Clear();
            MovementHandler.Clear();

            if (activeHat != null)
            {
                activeHat.ResetHat(true);
                MovementHandler.AddFirst(activeHat.heroMovementHandler);
                InteractionHandler.AddFirst(activeHat.heroInteractionHandler);
                ControlHandler.AddFirst(activeHat.heroControlHandler);
            }
            else
            {
                ControlHandler.AddFirst(defaultControl);
                InteractionHandler.AddFirst(defaultInteraction);
                MovementHandler.AddFirst(defaultMovement);
            }
        }

        public override CharacterExclusiveState State
        {
            get
            {
                return base.State;
            }
            // The base state is set first; death also hides the three billboards, and either death
            // or stun resets the active hat.
            set
            {
                base.State = value;
                if (value == CharacterExclusiveState.Dead)
                {
                    InfoBillboard.IsActive = false;
                    EffectBillboard.IsActive = false;
                    JesterArrow.IsActive = false;
                }
                if (base.State == CharacterExclusiveState.Stunned || base.State == CharacterExclusiveState.Dead)
                {
                    if (activeHat != null)
                        activeHat.ResetHat(true);
                }
            }
        }
    }
}
