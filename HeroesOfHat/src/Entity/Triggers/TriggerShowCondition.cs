namespace HeroesOfHat.Entity.Triggers
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    
    /// <summary>
    ///     Specifies when a trigger should show up to the player
    /// </summary>
    public enum TriggerShowCondition
    {
        /// <summary>
        /// Health or life thresholds, or entering the trigger, at which it is shown.
        /// </summary>
        LowHealth,
        LowLife,
        OnEnter
    }
}
