namespace VRMeeting
{
    /// <summary>
    /// Kinds of backdrop; the value is the render queue the backdrop is drawn at.
    /// </summary>
    public enum BackdropType
    {
        /// <summary>
        /// Same value as BackdropUiManager.UiLayer.Front and the manager's starting render queue.
        /// </summary>
        Default = 3079,
        WebView = 3059,
    }
}
