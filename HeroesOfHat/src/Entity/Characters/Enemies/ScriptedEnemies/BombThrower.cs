using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAnimation;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Levels;
using HeroesOfHat.StatusEffects;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.Entity.Platforms;


namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    /// <summary>
    /// This is an Enemy class for the bomb thrower enemy
    /// of the obstacle course.
    /// </summary>
    public class BombThrower : Enemy
    {
        /// <summary>
        /// The purpose of these fields is to set
        /// starting constant values for many of these
        /// fields so that the constructors wouldn't 
        /// have to deal with it, thus simplifying the 
        /// constructor methods. 
        /// </summary>
        #region Static Fields
        private static readonly float BOMB_DAMAGE = 20f;
        /// <summary>
        /// NORMAL_RADIUS is the explosion radius for thrown bombs. CONTACT_BOMB_RADIUS is the
        /// radius of the self-destruct bomb.
        /// </summary>
        private static readonly float NORMAL_RADIUS = 1f;
        private static readonly float CONTACT_BOMB_RADIUS = 2f;
        private static readonly float BOMBER_HEALTH = 15f;

        private static readonly float normalRadius = NORMAL_RADIUS;
        private static readonly float contactBombRadius = CONTACT_BOMB_RADIUS;

        // These were implemented to randomize the interval between bomb tosses.
        private static readonly float MIN_INTERVAL = 1f;
        private static readonly float MAX_INTERVAL = 3f;
        #endregion

        #region Instance Fields
        /// <summary>
        /// A boolean flag to determine whether the throwers are targeting
        /// a specific point, most likely to make it more mathematically
        /// simple for a level to use them.
        /// </summary>
        private bool useFixedTarget;

        /// <summary>
        /// This is the target point, only significant if useFixedTarget is true.
        /// </summary>
        private Vector3 fixedTargetPoint = Vector3.Zero;

        /// <summary>
        /// Flag for whether bombs explode immediately on contact.
        /// </summary>
        public bool bombsExplodeOnContact;

        /// <summary>
        /// This just saves the initial hardcore status to ensure that
        /// the bomb doesn't get the hardcore-sped-up interval each time it
        /// throws a bomb, which can make the interval frame-dependent 
        /// when starting a level where this is true.
        /// </summary>
        private bool wasHardcore;

        /// <summary>
        /// The direction the bomb will travel, and does. Should be normalized
        /// at all times.
        /// </summary>
        private Vector3 direction;

        /// <summary>
        /// The interval in which it will throw a bomb, in seconds.
        /// </summary>
        private float interval;

        /// <summary>
        /// The time already accumulated (or put on this upon construction 
        /// to stagger the bomb throwers in a grid dungeon), in seconds. 
        /// </summary>
        private float timeAccumulated;

        /// <summary>
        /// The distance that he will throw a bomb, in tile-based rings.
        /// </summary>
        private float attackDistance;

        /// <summary>
        /// This is the DAMAGE DONE by the bombs fired by this bomb thrower.
        /// </summary>
        private float projectileDamage;

        /// <summary>
        /// Set once the bomb of the current toss has been launched.
        /// </summary>
        private bool isShooting;

        /// <summary>
        /// The animation controller of the jester mesh.
        /// </summary>
        private JesterAnimationController jac;

        /// <summary>
        /// The hero targeted by the current toss.
        /// </summary>
        private Hero heroToShoot = null;

        /// <summary>
        /// The animation time at which the current toss started.
        /// </summary>
        private TimeSpan throwAnimationStarted = TimeSpan.Zero;

        /// <summary>
        /// Flag for whether a new random interval is chosen after each toss.
        /// </summary>
        public bool useRandomInterval = false;

        /// <summary>
        /// The weapon mesh (the bombs). 
        /// </summary>
        public Model Weapon { get; set; }

        /// <summary>
        /// This is a getter and setter method for the 
        /// useFixedTarget field in this class. 
        /// </summary>
        public bool UseFixedTarget
        {
            get
            {
                return useFixedTarget;
            }
            set
            {
                useFixedTarget = value;
            }
        }

        /// <summary>
        /// This is a getter and setter method for the fixedTargetPoint
        /// field in this class. Setting it turns the thrower towards the point.
        /// </summary>
        public Vector3 FixedTarget
        {
            get
            {
                return fixedTargetPoint;
            }
            set
            {
                fixedTargetPoint = value;

                // Setting the target also turns the thrower to face it: a point with X less than
                // the thrower's X faces left, anything else faces right.
                if (fixedTargetPoint.X < Position.X)
                {
                    Facing = FacingDirection.Left;
                    Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -(float)(System.Math.PI / 2.0f));
                }
                else
                {
                    Facing = FacingDirection.Right;
                    Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, (float)(System.Math.PI / 2.0f));
                }
            }
        }

        /// <summary>
        /// Delays the first toss by the given number of seconds.
        /// </summary>
        public float StartDelay
        {
            set
            {
                // Subtracting pushes timeAccumulated negative, delaying the first toss. Each set
                // adds to the delay.
                timeAccumulated -= value;
            }
        }
        #endregion


        #region Constructors
        /// <summary>
        /// The constructor for Bomb throwers, primarily used for when targeting
        /// a hero. 
        /// </summary>
        /// <param name="manager"> a reference to the current WorldManager.</param>
        /// <param name="position"> the position of the thrower</param>
        /// <param name="rotation"> the rotation of the Bomb thrower (probably Identity)</param>
        /// <param name="scale"> A value by which to scale the bomb thrower's mesh.</param>
        /// <param name="bombThrowerModel"> the mesh representing the bomb thrower</param>
        /// <param name="interval"> Determines how often the bomb thrower throws bombs.</param>
        /// <param name="attackDistance"> Determines the tile-radius the bomb thrower sees from
        /// either the wall behind it or it's own tile when targeting heroes.</param>
        public BombThrower(WorldManager manager, Vector3 position, Quaternion rotation, Vector3 scale,
            Model bombThrowerModel, float interval, float attackDistance) :
            base(bombThrowerModel, position, rotation, new Vector3(5f,2.7f,2f), manager)
        {
            this.physicsGroup = PhysicsGroup.Free;
            this.WorldManager = manager;
            this.direction = Vector3.Zero;
            this.wasHardcore = GameConstants.HardcoreMode;

            // The interval is scaled by 0.7 on construction, independent of hardcore mode. For
            // example, 2 s becomes 1.4 s.
            this.interval = interval * 0.7f;
            this.attackDistance = attackDistance;
            // timeAccumulated starts at the raw interval, which is at least the scaled one, so the
            // first toss fires on the first qualifying update unless StartDelay is set.
            this.timeAccumulated = interval;

            this.projectileDamage = BOMB_DAMAGE;
            this.Health = BOMBER_HEALTH;

            jac = new JesterAnimationController(this,
                manager.level.Content.Load<SkinnedModel>(
                "Models/Enemy_Jester"),
                manager.level.Content);

            jac.crossFadeToClip(JesterAnimationState.Idle);
        }

        /// <summary>
        /// The constructor for a bomb thrower using a default attack distance
        /// of about 7 tiles, (or more specifically, twelve units.)
        /// </summary>
        /// <param name="manager"> a reference to the current WorldManager.</param>
        /// <param name="position"> the position of the thrower</param>
        /// <param name="rotation"> the rotation of the Bomb thrower (probably Identity)</param>
        /// <param name="scale"> A value by which to scale the bomb thrower's mesh.</param>
        /// <param name="bombThrowerModel"> the mesh representing the bomb thrower</param>
        /// <param name="interval"> Determines how often the bomb thrower throws bombs.</param>
        public BombThrower(WorldManager manager, Vector3 position, Quaternion rotation, Vector3 scale,
            Model bombThrowerModel, float interval) : this(manager, position, rotation, scale, bombThrowerModel, interval, 12)
        {
        }
        #endregion

        public override void Respawn()
        {
            base.Respawn();
            this.Health = BOMBER_HEALTH;
            this.enemyState = EnemyState.Default;
            jac.crossFadeToClip(JesterAnimationState.Idle);
        }


        #region Update and Collide methods
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            jac.Update(gameTime);

            if (jac.animationState == JesterAnimationState.Toss)
            {
                // The bomb is released 0.8 s into the toss clip. The isShooting flag makes it fire
                // only once per toss.
                TimeSpan runningTime = jac.animationController.Time - throwAnimationStarted;

                if ((runningTime.TotalSeconds >= 0.8f) && (!isShooting))
                {
                    isShooting = true;   // Prevents multiple bomb launches
                    this.Shoot(gameTime);
                }

                if (jac.animationController.HasFinished)
                {
                    jac.crossFadeToClip(JesterAnimationState.Idle);
                }
            }


            // Dead throwers still advance the animation above, so the die clip keeps playing.
            if (this.enemyState != EnemyState.Dead)
            {
                // This is to account for changing the interval after he gets created,
                // this case being hardcore mode being true when the level is constructed.
                if (this.wasHardcore != GameConstants.HardcoreMode)
                {
                    // Any change of hardcore mode, on or off, multiplies the interval by 0.7
                    // again.
                    this.interval *= 0.7f;
                    this.wasHardcore = GameConstants.HardcoreMode;
                }

                if (UseFixedTarget)
                {
                    this.timeAccumulated += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (this.timeAccumulated >= this.interval)
                    {
                        // This would be inside the below if(), but this is for
                        // instances of UseFixedTarget being true

                        this.timeAccumulated = 0;

                        if (this.useRandomInterval)
                            this.interval = ChooseNewInterval(MIN_INTERVAL, MAX_INTERVAL);

                        this.isShooting = false;
                        this.StartShootingAnimation();

                        // Returning here skips the rest of Update after a fixed-target toss
                        // starts.
                        return;     // Since one of the two can happen per...'hearbeat'
                        // and it doesn't do any other looping stuff after this;
                    }
                }
                else
                {
                    Vector3 heroPosition = FindClosestHeroPosition();

                    // The thrower turns toward the nearest hero every frame, even when no hero is
                    // in range.
                    if (heroPosition.X < Position.X)
                    {
                        Facing = FacingDirection.Left;
                        Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -(float)(System.Math.PI / 2.0f));
                    }
                    else
                    {
                        Facing = FacingDirection.Right;
                        Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, (float)(System.Math.PI / 2.0f));
                    }

                    Hero heroToShoot;

                    if (IsAHeroInRange(attackDistance, out heroToShoot))
                    {
                        // Time builds up only while a hero is in range. It is not reset when the
                        // hero leaves.
                        this.timeAccumulated += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        if (this.timeAccumulated >= this.interval)
                        {
                            this.timeAccumulated = 0;

                            if (this.useRandomInterval)
                                this.interval = ChooseNewInterval(MIN_INTERVAL, MAX_INTERVAL);

                            this.heroToShoot = heroToShoot;

                            isShooting = false;
                            this.StartShootingAnimation();
                        }
                    }

                }
            }

        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            Hero hero = other as Hero;

            if (hero != null && this.enemyState != EnemyState.Dead)
            {
                // Touching a hero self-destructs: a contact bomb is spawned at mid-height with
                // half the heroes' starting health as damage, and then health is set to 0.
                Bomb bomb = (Bomb)WorldManager.BombPool.Acquire(
                    new Vector3(this.Position.X, this.Position.Y - (this.Height * 0.50f), this.Position.Z),
                    Quaternion.Identity,
                    Vector3.One, this, Vector3.Zero, -1, time);

                bomb.SetValues(GameConstants.HERO_STARTING_HEALTH / 2, contactBombRadius, Vector3.Zero, new LogicalStatusEffect[] { });
                bomb.ExplodeOnContact = true;

                WorldManager.AddEntity(bomb);
                this.Health = 0;
            }
            else if (other is Chandelier)
            {
                // A Chandelier hit sets health below zero.
                this.Health = -1;
            }
        }
        #endregion

        #region Drawing, HandleDeath, and Animation-starting methods
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            jac.Draw(viewMatrix, projectionMatrix);

            // The held bomb is hidden during the toss clip, since the thrown bomb takes its place.
            if ((this.Weapon != null) && (jac.animationState != JesterAnimationState.Toss))
            {
                ModelMesh mesh = this.Weapon.Meshes["DrawMesh"];

                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.Alpha = 1f;
                    effect.DiffuseColor = Color.Yellow.ToVector3();
                    effect.EnableDefaultLighting();
                    effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);

                    Matrix boneTransform = jac.animationController.GetBoneAbsoluteTransform("R_Hand");

                    effect.World =
                        Matrix.CreateScale(this.Scale) *
                        boneTransform *
                        Matrix.CreateScale(1) *
                        Matrix.CreateFromQuaternion(Rotation) *
                        Matrix.CreateRotationY(180 * (float)Math.PI / 180.0f) *
                        Matrix.CreateTranslation(Position);

                    effect.View = viewMatrix;
                    effect.Projection = projectionMatrix;
                }

                mesh.Draw();
            }
        }

        protected override void HandleDeath()
        {
            this.enemyState = EnemyState.Dead;
            this.IsDead = true;
            this.Health = 0f;
            jac.crossFadeToClip(JesterAnimationState.Die);
        }

        private void StartShootingAnimation()
        {
            throwAnimationStarted = jac.animationController.Time;
            jac.crossFadeToClip(JesterAnimationState.Toss);
        }
        #endregion

        private void Shoot(GameTime gameTime)
        {
            Hero heroToShoot = this.heroToShoot;

            // A hero toss with no stored target does nothing. A fixed-target toss always throws.
            if ( (heroToShoot != null) || UseFixedTarget)
            {
                Vector3 targetPosition;

                if (useFixedTarget)
                {
                    targetPosition = fixedTargetPoint;
                }
                else
                {
                    targetPosition = heroToShoot.Position;
                    targetPosition.Y = targetPosition.Y + heroToShoot.Height * 0.5f;
                }

                Vector3 startingPos;

                if (Facing == FacingDirection.Left)
                {
                    startingPos = new Vector3(Position.X - 2, Position.Y - 1, Position.Z);
                }
                else
                {
                    startingPos = new Vector3(Position.X + 2, Position.Y - 1, Position.Z);
                }


                Vector3 direction = targetPosition - startingPos;
                // The velocity is linear in the offset to the target, with a fixed upward boost of
                // 7. For example, an offset of (10, 0, 0) gives (15, 7, 0).
                Vector3 bombVelocity = 1.5f * direction;
                bombVelocity.Y = bombVelocity.Y +
                    7;

                Bomb bomb = (Bomb)WorldManager.BombPool.Acquire(
                    startingPos,
                    Quaternion.Identity,
                    Vector3.One, this, Vector3.Zero,
                    Bomb.BOMB_LIFETIME, gameTime);

                bomb.SetValues(projectileDamage, normalRadius, bombVelocity, new LogicalStatusEffect[] { });
                bomb.ExplodeOnContact = bombsExplodeOnContact;
                // The bomb lifetime is overwritten with the current interval, replacing
                // BOMB_LIFETIME.
                bomb.lifeTime = interval;

                WorldManager.AddEntity(bomb);

                // The thrower re-faces along the throw's X. A zero X keeps the current facing.
                if (bombVelocity.X < 0)
                {
                    if (Facing != FacingDirection.Left)
                    {
                        Facing = FacingDirection.Left;
                        Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -(float)(System.Math.PI / 2.0f));
                    }
                }
                else if (bombVelocity.X > 0)
                {
                    if (Facing != FacingDirection.Right)
                    {
                        Facing = FacingDirection.Right;
                        Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, (float)(System.Math.PI / 2.0f));
                    }
                }

                // The target is cleared so that a later toss without a fresh target will not
                // throw.
                this.heroToShoot = null;
            }
        }
    }
}
