namespace AvatarEmotion
{
    /// <summary>
    /// Sentiment to perform: score from -1 (negative) to 1 (positive)
    /// </summary>
    public struct SentimentFactors
    {
        /// <summary>
        /// Nothing here clamps the score to the -1 to 1 range.
        /// </summary>
        public float score;
    }
}
