namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    ///     The set of possible ballista animation states.
    /// </summary>
    public enum BallistaAnimationState
    {
        /// <summary>
        ///     The idle state.
        /// </summary>
        Idle,

        /// <summary>
        ///     The shoot state.
        /// </summary>
        Shoot
    }
}
