namespace HeroesOfHat.UI.Billboarding
{
    /// <summary>
    /// Denotes movement of the texture
    /// </summary>
    public enum BillboardMovement
    {
        /// <summary>
        /// Still, following a target, or swinging along Y or X.
        /// </summary>
        Idle,
        Track,
        OscillateY,
        OscillateX
    }
}
