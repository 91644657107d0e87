/*
 * Runs a dedicated capture camera that normally renders a 640x360 preview texture and, on request,
 * renders one frame at a configurable size into a second texture that it publishes on the event
 * bus. Enable creates the camera object, preview texture and camera component the first time, then
 * parents and poses the camera and applies the capture mode. Capture and Disable expect Enable to
 * have run first. Capture points the camera at the full-size texture, renders, raises the event
 * and then points it back at the preview. Dispose destroys the textures and camera object and
 * clears the references, so a later Enable rebuilds them.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.ScreenCapture;

namespace VRMeeting.ScreenCapture
{
    /// <summary>
    /// Service to handle screen capture functionality
    /// </summary>
    public class ScreenCaptureService : System.IDisposable
    {
        public RenderTexture PreviewCameraRenderTexture { get { return previewCamRT; } }
        public bool IsEnable { get { return isEnable; } }
        public ScreenCaptureMode ScreenCaptureMode { get { return currentScreenCaptureMode; } }

        private GameObject cameraObject;
        private Camera captureCamera;
        private RenderTexture previewCamRT;
        private RenderTexture camRT;
        private bool isEnable;
        private Quaternion normalCameraLocalRotation;
        private ScreenCaptureMode currentScreenCaptureMode = ScreenCaptureMode.NormalMode;

        private int renderTextureWidth = 1280;
        private int renderTextureHeight = 720;

        /// <summary>
        /// A negative value leaves that dimension unchanged, but zero is accepted. For example,
        /// (1920, -1) gives 1920x720. The new size only takes effect at the next Capture.
        /// </summary>
        public void SetCaptureTextureSize(int width, int height)
        {
            Debug.Log($"[ScreenCaptureService::SetCaptureTextureSize] W: {width}, H: {height}");
            if (width >= 0)
                renderTextureWidth = width;
            if (height >= 0)
                renderTextureHeight = height;
        }

        public Camera GetCamera()
        {
            return captureCamera;
        }

        /// <summary>
        /// On later calls the existing objects are reused and only the parent, pose and mode
        /// change. The culling mask and near plane are set only when the Camera component is first
        /// added.
        /// </summary>
        public void Enable(Transform parent, Vector3 localPosition, Quaternion localRotation, ScreenCaptureMode mode = ScreenCaptureMode.NormalMode)
        {
            currentScreenCaptureMode = mode;
            // Create camera
            if (cameraObject == null)
            {
                cameraObject = new GameObject();
                cameraObject.name = "ScreenCaptureCamera";
            }
            // Create preview cam render texture
            if (previewCamRT == null)
            {
                previewCamRT = new RenderTexture(640, 360, 24);
                previewCamRT.name = "PreviewScreenCaptureServiceRT";
            }
            // Preview size
            previewCamRT.width = 640;
            previewCamRT.height = 360;
            // Setup camera
            if (captureCamera == null)
            {
                captureCamera = cameraObject.AddComponent<Camera>();
                cameraObject.AddComponent<VRMeetingMirror>();
                
                captureCamera.nearClipPlane = 0.02f;
                // The preview texture is the camera's default target, and Capture switches back to
                // it after each shot.
                captureCamera.targetTexture = previewCamRT;

                // Not renders Controller, MirrorCameraIgnore and UI
                captureCamera.cullingMask &= ~LayerMask.GetMask(new string[]
                {
                    "Controller", "MirrorCameraIgnore",
                    "SyncMenuSystemUiExcludeFromScreenCapture", "UIExcludeFromScreenCapture"
                });
            }
            // Move camera
            cameraObject.transform.parent = parent;
            cameraObject.transform.localPosition = localPosition;
            cameraObject.transform.localRotation = localRotation;
            // The base rotation is kept so that ChangeCameraDirection starts from it each time
            // instead of stacking turns.
            normalCameraLocalRotation = localRotation;
            ChangeCameraDirection(mode);
            // Active camera
            cameraObject.SetActive(true);
            isEnable = true;
        }

        public void ChangeCameraFov(float fovInDegree)
        {
            if (captureCamera != null)
            {
                captureCamera.fieldOfView = fovInDegree;
                // The value is clamped to 10–180 degrees, so 5 becomes 10 and 200 becomes 180.
                captureCamera.fieldOfView = Mathf.Min(180.0f, Mathf.Max(10.0f, captureCamera.fieldOfView));
            }
        }

        public float GetCameraFov()
        {
            if (captureCamera != null)
            {
                return captureCamera.fieldOfView;
            }
            // Zero means the camera has not been created yet.
            return 0.0f;
        }

        public void ChangeCameraDirection(ScreenCaptureMode mode)
        {
            // The mode is recorded even when there is no camera object, and Capture attaches it to
            // the event.
            currentScreenCaptureMode = mode;
            if (cameraObject != null)
            {
                switch (mode)
                {
                    case ScreenCaptureMode.NormalMode:
                        cameraObject.transform.localRotation = normalCameraLocalRotation;
                        break;

                    case ScreenCaptureMode.SelfieMode:
                        // Turn the camera around the y axis
                        cameraObject.transform.localRotation = normalCameraLocalRotation;
                        cameraObject.transform.Rotate(new Vector3(0, 1, 0), 180f);
                        break;
                }
            }
        }

        /// <summary>
        /// The camera is only deactivated here. Its textures and components are kept for the next
        /// Enable.
        /// </summary>
        public void Disable()
        {
            cameraObject.SetActive(false);
            isEnable = false;
        }

        public void Dispose()
        {
            if (captureCamera != null)
            {
                // The target is detached before the preview texture is destroyed. The Camera
                // component goes away with cameraObject.
                captureCamera.targetTexture = null;
                captureCamera = null;
            }

            if (camRT != null)
            {
                GameObject.Destroy(camRT);
                camRT = null;
            }

            if (previewCamRT != null)
            {
                GameObject.Destroy(previewCamRT);
                previewCamRT = null;
            }

            if (cameraObject != null)
            {
                GameObject.Destroy(cameraObject);
                cameraObject = null;
            }
        }

        public void Capture()
        {
            // Recreate render target when the requested size has changed
            if (camRT != null && (camRT.width != renderTextureWidth || camRT.height != renderTextureHeight))
            {
                GameObject.Destroy(camRT);
                camRT = null;
            }
            // Create render target if not exists
            if (camRT == null)
            {
                camRT = new RenderTexture(renderTextureWidth, renderTextureHeight, 24);
                camRT.name = "ScreenCaptureServiceRT";
            }
            if (camRT != null)
            {
                Debug.Log("[ScreenCapture::Capture] Render notag version photo");
                captureCamera.targetTexture = camRT;
                // The render finishes before the event fires, so listeners receive a complete
                // frame. camRT stays owned by this service: the next Capture renders over it, and
                // a size change or Dispose destroys it.
                captureCamera.Render();
                EventBus.TriggerEvent(new ScreenCaptureEvent(camRT, currentScreenCaptureMode));
                Debug.Log($"[ScreenCapture::Capture] screen shot captured !!! {renderTextureWidth} X {renderTextureHeight}");
                captureCamera.targetTexture = previewCamRT;
            }
            else
                Debug.LogWarning("[ScreenCapture::Capture] no camera render texture, abort...");
        }

    }
}
