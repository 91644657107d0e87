using UnityEngine;
using uWindowCapture;

namespace VRMeeting.PDS.VirtualDesktopManager
{
    // Capture texture of one desktop (monitor) window, with a wireframe shown around it while it is being shared.
    public class CustomUwcWindowTexture : MonoBehaviour
    {
        [SerializeField] private GameObject wireframeObject = null;

        public UwcWindow window { get; set; }
        public int desktopIndex;
        public CaptureMode captureMode = CaptureMode.Auto;
        public CapturePriority capturePriority = CapturePriority.High;

        private Texture2D texture = null;

        public bool isValid
        {
            // Also false before a window is assigned.
            get { return window != null && window.isValid; }
        }

        // The captured image of the window; sized like the window.
        public Texture getTexture
        {
            get
            {
                if (!isValid)
                {
                    return null;
                }
                // Clamped to at least 1 because a Texture2D cannot be created with a zero width or
                // height, e.g. for a minimized window.
                int width = Mathf.Max(1, window.rawWidth);
                int height = Mathf.Max(1, window.rawHeight);
                // The fallback texture is reused until the window size changes.
                if (texture == null || texture.width != width || texture.height != height)
                {
                    texture = new Texture2D(width, height, TextureFormat.BGRA32, false);
                }
                // Each read of this property requests a new capture. Until the window has its own
                // texture, a blank texture sized like the window is returned.
                window.RequestCapture(capturePriority);
                return window.texture != null ? window.texture : texture;
            }
        }

        public void SetCaptureMode(CaptureMode mode)
        {
            // Stored even without a window, so the manager can apply it after assigning one.
            captureMode = mode;
            if (window != null)
            {
                window.captureMode = mode;
            }
        }

        public void SetWireframeVisible(bool visible)
        {
            if (wireframeObject != null)
            {
                wireframeObject.SetActive(visible);
            }
        }

        private void OnDestroy()
        {
            // Only the fallback texture is created here, so it is the only one destroyed;
            // window.texture is left alone.
            if (texture != null)
            {
                Destroy(texture);
                texture = null;
            }
        }
    }
}
