using System.Collections.Generic;
using UnityEngine;
using CommonComponent;

namespace VRMeeting
{
    /// <summary>
    /// Watches the headset and the controllers: how fast the controllers move, and whether the user has been idle
    /// (nothing moved) for a while, so that the avatar can rest its hands or go idle
    /// </summary>
    public class VRMeetingUserActivityDetector : MonoBehaviour
    {
        private static VRMeetingUserActivityDetector detector;
        public static VRMeetingUserActivityDetector instance
        {
            get
            {
                if (!detector)
                {
                    // Reuses a detector already in the scene. Only when none exists is one created
                    // and kept across scene loads.
                    detector = FindObjectOfType(typeof(VRMeetingUserActivityDetector)) as VRMeetingUserActivityDetector;
                    if (!detector)
                    {
                        GameObject obj = new GameObject("VRMeetingUserActivityDetector");
                        detector = obj.AddComponent<VRMeetingUserActivityDetector>();
                        DontDestroyOnLoad(obj);
                    }
                }
                return detector;
            }
        }

        // speeds are averaged over this time (s)
        private const float SpeedWindow = 1.0f;
        // a controller slower than this (m/s) is resting
        private const float ControllerMovingSpeed = 0.02f;
        // a controller keeps counting as moving for this long after it stops (s)
        private const float ControllerMovingHoldTime = 5.0f;
        // the head moves less than this (m/s) when the headset is put down
        private const float HmdMovingSpeed = 0.01f;
        // nothing moved for this long: the user is idle (s)
        private const float UserIdleTime = 60.0f;

        private class SpeedTracker
        {
            private readonly Queue<KeyValuePair<float, float>> samples = new Queue<KeyValuePair<float, float>>();
            private float distanceSum;
            private Vector3? lastPosition;

            public float AverageSpeed { get; private set; }
            /// <summary>
            /// float.MinValue means "never moved", so the moving checks stay false until the speed
            /// first passes the threshold.
            /// </summary>
            public float LastMovingTime { get; private set; } = float.MinValue;

            public void Update(Vector3? position, float time, float deltaTime, float movingSpeed)
            {
                float distance = 0f;
                if (position.HasValue && lastPosition.HasValue)
                {
                    distance = Vector3.Distance(position.Value, lastPosition.Value);
                }
                // A null position (not tracked) adds zero distance and clears the last position.
                // The first position after tracking returns therefore counts no jump from where
                // the device was before.
                lastPosition = position;

                samples.Enqueue(new KeyValuePair<float, float>(time, distance));
                distanceSum += distance;
                // Drops samples older than the window. The sample just added has Key equal to
                // time, so the queue never empties here, and a sample exactly one second old is
                // kept.
                while (samples.Count > 0 && samples.Peek().Key < time - SpeedWindow)
                {
                    distanceSum -= samples.Dequeue().Value;
                }
                // Speed is the path length over the last second divided by one second, so frame
                // rate does not change it: 0.01 m per frame at 60 fps sums to 0.6 m, i.e. 0.6 m/s.
                // The Max with zero absorbs float drift from the repeated subtraction.
                AverageSpeed = Mathf.Max(0f, distanceSum) / SpeedWindow;
                if (AverageSpeed > movingSpeed)
                {
                    LastMovingTime = time;
                }
            }
        }

        private readonly SpeedTracker hmdTracker = new SpeedTracker();
        private readonly SpeedTracker leftControllerTracker = new SpeedTracker();
        private readonly SpeedTracker rightControllerTracker = new SpeedTracker();
        private float startTime;

        public float AvgHmdSpeed => hmdTracker.AverageSpeed;
        public float AvgLeftControllerSpeed => leftControllerTracker.AverageSpeed;
        public float AvgRightControllerSpeed => rightControllerTracker.AverageSpeed;

        public bool IsLeftControllerMoving => Time.time - leftControllerTracker.LastMovingTime < ControllerMovingHoldTime;
        public bool IsRightControllerMoving => Time.time - rightControllerTracker.LastMovingTime < ControllerMovingHoldTime;

        /// <summary>
        /// Neither the headset nor a controller moved for a while
        /// </summary>
        public bool IsUserIdle
        {
            get
            {
                // startTime is a floor. LastMovingTime starts at float.MinValue, so without it the
                // user would count as idle as soon as the detector starts; with it, idle comes no
                // sooner than 60 s after Awake.
                float lastActiveTime = Mathf.Max(startTime, Mathf.Max(hmdTracker.LastMovingTime,
                    Mathf.Max(leftControllerTracker.LastMovingTime, rightControllerTracker.LastMovingTime)));
                return Time.time - lastActiveTime > UserIdleTime;
            }
        }

        public string DebugInfoString
        {
            get
            {
                return string.Format("Idle: {0}, HMD speed: {1:0.000}, Left speed: {2:0.000} ({3}), Right speed: {4:0.000} ({5})",
                    IsUserIdle, AvgHmdSpeed, AvgLeftControllerSpeed, IsLeftControllerMoving ? "moving" : "resting",
                    AvgRightControllerSpeed, IsRightControllerMoving ? "moving" : "resting");
            }
        }

        private void Awake()
        {
            // The first detector to wake claims the static. A later one still runs Update, but
            // instance keeps returning the first.
            if (detector == null)
            {
                detector = this;
            }
            startTime = Time.time;
        }

        private void OnDestroy()
        {
            if (detector == this)
            {
                // The static is cleared only when this is the registered one, so instance can find
                // or create a new detector next time.
                detector = null;
            }
        }

        private void Update()
        {
            VRSystem vrSystem = VRSystem.instance;
            // Without a VRSystem no sample is taken, so averages and moving times keep their last
            // values.
            if (vrSystem == null)
            {
                return;
            }
            float time = Time.time;
            float deltaTime = Time.deltaTime;

            Vector3? hmdPosition = null;
            if (vrSystem.HmdManager != null && vrSystem.HmdManager.CameraHeadObj != null)
            {
                hmdPosition = vrSystem.HmdManager.CameraHeadObj.transform.position;
            }
            hmdTracker.Update(hmdPosition, time, deltaTime, HmdMovingSpeed);
            leftControllerTracker.Update(GetControllerPosition(vrSystem.LeftControllerManager), time, deltaTime, ControllerMovingSpeed);
            rightControllerTracker.Update(GetControllerPosition(vrSystem.RightControllerManager), time, deltaTime, ControllerMovingSpeed);
        }

        private static Vector3? GetControllerPosition(IControllerManager controllerManager)
        {
            if (controllerManager == null || !controllerManager.IsTracked())
            {
                return null;
            }
            return controllerManager.TrackedPosition;
        }
    }
}
