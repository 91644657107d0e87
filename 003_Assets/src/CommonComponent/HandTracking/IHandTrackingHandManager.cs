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
            // The pointer is created once, on the ray object if there is one, otherwise on this
            // hand's GameObject; later calls only re-enable it and ignore style.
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
                // The hand id is given once, at creation, so the pointer follows the hand that
                // created it.
                laserPointer.SetHandId(handId);
            }
            laserPointer.enabled = true;
        }

        public void DisableLaserPointer()
        {
            if (laserPointer != null)
            {
                // Disabled, not destroyed, so the next EnableLaserPointer reuses it.
                laserPointer.enabled = false;
            }
        }

        public void SetLaserPointerRayVisible(bool visible)
        {
            // Before the first EnableLaserPointer there is no pointer, and this does nothing.
            if (laserPointer != null)
            {
                laserPointer.SetLaserPointerVisible(visible);
            }
        }

        /// <summary> Number of hand joints reported: wrist, then four joints per finger from thumb to little finger (8 = index tip). </summary>
        public const int FingerJointCount = 21;

        protected readonly Vector3[] fingersPosition = new Vector3[FingerJointCount];

        /// <summary> World positions of the hand joints (see FingerJointCount). </summary>
        public Vector3[] GetFingersPosition()
        {
            // Returns the same array every time, not a copy, so callers see later updates.
            return fingersPosition;
        }

        public bool IsShowRaycast { get; private set; } = true;

        /// <summary> Shows or hides the ray that points from the hand. </summary>
        public void SetShowRaycast(bool show)
        {
            IsShowRaycast = show;
            // Before a pointer exists, only IsShowRaycast changes.
            SetLaserPointerRayVisible(show);
        }
    }
}
