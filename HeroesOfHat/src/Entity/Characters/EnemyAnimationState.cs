namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    ///     The set of possive goblin enemy animation states.
    /// </summary>
    public enum EnemyAnimationState
    {
        /// <summary>
        ///     The run state.
        /// </summary>
        Run,

        /// <summary>
        ///     The idle state.
        /// </summary>
        Idle,

        /// <summary>
        ///     The sword attack state.
        /// </summary>
        SwordAttack,

        /// <summary>
        ///     The bow shot state.
        /// </summary>
        BowShot,

        /// <summary>
        ///     The jump state.
        /// </summary>
        Jump,
        /// <summary>
        /// Throwing an object.
        /// </summary>
        Toss,
        /// <summary>
        /// Guarding against attacks.
        /// </summary>
        Block,
    }
}
