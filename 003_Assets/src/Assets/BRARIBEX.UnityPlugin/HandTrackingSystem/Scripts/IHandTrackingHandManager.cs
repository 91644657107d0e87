using UnityEngine;

namespace CommonComponent.HandTracking
{
    /// <summary>
    /// One tracked hand: whether the hand is detected, its model and the ray object that points from it,
    /// and its laser pointer. The hand tracking device reports the hand's state.
    /// </summary>
    public abstract class IHandTrackingHandManager : MonoBehaviour
    {
        public Hand handId;

        protected GameObject handObj;
        protected GameObject handRayObj;
        protected IHandLaserPointer laserPointer;

        public GameObject HandObj => handObj;
        public GameObject HandRayObj => handRayObj;

        public abstract bool IsHandDetected { get; }

        /// <summary> Whether the pinch ray (instead of the palm ray) is computed. </summary>
        public bool IsCalculatePinchRay { get; set; } = true;

        public bool IsLaserPointerEnabled => laserPointer != null && laserPointer.enabled;

        /// <summary> Whether the hand has not moved since the last frame. </summary>
        public abstract bool IsHandMotionNone();

        /// <summary> Updates the hand (and its ray) from the device's latest data. </summary>
        public abstract void UpdateHand();

        public void EnableLaserPointer(HandLaserPointerStyle style)
        {
            if (laserPointer == null)
            {
                GameObject parent = handRayObj != null ? handRayObj : gameObject;
                switch (style)
                {
                    case HandLaserPointerStyle.CustomizedStyle_Omni3:
                    default:
                        laserPointer = parent.AddComponent<CustomizedHandLaserPointerOmni3>();
                        break;
                }
                laserPointer.SetHandId(handId);
            }
            laserPointer.enabled = true;
        }

        public void DisableLaserPointer()
        {
            if (laserPointer != null)
            {
                laserPointer.enabled = false;
            }
        }

        public void SetLaserPointerRayVisible(bool visible)
        {
            if (laserPointer != null)
            {
                laserPointer.SetLaserPointerVisible(visible);
            }
        }
    }
}
