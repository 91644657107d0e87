/*
 * Loads a shared emotion profile from Resources on first access and caches it in a static field
 * for later reads.
 */
using AvatarEmotion;
using UnityEngine;

namespace VRAvatar
{
    public static class RecognitionExpressionDefaultProfile
    {
        private static string defaultProfilePath = "AvatarEmotion/DefaultAvatarProfile";
        private static AvatarEmotionProfile defaultProfile = null;
        public static AvatarEmotionProfile DefaultAvatarEmotionProfile
        {
            get
            {
                // If the load finds nothing, the field stays null, so each later access retries
                // Resources.Load.
                if(defaultProfile == null)
                {
                    defaultProfile = Resources.Load<AvatarEmotionProfile>(defaultProfilePath);
                }

                return defaultProfile;
            }
        }
    }
}
