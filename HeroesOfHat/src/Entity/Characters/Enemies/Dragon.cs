/*
 * Runs a boss enemy as a phase state machine that Update drives once per frame. UpdatePhase first
 * advances phaseTimer and switches currentPhase when that phase's condition holds. The Play method
 * for the current phase then drives movement, animation cross-fades and attacks, and the animation
 * controller is advanced last. The startFight flag is the shared hand-off signal: Play methods and
 * helpers such as Land and addBoxFire set it, and UpdatePhase reads it to move on. Attacks pass
 * through Attack (start a clip and cooldown), TriggerAttackBox (spawn hitboxes, fire or
 * projectiles at set fractions of the clip) and UpdateAttackTimers (count the cooldown down),
 * while fire boxes, checkpoints and spawn areas are added to and removed from the world as phases
 * change.
 */
using XNAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Scenes;
using HeroesOfHat.Utility;
using HeroesOfHat.Entity.Misc;
using System;
using System.Collections.Generic;
using HeroesOfHat.Audio;
using System.Linq;
using HeroesOfHat.Entity.Scenery;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Platforms;


namespace HeroesOfHat.Entity.Characters.Enemies
{
    /// <summary>
    /// Phases run in the order BeforeControlGrab, PreIntro, Intro, FirstGround, FirstAir,
    /// FirstStunned, SecondGround, SecondStunned, then FinalNotExhausted and FinalExhausted
    /// alternating until Dead; every change of currentPhase happens inside UpdatePhase.
    /// </summary>
    public class Dragon : Enemy
    {
        /// <summary>
        /// Owns the skinned dragon model; its animationState, HasFinished and IsPlaying values gate
        /// most phase steps, and its bone transforms give the world points where hitboxes and
        /// fireballs spawn.
        /// </summary>
        private DragonAnimationController dac;
        /// <summary>
        /// Filled lazily from WorldManager.level on the first Update; PlayPreIntro, Land and
        /// moveSpawnArea read heroes, content and the world manager through it.
        /// </summary>
        private GamePlayScene level;
        /// <summary>
        /// One flag per drive-fire box along a flight pass, set when that box is created so each
        /// box appears once per pass; replaced by fresh arrays when a stunned phase starts a new
        /// pass.
        /// </summary>
        private bool[] hasSpawnedFire = new bool[3];
        /// <summary>
        /// One flag per stretch of a flight pass in which the downward blast is repeated; a stretch
        /// counts as done once the controller reports a finished clip.
        /// </summary>
        private bool[] hasStartedAnimation = new bool[3];
        /// <summary>
        /// Health seen on the previous frame of a stunned phase; a lower current value starts the
        /// HeadBob reaction.
        /// </summary>
        private float previousHealth;
        
        /// <summary>
        /// Frame time cached by Update so helpers without a GameTime parameter can read elapsed
        /// seconds and pass it to pooled attacks.
        /// </summary>
        private GameTime gameTime;
        /// <summary>
        /// Seconds left before another attack may start; set to the larger of the clip length and
        /// the attack's cooldown constant.
        /// </summary>
        private double timeTillNextAttack;
        /// <summary>
        /// Seconds since the current attack or descent-fire clip started; advanced by
        /// UpdateAttackTimers during cooldown and by Land during the descent fire.
        /// </summary>
        private double timeSinceAnimationStart;
        /// <summary>
        /// timeSinceAnimationStart divided by currentClipLength, compared against fractions such as
        /// 0.5 or 0.9 to time hits inside a clip.
        /// </summary>
        private double percentThroughAnimation;
        /// <summary>
        /// Length of the current attack clip in seconds, taken from the clip's milliseconds divided
        /// by 1000.
        /// </summary>
        private double currentClipLength;

        /// <summary>
        /// Seconds spent in the current phase; timed transitions reset it to zero so thresholds of
        /// 15, 10, 5 or 2 seconds count from the switch.
        /// </summary>
        private double phaseTimer;
        /// <summary>
        /// Which hit of the current attack is still pending; TriggerAttackBox spawns a hit only
        /// while this matches the clip and then moves it on, to None or to WingBat2 between the two
        /// wing hits, so each hit lands once.
        /// </summary>
        private AttackState attackState;
        private FightPhaseState currentPhase;
        /// <summary>
        /// Sub-state of a flying pass: TakingOff climbs, FlyingIn crosses the arena at height 9
        /// laying fire, and Default hovers or lands.
        /// </summary>
        private AirPhaseState airPhase;

        /// <summary>
        /// Seeded from the current millisecond, so only 1000 distinct seeds are possible.
        /// </summary>
        private Random rand;

        /// <summary>
        /// Phase hand-off flag: set to ask UpdatePhase for the next phase and cleared on most
        /// transitions; PlaySecondGround and the hovering branch of the stunned phases also read it
        /// to choose what to do.
        /// </summary>
        private bool startFight;
        /// <summary>
        /// True while the dragon hangs at holdPos during its descent and plays the all-direction
        /// fire clip.
        /// </summary>
        private bool blowFire;
        /// <summary>
        /// Set once the descent fire has begun, so falling below height 4 again does not restart
        /// it; cleared when Intro and the stunned phases are entered.
        /// </summary>
        private bool hasBlownFire;

        /// <summary>
        /// Height reached on the frame the descent first dropped below 4; the dragon is pinned
        /// there while blowFire is set.
        /// </summary>
        private float holdPos;

        /// <summary>
        /// Platform and rope-link pairs collected at construction; an entry is removed when its
        /// chandelier drops and stuns the dragon.
        /// </summary>
        private List<chandelierObject> chandelierEntities;
        /// <summary>
        /// Chandelier whose platform height is watched in the current phase; the left one is chosen
        /// on entering FirstAir and the right one on entering SecondGround.
        /// </summary>
        private chandelierObject phaseChandelier;

        /// <summary>
        /// Floor fire boxes added when a descent fire finishes; removed from the world when
        /// FirstGround ends.
        /// </summary>
        private List<DragonFireKillBox> fireBoundsBoxes;
        /// <summary>
        /// Fire boxes laid along a flight pass by addDriveFire; removed from the world when a
        /// chandelier stuns the dragon.
        /// </summary>
        private List<DragonFireKillBox> fireDriveBoxes;

        /// <summary>
        /// Tall hitbox moved to the neck bone every frame; switched off for FirstAir and on again
        /// when the SecondStunned pass starts.
        /// </summary>
        private DragonKnockback knockback;

        WorldManager manager;

        /// <summary>
        /// Breath hitbox switched on by the fire attacks and off by TriggerAttackBox whenever no
        /// fire clip plays; its Left point also drives the thresholds in addDriveFire.
        /// </summary>
        private DragonBreath dragonBreath;

        /// <summary>
        /// Limits the box fire to one spawn per downward blast; cleared again when the blast ends
        /// or another clip plays.
        /// </summary>
        private bool fireSpawned;
        private List<DragonFireKillBox> boxFires;
        private List<CageSpikes> cageSpikes;

        /// <summary>
        /// Index of the next box fire for addBoxFire, advanced after each downward blast made while
        /// hovering.
        /// </summary>
        private int whichBox;

        /// <summary>
        /// Number of completed FinalExhausted periods.
        /// </summary>
        private int cycles;
       
        public bool StartFight
        {
            get { return this.startFight; }
        }
        public FightPhaseState CurrentPhase
        {
            get { return this.currentPhase; }
        }
        public chandelierObject PhaseChandelier
        {
            get { return this.phaseChandelier; }
        }
        public List<chandelierObject> ChandelierEntities
        {
            get { return this.chandelierEntities; }
        }

        public DragonAnimationController DAC
        {
            get { return this.dac; }
        }

