using CommonComponent;
using UnityEngine;

namespace VRMeeting.Teleport
{
    /// <summary>
    /// The pinch-and-drag turning slider: while pinching, the dot follows the hand sideways; releasing past
    /// the left or right mark turns the player that way.
    /// </summary>
    public class HandTrackingPinchRotateUIView : MonoBehaviour
    {
        [SerializeField]
        private Transform dot = null;
        [SerializeField]
        private GameObject leftMark = null;
        [SerializeField]
        private GameObject rightMark = null;
        /// <summary>
        /// The turn threshold is checked against the raw offset, while the dot is clamped to
        /// maxDotOffset. With 0.08 and 0.1, the mark lights up while the dot can still move 2 cm
        /// further.
        /// </summary>
        [SerializeField]
        private float triggerDistance = 0.08f;
        [SerializeField]
        private float maxDotOffset = 0.1f;

        private Vector3 localPositionToHead;
        private Vector3 dotOriginPosition;
        private bool isPinching;

        /// <summary>
        /// Read when the pinch is released to pick the turn direction. Every reset clears both.
        /// </summary>
        public bool IstriggerRight { get; private set; }
        public bool IstriggerLeft { get; private set; }

        private void Awake()
        {
            if (dot != null)
            {
                dotOriginPosition = dot.localPosition;
            }
        }

        /// <summary> Shows the slider at a position given in the head's local space. </summary>
        public void Show(Vector3 positionInHeadSpace)
        {
            localPositionToHead = positionInHeadSpace;
            ResetDot();
            gameObject.SetActive(true);
            MoveInFrontOfPlayerImmediately();
        }

        public void Hide()
        {
            isPinching = false;
            ResetDot();
            gameObject.SetActive(false);
        }

        public void onPinchDown()
        {
            isPinching = true;
            ResetDot();
        }

        /// <summary> Moves the dot by the hand's sideways offset since the pinch began. </summary>
        public void setDotPosition(float offsetX)
        {
            if (!isPinching)
            {
                return;
            }

            float clamped = Mathf.Clamp(offsetX, -maxDotOffset, maxDotOffset);
            if (dot != null)
            {
                dot.localPosition = dotOriginPosition + new Vector3(clamped, 0f, 0f);
            }

            IstriggerRight = offsetX >= triggerDistance;
            IstriggerLeft = offsetX <= -triggerDistance;

            if (rightMark != null)
            {
                rightMark.SetActive(IstriggerRight);
            }
            if (leftMark != null)
            {
                leftMark.SetActive(IstriggerLeft);
            }
        }

        public void onPinchUp()
        {
            isPinching = false;
            ResetDot();
        }

        public void MoveInFrontOfPlayerImmediately()
        {
            if (VRSystem.instance == null || VRSystem.instance.HmdManager == null || VRSystem.instance.HmdManager.CameraHeadObj == null)
            {
                return;
            }

            Transform head = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            // The full head rotation is copied, including pitch and roll.
            transform.position = head.TransformPoint(localPositionToHead);
            transform.rotation = head.rotation;
        }

        private void ResetDot()
        {
            IstriggerRight = false;
            IstriggerLeft = false;
            if (dot != null)
            {
                dot.localPosition = dotOriginPosition;
            }
            if (rightMark != null)
            {
                rightMark.SetActive(false);
            }
            if (leftMark != null)
            {
                leftMark.SetActive(false);
            }
        }
    }
}
