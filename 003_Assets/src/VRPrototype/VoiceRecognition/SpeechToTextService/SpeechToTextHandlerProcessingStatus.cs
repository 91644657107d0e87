namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// Member names form localization keys in ToL10NString, so a rename needs its string renamed
    /// too.
    /// </summary>
    public enum SpeechToTextHandlerProcessingStatus
    {
        Initial,
        VoiceDetected,
        Silence,
        NotEnoughAudioToProcess,
        Recognizing,
        RecognizingPartial,
        RecognizingFinalAndSuccess,
        RecognizingNoResult,
        RecognizingError,
        MissingRecognitionCallback,
        LastMessageNotSupport,
    }
}
