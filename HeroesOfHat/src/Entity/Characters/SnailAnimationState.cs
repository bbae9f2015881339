namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    ///     The set of possible snail enemy animation states.
    /// </summary>
    public enum SnailAnimationState
    {
        /// <summary>
        /// Snail enemy animations, including a charged shot in ChargeUp and Release.
        /// </summary>
        Idle,
        Shoot,
        Crawl,
        ChargeUp,
        Release,
        Die
    }
}
