namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    ///     The set of possible dragon enemy animation states.
    /// </summary>
    public enum DragonAnimationState
    {
        /// <summary>
        /// Dragon boss animations. Fly and Land share a line.
        /// </summary>
        Fly, Land,
        FireBlowStand,
        FireBlowStraightAhead,
        FireBlowDown,
        FireBlowAllDirection,
        HitAbove,
        HeadBob,
        GetUp,
        GetUp2,
        SlamDown,
        RearUpWingBat,
        BiteAttack,
        FireBall,
        SitDown,
        DeepBreath,
        Die,
        TailSwipe,
        TakeOff,
        Idle,
        /// <summary>
        /// No special clip: the plain flying state, which Dragon waits for before landing or attacking.
        /// </summary>
        Null = Fly
    }
}
