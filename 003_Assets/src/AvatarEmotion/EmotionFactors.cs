/*
 * Six emotion weights carried as one value. It supports component-wise addition and scaling by a
 * float from either side, so blends can be written as weighted sums.
 */
namespace AvatarEmotion
{
    /// <summary>
    /// A default instance has every weight at 0.
    /// </summary>
    public struct EmotionFactors
    {
        public float anger;
        public float disgust;
        public float fear;
        public float joy;
        public float sadness;
        public float neutral;

        public static EmotionFactors operator +(EmotionFactors a, EmotionFactors b)
        {
            return new EmotionFactors
            {
                anger = a.anger + b.anger,
                disgust = a.disgust + b.disgust,
                fear = a.fear + b.fear,
                joy = a.joy + b.joy,
                sadness = a.sadness + b.sadness,
                neutral = a.neutral + b.neutral
            };
        }

        /// <summary>
        /// Scales each weight, so 0.5 * {joy 0.8, anger 0.2} gives {joy 0.4, anger 0.1}. With
        /// addition, a*(1-t) + b*t mixes two states.
        /// </summary>
        public static EmotionFactors operator *(float d, EmotionFactors a)
        {
            return new EmotionFactors
            {
                anger = d * a.anger,
                disgust = d * a.disgust,
                fear = d * a.fear,
                joy = d * a.joy,
                neutral = d * a.neutral,
                sadness = d * a.sadness
            };
        }

        /// <summary>
        /// Delegates to the float-first form, so both orders give the same result.
        /// </summary>
        public static EmotionFactors operator *(EmotionFactors a, float d)
        {
            return d * a;
        }
    }
}
