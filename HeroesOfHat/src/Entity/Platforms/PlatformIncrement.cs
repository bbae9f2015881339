/*
 * Moves a platform by a fixed increment each time one of its triggers is entered, and back again
 * the next time that same trigger is entered. Each entry shifts the goal position and sets the
 * velocity toward it, and Update only stops the motion once the platform has gone farther from its
 * last stop than that stop lies from the goal. Leaving a trigger does nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Levels;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.Entity.Triggers;

namespace HeroesOfHat.Entity.Platforms
{
    class PlatformIncrement : Platform, ITriggerTarget
    {
        /// <summary>
        /// Triggers whose last entry pushed the platform forward; a second entry by the same
        /// trigger removes it and moves the platform back.
        /// </summary>
        List<Triggers.Trigger> triggersSwitched;
        Vector3 switchedVelocity;
        Vector3 endPos, startPos;
        Vector3 increment;
        Vector3 oldPos;

        public PlatformIncrement(Model model, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager engine, Vector3 velocity, Vector3 increment)
            : base(model, pos, rot, scl, engine)
        {
            switchedVelocity = velocity;
            triggersSwitched = new List<Triggers.Trigger>();
            this.increment = increment;
            startPos = pos;
            endPos = pos;
            oldPos = pos;
        }

        public override void Update(GameTime gameTime)
        {
            // Squared lengths are compared: from oldPos (0,0,0) to endPos (0,4,0) the goal
            // distance squared is 16, so motion stops once the platform is more than 4 units from
            // oldPos.
            Vector3 goalPosToOld = oldPos - endPos;
            Vector3 oldPosToCur = Position - oldPos;
            float absGoalPosToOld = goalPosToOld.LengthSquared();
            if (absGoalPosToOld < oldPosToCur.LengthSquared())
            {
                velocity = Vector3.Zero;
                oldPos = endPos;
            }
        }

        public void OnTriggerEnter(Triggers.Trigger trigger, WorldEntity cause, GameTime time)
        {
            if (!triggersSwitched.Contains(trigger))
            {
                triggersSwitched.Add(trigger);
                oldPos = endPos;
                endPos += increment;
                this.velocity = switchedVelocity;
            }
            else
            {
                triggersSwitched.Remove(trigger);
                oldPos = endPos;
                endPos -= increment;
                this.velocity = -switchedVelocity;
            }
        }
        public void OnTriggerExit(Triggers.Trigger trigger, WorldEntity cause, GameTime time) { }
    }
}
