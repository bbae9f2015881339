namespace HeroesOfHat.StateManagement
{
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    ///     What state a single scene tile is in
    /// </summary>
    public enum SceneState
    {
        /// <summary>
        /// Visible, sliding up or down, hidden, or finished with.
        /// </summary>
        Active,
        TransitioningUp,
        TransitioningDown,
        Hidden,
        Dead
    }
}
