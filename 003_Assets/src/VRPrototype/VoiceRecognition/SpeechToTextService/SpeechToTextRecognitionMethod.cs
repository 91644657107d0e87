namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// Each member needs an entry in the manager's HandlerTypeNames, or registering a machine of it
    /// fails.
    /// </summary>
    public enum SpeechToTextRecognitionMethod
    {
        GoogleNonStreaming,
        IBMWatsonStreaming,
        IBMWatsonNonStreaming,
    }
}
