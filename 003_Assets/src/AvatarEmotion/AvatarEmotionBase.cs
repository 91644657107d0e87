/*
 * Base for components that drive an avatar's face. It holds one EmotionPlayerBase set from
 * outside, and subclasses push values through SetEmotion and SetSentiment. Both do nothing until
 * SetPlayer has been called.
 */
using UnityEngine;

namespace AvatarEmotion
{
    public abstract class AvatarEmotionBase : MonoBehaviour
    {
        private EmotionPlayerBase emotionPlayer;

        public void SetPlayer(EmotionPlayerBase player)
        {
            emotionPlayer = player;
        }

        protected void SetEmotion(EmotionFactors emotionFactors)
        {
            if (emotionPlayer != null)
            {
                emotionPlayer.PlayEmotion(emotionFactors);
            }
        }

        protected void SetSentiment(SentimentFactors sentimentFactors)
        {
            if (emotionPlayer != null)
            {
                emotionPlayer.PlaySentiment(sentimentFactors);
            }
        }
    }
}
