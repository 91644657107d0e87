using CommonComponent;
using UnityEngine;

namespace VRMeeting.Teleport
{
    /// <summary> The turn-left / turn-right / close buttons shown in front of the player while teleporting with hand tracking. </summary>
    public class HandTrackingRotateUIView : MonoBehaviour
    {
        [SerializeField]
        private float distanceToPlayer = 0.6f;
        [SerializeField]
        private float heightOffset = -0.2f;
        [SerializeField]
        private GameObject leftHandUI = null;
        [SerializeField]
        private GameObject rightHandUI = null;
        [SerializeField]
        private GameObject hoverUI = null;
        [SerializeField]
        private GameObject gestureHintUI = null;

        /// <summary>
        /// Stored for callers. It also hides the gesture hint in Gun mode.
        /// </summary>
        private HandTrackingTeleportMode teleportMode;

        public HandTrackingTeleportMode TeleportMode => teleportMode;

        private void Start()
        {
            MoveInFrontOfPlayerImmediately();
        }

        public void SetTeleportMode(HandTrackingTeleportMode mode)
        {
            teleportMode = mode;
            if (gestureHintUI != null)
            {
                gestureHintUI.SetActive(mode != HandTrackingTeleportMode.Gun);
            }
        }

        public void SetHandInteractable(Hand hand, bool interactable)
        {
            // Any hand value other than LEFT uses the right hand's UI.
            GameObject handUI = hand == Hand.LEFT ? leftHandUI : rightHandUI;
            if (handUI != null)
            {
                handUI.SetActive(interactable);
            }
        }

        public void SetHover(bool isHovering)
        {
            // The activeSelf check avoids calling SetActive every frame, since RayCastState calls
            // this from its update.
            if (hoverUI != null && hoverUI.activeSelf != isHovering)
            {
                hoverUI.SetActive(isHovering);
            }
        }

        public void MoveInFrontOfPlayerImmediately()
        {
            if (VRSystem.instance == null || VRSystem.instance.HmdManager == null || VRSystem.instance.HmdManager.CameraHeadObj == null)
            {
                return;
            }

            Transform head = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            Vector3 forward = head.forward;
            forward.y = 0f;
            // When looking straight up or down, the flattened forward is almost zero (length below
            // 0.01). World forward is then used so that LookRotation gets a valid direction.
            if (forward.sqrMagnitude < 0.0001f)
            {
                forward = Vector3.forward;
            }
            forward.Normalize();

            // With the defaults, the UI sits 0.6 m ahead of the head on the horizontal and 0.2 m
            // below eye height.
            transform.position = head.position + forward * distanceToPlayer + Vector3.up * heightOffset;
            transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
        }
    }
}
