using UnityEngine;

namespace SyncImage
{
    /// <summary>
    /// Encodes the captured image of SyncImageCapture to jpg for the image server, at the push period.
    /// </summary>
    public class GrpcJpgSender : MonoBehaviour
    {
        /// <summary>
        /// Fixed and Auto are stored by SetQuality; encoding in PushFrame always uses the quality
        /// value.
        /// </summary>
        public enum EncodeQaulityMode
        {
            Fixed,
            Auto
        }

        private const int MinQuality = 10;
        private const int MaxQuality = 100;

        private bool isEnable = true;
        private EncodeQaulityMode qualityMode = EncodeQaulityMode.Fixed;
        private int quality = 75;
        private float pushPeriodTimeSec = 1.0f;
        private float lastPushTime;
        private bool isSending = false;
        private string room;
        private string token;
        private bool enableEncryption;
        private Texture2D readTexture;
        private byte[] lastEncodedImage;
        private int imageIdx = 0;

        public bool IsEnable => isEnable;
        public bool IsSending => isSending;
        public int Quality => quality;
        public byte[] LastEncodedImage => lastEncodedImage;
        public int ImageIdx => imageIdx;

        public void SetEnable(bool enable)
        {
            isEnable = enable;
            if (!isEnable)
            {
                StopSend();
            }
        }

        public void SetQuality(EncodeQaulityMode mode, int quality)
        {
            qualityMode = mode;
            // The quality is kept within 10..100, so 0 becomes 10 and 150 becomes 100.
            this.quality = Mathf.Clamp(quality, MinQuality, MaxQuality);
        }

        public void SetPushPeriodTimeSec(float sec)
        {
            pushPeriodTimeSec = sec;
        }

        public void StartSend(string room, string token, bool enableEncryption)
        {
            if (!isEnable)
            {
                return;
            }
            this.room = room;
            this.token = token;
            this.enableEncryption = enableEncryption;
            imageIdx = 0;
            // Backdating the last push by one period lets the first frame after a start be encoded
            // at once, without waiting a full period.
            lastPushTime = Time.time - pushPeriodTimeSec;
            isSending = true;
        }

        public void StopSend()
        {
            isSending = false;
            // Dropping the last image means LastEncodedImage is null whenever sending is stopped.
            lastEncodedImage = null;
        }

        /// <summary> Called by SyncImageCapture with each new frame; encoded at the push period. </summary>
        public void PushFrame(Texture frame)
        {
            if (!isEnable || !isSending || frame == null)
            {
                return;
            }
            // Frames inside the period are dropped, not queued. With capture every 0.1 s and the
            // default 1 s period, about one frame in ten is encoded.
            if (Time.time - lastPushTime < pushPeriodTimeSec)
            {
                return;
            }
            lastPushTime = Time.time;

            Texture2D source = frame as Texture2D;
            if (source == null)
            {
                RenderTexture rt = frame as RenderTexture;
                if (rt == null)
                {
                    // Textures that are neither Texture2D nor RenderTexture are skipped, even
                    // though the push time has already moved on.
                    return;
                }
                // The read texture is reused between pushes. It is rebuilt only when the size
                // changes, and the old one is destroyed first.
                if (readTexture == null || readTexture.width != rt.width || readTexture.height != rt.height)
                {
                    if (readTexture != null)
                    {
                        Destroy(readTexture);
                    }
                    readTexture = new Texture2D(rt.width, rt.height, TextureFormat.RGBA32, false);
                    readTexture.name = "GrpcJpgSender-readTexture";
                }
                // ReadPixels reads from RenderTexture.active, so the source is made active for the
                // read and the previous target is restored afterwards.
                RenderTexture previous = RenderTexture.active;
                RenderTexture.active = rt;
                readTexture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
                readTexture.Apply();
                RenderTexture.active = previous;
                source = readTexture;
            }

            lastEncodedImage = source.EncodeToJPG(quality);
            // This counts images encoded since StartSend reset it to 0.
            imageIdx++;
        }

        private void OnDestroy()
        {
            StopSend();
            if (readTexture != null)
            {
                Destroy(readTexture);
                readTexture = null;
            }
        }
    }
}
