namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// What stop listeners receive: the reason the handler stopped and its message.
    /// </summary>
    public struct SpeechToTextHandlerStopResponse
    {
        public SpeechToTextHandlerStopReason reason;
        public string message;
    }
}
