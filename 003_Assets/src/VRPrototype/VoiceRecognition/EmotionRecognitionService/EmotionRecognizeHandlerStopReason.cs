namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    /// <summary>
    /// Speech to text stops map here: Stop and Timeout keep their meaning, and any other reason
    /// becomes Error.
    /// </summary>
    public enum EmotionRecognizeHandlerStopReason
    {
        Stop,
        Timeout,
        Error,
    }
}
