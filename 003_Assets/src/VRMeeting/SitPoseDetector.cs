using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Tells from the HMD height whether the user sits or stands: the height has to be steady,
    /// then below the middle of the calibrated sit and stand heights means sitting
    /// </summary>
    public class SitPoseDetector
    {
        // the height is steady when it varies less than this (m)
        private static readonly float SteadyHeightStd = 0.03f;
        // keeps the pose from flickering around the threshold (m)
        private static readonly float Hysteresis = 0.03f;
        /// <summary>
        /// With fewer samples than this there is no decision, and the pose keeps its last value.
        /// </summary>
        private static readonly int MinValueCount = 10;

        private readonly ValueQueue hmdHeightQueue;
        private float detectingThreshold;
        private bool isSitPoseDetected = false;

        public bool IsSitPoseDetected => isSitPoseDetected;
        public float DetectingThreshold => detectingThreshold;

        public SitPoseDetector(ValueQueue hmdHeightQueue)
        {
            this.hmdHeightQueue = hmdHeightQueue;
            // The threshold stays 0 when no avatar manager exists yet; call
            // UpdateDetectingThreshold again once it does.
            UpdateDetectingThreshold();
        }

        /// <summary>
        /// Call after the sit or stand height changes (calibration)
        /// </summary>
        public void UpdateDetectingThreshold()
        {
            if (VRMeetingAvatarManager.instance == null)
            {
                return;
            }
            float standHeight = VRMeetingAvatarManager.instance.UnscaledStandPoseHmdHeight;
            float sitHeight = VRMeetingAvatarManager.instance.UnscaledSitPoseHmdHeight;
            // Example: stand 1.6 m and sit 1.2 m give 1.4 m; sitting is then detected below 1.37 m
            // and standing above 1.43 m.
            detectingThreshold = (standHeight + sitHeight) * 0.5f;
        }

        public void Update()
        {
            // While the height moves or samples are too few, the last pose is kept.
            if (hmdHeightQueue == null || hmdHeightQueue.ValueCount < MinValueCount || hmdHeightQueue.STD > SteadyHeightStd)
            {
                return;
            }

            float height = hmdHeightQueue.Average;
            if (isSitPoseDetected)
            {
                if (height > detectingThreshold + Hysteresis)
                {
                    isSitPoseDetected = false;
                }
            }
            else if (height < detectingThreshold - Hysteresis)
            {
                isSitPoseDetected = true;
            }
        }
    }
}
