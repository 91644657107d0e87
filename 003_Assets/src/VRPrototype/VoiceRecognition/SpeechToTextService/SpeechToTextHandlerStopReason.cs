namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// Why a handler reports it stopped through OnHandlerStopped: by request or by timeout.
    /// </summary>
    public enum SpeechToTextHandlerStopReason
    {
        Stop,
        Timeout,
    }
}
