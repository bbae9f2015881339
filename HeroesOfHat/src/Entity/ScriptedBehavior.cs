/*
 * Base for scripted logic bound to a gameplay scene: it keeps the scene passed in and gives
 * subclasses an empty virtual Update to override.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using HeroesOfHat.Entity.Characters;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Scenes;

namespace HeroesOfHat.Entity 
{
    public class ScriptedBehavior : LogicalEntity
    {
        // Reference to the level that spawned this platform.
        protected GamePlayScene level;

        public ScriptedBehavior(GamePlayScene level)
        {
            this.level = level;
        }

        public virtual void Update(GameTime gameTime) { }
    }
}
