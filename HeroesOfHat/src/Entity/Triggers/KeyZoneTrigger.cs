/*
 * An invisible trigger that only a SkeletonKey can set off, with an Unlocked flag that the key
 * sets when it claims the zone.
 */
namespace HeroesOfHat.Entity.Triggers
{
    using HeroesOfHat.Entity.Misc;
    using HeroesOfHat.Levels;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    ///     The trigger location for the SkeletonKey relegated to its specific place
    /// </summary>
    public class KeyZoneTrigger : Trigger
    {
        /// <summary>
        /// Starts false; SkeletonKey sets it on its first entry, so later keys ignore this zone.
        /// </summary>
        public bool Unlocked;

        public KeyZoneTrigger(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager manager)
            : base(m, pos, rot, scl, manager)
        {
            Unlocked = false;
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            // Other entities are dropped, so they never fire this trigger.
            if (other is SkeletonKey)
            {
                base.OnCollide(other, time);
            }
        }

        public override void Update(GameTime time)
        {
            base.Update(time);
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
        }
    }
}
