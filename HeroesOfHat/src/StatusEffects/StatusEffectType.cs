namespace HeroesOfHat.StatusEffects
{
    using Microsoft.Xna.Framework;

    /// <summary>
    ///  An enum of all types of statuses
    /// </summary>
    public enum StatusEffectType
    {
        /// <summary>
        /// The kinds of status effect that can be applied.
        /// </summary>
        Glide,
        DoT,
        Stun,
        Slow,
        Push
    }
}
