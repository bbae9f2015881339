namespace HeroesOfHat.StatusEffects
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Denotes an effect state
    /// </summary>
    public enum StatusEffectState
    {
        /// <summary>
        /// The effect's lifecycle steps: start, ongoing, end.
        /// </summary>
        Apply,
        Persist,
        Terminate
    }
}
