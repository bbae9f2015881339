using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Characters;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.Utility;

using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace HeroesOfHat.Entity.Misc
{
    /// <summary>
    /// Spikes that rise out of the ground and hurt heroes.
    /// </summary>
    public class CageSpikes : Trigger, ITriggerTarget
    {
        /// <summary>
        /// The heroes in the spikes.
        /// </summary>
        List<heroObjects> heroesInFire;
        /// <summary>
        /// The initial damage caused by the spikes.
        /// </summary>
        int IDmg;
        /// <summary>
        /// The damage per tick caused to a character inside the spikes.
        /// </summary>
        int DotDmg;
        /// <summary>
        /// The amount of time between each tick.
        /// </summary>
        double DotPeriod;

        /// <summary>
        /// Raises the spikes on the next update.
        /// </summary>
        public bool active;

        /// <summary>
        /// Rest height of the spikes, recorded at construction; anything at or below it counts as
        /// lowered.
        /// </summary>
        Vector3 basePosition;
 
        /// <summary>
        /// determines whether the object can harm something based on the vertical motion
        /// </summary>
        bool doDamage;

        /// <summary>
        /// Initializes a new instance of the <see cref="CageSpikes"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="position">The position.</param>
        /// <param name="rotation">The rotation.</param>
        /// <param name="scale">The scaling factor.</param>
        /// <param name="manager">The world mnager</param>
        /// <param name="initialDamage">The initial damage.</param>
        /// <param name="dotDamage">The damage per tick.</param>
        /// <param name="secondsBetweenApplications">The seconds between each damage tick.</param>
        public CageSpikes(Model model, Vector3 position, Quaternion rotation,
                  Vector3 scale, WorldManager manager,
                  int initialDamage, int dotDamage,  double secondsBetweenApplications)
              : base(model, position, rotation, scale, manager)
          {
              // Tracks each hero inside with its own tick timer so damage over time is per hero.
              this.heroesInFire = new List<heroObjects>();
              this.AddLink(this);
              this.IDmg = initialDamage;
              this.DotDmg = dotDamage;
              this.DotPeriod = secondsBetweenApplications;
              this.physicsGroup = PhysicsGroup.Kinematic;
              // Adds itself to the world, so the caller must not add it again.
              manager.AddEntity(this);
              this.active = false;
              this.basePosition = Position;
          }
        /// <summary>
        /// Update the Spikes
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Update.</param>
        public override void Update(GameTime  gameTime)
        {
            // At or below rest the spikes are snapped back, stopped and made harmless, and the
            // hero list is cleared.
            if (Position.Y <= basePosition.Y)
            {
                heroesInFire.Clear();
                Position = basePosition;
                velocity = Vector3.Zero;
                doDamage = false;
                // Launch: an upward speed of 10 and a 0.1 lift take the spikes out of the rest
                // branch on the next update.
                if (active)
                {
                    velocity = new Vector3(velocity.X, 10, velocity.Z);
                    Position = new Vector3(Position.X, Position.Y + 0.1f, Position.Z);
                    // active is consumed here, so each request raises the spikes only once.
                    active = false;
                    doDamage = true;
                }
            }
            else
            {
                // Capped at 90% of the vertical scale above the base; with a scale of 2 the top is
                // base + 1.8.
                if (Position.Y > basePosition.Y + 0.9f * Scale.Y)
                {
                    velocity = Vector3.Zero;
                    Position = new Vector3(Position.X, basePosition.Y + 0.9f * Scale.Y, Position.Z);
                }
                // Drag and gravity bring the spikes back down to rest after the launch.
                Vector3 acceleration = -GameConstants.DRAG * velocity;
                acceleration.Y -= GameConstants.GRAVITY;
                velocity += acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
                for (int i = 0; i < heroesInFire.Count; i++)
                {
                    // Integer milliseconds are used, so fractions of a millisecond in each frame
                    // are dropped.
                    heroesInFire[i].timeSinceLastTick += gameTime.ElapsedGameTime.Milliseconds / 1000d;
                    // When the accumulated time reaches DotPeriod the hero is hit once and the
                    // timer restarts from zero, discarding any overshoot.
                    if (DotPeriod - heroesInFire[i].timeSinceLastTick <= 0d)
                    {
                        heroesInFire[i].timeSinceLastTick = 0;
                        heroesInFire[i].h.ApplyDamage(DotDmg);
                    }
                }
            }
            base.Update(gameTime);
          }
          /// <summary>
          /// Called when [trigger enter].
          /// </summary>
          /// <param name="trig">The trig.</param>
          /// <param name="cause">The cause.</param>
          /// <param name="time">The time.</param>
        public void OnTriggerEnter(Trigger trig, WorldEntity cause,GameTime time)
        {
            // Heroes entering while the spikes are not raised take no damage and are not tracked.
            if (doDamage)
            {
                if (cause is Hero)
                {
                    // A hero already tracked is not added twice, but the initial damage still
                    // applies on every entry.
                    if (!ContainsHero((Hero)cause))
                    {
                        heroObjects h = new heroObjects();
                        h.h = (Hero)cause;
                        h.timeSinceLastTick = 0;
                        heroesInFire.Add(h);
                    }
                    ((Hero)cause).ApplyDamage(IDmg);
                }
            }
        }

          /// <summary>
          /// Called when [trigger exit].
          /// </summary>
          /// <param name="trig">The trig.</param>
          /// <param name="cause">The cause.</param>
          /// <param name="time">The time.</param>
        public void OnTriggerExit(Trigger trig, WorldEntity cause,GameTime time)
        {
            if (cause is Hero)
            {
                // Stops damage over time for a hero that leaves before the spikes fall.
                remove((Hero)cause);
            }
           }

          /// <summary>
          /// Draws the CageSpikes.
          /// </summary>
          /// <param name="viewMatrix">The view matrix.</param>
          /// <param name="projectionMatrix">The projection matrix.</param>
          /// <param name="gameTime">Time passed since the last call to Draw.</param>
          public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix,
                    GameTime gameTime)
          {
              foreach (BasicEffect effect in this.drawMesh.Effects)
              {
                  effect.EnableDefaultLighting();
                  effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                  effect.World = this.Transform;
                  effect.View = viewMatrix;
                  effect.Projection = projectionMatrix;
              }
              this.drawMesh.Draw();

           }
          
          /// <summary>
          /// Checks whether the list of heroes contains a specific hero.
          /// </summary>
          /// <param name="cause">The hero.</param>
          /// <returns>Whether the list contains the hero.</returns>
        public bool ContainsHero(Hero cause){
            // Compares by reference, so it matches only the same Hero instance.
            foreach (heroObjects i in this.heroesInFire)
            {
                if (i.h == cause)
                    return true;
            }
            return false;
        }
          /// <summary>
          /// Removes the hero from the collection of heroes.
          /// </summary>
          /// <param name="cause">The hero to remove</param>
        public void remove(Hero cause)
        {
            foreach (heroObjects h in this.heroesInFire)
            {
                if (h.h == cause)
                {
                    // Removing during the foreach is allowed only because break ends the loop
                    // right after; at most one entry is removed.
                    heroesInFire.Remove(h);
                    break;
                }
            }
        }
      }
}
