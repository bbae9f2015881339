/*
 * Makes a back-and-forth platform that starts with zero velocity and stays still until enough
 * distinct triggers have fired. Then it takes the velocity given to its constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using HeroesOfHat.Utility;
using HeroesOfHat.Users.Input;

namespace HeroesOfHat.Entity.Platforms
{
    class PlatformTrigger : PlatformBackForth, ITriggerTarget
    {
        /// <summary>
        /// The count of distinct triggers needed. With 0 or 1, the first entered trigger starts the
        /// platform, since the check is &gt;=.
        /// </summary>
        int numberOfTriggers;
        List<Trigger> triggersSwitched;
        /// <summary>
        /// The velocity is held back here because the base is built with Vector3.Zero.
        /// </summary>
        Vector3 switchedVelocity;
        public PlatformTrigger(Model model, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager engine, 
            Vector3 velocity, Vector3 endPosition, int numberOfTriggers) : base(model, pos, rot, scl, engine, Vector3.Zero, endPosition)
        {
            this.numberOfTriggers = numberOfTriggers;
            switchedVelocity = velocity;
            triggersSwitched = new List<Trigger>();
        }

        public void OnTriggerEnter(Trigger trigger, WorldEntity cause, GameTime time)
        {
            // Switches count only while the platform is still, and each trigger counts once; repeat
            // presses of the same switch never add to the count.
            if (this.velocity == Vector3.Zero && !triggersSwitched.Contains(trigger))
            {
                triggersSwitched.Add(trigger);
                // Example: with numberOfTriggers 3, the platform starts moving on the third
                // different trigger.
                if (triggersSwitched.Count >= numberOfTriggers)
                {
                    this.velocity = switchedVelocity;
                }
            }
        }

        /// <summary>
        /// Leaving a trigger does nothing, so switches stay counted.
        /// </summary>
        public void OnTriggerExit(Trigger trigger, WorldEntity cause, GameTime time)
        {

        }
    }
}
