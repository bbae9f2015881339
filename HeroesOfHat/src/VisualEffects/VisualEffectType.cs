namespace HeroesOfHat.VisualEffects
{
    /// <summary>
    /// The type of a visual effect.
    /// </summary>
    public enum VisualEffectType
    {
        /// <summary>
        /// None stays last, as the comment below requires.
        /// </summary>
        SmokeEffect,
        Spark,
        /// <summary>
        /// This must be the last element.
        /// </summary>
        None
    }
}
