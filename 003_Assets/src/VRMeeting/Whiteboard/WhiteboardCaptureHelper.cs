/*
 * Captures a snapshot of the board. A temporary orthographic camera renders into a 1920x1080
 * render texture, which is read back into a `Texture2D`. For export, a save event is raised with
 * the texture; otherwise the texture is PNG-encoded and uploaded. Both public entry points store
 * one callback that gets a success flag and a message. The export result arrives through
 * `WhiteboardSnapshotSaveResultEvent`, matched by board id, while the upload result comes from web
 * service callbacks. The camera and render texture are created lazily, kept between captures, and
 * freed in `OnDestroy`.
 */
using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Note;
using VRMeeting.Utils;

namespace VRMeeting.Whiteboard
{
    public class WhiteboardCaptureHelper : MonoBehaviour
    {
        [SerializeField]
        private LayerMask cullingMaskLayer;

        [SerializeField]
        private Color snapshotBGColor;

        private readonly int renderTextureWidth = 1920;
        private readonly int renderTextureHeight = 1080;
        /// <summary>
        /// This is the orthographic half-height and is multiplied by the capture scale. Example:
        /// scale 4 gives a half-height of 4 units.
        /// </summary>
        private readonly float orthographicSize = 1f;
        /// <summary>
        /// The camera sits at this local offset. With near 0.01 and far 0.5, only objects on
        /// `cullingMaskLayer` within that depth band appear.
        /// </summary>
        private readonly Vector3 camLocalPos = new Vector3(0f, 0.02f, -0.1f);
        private readonly float camNearPlane = 0.01f;
        private readonly float camFarPlane = 0.5f;

        private GameObject cameraObject;
        private Camera captureCamera;
        private RenderTexture camRT;
        private bool isEnable = false;

        private long boardId;
        private string boardName;

        /// <summary>
        /// Each call overwrites this, so overlapping captures all report to the latest callback.
        /// </summary>
        private System.Action<bool, string> onUploadResult;
        public RenderTexture CameraRenderTexture
        {
            get
            {
                return camRT;
            }
        }

        public bool IsEnable
        {
            get
            {
                return isEnable;
            }
        }

        /// <summary>
        /// Subscribed only while enabled, so save results arriving while disabled are not
        /// delivered.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<WhiteboardSnapshotSaveResultEvent>(OnWhiteboardSnapshotSaveResultEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<WhiteboardSnapshotSaveResultEvent>(OnWhiteboardSnapshotSaveResultEvent);
        }

        void OnDestroy()
        {
            if (captureCamera != null)
            {
                // The camera's target is cleared before the render texture it draws into is
                // destroyed.
                captureCamera.targetTexture = null;
                captureCamera = null;
            }

            if (camRT != null)
            {
                Destroy(camRT);
                camRT = null;
            }

            if (cameraObject != null)
            {
                Destroy(cameraObject);
                cameraObject = null;
            }
        }

        public void Initialize(long id, string name)
        {
            boardId = id;
            boardName = name;
        }

        /// <summary>
        /// `ReadPixels` reads from the active render texture, so it is swapped in and the previous
        /// one restored afterwards. The caller owns the returned texture.
        /// </summary>
        private Texture2D SetTexture(RenderTexture renderTexture)
        {
            RenderTexture savedRT = RenderTexture.active;
            RenderTexture.active = renderTexture;

            Texture2D normalTexture = new Texture2D(renderTexture.width, renderTexture.height);
            normalTexture.name = "WhiteboardCapturedTexture";
            normalTexture.ReadPixels(new Rect(0, 0, normalTexture.width, normalTexture.height), 0, 0);
            normalTexture.Apply();

            RenderTexture.active = savedRT;
            return normalTexture;
        }

