/*
 * Asset holding the tuning for how a recognized emotion is performed: a curve shape, its duration
 * in seconds, a cross-fade ratio and per-emotion strengths. All are set in the Inspector and
 * exposed read-only. AvatarSentimentActor reads the curve and the duration.
 */
using UnityEngine;

namespace AvatarEmotion
{
    public class AvatarEmotionProfile : ScriptableObject
    {
        public AnimationCurve PerformingCurve
        {
            get { return performingCurve; }
        }

        public float PerformingTime
        {
            get { return performingTime; }
        }

        public float MaxCrossFadingRatio
        {
            get { return maxCrossFadingRatio; }
        }

        public EmotionPerformingStrengths PerformingStrengths
        {
            get { return performingStrengths; }
        }

        [SerializeField]
        private AnimationCurve performingCurve;

        [SerializeField]
        private float performingTime;

        [SerializeField]
        private float maxCrossFadingRatio;

        [SerializeField]
        private EmotionPerformingStrengths performingStrengths;
    }
}
