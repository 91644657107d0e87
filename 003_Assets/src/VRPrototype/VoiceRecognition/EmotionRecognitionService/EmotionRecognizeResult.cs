using VR = VRPrototype.VoiceRecognition.Definitions;

namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    /// <summary>
    /// Sentiment and emotion analysis of a recognized text, for the whole document and for each sentence
    /// </summary>
    public struct EmotionRecognizeResult
    {
        public string analyzedDocument;
        public VR.LanguageCode languageCode;
        /// <summary>
        /// Check these flags before reading the scores. A score that was not analyzed keeps its
        /// default of zero, which also reads as neutral.
        /// </summary>
        public bool documentSentimentAnalyze;
        public bool documentEmotionAnalyze;
        public EmotionRecognizeSentimentScore documentSentimentScore;
        public EmotionRecognizeEmotionScore documentEmotionScore;
        /// <summary>
        /// The natural language handler leaves this empty, not null, when the service returns no
        /// sentences.
        /// </summary>
        public EmotionRecognizeSentenceAnalysis[] sentenceAnalysis;
    }
}
