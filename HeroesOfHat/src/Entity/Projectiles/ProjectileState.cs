namespace HeroesOfHat.Entity.Projectiles
{
    /// <summary>
    ///     Provides a list of the various projectile logic states / mobile traits
    /// </summary>
    public enum ProjectileState
    {
        /// <summary>
        /// Whether a projectile is flying, acting as a platform or at rest.
        /// </summary>
        Moving,
        Platforming,
        Stopped
    }
}
