/*
 * Drives a stationary enemy that fires on a timer, either one shot per interval or bursts of shots
 * spaced by CLUSTER_TIME. Each Update adds elapsed seconds to timeAccumulated, and when it reaches
 * interval the hook StartShootingAnimation is invoked. That hook is empty here, so a derived class
 * has to override it for a shot to do anything. With useRandomInterval set, both interval and the
 * countdown to the next interval change are re-picked through ChooseNewInterval. Collisions only
 * play the hero's impact animation, and ApplyDamage ignores damage, so the turret cannot be worn
 * down through that call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Levels;
using HeroesOfHat.Utility;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.Entity.Characters;

namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    public class Turret : Enemy
    {
        public const float PROJECTILE_SPEED = 8f;
        public const float PULL_BACK_SPEED = 1f;
        private const float MIN_INTERVAL = 1.5f;
        private const float MAX_INTERVAL = 5f;
        private const float MIN_INTERVAL_CHANGE = 3f;
        private const float MAX_INTERVAL_CHANGE = 10f;
        private const float CLUSTER_TIME = 1f;

        public enum ProjectileType
        {
            Arrow, ArrowPlatform,
        };

        public Model projectileModel;
        public Vector3 direction;

        public float interval;
        public float timeAccumulated;

        public float turretDamage;
        public float projectileDamage;
        public ProjectileType projectileType;

        public bool useRandomInterval;
        private int arrowsPerCluster;
        private int arrowsLeftInCluster;
        private float timeUntilNextArrowInCluster;
        /// <summary>
        /// Subtracting makes timeAccumulated start negative, which delays only the first shot,
        /// because timeAccumulated is reset to 0 after each shot or cluster start. For example, a
        /// StartDelay of 2 with interval 3 gives a first shot after 5 seconds.
        /// </summary>
        public float StartDelay { set { timeAccumulated -= value; } }
        private float timeBeforeIntervalChanges;

        /// <summary>
        /// The setter also refills arrowsLeftInCluster, and any nonzero count turns off
        /// useRandomInterval at that moment.
        /// </summary>
        public int ArrowsPerCluster // Basically combines turrets together
        {
            get { return arrowsPerCluster; }
            set {
                this.arrowsPerCluster = value;
                this.arrowsLeftInCluster = arrowsPerCluster;
                if(arrowsPerCluster != 0)
                    useRandomInterval = false;
            }
        }
        
        public Turret(WorldManager manager, Vector3 position, Quaternion rotation, Vector3 scale, 
            Model turretModel, Model projectileModel, Vector3 direction, float interval,
            float turretDamage, float projectileDamage, ProjectileType type)
            : base(turretModel, position, rotation, scale, manager)
        {
            timeUntilNextArrowInCluster = CLUSTER_TIME;
            arrowsLeftInCluster = 0;
            arrowsPerCluster = 0;
            useRandomInterval = false;

            physicsGroup = PhysicsGroup.Free;
            WorldManager = manager;            
            this.direction = direction;            
            this.interval = interval;
            this.timeAccumulated = 0f;

            this.projectileModel = projectileModel;
            this.turretDamage = turretDamage;
            this.projectileDamage = projectileDamage;
            this.projectileType = type;

            this.Rotation = rotation;
            // Seeds the countdown to the first interval change, which is only used while
            // useRandomInterval is true.
            timeBeforeIntervalChanges = ChooseNewInterval(MIN_INTERVAL_CHANGE, MAX_INTERVAL_CHANGE);
        }

        public override void Respawn()
        {
            base.Respawn();
            // Health is set to a fixed 2 on every respawn, whatever happened before.
            this.Health = 2f;
            enemyState = EnemyState.Default;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (useRandomInterval)
            {
                // Make some random decisions about how we should operate
                timeBeforeIntervalChanges -= elapsed;

                // When the countdown expires, the next change time and the firing interval are
                // both re-chosen, passing the MIN/MAX_INTERVAL_CHANGE and MIN/MAX_INTERVAL bounds
                // respectively.
                if (timeBeforeIntervalChanges <= 0)
                {
                    timeBeforeIntervalChanges = ChooseNewInterval(MIN_INTERVAL_CHANGE, MAX_INTERVAL_CHANGE);
                    interval = ChooseNewInterval(MIN_INTERVAL, MAX_INTERVAL);
                }
            }

            if (arrowsPerCluster > 0) // Fire clusters of arrows
            {
                // Once interval has elapsed, timeAccumulated stops growing and the cluster plays
                // out: one shot every CLUSTER_TIME until arrowsLeftInCluster reaches 0. The next
                // frame then resets timeAccumulated and refills the count. With interval 2 and 3
                // arrows per cluster, shots come at about 3, 4 and 5 seconds, and the next
                // 2-second wait starts after that.
                if (timeAccumulated >= interval)
                {
                    timeUntilNextArrowInCluster -= elapsed;
                    if (arrowsLeftInCluster == 0) // Begin cluster shot
                    {
                        timeAccumulated = 0f;
                        arrowsLeftInCluster = arrowsPerCluster;
                    }
                    else if (timeUntilNextArrowInCluster <= 0) // Shoot arrow in cluster
                    {
                        arrowsLeftInCluster--;
                        timeUntilNextArrowInCluster = CLUSTER_TIME;
                        StartShootingAnimation();
                    }
                }
                else
                {
                    timeAccumulated += elapsed;
                }
            }
            else // Fire arrows at intervals
            {
                timeAccumulated += elapsed;
                if (timeAccumulated >= interval)
                {
                    // Leftover time past interval is dropped, so the real period rounds up to the
                    // first frame at or after interval.
                    timeAccumulated = 0f;
                    StartShootingAnimation();
                }
            }
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            Hero hero = other as Hero;
            if (hero != null)
            {
                // Touching the turret only plays the hero's impact animation; no damage is dealt
                // here.
                hero.AnimationController.crossFadeToClip(HeroAnimationState.Impact);
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Relative draw so we get the top of the turret too
            Matrix[] boneAbsoluteTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneAbsoluteTransforms);
            foreach (BasicEffect bEffect in drawMesh.Effects)
            {
                bEffect.EnableDefaultLighting();
                bEffect.AmbientLightColor = new Vector3(.33f, .33f, .33f);

                bEffect.World = boneAbsoluteTransforms[drawMesh.ParentBone.Index] * Transform;
                bEffect.View = viewMatrix;
                bEffect.Projection = projectionMatrix;
            }
            drawMesh.Draw();
        }

        protected virtual void Shoot(GameTime gameTime) { }

        protected virtual void StartShootingAnimation() { }
        
        /// <summary>
        /// Empty override: damage passed here has no effect on the turret.
        /// </summary>
        public override void ApplyDamage(float damage) { }
    }
}
