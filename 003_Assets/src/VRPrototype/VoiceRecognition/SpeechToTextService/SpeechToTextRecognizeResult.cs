namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// Result passed to recognition callbacks; alternatives and keywords are null in a default
    /// struct.
    /// </summary>
    public struct SpeechToTextRecognizeResult
    {
        public bool final;
        public bool keywordExist;
        public SpeechToTextRecognitionAlternatives[] alternatives;
        public SpeechToTextRecognitionAlternatives[] keywords;
    }
}
