using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using HeroesOfHat.Entity.Triggers;

namespace HeroesOfHat.Entity.Platforms
{
    /// <summary>
    /// Moves between positions when switches fire. Absolute switches travel between their fixed
    /// start and end, vector switches shift the target by an offset, and a reset switch snaps the
    /// platform back to where it was spawned.
    /// </summary>
    class PuzzlePlatform : Platform, ITriggerTarget
    {
        private Vector3 endPos; // Position where the platform is currently headed / waiting
        private Vector3 oldPos; // Position the platform is waiting for / has just come from
        private Vector3 startPos; // Position the platform started on
        private float speed;
        private Stack<Trigger> switchStack; // For 3 or more switches, so that the
                                            // The platform doesn't get confused when one is deactivated

        public PuzzlePlatform(Model model, Vector3 pos, Quaternion rot, Vector3 scl, Levels.WorldManager engine, float speed)
            : base(model, pos, rot, scl, engine)
        {
            this.speed = speed;
            this.switchStack = new Stack<Trigger>();
            this.oldPos = pos;
            this.endPos = pos;
            this.startPos = pos;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // if the platform has reached its destination, stop it and update positions

            

            Vector3 diff = this.oldPos - this.endPos;
            // Arrival is detected by overshoot: once the platform is farther from oldPos than the
            // leg length, it stops. The position is not clamped, so it can rest slightly past
            // endPos; for example, a 4 unit leg at speed 2 stops after a frame that carries it
            // beyond 4 units.
            if (diff.LengthSquared() < (this.Position - this.oldPos).LengthSquared())
            {
                this.velocity = Vector3.Zero;
                // The reached target becomes the origin of the next leg, which the vector-switch
                // direction math depends on.
                this.oldPos = this.endPos;
            }
        }

        /// <summary>
        /// When the player hits one of the switches or a reset switch,
        /// Check if it's a reset first
        /// Then check if it has a velocity already
        /// If it does not, then check if the switch array is empty
        /// If it is empty, then calculate the path and push the called switch onto the array
        /// If not, then check if that switch is already in the array
        /// If it isn't, then check if it's in the end position or head to the start position
        /// If it is on top of array, set the top index to pop before pushing this index
        ///
        /// That is, calculate the path to whatever switch, and then if the player hits the same switch,
        /// go to start position, otherwise, calculate the path to that switch before "popping" the old one off,
        /// making the platform zig-zag to where it needs to be
        /// </summary>
        /// <param name="trigger"></param>
        /// <param name="cause"></param>
        /// <param name="time"></param>
        public void OnTriggerEnter(Trigger trigger, WorldEntity cause, GameTime time)
        {
            if (trigger is PPResetSwitch)
            {
                // Don't go if already in the start position
                if (Math.Abs((this.Position - this.startPos).Length()) > 1.0f)
                {
                    // The reset teleports rather than travelling, and clears the stack so earlier
                    // switches no longer count as toggled.
                    this.WorldManager.moveEntity(this, this.startPos);
                    this.oldPos = this.startPos;
                    this.endPos = this.startPos;
                    this.velocity = Vector3.Zero;
                    this.switchStack.Clear();
                }
            }
            else
            {
                PuzzlePlatformSwitch absoluteSwitch = trigger as PuzzlePlatformSwitch; // Absolute end position switch
                PPVectorSwitch vectorSwitch = trigger as PPVectorSwitch; // Incremental switch
                // If we already have a velocity, we should either pop the switch, or do nothing
                if (this.velocity != Vector3.Zero) { return; }

                // If we don't have a velocity but the stack is not empty,
                // we're in the middle of a toggle-able switch situation and we need to determine whether
                // to pop the switch or not

                // if the switch is the last one we've hit, pop it and go back
                if (this.switchStack.Count > 0)
                {
                    // If this switch is on top of the stack, pop it
                    if (this.switchStack.Peek() == trigger)
                    {
                        if (absoluteSwitch != null)
                        {
                            this.endPos = absoluteSwitch.start;
                            // The direction is taken from the switch's own end-to-start, not from
                            // the current position. This holds only if the platform is sitting at
                            // absoluteSwitch.end; if start equals end, Normalize yields NaN.
                            this.velocity = Vector3.Normalize(absoluteSwitch.start - absoluteSwitch.end) * this.speed;
                            this.switchStack.Pop();
                        }
                        else if (vectorSwitch != null)
                        {
                            // Subtracting the same offset that was added returns the platform to
                            // where that switch found it.
                            this.endPos -= vectorSwitch.MovementVector;
                            // If MovementVector is zero, endPos equals oldPos and Normalize of
                            // zero gives NaN velocity.
                            this.velocity = Vector3.Normalize(this.endPos - this.oldPos) * this.speed;
                            this.switchStack.Pop();
                        }
                    }

                    // Otherwise we have to push it to start going to a new end position, toggling both when we're
                    // there
                    else
                    {
                        if (absoluteSwitch != null)
                        {
                            this.endPos = absoluteSwitch.end;
                            Vector3 toEnd = absoluteSwitch.end - this.oldPos;
                            this.velocity = toEnd == Vector3.Zero ? Vector3.Zero : Vector3.Normalize(toEnd) * this.speed;
                            this.switchStack.Push(trigger);
                        }
                        else if (vectorSwitch != null)
                        {
                            this.endPos += vectorSwitch.MovementVector;
                            this.velocity = Vector3.Normalize(this.endPos - this.oldPos) * this.speed;
                            this.switchStack.Push(trigger);
                        }
                    }
                }

                // otherwise, if the stack is empty, push a new switch onto the stack and head to the end position
                else
                {
                    if (absoluteSwitch != null)
                    {
                        this.endPos = absoluteSwitch.end;
                        Vector3 toEnd = absoluteSwitch.end - this.oldPos;
                        this.velocity = toEnd == Vector3.Zero ? Vector3.Zero : Vector3.Normalize(toEnd) * this.speed;
                        this.switchStack.Push(trigger);
                    }
                    else if (vectorSwitch != null)
                    {
                        // On an empty stack a vector switch is not pushed, so hitting it again
                        // moves by another offset instead of undoing it.
                        this.endPos += vectorSwitch.MovementVector;
                        this.velocity = Vector3.Normalize(this.endPos - this.oldPos) * this.speed;
                    }
                }
            }
        }


        public void OnTriggerExit(Trigger trigger, WorldEntity cause, GameTime time)
        {
        }
    }
}
