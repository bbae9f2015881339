namespace HeroesOfHat.Entity
{
    using System.Linq;
    using HeroesOfHat.Entity.Characters;
    using HeroesOfHat.Entity.Misc;
    using HeroesOfHat.Users.Input;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    ///     The interface for anything that does logical calculations during each update cycle.
    /// </summary>
    public interface LogicalEntity
    {
        /// <summary>
        ///     Updates the state of this logical entity.
        /// </summary>
        /// <param name="gameTime">The time from last update.</param>
        void Update(GameTime gameTime);
    }
}
