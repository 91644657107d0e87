using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Camera that looks at the shown page: keeps its pan and zoom, renders it to the output texture
    /// and keeps the minimaps that show the viewed part of the page up to date.
    /// </summary>
    public class ScaledViewer : MonoBehaviour
    {
        public static ScaledViewer instance;

        /// <summary>
        /// Position is in page half-extents: -1..1 reaches the page edges. A Scale of 1 shows the
        /// whole page, and 2 shows half its width and height.
        /// </summary>
        public class CamStatus
        {
            public float PositionX;
            public float PositionY;
            public float Scale;

            public CamStatus(float inPositionX, float inPositionY, float inScale)
            {
                PositionX = inPositionX;
                PositionY = inPositionY;
                Scale = inScale;
            }

            public override string ToString()
            {
                return string.Format("x:{0}, y:{1}, scale:{2}", PositionX, PositionY, Scale);
            }
        }

        public enum FitMode
        {
            FitFree,
            FitWidth,
            FitHeight,
        }

        /// <summary> Camera positions (in CamStatus units) at the corners of the page for the current scale. </summary>
        public class ViewerBound
        {
            public Vector2 topLeft;
            public Vector2 bottomRight;

            public ViewerBound(Vector2 inTopLeft, Vector2 inBottomRight)
            {
                topLeft = inTopLeft;
                bottomRight = inBottomRight;
            }
        }

        [SerializeField] private Camera viewerCamera = null;
        [SerializeField] private FitMode fitMode = FitMode.FitFree;
        [SerializeField] private RenderTexture outputTexture = null;
        [SerializeField] private float minScale = 1.0f;
        [SerializeField] private float maxScale = 5.0f;
        [SerializeField] private float baseOrthographicSize = 1.0f;
        [SerializeField] private List<RectTransform> minMaps = new List<RectTransform>();

        private CamStatus camStatus = new CamStatus(0.0f, 0.0f, 1.0f);
        private Vector3 cameraOrigin;

        /// <summary>
        /// The last viewer to wake becomes the instance. cameraOrigin is read here, so every pan is
        /// an offset from where the camera sat in the scene.
        /// </summary>
        private void Awake()
        {
            instance = this;
            if (viewerCamera == null)
            {
                viewerCamera = GetComponentInChildren<Camera>(true);
            }
            if (viewerCamera != null)
            {
                cameraOrigin = viewerCamera.transform.localPosition;
                if (outputTexture != null)
                {
                    viewerCamera.targetTexture = outputTexture;
                }
            }
        }

        /// <summary>
        /// The instance is cleared only if it still points here, so a newer viewer is left in
        /// place.
        /// </summary>
        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public ViewerBound CurrentViewerBound
        {
            get
            {
                // The camera may move this far from the centre and still show only page. At scale
                // 4 that is 0.75.
                float limit = 1.0f - 1.0f / camStatus.Scale;
                return new ViewerBound(new Vector2(-limit, limit), new Vector2(limit, -limit));
            }
        }

        public FitMode GetFitMode()
        {
            return fitMode;
        }

        public void SetFitMode(FitMode inFitMode)
        {
            fitMode = inFitMode;
        }

        /// <summary>
        /// This returns a copy, so changing it does not move the camera. Pass it back through
        /// SetCameraStatus.
        /// </summary>
        public CamStatus GetCameraStatus()
        {
            return new CamStatus(camStatus.PositionX, camStatus.PositionY, camStatus.Scale);
        }

        /// <summary>
        /// Null is ignored. SetCameraStatus does not call UpdateMinMaps, so callers refresh the
        /// minimaps themselves.
        /// </summary>
        public void SetCameraStatus(CamStatus inStatus)
        {
            if (inStatus == null)
            {
                return;
            }
            // The scale is clamped first because the pan limit depends on it. At scale 2 the limit
            // is 0.5, so x 0.8 becomes 0.5.
            float scale = Mathf.Clamp(inStatus.Scale, minScale, maxScale);
            // the view can't leave the page: the further in, the further it may pan
            float limit = 1.0f - 1.0f / scale;
            camStatus = new CamStatus(Mathf.Clamp(inStatus.PositionX, -limit, limit), Mathf.Clamp(inStatus.PositionY, -limit, limit), scale);
            ApplyCameraStatus();
        }

        /// <summary>
        /// With no output texture set, this falls back to whatever the camera renders into.
        /// </summary>
        public Texture GetOutputTexture()
        {
            if (outputTexture == null && viewerCamera != null)
            {
                return viewerCamera.targetTexture;
            }
            return outputTexture;
        }

        /// <summary> Moves the frame of each minimap onto the part of the page in view. </summary>
        public void UpdateMinMaps()
        {
            foreach (RectTransform minMap in minMaps)
            {
                if (minMap == null)
                {
                    continue;
                }
                RectTransform parent = minMap.parent as RectTransform;
                if (parent == null)
                {
                    continue;
                }
                Vector2 parentSize = parent.rect.size;
                // The frame shrinks with zoom: scale 2 in a 200x100 parent gives a 100x50 frame.
                minMap.sizeDelta = parentSize / camStatus.Scale;
                // This maps -1..1 onto half the parent size: x 0.5 in a 200-wide parent gives 50.
                minMap.anchoredPosition = new Vector2(camStatus.PositionX * parentSize.x * 0.5f, camStatus.PositionY * parentSize.y * 0.5f);
            }
        }

        private void ApplyCameraStatus()
        {
            if (viewerCamera == null)
            {
                return;
            }
            float halfHeight = baseOrthographicSize;
            // The pan uses the unzoomed half extents, so the view edge meets the page edge at the
            // limit. At scale 2 with half height 1, the centre sits at 0.5 and the view spans 0.5
            // each way, reaching 1.0.
            float halfWidth = baseOrthographicSize * viewerCamera.aspect;
            // Zooming in shrinks the orthographic size: scale 2 halves it.
            viewerCamera.orthographicSize = baseOrthographicSize / camStatus.Scale;
            viewerCamera.transform.localPosition = cameraOrigin + new Vector3(camStatus.PositionX * halfWidth, camStatus.PositionY * halfHeight, 0.0f);
        }
    }
}
