namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    /// <summary>
    /// Likelihood (0 to 1) of each emotion in a text
    /// </summary>
    public struct EmotionRecognizeEmotionScore
    {
        /// <summary>
        /// All five stay 0 unless the matching EmotionAnalyze flag is true.
        /// </summary>
        public float anger;
        public float disgust;
        public float fear;
        public float joy;
        public float sadness;
    }
}
