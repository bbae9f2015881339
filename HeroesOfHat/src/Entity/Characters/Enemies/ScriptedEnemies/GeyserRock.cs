/*
 * Moves a rock up and down in a loop driven by enemyState. ChargingUP counts down the wait, and
 * Attacking sets the launch velocity once. Cycling then applies drag and gravity until the rock
 * drops back to Origin.Y, zeroes its velocity and waits again. A hero touching the rock is knocked
 * away from it and takes fixed damage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Levels;
using HeroesOfHat.StatusEffects;
using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    //used by geyser
    class GeyserRock : Enemy
    {
        private static readonly float DAMAGE = 25.0f;
        private static readonly float KNOCK_BACK_SPEED = 8.0f;
        private static readonly float KNOCK_BACK_TIME = 0.3f;

        /// <summary>
        /// Read only when the countdown expires, so a new TimeBetweenLaunches value takes effect
        /// after the next launch.
        /// </summary>
        private float timeBetweenLaunches = 3.0f;
        private float timeBeforeNextLaunch;

        private Vector3 origin;

        private Vector3 launchVelocity;

        public GeyserRock(Model model, Vector3 origin, Quaternion rotation, Vector3 scale, float launchSpeed, WorldManager engine)
            : base(model, origin, rotation, scale, engine)
        {
            // Zero makes the first launch happen on the first update unless StartDelay adds to it.
            timeBeforeNextLaunch = 0;
            this.origin = origin;
            physicsGroup = PhysicsGroup.Kinematic;
            launchVelocity = Vector3.Up * launchSpeed;
            this.enemyState = EnemyState.ChargingUP;
        }


        #region Public Methods
        public override void Update(GameTime gameTime)
        {
            float d = (float)gameTime.ElapsedGameTime.TotalSeconds;
            switch (enemyState)
            {
                //wait for the next launch
                case EnemyState.ChargingUP:
                    timeBeforeNextLaunch -= d;
                    if (timeBeforeNextLaunch <= 0)
                    {
                        timeBeforeNextLaunch = timeBetweenLaunches;
                        this.enemyState = EnemyState.Attacking;
                    }
                    break;


                //launch
                case EnemyState.Attacking:
                    this.enemyState = EnemyState.Cycling;
                    Launch();
                    break;

                case EnemyState.Cycling:
                    // Drag opposes the current velocity in proportion to it, and gravity is taken
                    // only from Y. Both are scaled by the frame time d before being added.
                    Vector3 drag = -GameConstants.DRAG * velocity;
                    drag.Y -= GameConstants.GRAVITY;

                    velocity += drag * d;
                    // Reaching or passing the Origin height ends the cycle; the countdown was
                    // already reset when the launch began.
                    if (Position.Y <= Origin.Y)
                    {
                        velocity = Vector3.Zero;
                        this.enemyState = EnemyState.ChargingUP;
                    }        
                    break;

                default:
                    break;

            }
        }

        //do nothing for resets.
        public override void Respawn() { }

        private void Launch()
        {
            velocity = launchVelocity;
        }
        #endregion

        #region drawing
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            for (int i = 0; i < drawMesh.Effects.Count; i++)
            {
                BasicEffect effect = (BasicEffect)drawMesh.Effects[i];
                effect.EnableDefaultLighting();
                if (WorldManager.FogEnabled)
                {
                    effect.FogEnabled = true;
                    effect.FogColor = WorldManager.FogColor;
                    effect.FogStart = WorldManager.FogStart;
                    effect.FogEnd = WorldManager.FogEnd;
                }
                effect.World = Transform;

                effect.View = viewMatrix;
                effect.Projection = projectionMatrix;
            }

            drawMesh.Draw();
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            Hero h = other as Hero;
            // Heroes whose Push rank is already 1 or more are skipped, so they take no damage or
            // new knockback while it lasts.
            if (h != null && h.StatusEffects.GetRank(StatusEffectType.Push) < 1)
            {
                // A hero to the right of the rock gets +8 and is pushed right. Equal or smaller X
                // gives -8.
                float knockedspeed = (Position.X < h.Position.X) ? KNOCK_BACK_SPEED : -KNOCK_BACK_SPEED;

                LogicalStatusEffect kb = LogicalStatusEffect.KnockBack(
                StatusEffectRank.Harmful_Weak, knockedspeed,
                KNOCK_BACK_TIME);
                h.StatusEffects.AddEffect(ref kb);

                h.ApplyDamage(DAMAGE);
            }
        }
        #endregion

        #region properties

        public Vector3 Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        /// <summary>
        /// Adds to the countdown, so setting 1.5 before the first update delays the first launch by
        /// 1.5 seconds.
        /// </summary>
        public float StartDelay { set { timeBeforeNextLaunch += value; } }

        public float TimeBetweenLaunches { set { timeBetweenLaunches = value; } }
        #endregion
    }
}
