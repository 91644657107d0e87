using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    // Backdrop put in front of the viewer's camera while in-room panels are open and the camera is moved far away.
    public class ViewerCameraBackgrounMaker : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot = null;
        /// <summary>
        /// Distance in world units along the camera's forward direction.
        /// </summary>
        [SerializeField] private float distanceFromCamera = 10f;
        [SerializeField] private bool followCamera = true;

        private Camera viewCamera = null;
        private bool isUiVisible = false;

        private GameObject Root => uiRoot != null ? uiRoot : gameObject;

        public void SetViewCamera(Camera inCamera)
        {
            viewCamera = inCamera;
        }

        public bool IsUiVisible()
        {
            return isUiVisible;
        }

        public void SetUiVisible(bool visible)
        {
            isUiVisible = visible;
            if (Root.activeSelf != visible)
            {
                Root.SetActive(visible);
            }
        }

        // Puts the backdrop straight ahead of the camera; with isForce it is placed even when it doesn't follow the camera.
        public void UpdateUiRootTransform(bool isForce)
        {
            // Without a camera nothing moves. A non-following backdrop moves only when forced.
            if (viewCamera == null || (!followCamera && !isForce))
            {
                return;
            }

            Transform camTrans = viewCamera.transform;
            Transform rootTrans = Root.transform;
            // Example: a camera at the origin facing +z with distance 10 puts the backdrop at (0,
            // 0, 10), facing the same way.
            rootTrans.position = camTrans.position + camTrans.forward * distanceFromCamera;
            rootTrans.rotation = camTrans.rotation;
        }

        /// <summary>
        /// Runs after all Update calls, so the backdrop uses the camera pose moved this frame.
        /// </summary>
        private void LateUpdate()
        {
            if (isUiVisible && followCamera)
            {
                UpdateUiRootTransform(false);
            }
        }
    }
}
