namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    /// <summary>
    /// Sentiment of a text: label (positive, negative, neutral) and score from -1 to 1
    /// </summary>
    public struct EmotionRecognizeSentimentScore
    {
        /// <summary>
        /// Set from the score's sign only: 0 gives neutral and 0.1 gives positive.
        /// </summary>
        public string label;
        public float score;
    }
}
