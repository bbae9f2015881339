namespace HeroesOfHat.Entity.Triggers
{
    using Microsoft.Xna.Framework;

    /// <summary>
    ///     Used as a map of tutorial triggers.
    /// </summary>
    public enum TriggerTutorialType
    {

        /// <summary>
        ///     Archers first ability. Shooting
        /// </summary>
        Archer_ShootArrow,

        /// <summary>
        ///     Archers second ability. Shooting ladders in the wall. Using Y.
        /// </summary>
        Archer_ShootPlatform,

        /// <summary>
        ///     Jester's first ability. Using A.
        /// </summary>
        Jester_Jump,

        /// <summary>
        ///     Jester's second ability. Using B.
        /// </summary>
        Jester_Throw,

        /// <summary>
        ///     Dragon's ability. Using RB.
        /// </summary>
        Dragon_Hat,

        /// <summary>
        ///     Using the teleport hat
        /// </summary>
        Teleport_Hero,

        /// <summary>
        ///     Must be last in the list.
        /// </summary>
        None,
    }
}
