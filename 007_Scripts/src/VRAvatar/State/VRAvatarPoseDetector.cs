using UnityEngine;

namespace VRAvatar.State
{
    /// <summary>
    /// Detects from the headset height whether the local user sits or stands and sets the pose state of the avatar
    /// </summary>
    public class VRAvatarPoseDetector : MonoBehaviour
    {
        // The head must stay past the threshold this long before the pose changes
        private const float PoseChangeDelay = 0.5f;

        private VRAvatarController avatarController;
        private VRAvatarPoseModifier poseModifier;
        private float sitDetectingThreshold;
        /// <summary>
        /// -1 means the head is not currently past the threshold. Otherwise this holds the
        /// Time.time at which it first crossed.
        /// </summary>
        private float passThresholdTime = -1f;
        private bool isShowVisualization = false;
        private GameObject visualization;

        public float SitDetectingThreshold { get { return sitDetectingThreshold; } }

        public void Init(VRAvatarController avatarController, VRAvatarPoseModifier poseModifier)
        {
            this.avatarController = avatarController;
            this.poseModifier = poseModifier;
            UpdateSitDetectingThreshold();
        }

        /// <summary>
        /// Halfway between the standing and the sitting head height of the avatar
        /// </summary>
        public void UpdateSitDetectingThreshold()
        {
            // Without avatar data the threshold keeps its last value. While that value is 0,
            // Update does nothing.
            if (avatarController == null || avatarController.AvatarData == null)
            {
                return;
            }
            float standHeight = avatarController.AvatarData.Height;
            float sitHeight = avatarController.AvatarData.SitHeight;
            // Example: a standing height of 1.6 and a sitting height of 1.2 give a threshold of
            // 1.4, measured from the avatar root.
            sitDetectingThreshold = (standHeight + sitHeight) * 0.5f;
            UpdateVisualization();
        }

        public void TogglePoseDetectVisualization(bool isActive)
        {
            isShowVisualization = isActive;
            UpdateVisualization();
        }

        private void Update()
        {
            // A threshold of 0 or less means it has not been computed yet.
            if (avatarController == null || poseModifier == null || sitDetectingThreshold <= 0f)
            {
                return;
            }
            int curStateId = poseModifier.GetCurStateId();
            // A negative id means the pose modifier has not entered a state yet.
            if (curStateId < 0)
            {
                return;
            }
            Transform hmd = avatarController.OriginHmd;
            if (hmd == null)
            {
                return;
            }

            // Uses the raw headset, relative to the avatar root's y, so the floor level does not
            // matter.
            float headHeight = hmd.position.y - avatarController.transform.position.y;
            bool isSitting = curStateId == (int)AvatarPoseState.SitState
                || curStateId == (int)AvatarPoseState.SitIdleState
                || curStateId == (int)AvatarPoseState.SitHandIKState;
            bool shouldSit = headHeight < sitDetectingThreshold;

            // The detector never changes the pose while a hand IK state runs. If the head agrees
            // with the current pose, the timer is reset.
            if (shouldSit == isSitting || curStateId == (int)AvatarPoseState.StandHandIKState || curStateId == (int)AvatarPoseState.SitHandIKState)
            {
                passThresholdTime = -1f;
                return;
            }

            // The first frame past the threshold only starts the timer.
            if (passThresholdTime < 0f)
            {
                passThresholdTime = Time.time;
                return;
            }
            // Example: if the head crosses at t = 10.0, the pose changes on the first frame at or
            // after 10.5. Coming back across earlier resets the timer.
            if (Time.time - passThresholdTime < PoseChangeDelay)
            {
                return;
            }
            // Reset before switching, so the next change again needs a full delay.
            passThresholdTime = -1f;
            if (shouldSit)
            {
                poseModifier.SetSitState();
            }
            else
            {
                poseModifier.SetDefaultState();
            }
        }

        private void UpdateVisualization()
        {
            if (!isShowVisualization)
            {
                if (visualization != null)
                {
                    Destroy(visualization);
                    visualization = null;
                }
                return;
            }
            if (visualization == null)
            {
                // A flat quad under this object, turned 90° about x so it lies horizontal and
                // marks the threshold height.
                visualization = GameObject.CreatePrimitive(PrimitiveType.Quad);
                visualization.name = "SitDetectingThreshold";
                visualization.transform.SetParent(transform, false);
                visualization.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
                visualization.transform.localScale = Vector3.one * 0.5f;
            }
            // Moved on every threshold update, so it follows recalibration.
            visualization.transform.localPosition = new Vector3(0f, sitDetectingThreshold, 0f);
        }

        private void OnDestroy()
        {
            // Needed when only this component is destroyed; the quad is a child of the avatar
            // object and would otherwise stay.
            if (visualization != null)
            {
                Destroy(visualization);
            }
        }
    }
}
