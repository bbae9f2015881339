namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    ///     The set of possible jester animation states.
    /// </summary>
    public enum JesterAnimationState
    {
        /// <summary>
        ///     The idle state.
        /// </summary>
        Idle,
        /// <summary>
        /// Throwing an object.
        /// </summary>
        Toss,
        Victory, 
        Die
    }
}
