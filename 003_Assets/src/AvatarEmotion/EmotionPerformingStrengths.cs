using System;

namespace AvatarEmotion
{
    /// <summary>
    /// How strongly each emotion is shown on the face (1 = as recognized)
    /// </summary>
    [Serializable]
    public struct EmotionPerformingStrengths
    {
        /// <summary>
        /// Each recognized score is multiplied by its strength, so 0 hides that emotion.
        /// </summary>
        public float anger;
        public float disgust;
        public float fear;
        public float joy;
        public float sadness;
        /// <summary>
        /// A value of 0 or less is treated as 1 by AvatarEmotionActor.
        /// </summary>
        public float neutral;
    }
}
