namespace HeroesOfHat.Users.Input
{
    /// <summary>
    ///     Defines what setting the input mapper should be using.
    /// </summary>
    public enum ControlScheme
    {
        /// <summary>
        ///     The default control scheme, which is only highlighted in the output if no supplementary
        ///     scheme variable is set.  Handles normal movement and basic attacking
        /// </summary>
        Default,

        /// <summary>
        ///     Emphasizes D-pad movement and a character's unique abilities.
        /// </summary>
        Dpad,

        /// <summary>
        ///     Emphasizes using the right stick movement and a character's unique abilities.
        /// </summary>
        RightStick,

        /// <summary>
        ///     Emphasizes using the left stick movement and a character's unique abilities.
        /// </summary>
        LeftStick
    }
}
