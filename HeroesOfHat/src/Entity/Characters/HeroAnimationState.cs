namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    ///     The set of possive hero animation states.
    /// </summary>
    public enum HeroAnimationState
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
        ///     The attack state.
        /// </summary>
        Attacking,

        /// <summary>
        ///     The jump state.
        /// </summary>
        Jump,

        /// <summary>
        ///     The impact state.
        /// </summary>
        Impact,

        /// <summary>
        ///     The rope climbing state.
        /// </summary>
        RopeClimb,

        /// <summary>
        ///     The rope climbing stopped state.
        /// </summary>
        RopeClimbStop,

        /// <summary>
        ///     The death state.
        /// </summary>
        Die,

        /// <summary>
        ///     The victory state.
        /// </summary>
        VictoryDance,
        /// <summary>
        /// Unarmed punch.
        /// </summary>
        Punch,
        /// <summary>
        /// Archer hat: a normal arrow shot, then the wall-platform shot and its start, hold and
        /// charged-walk phases.
        /// </summary>
        ArcherShot,
        ArcherShootPlatform,
        ArcherHoldPlatform,
        ArcherStartPlatform,
        ArcherChargedWalk,

        /// <summary>
        /// Viking dash, followed by the bomb placing and throwing phases.
        /// </summary>
        VikingDash,
        PlacingBomb,
        ThrowingBomb,
        ThrowingBombStart,
        ThrowingBombHold,

        /// <summary>
        /// Dragon hat blast, fire breath and gliding moves.
        /// </summary>
        BombBlast,
        FireBreath1,
        FireBreath2,
        DragonSwing,
        DragonGlide,
        DragonHatDrop,
        /// <summary>
        /// Lying on the ground, a slap, a stunned pose and arms raised.
        /// </summary>
        LayIdle,
        Slap,
        Stun,
        RaiseArms
    }
}
