namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    /// <summary>
    /// Analysis of one sentence of the recognized text
    /// </summary>
    public struct EmotionRecognizeSentenceAnalysis
    {
        /// <summary>
        /// Null when the service's sentence has no text content.
        /// </summary>
        public string sentence;
        public bool sentenceSentimentAnalyze;
        public bool sentenceEmotionAnalyze;
        public EmotionRecognizeSentimentScore sentimentScore;
        public EmotionRecognizeEmotionScore emotionScore;
    }
}