        /// <summary>
        /// Camera settings are applied once at creation; later calls only change the size and reset
        /// the camera's parent and pose.
        /// </summary>
        private void EnableCamera(float scale)
        {
            if (cameraObject == null)
            {
                cameraObject = new GameObject();
                cameraObject.name = "WhiteboardCaptureCamera";
            }

            if (camRT == null)
            {
                camRT = new RenderTexture(renderTextureWidth, renderTextureHeight, 24);
                camRT.name = "WhiteboardCaptureServiceRT";
            }

            if (captureCamera == null)
            {
                captureCamera = cameraObject.AddComponent<Camera>();
                captureCamera.nearClipPlane = camNearPlane;
                captureCamera.farClipPlane = camFarPlane;
                captureCamera.targetTexture = camRT;
                captureCamera.orthographic = true;
                captureCamera.rect = new Rect(0f, 0f, 1f, 1f);
                captureCamera.clearFlags = CameraClearFlags.SolidColor;
                captureCamera.backgroundColor = snapshotBGColor;
                captureCamera.cullingMask = cullingMaskLayer.value;
            }
            captureCamera.orthographicSize = orthographicSize * scale;

            cameraObject.transform.parent = this.transform;
            cameraObject.transform.localPosition = camLocalPos;
            cameraObject.transform.localEulerAngles = Vector3.zero;
            cameraObject.transform.localScale = Vector3.one;
            cameraObject.SetActive(true);
            isEnable = true;
        }

        /// <summary>
        /// Assumes `EnableCamera` has created the object; it is called only at the end of the
        /// capture coroutine.
        /// </summary>
        private void DisableCamera()
        {
            cameraObject.SetActive(false);
            isEnable = false;
        }

        private void UploadWhiteboardSnapshot(Texture2D texture2D)
        {
            // Empty or failed encodings go through the failure handler, so the callback still
            // fires.
            var data = texture2D.EncodeToPNG();
            if (data == null)
            {
                OnUploadSnpashotFailed("Upload data is null, skip uploading");
                return;
            }

            if (data.Length <= 0)
            {
                OnUploadSnpashotFailed("Upload data <= 0, skip uploading");
                return;
            }

            string fileName = boardName + ".png";
            VrMeetingWebServiceHelper request = new VrMeetingWebServiceHelper();
            request.UploadWhiteboardSnpashotRequest(boardId, fileName, data, OnUploadSnpashotSucc, OnUploadSnpashotFailed);
        }

        private void OnUploadSnpashotSucc(string inData)
        {
            onUploadResult.Invoke(true, inData);
        }

        private void OnUploadSnpashotFailed(string inError)
        {
            Debug.LogError("[WhiteboardCaptureHelper::UploadWhiteboardSnapshot] " + inError);
            onUploadResult.Invoke(false, inError);
        }

        /// <summary>
        /// Every capture helper listens to this event, so results for other boards are ignored.
        /// </summary>
        private void OnWhiteboardSnapshotSaveResultEvent(WhiteboardSnapshotSaveResultEvent inEvent)
        {
            if (inEvent.uid != boardId)
            {
                return;
            }
            Debug.Log("OnWhiteboardSnapshotSaveResultEvent isSucc:" + inEvent.isSucc + " message:" + inEvent.data);
            onUploadResult.Invoke(inEvent.isSucc, inEvent.data);
        }

        private IEnumerator CoroutineScreenCapture(bool isExportingImage, float scale = 1f)
        {
            EnableCamera(scale);

            // Waits one frame so the camera renders into the texture before readback.
            yield return null;

            var texture = SetTexture(camRT);
            // On export, the texture is handed to event listeners and not destroyed here. The
            // upload path destroys it after encoding the PNG bytes.
            if (isExportingImage)
            {
                EventBus.TriggerEvent(new WhiteboardSnapshotSaveEvent(boardId, texture, boardName));
            }
            else
            {
                UploadWhiteboardSnapshot(texture);
                Destroy(texture);
            }

            texture = null;
            yield return null;

            // The camera stays active for one more frame before being disabled.
            DisableCamera();
        }

        public void ExportingImage(System.Action<bool, string> uploadResult)
        {
            onUploadResult = uploadResult;
            StartCoroutine(CoroutineScreenCapture(true));
        }

        public void UploadingSnapshot(float scale, System.Action<bool, string> uploadResult)
        {
            onUploadResult = uploadResult;
            StartCoroutine(CoroutineScreenCapture(false, scale));
        }

    }
}
