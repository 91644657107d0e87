namespace CommonComponent.Vad
{
    /// <summary> The voice chat service in use. </summary>
    public enum VoiceChatSolution
    {
        /// <summary>
        /// None (0) is the default: no voice chat service is selected.
        /// </summary>
        None = 0,
        Photon,
    }
}
