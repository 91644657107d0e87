using CommonComponent;
using UnityEngine;

namespace VRMeeting.Altatro.VFB.BuildingManagement
{
    /// <summary>
    /// While enabled, keeps the panel at the height of the user's head (eased).
    /// </summary>
    public class PanelHeightAdjustController : MonoBehaviour
    {
        [SerializeField]
        private float heightOffset = 0f;
        [SerializeField]
        private float followSpeed = 0.1f;

        private void Update()
        {
            // Returns every frame until the VR system, HMD manager and head object all exist.
            // Until then the panel keeps its current height.
            if (VRSystem.instance == null || VRSystem.instance.HmdManager == null || VRSystem.instance.HmdManager.CameraHeadObj == null)
            {
                return;
            }

            float targetY = VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y + heightOffset;
            Vector3 position = transform.position;
            // Moves a fixed share of the gap each frame, so the speed depends on frame rate. With
            // 0.1, y 1.0 toward 2.0 becomes 1.1. Lerp clamps the factor, so 1 snaps at once.
            position.y = Mathf.Lerp(position.y, targetY, followSpeed);
            transform.position = position;
        }
    }
}
