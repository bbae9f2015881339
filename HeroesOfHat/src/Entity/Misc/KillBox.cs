/*
 * Acts as an invisible trigger volume: when a collision is reported, any Character touching it has
 * its Health set to -1, and every other entity is ignored. It draws nothing, and Update only
 * defers to the base Trigger.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.UI.Billboarding;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Triggers;

namespace HeroesOfHat.Entity.Misc
{
    /// <summary>
    /// An invisible trigger volume that kills any character touching it.
    /// </summary>
    public class KillBox : Trigger
    {
        public KillBox(Model model, Vector3 position, Quaternion rotation, Vector3 scale,
            WorldManager manager) : base(model, position, rotation, scale, manager)
        {
            // Placed in the Trigger physics group after the base constructor runs, so this
            // overrides whatever group the base assigned.
            physicsGroup = PhysicsGroup.Trigger;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        #region Collision

        /// <summary>
        /// Killing boxes
        /// </summary>
        public override void OnCollide(WorldEntity other, GameTime time)
        {
            Character character = other as Character;

            if (character != null)
            {
                character.Health = -1;
            }
        }

        #endregion

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {

        }
    }
}