        /// <summary>
        /// Builds the full boss: starting health from the constants, phase BeforeControlGrab, the
        /// knockback and breath hitboxes on the unit cube model, the animation controller, the cage
        /// spikes and the chandelier list. WorldManager.level must already be set, because all
        /// content is loaded through it.
        /// </summary>
        public Dragon(SkinnedModel model,
            Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine)
            : base(model, position, rotation, scale, engine)
        {
            DateTime now = DateTime.Now;

            // The Free group and IsGrounded false start the dragon airborne; Land later uses
            // IsGrounded to detect touchdown.
            physicsGroup = PhysicsGroup.Free;
            IsGrounded = false;
            Rotation = rotation;
            Scale = scale;
            attackState = AttackState.None;
            Health = HoHConstants.DragonConstants.START_HEALTH;

            currentPhase = FightPhaseState.BeforeControlGrab;
            phaseTimer = 0;
            rand = new Random(now.Millisecond);

            chandelierEntities = new List<chandelierObject>();
            startFight = false;
            holdPos = 0f;

            fireBoundsBoxes = new List<DragonFireKillBox>();
            fireDriveBoxes = new List<DragonFireKillBox>();

            this.boxFires = new List<DragonFireKillBox>();

            cageSpikes = new List<CageSpikes>();

            this.manager = engine;

            // The knockback box is 4 by 20 by 4, placed 4 units above the dragon until the first
            // Update moves it to the neck bone.
            knockback = new DragonKnockback(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                this.Position + new Vector3(0, 4, 0), this.Rotation, new Vector3(4, 20, 4), engine, this);

            dragonBreath = new DragonBreath(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                Position, Rotation, new Vector3(2, 2, 6), engine, 10, 5, 1d, this);

            // A default struct value, with a null platform, until FirstGround or FirstStunned
            // picks a real chandelier.
            phaseChandelier = new chandelierObject();

            dac = new DragonAnimationController(this, WorldManager.level.Content.Load<SkinnedModel>("Models/Enemy_Dragon"), WorldManager.level.Content);
            // Both run last because they need manager, set above, and content loaded through the
            // level.
            this.addCageSpikes();
            this.getChandelierObjects();
        }

        public Dragon(SkinnedModel model,
            Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine, ContentManager content)
            : base(model, position, rotation, scale, engine)
        {
            DateTime now = DateTime.Now;

            Rotation = rotation;
            Scale = scale;
        }
        public override void Update(GameTime gameTime)
        {
            // Transforms the origin through the Neck7 bone, the dragon's rotation, a half turn
            // about Y and its position to get the neck's world point; CreateScale(1) is the
            // identity.
            Matrix necktransform = dac.animationController.GetBoneAbsoluteTransform("Neck7");
            Matrix absMatrix = Matrix.CreateScale(1) * necktransform * Matrix.CreateFromQuaternion(Rotation) *
                Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(Position);
            Vector3 absPos = Vector3.Transform(Vector3.Zero, absMatrix);
            this.knockback.Position = absPos;

            // Cached before any helper runs, because UpdatePhase, Attack, Land and the spawn
            // helpers read it instead of taking a parameter.
            this.gameTime = gameTime;
            if (level == null)
            {
                level = WorldManager.level;
            }

            // Base physics runs before the phase logic, so IsGrounded and Position are current
            // when Land and the flight passes test them.
            base.Update(gameTime);

            // UpdatePhase runs first so that a phase switched this frame is played in the same
            // frame by the dispatch below.
            UpdatePhase();
            switch (currentPhase)
            {
                case FightPhaseState.BeforeControlGrab:
                    PlayStart();
                    break;

                case FightPhaseState.PreIntro:
                    PlayPreIntro();
                    break;

                case FightPhaseState.Intro:
                    PlayIntro();
                    break;

                case FightPhaseState.FirstGround:
                    PlayFirstGround();
                    break;

                case FightPhaseState.FirstAir:
                    PlayFirstAir();
                    break;

                case FightPhaseState.FirstStunned:
                    PlayFirstStunned();
                    break;

                case FightPhaseState.SecondGround:
                    PlaySecondGround();
                    break;

                case FightPhaseState.SecondStunned:
                    PlaySecondStunned();
                    break;

                case FightPhaseState.FinalNotExhausted:
                    PlayFinalNotExhausted();
                    break;

                case FightPhaseState.FinalExhausted:
                    PlayFinalExhausted();
                    break;

                case FightPhaseState.Dead:
                    PlayDead();
                    break;
            }
            // Advanced after the phase logic, so cross-fades requested this frame are included in
            // this update.
            dac.Update(gameTime);
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Drawing is handed entirely to the animation controller; the base class's draw is not
            // called.
            dac.Draw(viewMatrix,projectionMatrix, 1f);
        }

        /// <summary>
        /// Empty override: damage passed to this method leaves Health unchanged.
        /// </summary>
        public override void ApplyDamage(float damage)
        {
        }

        /// <summary>
        /// Updates phase timer. The phaseTimer is updated before switching phases to make sure that it is reset properly
        /// </summary>
        private void UpdatePhase()
        {
            // Every branch that changes currentPhase returns at once, so at most one phase change
            // happens per frame.
            phaseTimer += gameTime.ElapsedGameTime.TotalSeconds;
            // BeforeControlGrab ends once PlayStart has set startFight.
            if (this.currentPhase == FightPhaseState.BeforeControlGrab && this.startFight)
            {
                //Reset starting parameters
                startFight = false;
                this.currentPhase = FightPhaseState.PreIntro;
                return;
            }

            // Clearing blowFire and hasBlownFire lets Land perform its descent fire, and
            // IsGrounded false sends Land into its airborne branch first.
            if (this.currentPhase == FightPhaseState.PreIntro && this.startFight)
            {
                this.blowFire = false;
                this.hasBlownFire = false;
                this.startFight = false;
                this.currentPhase = FightPhaseState.Intro;
                IsGrounded = false;
                return;
            }

            // Intro ends when Land has finished the landing clip and set startFight.
            if (this.currentPhase == FightPhaseState.Intro && this.startFight)
            {
                //Reset starting parameters
                this.startFight = false;
                this.currentPhase = FightPhaseState.FirstGround;

                // Breath hits deal damage from this phase on.
                dragonBreath.doDamage = true;

                // The checkpoint's Z is read before moveSpawnArea replaces the checkpoint, so the
                // new one keeps the same depth.
                this.moveSpawnArea(new Vector3(-6, 2.87782f, manager.StartingCheckpoint.Position.Z));
                this.phaseTimer = 0;
                return;
            }

            if (this.currentPhase == FightPhaseState.FirstGround)
            {
                //After some time on the ground, the dragon will fly
                if (phaseTimer >= 15)
                {
                    // Reached after 15 seconds in FirstGround.
                    this.enemyState = EnemyState.Default;
                    // The intro floor fire is removed from the world, and the list is replaced so
                    // later code does not try to remove these boxes again.
                    foreach(DragonFireKillBox box in fireBoundsBoxes)
                    {
                        manager.RemoveEntity(box);
                    }

                    fireBoundsBoxes = new List<DragonFireKillBox>();

                    //knock back heroes
                    foreach(Hero h in level.Heroes)
                    {
                        // Heroes already under a Push effect of rank 2 or more are skipped. The
                        // sign points away from the dragon: with the dragon at X 0, a hero at X 5
                        // gets +10 and a hero at X -5 gets -10.
                        if (h.StatusEffects.GetRank(HeroesOfHat.StatusEffects.StatusEffectType.Push) < 2)
                        {
                            float magnitude;
                            if (this.Position.X < h.Position.X)
                            {
                                magnitude = 10f;
                            }
                            else
                            {
                                magnitude = -10f;
                            }

                            HeroesOfHat.StatusEffects.LogicalStatusEffect knockBackEffect = HeroesOfHat.StatusEffects.LogicalStatusEffect.KnockBack(HeroesOfHat.StatusEffects.StatusEffectRank.Harmful_Villanous, magnitude, 2f);
                            h.StatusEffects.AddEffect(ref knockBackEffect);
                        }
                    }

                    this.startFight = false;
                    // The flight pass in PlayFirstAir waits for this take-off clip to stop.
                    this.dac.crossFadeToClip(DragonAnimationState.TakeOff);
                    this.currentPhase = FightPhaseState.FirstAir;

                    dragonBreath.active = false;

                    //Save the chandelier object on the left side
                    foreach (chandelierObject c in chandelierEntities)
                    {
                        // The last listed chandelier with platform X below -15 becomes the watched
                        // one; PlayFirstAir's hover reads its platform height.
                        if(c.platform.Position.X < -15)
                        {
                            phaseChandelier = c;
                        }
                    }
                    phaseTimer = 0;

                    //update the area the heroes can spawn into
                    this.moveSpawnArea(new Vector3(-43.5f, 6.37782f, manager.StartingCheckpoint.Position.Z));

                    // The neck knockback box is off for the whole first air phase.
                    knockback.Active = false;
                    return;
                }
            }
            if (this.currentPhase == FightPhaseState.FirstAir)
            {
                // The stun is set in PlayFirstAir when the watched chandelier drops. Resetting the
                // fire flags lets Land repeat the descent fire when this phase lands, and
                // previousHealth starts the HeadBob comparison.
                if (enemyState == EnemyState.Stunned)
                {
                    dragonBreath.active = false;
                    this.blowFire = false;
                    this.hasBlownFire = false;
                    previousHealth = Health;
                    this.currentPhase = FightPhaseState.FirstStunned;
                    phaseTimer = 0;
                    startFight = false;
                    //update the area the heroes can spawn into
                    this.moveSpawnArea(new Vector3(-20.5f, 2.87782f, manager.StartingCheckpoint.Position.Z));
                    return;
                }
            }
            if (this.currentPhase == FightPhaseState.FirstStunned)
            {
                // After 2 seconds of stun the dragon recovers, which starts PlayFirstStunned's
                // get-up, take-off and flight chain; the spawn area moves at the same moment.
                if(phaseTimer > 2 && enemyState == EnemyState.Stunned)
                {
                    enemyState = EnemyState.Default;
                    this.moveSpawnArea(new Vector3(48.5f, 12.87782f, manager.StartingCheckpoint.Position.Z));
                }

                // startFight is set, for example, by Land once the landing clip finishes. It is
                // not cleared on this transition, so it stays true into SecondGround, where
                // PlaySecondGround acts only while it is set.
                if (startFight)
                {
                    this.enemyState = EnemyState.Default;
                    this.currentPhase = FightPhaseState.SecondGround;
                    phaseTimer = 0;

                    //Save the chandelier object on the right side
                    foreach (chandelierObject c in chandelierEntities)
                    {
                        // The last listed chandelier with platform X above 15 becomes the watched
                        // one for SecondGround.
                        if (c.platform.Position.X > 15)
                        {
                            phaseChandelier = c;
                        }
                    }
                }
                return;
            }
            if (this.currentPhase == FightPhaseState.SecondGround)
            {
                // The stun comes from PlaySecondGround once the right chandelier's platform drops
                // below height 5.
                if (enemyState == EnemyState.Stunned)
                {
                    this.blowFire = false;
                    this.hasBlownFire = false;
                    this.startFight = false;
                    previousHealth = Health;
                    this.currentPhase = FightPhaseState.SecondStunned;
                    phaseTimer = 0;
                    //update the area the heroes can spawn into

                    this.moveSpawnArea(new Vector3(20.5f, 2.87782f, manager.StartingCheckpoint.Position.Z));
                    return;
                }
            }
            if (this.currentPhase == FightPhaseState.SecondStunned)
            {
                // Same 2-second recovery as FirstStunned; it starts the second get-up and flight
                // chain.
                if (phaseTimer > 2 && enemyState == EnemyState.Stunned)
                {
                    enemyState = EnemyState.Default;
                    this.moveSpawnArea(new Vector3(-6, 2.87782f, manager.StartingCheckpoint.Position.Z));
                }

                // Land sets startFight after this phase's landing, which starts the final phase.
                if (this.startFight)
                {
                    this.enemyState = EnemyState.Default;
                    this.currentPhase = FightPhaseState.FinalNotExhausted;
                    phaseTimer = 0;
                    return;
                }
            }
            if (this.currentPhase == FightPhaseState.FinalNotExhausted)
            {
                // The final phase alternates between 10 seconds of attacks and 5 seconds sitting
                // exhausted with the breath off.
                if(phaseTimer > 10)
                {
                    this.currentPhase = FightPhaseState.FinalExhausted;
                    this.dac.crossFadeToClip(DragonAnimationState.SitDown);
                    phaseTimer = 0;
                    dragonBreath.active = false;
                    return;
                }
            }
            if (this.currentPhase == FightPhaseState.FinalExhausted)
            {
                if(phaseTimer > 5)
                {
                    // cycles starts at zero, so the first completed exhausted period makes it 1.
                    // That overrides the switch back to FinalNotExhausted with the Die clip, the
                    // Dead phase and the level finish trigger.
                    cycles++;
                    this.enemyState = EnemyState.Default;
                    this.currentPhase = FightPhaseState.FinalNotExhausted;
                    phaseTimer = 0;
                    if(cycles == 1)
                    {
                        dac.crossFadeToClip(DragonAnimationState.Die);
                        this.currentPhase = FightPhaseState.Dead;
                        this.EndGame();
                    }
                }
                return;
            }
        }

