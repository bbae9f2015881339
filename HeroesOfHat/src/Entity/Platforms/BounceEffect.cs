namespace HeroesOfHat.Entity.Platforms
{
    /// <summary>
    ///     The effect that the platform's tilt is facilitating
    /// </summary>
    public enum BounceEffect
    {
        /// <summary>
        /// The two ways a platform's tilt can bounce.
        /// </summary>
        Wiggle,
        Squish
    }
}
