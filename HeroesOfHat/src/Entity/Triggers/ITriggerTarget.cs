namespace HeroesOfHat.Entity.Triggers
{
    using Microsoft.Xna.Framework;

    /// <summary>
    ///     The interface for any entity that can respond to Trigger event.
    /// </summary>
    public interface ITriggerTarget
    {
        /// <summary>
        ///     Responds to entering a trigger.
        /// </summary>
        /// <param name="trigger">The trigger that was entered.</param>
        /// <param name="cause">The entity that caused the trigger event.</param>
        /// <param name="time">The time of the event.</param>
        void OnTriggerEnter(
            Trigger trigger,
            WorldEntity cause,
            GameTime time);

        /// <summary>
        ///     Responds to exiting a trigger.
        /// </summary>
        /// <param name="trigger">The trigger that was exited.</param>
        /// <param name="cause">The entity that caused the trigger event.</param>
        /// <param name="time">The time of the event.</param>
        void OnTriggerExit(
            Trigger trigger,
            WorldEntity cause,
            GameTime time);
    }
}
