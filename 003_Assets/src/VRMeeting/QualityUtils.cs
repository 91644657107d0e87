using UnityEngine;

namespace VRMeeting
{
    public static class QualityUtils
    {
        /// <summary>
        /// The value reported until SetVisualQuality is first called.
        /// </summary>
        private static VisualQuality currentVisualQuality = VisualQuality.Mid;

        public static void SetVisualQuality(VisualQuality quality)
        {
            // Size is the count sentinel, so any value from Size up, or below Low, falls back to
            // Low.
            if (quality < VisualQuality.Low || quality >= VisualQuality.Size)
            {
                Debug.LogWarning("[QualityUtils][SetVisualQuality] Unknown quality " + quality + ", use Low.");
                quality = VisualQuality.Low;
            }

            Debug.Log("[QualityUtils][SetVisualQuality] " + quality);
            currentVisualQuality = quality;
            // The enum value is used as the quality level index, so the enum order must match the
            // quality settings list.
            QualitySettings.SetQualityLevel((int)quality, true);
        }

        public static VisualQuality GetCurrentVisualQuality()
        {
            return currentVisualQuality;
        }
    }
}
