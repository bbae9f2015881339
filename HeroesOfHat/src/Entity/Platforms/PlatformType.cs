/*
 * Names the kinds a platform can be: a default, several surface materials, and chandeliers.
 */
namespace HeroesOfHat.Entity.Platforms
{
    using HeroesOfHat.Audio;
    using HeroesOfHat.Entity.Misc;
    using HeroesOfHat.Entity.Projectiles;
    using HeroesOfHat.Levels;
    using HeroesOfHat.VisualEffects;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    ///     Lists out the various types of platforms.
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// Default is value zero, so an unset PlatformType reads as Default.
        /// </summary>
        Default,
        Wood,
        Grass,
        Stone,
        Mushroom,
        Lillypad,
        Leaf,
        Chandelier,
    }
}
