namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// One candidate text of a result with its confidence value.
    /// </summary>
    public struct SpeechToTextRecognitionAlternatives
    {
        public string text;
        public float confidence;
    }
}
