using UnityEngine;

namespace VRMeeting.NoneVR
{
    // Camera that renders the common canvas in viewer mode: either placed in the world or as a child of a target root.
    public class ViewerCommonCanvasCameraController : MonoBehaviour
    {
        [SerializeField] private Camera viewCamera;
        [SerializeField] private RenderTexture renderTexture;
        [SerializeField] private GameObject interactVrUiController;

        private CommonCanvasCameraRenderType renderType = CommonCanvasCameraRenderType.Default;
        private CommonCanvasCameraMode cameraMode = CommonCanvasCameraMode.Child;
        private Transform targetCameraRootTrans;

        public Camera ViewCamera => viewCamera;

        public bool IsViewCameraActive => viewCamera != null && viewCamera.gameObject.activeSelf;

        public Transform TargetCameraRootTrans
        {
            get => targetCameraRootTrans;
            // Setting the root re-applies the current mode at once, so assign it after
            // SetViewCameraParameters when the mode is changing.
            set
            {
                targetCameraRootTrans = value;
                ApplyCameraMode();
            }
        }

        public void SetViewCameraParameters(CommonCanvasCameraRenderType type, CommonCanvasCameraMode mode, CameraClearFlags clearFlags)
        {
            renderType = type;
            cameraMode = mode;

            if (viewCamera == null)
                return;

            viewCamera.clearFlags = clearFlags;
            // Only the Texture render type draws into the render texture. Every other type clears
            // the target and renders to the screen.
            viewCamera.targetTexture = renderType == CommonCanvasCameraRenderType.Texture ? renderTexture : null;
            ApplyCameraMode();
        }

        public void SetViewCameraActive(bool value)
        {
            if (viewCamera != null && viewCamera.gameObject.activeSelf != value)
            {
                viewCamera.gameObject.SetActive(value);
            }
        }

        public void SetInteractVrUiContollerActive(bool value)
        {
            if (interactVrUiController != null && interactVrUiController.activeSelf != value)
            {
                interactVrUiController.SetActive(value);
            }
        }

        private void ApplyCameraMode()
        {
            if (viewCamera == null)
                return;

            // Child mode does nothing until a root is assigned, so a null root leaves the camera
            // where it was.
            if (cameraMode == CommonCanvasCameraMode.Child && targetCameraRootTrans != null)
            {
                // Passing false keeps the local values instead of the world pose. They are then
                // zeroed so the camera sits exactly on the root with its orientation.
                viewCamera.transform.SetParent(targetCameraRootTrans, false);
                viewCamera.transform.localPosition = Vector3.zero;
                viewCamera.transform.localRotation = Quaternion.identity;
            }
            else if (cameraMode == CommonCanvasCameraMode.WorldPos)
            {
                // Passing true keeps the camera's current world pose while it moves back under
                // this object.
                viewCamera.transform.SetParent(transform, true);
            }
        }
    }
}
