namespace HeroesOfHat.StatusEffects
{
    using Microsoft.Xna.Framework;

    /// <summary>
    ///     Denotes a priority to the effect, which scales down the intensity.
    /// </summary>
    public enum StatusEffectRank
    {
        /// <summary>
        /// One beneficial rank, harmful ranks in rising strength, and a puzzle rank.
        /// </summary>
        Beneficial,
        Harmful_Weak,
        Harmful_Strong,
        Harmful_Villanous,
        Heroic_Puzzle
    }
}
