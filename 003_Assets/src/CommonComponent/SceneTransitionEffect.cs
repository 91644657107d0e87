namespace CommonComponent
{
    /// <summary> How the view changes between levels: at once, or by fading the camera. </summary>
    public enum SceneTransitionEffect
    {
        /// <summary>
        /// None is 0, so an unset value means no effect.
        /// </summary>
        None = 0,
        CameraFade,
    }
}
