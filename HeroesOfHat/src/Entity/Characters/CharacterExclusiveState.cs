namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    ///     Whether or not the character is currently doing something that cant be interrupted.
    /// </summary>
    public enum CharacterExclusiveState
    {
        /// <summary>
        ///     The character is ready to do something else.
        /// </summary>
        Ready,

        /// <summary>
        ///     Attacking state
        /// </summary>
        Attacking,

        /// <summary>
        ///     The character is playing some animation that will interrupt any other action.
        /// </summary>
        PlayingAnimation,

        /// <summary>
        ///     The character has been stunned. Uninterruptable until the stun
        ///     effect wears off.
        /// </summary>
        Stunned,

        /// <summary>
        ///     The character has been and is immobile
        /// </summary>
        Dead
    }
}