        private void PlayStart()
        {
            // Waits until the level reports canSpawn false, then requests PreIntro. The roar plays
            // once, because the phase has changed before the next call.
            if (!manager.level.canSpawn)
            {
                this.startFight = true;
                AudioManager.PlaySound(AudioManager.DRAGON_FIRST_ROAR);
            }
        }

        /// <summary>
        /// Holds the dragon at (10, 25, 0) and runs a scripted walk: every hero is locked in
        /// PlayingAnimation facing right, and grounded heroes left of X -5 run right.
        /// </summary>
        private void PlayPreIntro()
        {
            this.Position = new Vector3(10, 25, 0);
            // startFight is written once per grounded hero, so the last grounded hero in the list
            // decides whether Intro starts next frame; heroes in the air leave it unchanged.
            foreach (Hero h in level.Heroes)
            {
                h.State = CharacterExclusiveState.PlayingAnimation;
                h.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                h.Facing = FacingDirection.Right;
                if (h.IsGrounded)
                {
                    if(h.Position.X < -5)
                    {
                        // Run is requested only when the hero's current animation state is not
                        // Idle.
                        if (h.animationController.animationState != HeroAnimationState.Idle)
                        {
                            h.AnimationController.crossFadeToClip(HeroAnimationState.Run);
                        }
                        h.velocity.X = HoHConstants.GameConstants.HERO_GROUNDSPEED;
                        this.startFight = false;
                    }
                    else
                    {
                        this.startFight = true;
                        h.AnimationController.crossFadeToClip(HeroAnimationState.Idle);
                    }

                }
            }
        }

        private void PlayIntro()
        {
            // The whole intro is Land's descent, descent fire and touchdown; Land sets startFight
            // when the landing clip finishes.
            this.Land();
        }

        private void PlayFirstGround()
        {
            // rand.Next(5) yields 0 to 4, so the front slam (5) and downward blast (6) never come
            // from this random choice. Attack ignores the choice while a clip or cooldown blocks
            // it.
            this.Attack(rand.Next(5));

            // A finished attack clip returns to Idle, one of the two states in which Attack
            // accepts a new attack.
            if (dac.animationController.HasFinished)
            {
                this.dac.crossFadeToClip(DragonAnimationState.Idle);
            }
        }

        /// <summary>
        /// First flight pass, right to left: climb at 8 units per second to height 25, reappear at
        /// (50, 9, 0) facing left, cross left at 6 units per second laying drive fire, stop at X
        /// -10, then hover at height 9 with downward blasts until the left chandelier falls.
        /// </summary>
        private void PlayFirstAir()
        {
            if (this.dac.animationState != DragonAnimationState.TakeOff)
            {
                if (this.airPhase == AirPhaseState.TakingOff)
                {
                    if(Position.Y < 25)
                    {
                        velocity.Y = 8f;
                    }
                    else
                    {
                        // Teleport from above the arena to its right edge; facing left mirrors the
                        // thresholds used by addDriveFire.
                        Position = new Vector3(50, 9, 0);
                        Facing = FacingDirection.Left;
                        airPhase = AirPhaseState.FlyingIn;
                    }
                }
                else if (airPhase == AirPhaseState.FlyingIn)
                {
                    addDriveFire();
                    if (Position.X > -10)
                    {
                        velocity.X = -6f;
                        // Y is forced to 9 each frame so the pass stays level.
                        Position = new Vector3(Position.X, 9, Position.Z);
                    }
                    else
                    {
                        velocity.X = 0;
                        airPhase = AirPhaseState.Default;
                    }
                }
                else if(airPhase == AirPhaseState.Default)
                {
                    Position = new Vector3(Position.X, 9, Position.Z);
                    // A watched platform below height 10 counts as dropped: the drive fire is
                    // cleared, the dragon is marked stunned for UpdatePhase to pick up next frame,
                    // and the chandelier leaves both the world and the list.
                    if (phaseChandelier.platform.Position.Y < 10f)
                    {
                        foreach(DragonFireKillBox box in fireDriveBoxes)
                        {
                            manager.RemoveEntity(box);
                        }
                        fireDriveBoxes = new List<DragonFireKillBox>();
                        this.enemyState = EnemyState.Stunned;
                        WorldManager.RemoveEntity(this.phaseChandelier.platform);
                        this.chandelierEntities.Remove(this.phaseChandelier);
                    }

                    // While hovering with airPhase Default, each downward blast also adds the next
                    // box fire through TriggerAttackBox and addBoxFire.
                    this.Attack(6);
                }
            }
            else if (dac.animationState == DragonAnimationState.TakeOff)
            {
                // airPhase becomes TakingOff only after the take-off clip stops, so the climb does
                // not start during the clip.
                if (!dac.animationController.IsPlaying)
                {
                    this.airPhase = AirPhaseState.TakingOff;
                }
            }
            if (dac.animationController.HasFinished)
            {
                this.dac.crossFadeToClip(DragonAnimationState.Fly);
            }
        }

