namespace HeroesOfHat.Camera
{
    /// <summary>
    ///     The state of the camera.
    /// </summary>
    public enum CameraState
    {
        /// <summary>
        /// The camera's finishing state.
        /// </summary>
        Finish,
        Default
    }
}
