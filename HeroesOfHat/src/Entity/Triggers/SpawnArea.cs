/*
 * Counts the heroes standing inside a trigger volume and sets the level's canSpawn flag from that
 * count. The flag becomes true when the first hero enters and false when the last one leaves.
 * Causes that are not heroes are ignored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Levels;

namespace HeroesOfHat.Entity.Triggers
{
    class SpawnArea : Trigger, ITriggerTarget
    {
        /// <summary>
        /// Example: two heroes enter, so the count goes 0 to 1 (flag set true) and then 1 to 2. One
        /// leaves, 2 to 1, and the flag stays true. The other leaves, the flag is set false at 1,
        /// and the count drops to 0.
        /// </summary>
        private int heroCount = 0;
        /// <summary>
        /// The constructor links the area to itself, so its own enter and exit handlers receive the
        /// trigger callbacks.
        /// </summary>
        public SpawnArea(Vector3 triggerPosition, Vector3 scl, WorldManager mgr)
            : base(mgr.level.Content.Load<Model>("Models/companion_unit_cube"),
            triggerPosition,
            Quaternion.Identity,
            scl,
            mgr)
        {
            //Add self as link to trigger
            AddLink(this);
            this.physicsGroup = PhysicsGroup.Trigger;
        }

        public void OnTriggerEnter(Trigger trigger, WorldEntity cause, GameTime time)
        {
            Hero hero = cause as Hero;
            if (hero != null)
            {
                if (heroCount == 0)//spawn area is free to use.
                {
                    WorldManager.level.canSpawn = true;
                }
                heroCount += 1;
            }
        }

        public void OnTriggerExit(Trigger trigger, WorldEntity cause, GameTime time)
        {
            Hero hero = cause as Hero;
            if (hero != null)
            {
                if (heroCount == 1)
                {
                    WorldManager.level.canSpawn = false;
                }
                heroCount -= 1;
            }
        }
    }
}
