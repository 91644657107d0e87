using CommonComponent;
using UnityEngine;

namespace VRMeeting.TransformPose
{
    // Keeps an object readable from any distance: its size grows with the distance to the user's head
    // (fixedSize per metre), kept between minSize and maxSize times its original scale.
    public class MaintainSize : MonoBehaviour
    {
        public float fixedSize = 0.0025f;
        public float minSize = 0.5f;
        public float maxSize = 2.0f;

        private Vector3 originalScale;

        private void Awake()
        {
            // Captured once, so a scale set on the object later is overwritten by the next
            // LateUpdate.
            originalScale = transform.localScale;
        }

        private void LateUpdate()
        {
            // An original x scale of zero or less would divide by zero or flip the factor.
            if (VRSystem.instance.HmdManager == null || VRSystem.instance.HmdManager.CameraHeadObj == null || originalScale.x <= 0.0f)
            {
                return;
            }
            float distance = Vector3.Distance(transform.position, VRSystem.instance.HmdManager.CameraHeadObj.transform.position);
            // Only the x scale is used, and all axes get the same factor. Example: 2 m × 0.0025 /
            // 0.001 = 5, clamped to 2.
            float factor = Mathf.Clamp(distance * fixedSize / originalScale.x, minSize, maxSize);
            transform.localScale = originalScale * factor;
        }
    }
}
