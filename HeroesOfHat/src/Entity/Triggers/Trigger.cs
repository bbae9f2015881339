/*
 * Turns collision reports into enter and exit notifications for linked targets. OnCollide fires
 * onEnter the first time an entity touches the trigger and refreshes a countdown for it. Update
 * counts each entity down and fires onExit once its collisions stop. PushBox is a trigger linked
 * to itself that pushes entering heroes toward a target point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Levels;

namespace HeroesOfHat.Entity.Triggers
{
    /// <summary>
    /// Class encapsulates the creation of triggers in a level.
    /// </summary>
    public class Trigger : WorldEntity
    {        

        public delegate void TriggerEffect(Trigger trig, WorldEntity cause, GameTime time);
        protected TriggerEffect onEnter;
        protected TriggerEffect onExit;
        /// <summary>
        /// Countdown for each touching entity, reset to 2 by every collision. With no further
        /// collisions, three Updates pass (2 to 1, 1 to 0, then 0 fires exit) before onExit runs.
        /// </summary>
        protected Dictionary<WorldEntity, int> colliders = new Dictionary<WorldEntity, int>();

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="m">3D model</param>
        /// <param name="pos">Original position</param>
        /// <param name="rot">Original rotation</param>
        /// <param name="scl">Original scale</param>
        /// <param name="manager">Game Manager</param>
        public Trigger(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager manager) : base(m, pos, rot, scl, manager)
        {
            physicsGroup = PhysicsGroup.Trigger;
        }

        /// <summary>
        /// Adds a target which will be activated under the right conditions.
        /// </summary>
        /// <param name="target">Target to be notified</param>
        public void AddLink(ITriggerTarget target)
        {
            onEnter += target.OnTriggerEnter;
            onExit += target.OnTriggerExit;
        }

        public override void Update(GameTime time)
        {
            // ToList takes a snapshot, so entries can be changed or removed while looping.
            foreach (var item in colliders.ToList())
            {
                if (item.Value < 1)
                {
                    onExit(this, item.Key, time);
                    colliders.Remove(item.Key);
                }
                else
                {
                    colliders[item.Key] = item.Value - 1;
                }
            }
        }
        /// <summary>
        /// Triggers have nothing to draw.
        /// </summary>
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {

        }
        public override void OnCollide(WorldEntity other, GameTime time)
        {
            if (other == null)
                return;
            // Only a newly seen entity raises onEnter; repeated collisions just refresh its count.
            if (!colliders.ContainsKey(other))
            {
                onEnter(this, other, time);
            }
            colliders[other] = 2;
        }
    }

    class PushBox : Trigger, ITriggerTarget
    {
        private static readonly float DURATION = 1.5f;
        private static readonly float PUSH_SPEED = 3.0f;
        Vector3 targetPoint;

        public PushBox(Vector3 targetPoint, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager manager)
            : base(manager.level.Content.Load<Model>("Models/companion_unit_cube"), pos, rot, scl, manager)
        {
            // The box is its own target, so a hero entering it runs OnTriggerEnter below.
            this.AddLink(this);
            physicsGroup = PhysicsGroup.Trigger;
            this.targetPoint = targetPoint;            
        }

        public void OnTriggerEnter(Trigger trigger, WorldEntity cause, GameTime time)
        {
            if (cause is Hero)
            {
                // The push is applied once, on entry, toward targetPoint in the X/Y plane with Z
                // dropped, at 3 units per second for 1.5 seconds. Example: targetPoint (4,3,0) and
                // hero at (1,-1,0) give (3,4), normalized to (0.6,0.8), for a velocity of
                // (1.8,2.4).
                Vector3 direction = targetPoint - cause.Position;
                if (direction != Vector3.Zero)
                {
                    Vector2 velocity = new Vector2(direction.X, direction.Y);
                    velocity.Normalize();
                    velocity *= PUSH_SPEED;                    
                    LogicalStatusEffect push = LogicalStatusEffect.Push(StatusEffectRank.Harmful_Villanous, velocity, DURATION);
                    cause.StatusEffects.AddEffect(ref push);                    
                }
            }
        }

        public void OnTriggerExit(Trigger trigger, WorldEntity cause, GameTime time)
        {
        }

    }

}
