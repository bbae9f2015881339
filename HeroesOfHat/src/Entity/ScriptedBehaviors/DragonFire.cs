/*
 * A scripted hazard that drops fireballs from the top edge of the camera's update box. There are
 * two triggers. A hero whose velocity has stayed zero for more than 2 seconds gets a fireball
 * aimed at where they stand. Separately, a random timer of 5 to 20 seconds sends one at the
 * average position of all heroes. Standing time is tracked per PlayerIndex, and any fireball, from
 * either trigger, restarts the random timer. Each fireball burns on hit, and its lifetime is set
 * so it expires on reaching the aimed point.
 */
using System;
using System.Collections.Generic;
using HeroesOfHat.Audio;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Scenes;
using HeroesOfHat.StatusEffects;
using static HeroesOfHat.Utility.HoHConstants;
using Microsoft.Xna.Framework;

namespace HeroesOfHat.Entity.ScriptedBehaviors
{
    class DragonFire : ScriptedBehavior
    {
        private const float STATIONARY_TIME_LIMIT = 2f;
        private const float MAX_RANDOM_FIRE = 20f;
        private const float MIN_RANDOM_FIRE = 5f;
        private const Single FIREBALL_SPEED = 6f;
        private static readonly float FIREBALL_DAMAGE = 20f;
        private static readonly float FIREBALL_DOT_TIME = 2.0f;
        private static readonly Vector3 FLAME_SCALE = Vector3.One;
        /// <summary>
        /// Static, so every DragonFire instance draws from the same generator.
        /// </summary>
        private static System.Random random = new System.Random();
        /// <summary>
        /// All four player indices are added up front, so the indexer reads in Update find an entry
        /// for any of them.
        /// </summary>
        private Dictionary<PlayerIndex, float> playerStationaryTimes;
        private float timeToNextFireball;
        private float timeToNextElapsed;
        public DragonFire(GamePlayScene level)
            : base(level)
        {
            // A plain cube entity created once and reused as the owner of every fireball.
            fireballOwner = new BareWorldEntity(level.Content.Load<Microsoft.Xna.Framework.Graphics.Model>("Models/companion_unit_cube"), this.level.WorldManager);
            timeToNextFireball = GetNextFireballTime();
            timeToNextElapsed = 0f;
            playerStationaryTimes = new Dictionary<PlayerIndex, float>(4);
            playerStationaryTimes.Add(PlayerIndex.One, 0f);
            playerStationaryTimes.Add(PlayerIndex.Two, 0f);
            playerStationaryTimes.Add(PlayerIndex.Three, 0f);
            playerStationaryTimes.Add(PlayerIndex.Four, 0f);
        }

        private WorldEntity fireballOwner;
        public override void Update(GameTime gameTime)
        {
            float elapsed, temp;

            // The random timer advances once a frame, however many heroes there are.
            elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            timeToNextElapsed += elapsed;
            foreach (Hero hero in level.Heroes)
            {
                if (hero.velocity == Vector3.Zero)
                {
                    // Example: at 1/60 s per frame, a still hero passes 2 seconds on about frame
                    // 121, gets a fireball, and starts counting from 0 again.
                    temp = playerStationaryTimes[hero.owningPlayer.playerIndex] + elapsed;
                    if (temp > STATIONARY_TIME_LIMIT)
                    {
                        //If a hero is stationary for a certain time, they now run the risk of being fire balled.
                        SpawnFireball(hero.Position, gameTime);
                        playerStationaryTimes[hero.owningPlayer.playerIndex] = 0;
                        // A stillness fireball also restarts the random timer, so the two triggers
                        // do not fire close together.
                        timeToNextElapsed = 0f;
                    }
                    else
                    {
                        playerStationaryTimes[hero.owningPlayer.playerIndex] = temp;
                    }
                }
                else
                {
                    playerStationaryTimes[hero.owningPlayer.playerIndex] = 0;
                }
                // The random-timer check is inside the hero loop, but it resets the elapsed time
                // when it fires, so it fires at most once per frame. With no heroes, the check
                // never runs and the time keeps piling up.
                if (timeToNextElapsed >= timeToNextFireball)
                {
                    timeToNextElapsed = 0f;
                    timeToNextFireball = GetNextFireballTime();
                    Vector3 averagePosition = AverageHeroPosition();
                    SpawnFireball(averagePosition, gameTime);
                }
            }
        }

