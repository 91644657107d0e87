using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Corrects the height calibration when the headset's floor drifts (Focus headsets):
    /// a steady head height clearly above the calibrated standing height can only be drift, so the user is recalibrated as standing there
    /// </summary>
    public class FocusAutoCalibrator
    {
        /// <summary>
        /// Standard deviation of the head height (m) below which the head counts as steady.
        /// </summary>
        private static readonly float SteadyHeightStd = 0.02f;
        // how far above the standing height counts as drift (m)
        private static readonly float DriftMargin = 0.1f;
        // how long the drift has to last before recalibrating (s)
        private static readonly float DriftDuration = 3.0f;
        /// <summary>
        /// Fewer samples than this give no trustworthy average or deviation.
        /// </summary>
        private static readonly int MinValueCount = 30;

        private readonly ValueQueue hmdHeightQueue;
        private float driftTime = 0f;

        public FocusAutoCalibrator(ValueQueue hmdHeightQueue)
        {
            this.hmdHeightQueue = hmdHeightQueue;
        }

        public void Update()
        {
            VRMeetingAvatarManager avatarManager = VRMeetingAvatarManager.instance;
            if (avatarManager == null || hmdHeightQueue == null || hmdHeightQueue.ValueCount < MinValueCount)
            {
                // Any break resets the timer, so drift has to last DriftDuration without a break.
                driftTime = 0f;
                return;
            }

            bool isSteady = hmdHeightQueue.STD < SteadyHeightStd;
            // With a standing height of 1.60 m, only an average above 1.70 m counts.
            bool isAboveStanding = hmdHeightQueue.Average > avatarManager.UnscaledStandPoseHmdHeight + DriftMargin;
            if (!isSteady || !isAboveStanding)
            {
                driftTime = 0f;
                return;
            }

            driftTime += Time.deltaTime;
            if (driftTime >= DriftDuration)
            {
                Debug.Log("[FocusAutoCalibrator::Update] Height drift detected, recalibrate at stand pose. Height: " + hmdHeightQueue.Average);
                // The timer is reset before calibrating, so another run of 3 s is needed before
                // the next recalibration.
                driftTime = 0f;
                avatarManager.CalibrateAtStandPose();
            }
        }
    }
}
