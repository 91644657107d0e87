namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    /// <summary>
    /// Where the emotion comes from: text analysis of the speech (natural language processing) or the speech service itself
    /// </summary>
    public enum EmotionRecognitionMethod
    {
        /// <summary>
        /// Each recognized text's sentiment is used as its emotion.
        /// </summary>
        GoogleNaturalLanguageProcessing,
        GoogleNonStreaming,
    }
}