        /// <summary>
        /// The fireball starts at the top of the update box, at a random X across its width, with
        /// the hero's Z. Example: a box X range of -10 to 30 and NextDouble 0.25 give X = 0. The
        /// direction is the normalized vector toward the hero position.
        /// </summary>
        private void SpawnFireball(Vector3 heroPosition, GameTime gameTime)
        {
            Vector3 projectilePosition = heroPosition;
            projectilePosition.Y = level.Camera.UpdateBox.Max.Y;
            projectilePosition.X = (level.Camera.UpdateBox.Max.X - level.Camera.UpdateBox.Min.X) * (float)random.NextDouble() + level.Camera.UpdateBox.Min.X;

            Vector3 targetVector = heroPosition - projectilePosition;
            targetVector.Normalize();

            // Calculate the horizontal angle between the direction
            // and the Vector2.UnitX reference
            Vector2 referenceVector = new Vector2(1, 0);
            Vector2 dirVector = new Vector2(targetVector.X, targetVector.Y);
            dirVector.Normalize();

            // We have vectors and DOT operation can easily reveal the radians.
            double dot = Vector2.Dot(referenceVector, dirVector);
            // Acos yields 0 to π, measured from +X in the XY plane. For example, straight down,
            // (0, -1), gives dot 0 and an angle of π/2 about Z.
            float horizAngle = (float)Math.Acos(dot);

            Quaternion rotation = Quaternion.CreateFromAxisAngle(
                new Vector3(0, 0, 1), horizAngle);

            Fireball fireball = level.WorldManager.FireballPool.Acquire(
                        projectilePosition, rotation, FLAME_SCALE, fireballOwner, targetVector, Fireball.FIREBALL_LIFETIME, gameTime) as Fireball;

            // The fireball deals FIREBALL_DAMAGE on impact and carries a burn effect built from
            // the same damage value over 2 seconds.
            LogicalStatusEffect lse = LogicalStatusEffect.Burn(StatusEffectRank.Harmful_Villanous, FIREBALL_DAMAGE, FIREBALL_DOT_TIME);

            fireball.SetValues(FIREBALL_DAMAGE, targetVector * FIREBALL_SPEED, new LogicalStatusEffect[] { lse });

            // The lifetime is the travel distance divided by the speed, so the fireball expires on
            // reaching the aimed point: 30 units at speed 6 gives 5 seconds.
            float lifeTime = (projectilePosition - heroPosition).Length();
            fireball.lifeTime = lifeTime / FIREBALL_SPEED;

            level.WorldManager.AddEntity(fireball);
            AudioManager.PlaySound(AudioManager.DRAGON_FIRE_ONE);
        }

        /// <summary>
        /// This is only called from inside the per-hero loop in Update, so heroCount is at least
        /// one when the sum is divided.
        /// </summary>
        private Vector3 AverageHeroPosition()
        {
            Vector3 averagePosition = Vector3.Zero;
            int heroCount = 0;
            foreach (Hero hero in level.Heroes)
            {
                averagePosition += hero.Position;
                heroCount++;
            }
            averagePosition /= heroCount;
            return averagePosition;
        }

        /// <summary>
        /// Uniform between 5 and 20 seconds: NextDouble 0.4 gives 0.4 × 15 + 5 = 11.
        /// </summary>
        private static float GetNextFireballTime()
        {
            return (float)((random.NextDouble() * (MAX_RANDOM_FIRE - MIN_RANDOM_FIRE)) + MIN_RANDOM_FIRE);
        }
    }
}
