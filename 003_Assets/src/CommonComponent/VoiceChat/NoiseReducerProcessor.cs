namespace CommonComponent.VoiceChat
{
    /// <summary> Noise reduction of the local microphone input; the voice chat reads the switch for each audio frame. </summary>
    public static class NoiseReducerProcessor
    {
        /// <summary>
        /// Off until set, and shared by every voice chat instance.
        /// </summary>
        public static bool enableNoiceReducer = false;
    }
}