        /// <summary>
        /// While stunned, the dragon falls under drag and gravity applied here, plays HitAbove once
        /// and HeadBob after each health drop. After recovery it runs GetUp, TakeOff, then a
        /// left-to-right pass from (-50, 9, 0) to X 10 with drive fire, then Land, whose touchdown
        /// fires the cage spikes.
        /// </summary>
        private void PlayFirstStunned()
        {
            if (this.enemyState == EnemyState.Stunned)
            {
                if (!IsGrounded)
                {
                    // Per frame: velocity += (-DRAG * velocity, with GRAVITY also subtracted on Y)
                    // * elapsed seconds, applied only while airborne.
                    Vector3 airResistance = -HoHConstants.GameConstants.DRAG * velocity;
                    airResistance.Y -= HoHConstants.GameConstants.GRAVITY;
                    this.velocity += airResistance * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }

                // Any other clip is replaced by HitAbove once; after that the state stays HitAbove
                // or HeadBob, so only a health drop restarts a reaction.
                if (dac.animationState != DragonAnimationState.HitAbove && dac.animationState != DragonAnimationState.HeadBob)
                {
                    this.dac.crossFadeToClip(DragonAnimationState.HitAbove);
                }
                else if (this.Health < previousHealth)
                {
                    this.dac.crossFadeToClip(DragonAnimationState.HeadBob);
                }
                // Updated every stunned frame, so each health drop triggers HeadBob once.
                previousHealth = Health;
            }
            else
            {
                // Each later step waits for the previous clip to stop playing, so the chain moves
                // forward one clip at a time over several frames.
                if (dac.animationState == DragonAnimationState.HitAbove || dac.animationState == DragonAnimationState.HeadBob)
                {
                    this.dac.crossFadeToClip(DragonAnimationState.GetUp);
                }
                else if (dac.animationState == DragonAnimationState.GetUp && !dac.animationController.IsPlaying)
                {
                    this.dac.crossFadeToClip(DragonAnimationState.TakeOff);
                }
                else if (dac.animationState == DragonAnimationState.TakeOff && !dac.animationController.IsPlaying)
                {
                    this.airPhase = AirPhaseState.TakingOff;
                    this.dac.crossFadeToClip(DragonAnimationState.Fly);
                }
                else
                {
                    if (this.airPhase == AirPhaseState.TakingOff)
                    {
                        if (Position.Y < 25)
                        {
                            velocity.Y = 8f;
                        }
                        else
                        {
                            // Reappears at the left edge facing right (-90 degrees about Up);
                            // fresh flag arrays let addDriveFire run all three stretches and boxes
                            // again.
                            Position = new Vector3(-50, 9, 0);
                            Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
                            Facing = FacingDirection.Right;
                            airPhase = AirPhaseState.FlyingIn;
                            this.hasSpawnedFire = new bool[3];
                            this.hasStartedAnimation = new bool[3];
                        }
                    }
                    else if (airPhase == AirPhaseState.FlyingIn)
                    {
                        addDriveFire();
                        if (Position.X < 10)
                        {
                            velocity.X = 6f;
                            Position = new Vector3(Position.X, 9, Position.Z);
                        }
                        else
                        {
                            velocity.X = 0;
                            airPhase = AirPhaseState.Default;
                            // IsGrounded false makes Land start in its airborne descent branch.
                            IsGrounded = false;
                        }
                    }
                    else if (airPhase == AirPhaseState.Default)
                    {
                        // If startFight is already set the pass restarts from the climb; otherwise
                        // Land handles the descent, descent fire and touchdown.
                        if (this.startFight)
                        {
                            airPhase = AirPhaseState.TakingOff;
                        }
                        else
                        {
                            this.Land();
                        }
                    }
                    if (dac.animationController.HasFinished)
                    {
                        this.dac.crossFadeToClip(DragonAnimationState.Fly);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Acts only while startFight is still set from the FirstStunned landing. The dragon keeps
        /// choosing the front slam (attack 5), and once the right chandelier's platform drops below
        /// height 5 the drive fire is cleared, the dragon is stunned and the chandelier is removed.
        /// </summary>
        private void PlaySecondGround()
        {
            if (this.startFight)
            {
                if (phaseChandelier.platform.Position.Y < 5f)
                {
                    foreach (DragonFireKillBox box in fireDriveBoxes)
                    {
                        manager.RemoveEntity(box);
                    }
                    fireDriveBoxes = new List<DragonFireKillBox>();
                    this.enemyState = EnemyState.Stunned;
                    WorldManager.RemoveEntity(this.phaseChandelier.platform);
                    this.chandelierEntities.Remove(this.phaseChandelier);
                }
                this.Attack(5);
            }

            if (dac.animationController.HasFinished)
            {
                this.dac.crossFadeToClip(DragonAnimationState.Idle);
            }
        }

        /// <summary>
        /// Same reaction and recovery chain as PlayFirstStunned, without the manual fall. This pass
        /// starts at (50, 9, 0) facing left, switches the knockback box back on and stops at X 10.
        /// </summary>
        private void PlaySecondStunned()
        {
            if (this.enemyState == EnemyState.Stunned)
            {
                if (dac.animationState != DragonAnimationState.HitAbove && dac.animationState != DragonAnimationState.HeadBob)
                {
                    this.dac.crossFadeToClip(DragonAnimationState.HitAbove);
                }
                else if (this.Health < previousHealth)
                {
                    this.dac.crossFadeToClip(DragonAnimationState.HeadBob);
                }
                previousHealth = Health;
            }
            else
            {
                if (dac.animationState == DragonAnimationState.HitAbove || dac.animationState == DragonAnimationState.HeadBob)
                {
                    this.dac.crossFadeToClip(DragonAnimationState.GetUp);
                }
                else if (dac.animationState == DragonAnimationState.GetUp && !dac.animationController.IsPlaying)
                {
                    this.dac.crossFadeToClip(DragonAnimationState.TakeOff);
                }
                else if (dac.animationState == DragonAnimationState.TakeOff && !dac.animationController.IsPlaying)
                {
                    this.airPhase = AirPhaseState.TakingOff;
                    this.dac.crossFadeToClip(DragonAnimationState.Fly);
                }
                else
                {
                    if (this.airPhase == AirPhaseState.TakingOff)
                    {
                        if (Position.Y < 25)
                        {
                            velocity.Y = 8f;
                        }
                        else
                        {
                            Position = new Vector3(50, 9, 0);
                            // +90 degrees about Up faces left, the mirror of the first stunned
                            // pass.
                            Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                            Facing = FacingDirection.Left;
                            knockback.Active = true;
                            airPhase = AirPhaseState.FlyingIn;
                            this.hasSpawnedFire = new bool[3];
                            this.hasStartedAnimation = new bool[3];
                        }
                    }
                    else if (airPhase == AirPhaseState.FlyingIn)
                    {
                        addDriveFire();
                        if (Position.X > 10)
                        {
                            velocity.X = -6f;
                            Position = new Vector3(Position.X, 9, Position.Z);
                        }
                        else
                        {
                            velocity.X = 0;
                            airPhase = AirPhaseState.Default;
                            IsGrounded = false;
                        }
                    }
                    else if (airPhase == AirPhaseState.Default)
                    {
                        if (this.startFight)
                        {
                            airPhase = AirPhaseState.TakingOff;
                        }
                        else
                        {
                            this.Land();
                        }
                    }
                    if (dac.animationController.HasFinished)
                    {
                        this.dac.crossFadeToClip(DragonAnimationState.Fly);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Coming out of the exhausted DeepBreath clip, GetUp2 plays first; when that clip finishes
        /// it returns to Idle, and random attacks 0 to 4 resume.
        /// </summary>
        private void PlayFinalNotExhausted()
        {
            if (this.dac.animationState == DragonAnimationState.DeepBreath)
            {
                this.dac.crossFadeToClip(DragonAnimationState.GetUp2);
            }
            else
            {
                this.Attack(rand.Next(5));
            } 

            if (dac.animationController.HasFinished)
            {
                this.dac.crossFadeToClip(DragonAnimationState.Idle);
            }
        }

        private void PlayFinalExhausted()
        {
            // After SitDown finishes, DeepBreath is requested again each time the current clip
            // finishes, until UpdatePhase ends the 5-second period.
            if (dac.animationController.HasFinished)
            {
                this.dac.crossFadeToClip(DragonAnimationState.DeepBreath);
            }
        }

        /// <summary>
        /// Only the Die clip, still advanced by Update, runs in this phase.
        /// </summary>
        private void PlayDead()
        {
            //do nothing
        }

        /// <summary>
        /// Starts attack whichAttack (0 to 6) when the controller is Idle or Null. Then it always
        /// runs TriggerAttackBox and UpdateAttackTimers, so a clip already running keeps producing
        /// its hits and its cooldown keeps counting.
        /// </summary>
        private void Attack(int whichAttack)
        {
            if (this.dac.animationState == DragonAnimationState.Idle || this.dac.animationState == DragonAnimationState.Null)
            {
                // A new attack may start once the cooldown has ended, or during cooldown while
                // less time than the last clip's length has passed since it started.
                if (this.enemyState != EnemyState.AttackCD || this.timeSinceAnimationStart < this.currentClipLength)
                {
                    switch (whichAttack)
                    {
                        //biting attack
                        case (0):
                            {
                                attackState = AttackState.Biting;
                                dac.crossFadeToClip(DragonAnimationState.BiteAttack);
                                // Seconds from milliseconds: a 1600 ms clip gives 1.6. The
                                // cooldown takes the larger of this and the constant, so it lasts
                                // at least as long as the clip.
                                currentClipLength = dac.currentAnimation.Duration.TotalMilliseconds / 1000;
                                timeTillNextAttack = (currentClipLength > HoHConstants.DragonConstants.BITE_CD) ? currentClipLength : HoHConstants.DragonConstants.BITE_CD;
                                break;
                            }

                        //Tail sweep
                        case (1):
                            {
                                attackState = AttackState.TailSmack;
                                dac.crossFadeToClip(DragonAnimationState.TailSwipe);
                                currentClipLength = dac.currentAnimation.Duration.TotalMilliseconds / 1000;
                                timeTillNextAttack = (currentClipLength > HoHConstants.DragonConstants.TAIL_SWIPE_CD) ? currentClipLength : HoHConstants.DragonConstants.TAIL_SWIPE_CD;
                                break;
                            }

                        //Standing fire breath
                        case (2):
                            {
                                attackState = AttackState.FireBlowStand;
                                dac.crossFadeToClip(DragonAnimationState.FireBlowStand);
                                currentClipLength = dac.currentAnimation.Duration.TotalMilliseconds / 1000;
                                timeTillNextAttack = (currentClipLength > HoHConstants.DragonConstants.FIRE_BLOW_STAND_CD) ? currentClipLength : HoHConstants.DragonConstants.FIRE_BLOW_STAND_CD;
                                break;
                            }

                        //TrippleFireball attack
                        case (3):
                            {
                                attackState = AttackState.TripleFireBall;
                                dac.crossFadeToClip(DragonAnimationState.FireBall);
                                currentClipLength = dac.currentAnimation.Duration.TotalMilliseconds / 1000;
                                timeTillNextAttack = (currentClipLength > HoHConstants.DragonConstants.TRIPLE_FIREBALL_CD) ? currentClipLength : HoHConstants.DragonConstants.TRIPLE_FIREBALL_CD;
                                break;
                            }

                        //Wing Bat attack
                        case (4):
                            {
                                attackState = AttackState.WingBat1;
                                dac.crossFadeToClip(DragonAnimationState.RearUpWingBat);
                                currentClipLength = dac.currentAnimation.Duration.TotalMilliseconds / 1000;
                                timeTillNextAttack = (currentClipLength > HoHConstants.DragonConstants.WING_BAT_CD) ? currentClipLength : HoHConstants.DragonConstants.WING_BAT_CD;
                                break;
                            }

                        //Front slam attack
                        case (5):
                            {
                                attackState = AttackState.FrontSlam;
                                dac.crossFadeToClip(DragonAnimationState.SlamDown);
                                currentClipLength = dac.currentAnimation.Duration.TotalMilliseconds / 1000;
                                timeTillNextAttack = (currentClipLength > HoHConstants.DragonConstants.FRONT_SLAM_CD) ? currentClipLength : HoHConstants.DragonConstants.FRONT_SLAM_CD;
                                break;
                            }

                        //Fire blast on the ground
                        case (6):
                            {
                                attackState = AttackState.FireBlastDown;
                                dac.crossFadeToClip(DragonAnimationState.FireBlowDown);
                                currentClipLength = dac.currentAnimation.Duration.TotalMilliseconds / 1000;
                                timeTillNextAttack = (currentClipLength > HoHConstants.DragonConstants.FIRE_BLAST_DOWN_CD) ? currentClipLength : HoHConstants.DragonConstants.FIRE_BLAST_DOWN_CD;
                                break;
                            }
                    }
                    // AttackCD plus zeroed timers start the cooldown countdown and the hit timing
                    // for the new clip.
                    this.enemyState = EnemyState.AttackCD;
                    timeSinceAnimationStart = 0;
                    percentThroughAnimation = 0;
                }
            }
            // Both run on every call, even when no new attack started this frame.
            this.TriggerAttackBox();
            this.UpdateAttackTimers();
        }

        /// <summary>
        /// Turns elapsed time into a fraction of the clip and, for the clip now playing, spawns its
        /// hit once the fraction passes that clip's hit point while attackState still shows the hit
        /// as pending.
        /// </summary>
        private void TriggerAttackBox()
        {
            // Before any clip length is recorded both values are zero, so the ratio is NaN and
            // every threshold test below is false.
            percentThroughAnimation = timeSinceAnimationStart / currentClipLength;
            //Turn off fire breath
            if (dac.animationState != DragonAnimationState.FireBlowStand && dac.animationState != DragonAnimationState.FireBlowDown)
            {
                // The breath stays on only while a fire clip plays; any other clip switches it off
                // and re-arms the box fire for the next blast.
                this.dragonBreath.active = false;
                fireSpawned = false;
            }
            switch (this.dac.animationState)
            {
                case (DragonAnimationState.BiteAttack):
                    {
                        //Attack hitbox for the bite spawns at about 62.5% through the animation (25th out of 40 frames)
                        if (percentThroughAnimation > 0.625 && attackState == AttackState.Biting)
                        {
                            AudioManager.PlaySound(AudioManager.DRAGON_BITE);
                            this.Bite();
                            attackState = AttackState.None;
                        }
                        break;
                    }
                case (DragonAnimationState.TailSwipe):
                    {
                        // With a 2-second tail clip, the swipe hitbox spawns just after 1.5
                        // seconds.
                        if (percentThroughAnimation > 0.75 && attackState == AttackState.TailSmack)
                        {
                            AudioManager.PlaySound(AudioManager.TAIL_SWIPE);
                            this.TailSwipe();
                            attackState = AttackState.None;
                        }
                        break;
                    }
                case (DragonAnimationState.FireBlowStand):
                    {
                        if (percentThroughAnimation > 0.5 && attackState == AttackState.FireBlowStand)
                        {
                            this.FireBlowStand();
                            attackState = AttackState.None;
                        }
                        break;
                    }
                case (DragonAnimationState.FireBall):
                    {
                        if (percentThroughAnimation > 0.5 && attackState == AttackState.TripleFireBall)
                        {
                            this.TripleFireBall();
                            AudioManager.PlaySound(AudioManager.DRAGON_FIRE_BALLS);
                            attackState = AttackState.None;
                        }
                        break;
                    }
                case(DragonAnimationState.SlamDown):
                    {
                        if (percentThroughAnimation > 0.9 && attackState == AttackState.FrontSlam)
                        {
                            this.FrontSlam();
                            AudioManager.PlaySound(AudioManager.DRAGON_STEP);
                            attackState = AttackState.None;
                        }
                        break;
                    }
                case(DragonAnimationState.RearUpWingBat):
                    {
                        // Two wing hits per clip: at 30% attackState moves to WingBat2, and at 60%
                        // the second hit ends the attack.
                        if(percentThroughAnimation > 0.3 && attackState == AttackState.WingBat1)
                        {
                            this.WingBat();
                            AudioManager.PlaySound(AudioManager.DRAGON_WING);
                            attackState = AttackState.WingBat2;
                        }
                        if (percentThroughAnimation > 0.6 && attackState == AttackState.WingBat2)
                        {
                            this.WingBat();
                            AudioManager.PlaySound(AudioManager.DRAGON_WING);
                            attackState = AttackState.None;
                        }
                        break;
                    }
                case(DragonAnimationState.FireBlowDown):
                    {
                        // Downward blast timeline: from 55% to 90% of the clip, the breath is
                        // switched on and its sound requested on every frame; past 90% the breath
                        // is switched off and the attack closed.
                        if (this.attackState == AttackState.FireBlastDown)
                        {
                            if (percentThroughAnimation > 0.9)
                            {
                                attackState = AttackState.None;
                                fireSpawned = false;
                                this.dragonBreath.active = false;
                                return;
                            }
                            if (percentThroughAnimation > 0.55)
                            {
                                // One box fire per blast, and only while hovering with airPhase
                                // Default, not during a flying pass.
                                if (!fireSpawned && airPhase == AirPhaseState.Default)
                                {
                                    this.addBoxFire(whichBox);
                                    fireSpawned = true;
                                    this.whichBox++;
                                }
                                this.FireBlastDown();
                            }
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// calculates the position and orientation of where the mouth is to spawn Attack
        /// </summary>
        private void Bite()
        {
            // Same world-point method as the neck in Update, here at the TopHeadBase bone.
            Matrix headTransform = dac.animationController.GetBoneAbsoluteTransform("TopHeadBase");
            Matrix absMatrix = Matrix.CreateScale(1) * headTransform * Matrix.CreateFromQuaternion(Rotation) *
                Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(Position);
            Vector3 absPos = Vector3.Transform(Vector3.Zero, absMatrix);
            Vector3 attDir = this.Facing == FacingDirection.Left ? new Vector3(-1, 0, 0) : new Vector3(1, 0, 0);
            // Quaternion (0, 1, 0, 0) is a half turn about Y for facing left; (0, 0, 0, 1) is the
            // identity for facing right.
            Quaternion attRot = this.Facing == FacingDirection.Left ? new Quaternion(0, 1, 0, 0) : new Quaternion(0, 0, 0, 1);
            Vector3 attSca = new Vector3(3.3f, 2.5f, 3f);

            // A 3.3 by 2.5 by 3 hitbox is taken from the melee pool at the head's world point,
            // given its values and added to the world.
            MeleeAttack att = (MeleeAttack)WorldManager.MeleeAttackPool.Acquire(
                absPos, attRot, attSca, this, attDir, 0.2f, gameTime);
            att.SetValues(10f, attDir);
            WorldManager.AddEntity(att);
        }

        
        /// <summary>
        /// Same placement as Bite, but at the Tail3 bone with a long 15 by 3 by 3 box, and the hit
        /// carries a TailStun effect.
        /// </summary>
        private void TailSwipe()
        {
            Matrix tailtransform = dac.animationController.GetBoneAbsoluteTransform("Tail3");
            Matrix absMatrix = Matrix.CreateScale(1) * tailtransform * Matrix.CreateFromQuaternion(Rotation) *
                Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(Position);
            Vector3 absPos = Vector3.Transform(Vector3.Zero, absMatrix);
            Vector3 attDir = this.Facing == FacingDirection.Left ? new Vector3(-1, 0, 0) : new Vector3(1, 0, 0);
            Quaternion attRot = this.Facing == FacingDirection.Left ? new Quaternion(0, 1, 0, 0) : new Quaternion(0, 0, 0, 1);
            Vector3 attSca = new Vector3(15f, 3f, 3f);

            MeleeAttack att = (MeleeAttack)WorldManager.MeleeAttackPool.Acquire(
                absPos, attRot, attSca, this, attDir, 0.2f, gameTime);
            HeroesOfHat.StatusEffects.LogicalStatusEffect stun = HeroesOfHat.StatusEffects.LogicalStatusEffect.TailStun(HeroesOfHat.StatusEffects.StatusEffectRank.Harmful_Villanous, 2f);
            att.SetValues(10f, attDir, stun);
            WorldManager.AddEntity(att);
        }

        /// <summary>
        /// Only switches the breath hitbox on; TriggerAttackBox switches it off when the clip
        /// changes.
        /// </summary>
        private void FireBlowStand()
        {
            AudioManager.PlaySound(AudioManager.DRAGON_FIRE_ONE);
            this.dragonBreath.active = true;
        }


        /// <summary>
        /// Calculates the mouth's absolute position and shoots three fireballs up, straight ahead and down
        /// </summary>
        private void TripleFireBall()
        {
            Matrix mouthtransform = dac.animationController.GetBoneAbsoluteTransform("BottomLip");
            Matrix absMatrix = Matrix.CreateScale(1) * mouthtransform * Matrix.CreateFromQuaternion(Rotation) *
                Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(Position);
            Vector3 absPos = Vector3.Transform(Vector3.Zero, absMatrix);
            // The three directions are normalized, so each fireball gets speed 16 from 16 *
            // direction; the diagonal ones move about 11.31 units per second on both X and Y (16 /
            // sqrt 2).
            Vector3 fbDir = this.Facing == FacingDirection.Left ? Vector3.Normalize(new Vector3(-1, 1, 0)) : Vector3.Normalize(new Vector3(1, 1f, 0));
            Vector3 fbDir2 = this.Facing == FacingDirection.Left ? Vector3.Normalize(new Vector3(-1, 0, 0)) : Vector3.Normalize(new Vector3(1, 0, 0));
            Vector3 fbDir3 = this.Facing == FacingDirection.Left ? Vector3.Normalize(new Vector3(-1, -1, 0)) : Vector3.Normalize(new Vector3(1, -1, 0));
            // Fireballs turn 90 degrees about Up toward the facing side: negative for left,
            // positive for right.
            Quaternion fbRot = this.Facing == FacingDirection.Left ? Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2) :
                Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);

            Fireball fb = (Fireball)WorldManager.FireballPool.Acquire(
                absPos, fbRot, Vector3.One, this, fbDir, Fireball.FIREBALL_LIFETIME, gameTime);
            Fireball fb2 = (Fireball)WorldManager.FireballPool.Acquire(
                absPos, fbRot, Vector3.One, this, fbDir2, Fireball.FIREBALL_LIFETIME, gameTime);
            Fireball fb3 = (Fireball)WorldManager.FireballPool.Acquire(
                absPos, fbRot, Vector3.One, this, fbDir3, Fireball.FIREBALL_LIFETIME, gameTime);
            fb.SetValues((float)HoHConstants.DragonConstants.FIREBALL_DIRECT_DAMAGE, 16f * fbDir);
            fb2.SetValues((float)HoHConstants.DragonConstants.FIREBALL_DIRECT_DAMAGE, 16f * fbDir2);
            fb3.SetValues((float)HoHConstants.DragonConstants.FIREBALL_DIRECT_DAMAGE, 16f * fbDir3);
            WorldManager.AddEntity(fb);
            WorldManager.AddEntity(fb2);
            WorldManager.AddEntity(fb3);
        }

        /// <summary>
        /// Activates all four cage spikes and requests the spike sound once per spike, four times
        /// per slam. Land also calls it when the FirstStunned landing touches down.
        /// </summary>
        private void FrontSlam()
        {
            foreach(CageSpikes spikes in cageSpikes)
            {
                AudioManager.PlaySound(AudioManager.SPIKES_ONE);
                spikes.active = true;
            }
        }

        /// <summary>
        /// A wide 30 by 12 by 4 box at the NeckBase bone, carrying a knockback effect in place of
        /// the damage value used by the bite and tail.
        /// </summary>
        private void WingBat()
        {
            Matrix torsoTransform = dac.animationController.GetBoneAbsoluteTransform("NeckBase");
            Matrix absMatrix = Matrix.CreateScale(1) * torsoTransform * Matrix.CreateFromQuaternion(Rotation) *
                Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(Position);
            Vector3 absPos = Vector3.Transform(Vector3.Zero, absMatrix);

            Vector3 attDir = this.Facing == FacingDirection.Left ? new Vector3(-1, 0, 0) : new Vector3(1, 0, 0);
            Quaternion attRot = this.Facing == FacingDirection.Left ? new Quaternion(0, 1, 0, 0) : new Quaternion(0, 0, 0, 1);
            Vector3 attSca = new Vector3(30, 12, 4);

            MeleeAttack att = (MeleeAttack)WorldManager.MeleeAttackPool.Acquire(
                absPos, attRot, attSca, this, attDir, 1f, gameTime);

            // The sign follows Facing, so heroes are pushed the way the dragon faces: -10 when
            // facing left, +10 when facing right.
            float magnitude = this.Facing == FacingDirection.Left ? -10f : 10f;
            HeroesOfHat.StatusEffects.LogicalStatusEffect catapult = HeroesOfHat.StatusEffects.LogicalStatusEffect.KnockBack(HeroesOfHat.StatusEffects.StatusEffectRank.Harmful_Strong, magnitude, 0.7f);
            att.SetValues(0f, attDir, catapult);
            WorldManager.AddEntity(att);
        }
        
        /// <summary>
        /// Called on every frame between 55% and 90% of the downward blast, so the sound request
        /// and breath activation repeat each frame.
        /// </summary>
        private void FireBlastDown()
        {
            AudioManager.PlaySound(AudioManager.DRAGON_FIRE_ONE);
            this.dragonBreath.active = true;
        }

        /// <summary>
        /// Two-stage landing shared by Intro and both stunned phases. In the air the dragon falls
        /// at 8 units per second; the first time Y drops below 4 it stops there for the
        /// all-direction fire, then the fall resumes. On the ground it plays the Land clip and its
        /// phase side effects, and once that clip finishes the heroes are released and startFight
        /// is set.
        /// </summary>
        private void Land()
        {
            if (IsGrounded)
            {
                // Null is plain flying, so the first grounded frame after the descent starts Land;
                // Land and its side effects are triggered only then.
                if (this.dac.animationState == DragonAnimationState.Null)
                {
                    // Each phase gets a different touchdown effect: the spikes after the first
                    // stunned pass, and removal of the drive fire after the second.
                    this.dac.crossFadeToClip(DragonAnimationState.Land);
                    if(this.currentPhase == FightPhaseState.FirstStunned)
                    {
                        this.FrontSlam();
                    }
                    else if(this.currentPhase == FightPhaseState.SecondStunned)
                    {
                        // The drive fire boxes from the second pass are removed from the world at
                        // touchdown.
                        foreach(DragonFireKillBox box in fireDriveBoxes)
                        {
                            manager.RemoveEntity(box);
                        }
                    }
                    AudioManager.PlaySound(AudioManager.DRAGON_STEP);
                }

                // Heroes locked in PlayingAnimation by PreIntro are set Ready, and startFight asks
                // UpdatePhase for the next phase.
                if (dac.animationController.HasFinished)
                {
                    foreach (Hero h in level.Heroes)
                    {
                        h.State = CharacterExclusiveState.Ready;
                    }
                    this.startFight = true;
                    this.dac.crossFadeToClip(DragonAnimationState.Idle);
                }
            }
            else
            {
                if (blowFire)
                {
                    hasBlownFire = true;
                    // Pins the dragon at the captured height for the whole fire clip.
                    Position = new Vector3(Position.X, holdPos, Position.Z);
                    if (dac.animationState == DragonAnimationState.FireBlowAllDirection)
                    {

                        // Land keeps its own clip timer here, because Attack and
                        // UpdateAttackTimers do not run while Land is the only call in the phase.
                        timeSinceAnimationStart += gameTime.ElapsedGameTime.TotalSeconds;
                        percentThroughAnimation = timeSinceAnimationStart / currentClipLength;
                        // With a 2-second clip, the breath switches on just after 0.6 seconds and
                        // stays on until the clip finishes.
                        if (percentThroughAnimation > 0.3)
                        {
                            AudioManager.PlaySound(AudioManager.DRAGON_FIRE_ONE);
                            this.dragonBreath.active = true;
                        }
                        if (dac.animationController.HasFinished)
                        {
                            blowFire = false;
                            this.dragonBreath.active = false;
                            // Each phase leaves its own floor fire: Intro at X -32.5, 35 units
                            // wide; FirstStunned at X 42.5 and SecondStunned at X -27.5, both 25
                            // wide.
                            if (this.currentPhase == FightPhaseState.Intro)
                            {
                                DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(-32.5f, 1, 0), Quaternion.Identity, new Vector3(35, 1, 3), manager, 50, 10, 1d);
                                this.fireBoundsBoxes.Add(firebox);
                            }
                            else if (this.currentPhase == FightPhaseState.FirstStunned)
                            {
                                DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(42.5f, 1, 0), Quaternion.Identity, new Vector3(25, 1, 3), manager, 5, 5, 2d);
                                this.fireBoundsBoxes.Add(firebox);
                            }
                            else if (this.currentPhase == FightPhaseState.SecondStunned)
                            {
                                DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(-27.5f, 1, 0), Quaternion.Identity, new Vector3(25, 1, 3), manager, 50, 10, 1d);
                                this.fireBoundsBoxes.Add(firebox);
                            }
                        }
                    }
                    else
                    {
                        // The first frame of the hold starts the clip and records its length in
                        // seconds, with both timers zeroed.
                        this.dac.crossFadeToClip(DragonAnimationState.FireBlowAllDirection);
                        currentClipLength = dac.currentAnimation.Duration.TotalMilliseconds / 1000;
                        timeSinceAnimationStart = 0;
                        percentThroughAnimation = 0;
                    }
                }
                else
                {
                    velocity.Y = -8f;
                    // Example: falling at 8 units per second from height 9, Y drops below 4 after
                    // about 0.63 seconds (5 / 8), and holdPos keeps the height reached on that
                    // frame.
                    if (Position.Y < 4 && !hasBlownFire)
                    {
                        holdPos = Position.Y;
                        blowFire = true;
                        velocity.Y = 0;
                    }
                    if (!dac.animationController.IsPlaying || this.dac.animationState != DragonAnimationState.Null)
                    {
                        this.dac.crossFadeToClip(DragonAnimationState.Fly);
                    }
                }
            }
        }
        /// <summary>
        /// Updates the cooldown timer of attacks. This is so that certain attacks cannot be chucked off so easily
        /// </summary>
        private void UpdateAttackTimers()
        {
            // Example: a 1.6-second cooldown at 60 frames per second (about 0.0167 seconds a
            // frame) returns enemyState to Default after about 96 frames. Both timers advance only
            // in AttackCD, so a stunned dragon's hit timing pauses.
            if (this.enemyState == EnemyState.AttackCD)
            {
                timeTillNextAttack -= gameTime.ElapsedGameTime.TotalSeconds;
                timeSinceAnimationStart += gameTime.ElapsedGameTime.TotalSeconds;
                if (timeTillNextAttack <= 0)
                {
                    this.enemyState = EnemyState.Default;
                }
            }
        }

        /// <summary>
        /// Goes through each cube of the world boundary, collects the chandelier platforms and rope links and
        /// pairs each platform with the links above it
        /// </summary>
        private void getChandelierObjects()
        {
            //Ties together links of rope
            List<Cube> cubes = new List<Cube>();
            // getCubes fills the list with the world boundary's cubes; the Contains checks below
            // keep each entity once even if several cubes list it.
            WorldManager.getCubes(WorldManager.worldBoundaries, cubes);

            List<Platform> chandelierPlatforms = new List<Platform>();
            List<SceneryEntity> chandelierLinks = new List<SceneryEntity>();

            foreach (Cube cube in cubes)
            {
                foreach (WorldEntity entity in cube.containedEntities)
                {
                    Platform platform = entity as Platform;
                    SceneryEntity link = entity as SceneryEntity;

                    if(platform != null)
                    {
                        // The model test is by reference; ContentManager returns its cached
                        // instance for an asset name already loaded, so platforms using the
                        // chandelier model match.
                        if(platform.model == WorldManager.level.Content.Load<Model>("Models/BossLevel/Chandalier"))
                        {
                            if(!chandelierPlatforms.Contains(platform))
                            {
                                chandelierPlatforms.Add(platform);
                            }
                        }
                    }

                    if (link != null)
                    {
                        if (link.model == WorldManager.level.Content.Load<Model>("Models/BossLevel/Rope_Link"))
                        {
                            if (!chandelierLinks.Contains(link))
                            {
                                chandelierLinks.Add(link);
                            }
                        }
                    }
                }
            }

            // temp is a struct reused across iterations; struct locals allow their fields to be
            // assigned one by one, and each Add stores a copy.
            chandelierObject temp;

            foreach(Platform platform in chandelierPlatforms)
            {
                temp.platform = platform;

                //Goes through each rope link and figures which one has the correct x position
                foreach(SceneryEntity link in chandelierLinks)
                {
                    // A link belongs to a platform when their X values differ by less than half
                    // the platform's AABB width; a platform at X -20 that is 6 wide accepts links
                    // between X -23 and -17. Each matching link makes its own entry.
                    if (Math.Abs(platform.Position.X - link.Position.X) < Math.Abs(platform.AABB.Max.X - platform.AABB.Min.X) / 2)
                    {
                        temp.link = link;
                        // Contains compares struct values, so the same platform and link pair is
                        // stored once.
                        if (!chandelierEntities.Contains(temp))
                        {
                            chandelierEntities.Add(temp);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Changes the area the player can spawn into
        /// </summary>
        /// <param name="pos"></param>
        private void moveSpawnArea(Vector3 pos)
        {
            // Scans every boundary cube again; only the first SpawnArea and the first CheckPoint
            // found are removed before the replacements at pos are added.
            List<Cube> cubes = new List<Cube>();
            WorldManager.getCubes(WorldManager.worldBoundaries, cubes);

            SpawnArea area = null;
            CheckPoint checkpoint = null;

            foreach(Cube cube in cubes)
            {
                foreach(WorldEntity entity in cube.containedEntities)
                {
                    if(area == null)
                    {
                        area = entity as SpawnArea;
                    }
                    if(checkpoint == null)
                    {
                        checkpoint = entity as CheckPoint;
                    }
                }
            }
            if(area != null)
            {
                WorldManager.RemoveEntity(area);
            }
            if (checkpoint != null)
            {
                WorldManager.RemoveEntity(checkpoint);
            }

            Model cp_Model = level.Content.Load<Model>("Models/openingbook_checkpoint");
            // The new checkpoint becomes both StartingCheckpoint and LastCheckPoint, so the next
            // respawn uses it.
            CheckPoint startingCheckpoint = new CheckPoint(model, pos, 
                new Quaternion(0, 0, 0, 1), new Vector3(1, 1, 1),
                level.WorldManager, 0, cp_Model);

            level.WorldManager.StartingCheckpoint = startingCheckpoint;
            level.WorldManager.LastCheckPoint = startingCheckpoint;
            level.WorldManager.AddEntity(startingCheckpoint);

            // The spawn area around the new checkpoint is 13 by 10 by 3.
            SpawnArea dragonSpawn = new SpawnArea(pos, 
                new Vector3(13, 10, 3), level.WorldManager);

            level.WorldManager.AddEntity(dragonSpawn);
        }

        /// <summary>
        /// Spawns fire along the dragon's flight path
        /// </summary>
        private void addDriveFire()
        {
            // Facing right, the pass runs from X -50 toward 10. Stretches begin where the breath's
            // Left X passes -42.5, -22.5 and -2.5, and in each one Attack(6) keeps being called
            // until the controller reports a finished clip, which marks that stretch done.
            if (this.Facing == FacingDirection.Right)
            {
                if (dragonBreath.Left.X > -42.5f && !hasStartedAnimation[0])
                {
                    Attack(6);
                    if (this.dac.animationController.HasFinished)
                    {
                        hasStartedAnimation[0] = true;
                    }
                }
                else if (dragonBreath.Left.X > -22.5f && !hasStartedAnimation[1])
                {
                    Attack(6);
                    if (this.dac.animationController.HasFinished)
                    {
                        hasStartedAnimation[1] = true;
                    }
                }
                else if (dragonBreath.Left.X > -2.5f && !hasStartedAnimation[2])
                {
                    Attack(6);
                    if (this.dac.animationController.HasFinished)
                    {
                        hasStartedAnimation[2] = true;
                    }
                }

                // Boxes 20 wide at X -20, 0 and 20 appear once the breath's Left X passes each
                // value, one box per frame at most because of the returns. With Left X at 1 and no
                // box yet, the -20 box spawns this frame and the 0 box the next.
                if (dragonBreath.Left.X > -20 && !this.hasSpawnedFire[0])
                {
                    DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(-20, 1, 0), Quaternion.Identity, new Vector3(20, 1, 3), manager, 10, 10, 2d);
                    this.fireDriveBoxes.Add(firebox);
                    this.hasSpawnedFire[0] = true;
                    return;
                }
                else if (dragonBreath.Left.X > 0 && !this.hasSpawnedFire[1])
                {
                    DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(0, 1, 0), Quaternion.Identity, new Vector3(20, 1, 3), manager, 10, 10, 2d);
                    this.fireDriveBoxes.Add(firebox);
                    this.hasSpawnedFire[1] = true;
                    return;
                }
                else if (dragonBreath.Left.X > 20 && !this.hasSpawnedFire[2])
                {
                    DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(20, 1, 0), Quaternion.Identity, new Vector3(20, 1, 3), manager, 10, 10, 2d);
                    this.fireDriveBoxes.Add(firebox);
                    this.hasSpawnedFire[2] = true;
                    return;
                }
            }
            else if (this.Facing == FacingDirection.Left)
            {
                // Facing left mirrors the thresholds: stretches start below 42.5, 22.5 and 2.5,
                // and boxes at X 20, 0 and -20 appear as the breath passes below each.
                if (dragonBreath.Left.X < 42.5f && !hasStartedAnimation[0])
                {
                    Attack(6);
                    if (this.dac.animationController.HasFinished)
                    {
                        hasStartedAnimation[0] = true;
                    }
                }
                else if (dragonBreath.Left.X < 22.5f && !hasStartedAnimation[1])
                {
                    Attack(6);
                    if (this.dac.animationController.HasFinished)
                    {
                        hasStartedAnimation[1] = true;
                    }
                }
                else if (dragonBreath.Left.X < 2.5f && !hasStartedAnimation[2])
                {
                    Attack(6);
                    if (this.dac.animationController.HasFinished)
                    {
                        hasStartedAnimation[2] = true;
                    }
                }

                if (dragonBreath.Left.X < 20 && !this.hasSpawnedFire[0])
                {
                    DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(20, 1, 0), Quaternion.Identity, new Vector3(20, 1, 3), manager, 10, 10, 2d);
                    this.fireDriveBoxes.Add(firebox);
                    this.hasSpawnedFire[0] = true;
                    return;
                }
                else if (dragonBreath.Left.X < 0 && !this.hasSpawnedFire[1])
                {
                    DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(0, 1, 0), Quaternion.Identity, new Vector3(20, 1, 3), manager, 10, 10, 2d);
                    this.fireDriveBoxes.Add(firebox);
                    this.hasSpawnedFire[1] = true;
                    return;
                }
                else if (dragonBreath.Left.X < -20 && !this.hasSpawnedFire[2])
                {
                    DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(-20, 1, 0), Quaternion.Identity, new Vector3(20, 1, 3), manager, 10, 10, 2d);
                    this.fireDriveBoxes.Add(firebox);
                    this.hasSpawnedFire[2] = true;
                    return;
                }
            }
        }

        private void addBoxFire(int boxToAdd)
        {
            // Picks a fixed fire by blast count. 0 puts a 20-wide floor box at X -40 and also sets
            // startFight; 2, 3 and 4 put 5-wide boxes at heights 10, 16.5 and 26.5 between X -33.5
            // and -38.5; 1 and any other value add nothing.
            switch (boxToAdd)
            {
                case (0):
                    {
                        DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(-40, 1, 0), Quaternion.Identity, new Vector3(20, 1, 3), manager, 5, 5, 2d);
                        this.boxFires.Add(firebox);
                        this.startFight = true;
                        break;
                    }
                case(2):
                    {
                        DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(-33.5f, 10, 0), Quaternion.Identity, new Vector3(5, 1, 3), manager, 5, 5, 2d);
                        this.boxFires.Add(firebox);
                        break;
                    }

                case(3):
                    {
                        DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(-38.5f, 16.5f, 0), Quaternion.Identity, new Vector3(5, 1, 3), manager, 5, 5, 2d);
                        this.boxFires.Add(firebox);
                        break;
                    }

                case(4):
                    {
                        DragonFireKillBox firebox = new DragonFireKillBox(WorldManager.level.Content.Load<Model>("Models/companion_unit_cube"),
                                    new Vector3(-38f, 26.5f, 0), Quaternion.Identity, new Vector3(5, 1, 3), manager, 5, 5, 2d);
                        this.boxFires.Add(firebox);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Four spikes share one model, placed between X 32 and 44 at heights 6 to 32.6 and each
        /// scaled 1 by 5 by 1; they stay inactive until FrontSlam.
        /// </summary>
        private void addCageSpikes()
        {
            Model model = WorldManager.level.Content.Load<Model>("Models/BossLevel/CageSpikes");

            CageSpikes spikes = new CageSpikes(model, new Vector3(40.5f, 6, 0),
                Quaternion.Identity, new Vector3(1, 5, 1), manager, 5, 5, 2);
            this.cageSpikes.Add(spikes);

            spikes = new CageSpikes(model, new Vector3(37.5f, 18.25f, 0),
                Quaternion.Identity, new Vector3(1, 5, 1), manager, 5, 5, 2);
            this.cageSpikes.Add(spikes);

            spikes = new CageSpikes(model, new Vector3(44f, 28.5f, 0),
                Quaternion.Identity, new Vector3(1, 5, 1), manager, 5, 5, 2);
            this.cageSpikes.Add(spikes);

            spikes = new CageSpikes(model, new Vector3(32f, 32.6f, 0),
                Quaternion.Identity, new Vector3(1, 5, 1), manager, 5, 5, 2);
            this.cageSpikes.Add(spikes);
         }

        /// <summary>
        /// Adds a level finish trigger at the origin; it is called only from the transition to
        /// Dead.
        /// </summary>
        private void EndGame()
        {
            Model levelFinishModel = WorldManager.level.Content.Load<Model>("Models/level_finish_trigger");
            LevelFinish levelFinish = new LevelFinish(levelFinishModel, new Vector3(0, 0, 0), Quaternion.Identity, Vector3.One, WorldManager);
            WorldManager.AddEntity(levelFinish);
        }
    }
}
