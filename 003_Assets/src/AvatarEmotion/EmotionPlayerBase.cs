/*
 * Output side of the emotion system, turning emotion or sentiment values into avatar expressions.
 */
namespace AvatarEmotion
{
    public abstract class EmotionPlayerBase
    {
        public abstract void PlayEmotion(EmotionFactors emotionFactors);

        public abstract void PlaySentiment(SentimentFactors sentimentFactors);
    }
}
