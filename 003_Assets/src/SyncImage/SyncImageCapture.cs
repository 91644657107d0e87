using UnityEngine;

namespace SyncImage
{
    /// <summary>
    /// Sending end of a shared image: grabs the source texture at a fixed period while sending to a room.
    /// </summary>
    public class SyncImageCapture : MonoBehaviour
    {
        /// <summary>
        /// The number of seconds without a frame from the source before IsNotAckTooLong reports
        /// true.
        /// </summary>
        public readonly int TIMEOUT_SEC = 5;

        [SerializeField] private SyncImageRenderTexture imageSource = null;
        [SerializeField] private float getTextureTime = 0.1f;

        private bool isStarted = false;
        public string room;
        public string token;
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
                // With no source set in the inspector, one on the same object is used; it may
                // still be null.
                imageSource = GetComponent<SyncImageRenderTexture>();
            }
            // Both timers start now, so the first grab comes one getTextureTime later and the
            // timeout counts from the start.
            lastGetTextureTime = Time.time;
            lastFrameTime = Time.time;
            isStarted = true;

            AgoraEncodeSender agoraSender = GetComponent<AgoraEncodeSender>();
            // Only enabled senders are started; StopSendImage stops them all regardless.
            if (agoraSender != null && agoraSender.IsEnable)
            {
                agoraSender.StartSend(room, token, enableEncryption);
            }
            GrpcJpgSender jpgSender = GetComponent<GrpcJpgSender>();
            if (jpgSender != null && jpgSender.IsEnable)
            {
                jpgSender.StartSend(room, token, enableEncryption);
            }
        }

        public void StopSendImage()
        {
            isStarted = false;
            lastFrame = null;

            AgoraEncodeSender agoraSender = GetComponent<AgoraEncodeSender>();
            if (agoraSender != null)
            {
                agoraSender.StopSend();
            }
            GrpcJpgSender jpgSender = GetComponent<GrpcJpgSender>();
            if (jpgSender != null)
            {
                jpgSender.StopSend();
            }
        }

        /// <summary> True when no frame could be taken from the source for too long. </summary>
        public bool IsNotAckTooLong()
        {
            // With the 5 s timeout, a source returning null from 12.0 s reports true after 17.0 s.
            // Never true while stopped.
            return isStarted && Time.time - lastFrameTime > TIMEOUT_SEC;
        }

        private void Update()
        {
            // A grab happens at most once per getTextureTime (default 0.1 s) whatever the frame
            // rate; each sender adds its own period on top.
            if (!isStarted || Time.time - lastGetTextureTime < getTextureTime)
            {
                return;
            }
            lastGetTextureTime = Time.time;

            Texture frame = imageSource != null ? imageSource.GetTexture() : null;
            // A null frame leaves lastFrame and lastFrameTime as they were, so the timeout keeps
            // running.
            if (frame != null)
            {
                lastFrame = frame;
                lastFrameTime = Time.time;

                AgoraEncodeSender agoraSender = GetComponent<AgoraEncodeSender>();
                if (agoraSender != null)
                {
                    agoraSender.PushFrame(frame);
                }
                GrpcJpgSender jpgSender = GetComponent<GrpcJpgSender>();
                if (jpgSender != null)
                {
                    jpgSender.PushFrame(frame);
                }
            }
        }
    }
}
