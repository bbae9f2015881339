namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    ///     The set of possible bumble bear enemy animation states.
    /// </summary>
    public enum BumbleBearAnimationState
    {
        /// <summary>
        ///     The idle state.
        /// </summary>
        Idle,

        /// <summary>
        ///     The sting state.
        /// </summary>
        Sting,
        
        /// <summary>
        /// Shooting a bee
        /// </summary>
        ShootRelease,

        /// <summary>
        ///     The charge state.
        /// </summary>
        Charge,
        /// <summary>
        /// Held after a Charge begins.
        /// </summary>
        ChargeRemain,
        Die
    }
}
