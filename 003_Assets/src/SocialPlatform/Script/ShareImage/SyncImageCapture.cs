using UnityEngine;

namespace SyncImage
{
    /// <summary>
    /// Sending end of a shared image: grabs the source texture at a fixed period while sending to a room.
    /// </summary>
    public class SyncImageCapture : MonoBehaviour
    {
        public readonly int TIMEOUT_SEC = 5;

        [SerializeField] private WebViewSyncImageRenderTexture imageSource = null;
        [SerializeField] private float getTextureTime = 0.1f;

        private bool isStarted = false;
        private string room;
        private string token;
        private bool enableEncryption;
        private float lastGetTextureTime;
        private float lastFrameTime;
        private Texture lastFrame;

        public string Room => room;
        public Texture LastFrame => lastFrame;

        public bool IsStarted()
        {
            return isStarted;
        }

        public void SetGetTextureTime(float value)
        {
            getTextureTime = value;
        }

        public void StartSendImage(string room, string token, bool enableEncryption)
        {
            this.room = room;
            this.token = token;
            this.enableEncryption = enableEncryption;
            if (imageSource == null)
            {
                imageSource = GetComponent<WebViewSyncImageRenderTexture>();
            }
            lastGetTextureTime = Time.time;
            lastFrameTime = Time.time;
            isStarted = true;
        }

        public void StopSendImage()
        {
            isStarted = false;
            lastFrame = null;
        }

        /// <summary> True when no frame could be taken from the source for too long. </summary>
        public bool IsNotAckTooLong()
        {
            return isStarted && Time.time - lastFrameTime > TIMEOUT_SEC;
        }

        private void Update()
        {
            if (!isStarted || Time.time - lastGetTextureTime < getTextureTime)
            {
                return;
            }
            lastGetTextureTime = Time.time;

            Texture frame = imageSource != null ? imageSource.GetTexture() : null;
            if (frame != null)
            {
                lastFrame = frame;
                lastFrameTime = Time.time;
            }
        }
    }
}
