namespace HeroesOfHat.Entity.Characters.Enemies
{
    using HeroesOfHat.Entity.Platforms;
    using HeroesOfHat.Entity.Scenery;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A chandelier platform and its linked scenery.
    /// </summary>
    public struct chandelierObject
    {
        /// <summary>
        /// A chandelier platform paired with the scenery that moves with it.
        /// </summary>
        public Platform platform;
        public SceneryEntity link;
    }
}
