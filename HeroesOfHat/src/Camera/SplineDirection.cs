namespace HeroesOfHat.Camera
{
    /// <summary>
    ///     The direction of travel along a spline.
    /// </summary>
    public enum SplineDirection
    {
        /// <summary>
        /// Which way travel along a spline is heading, or Stopped.
        /// </summary>
        Right,
        Left,
        Stopped
    }
}
