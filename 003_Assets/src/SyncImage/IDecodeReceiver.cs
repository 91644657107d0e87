using UnityEngine;

namespace SyncImage
{
    /// <summary>
    /// Receiving end of a shared image stream (Agora video, gRPC jpg ...): SyncImageRenderer sets it up for a room and stops it.
    /// </summary>
    public abstract class IDecodeReceiver : MonoBehaviour
    {
        /// <summary>
        /// rendererObj is the object the decoded image is shown on; SyncImageRenderer passes its
        /// own gameObject.
        /// </summary>
        public abstract void Setup(string room, string token, bool enableEncryption, GameObject rendererObj);

        public abstract void Stop();

        /// <summary> True when the sender has not answered for too long (the stream should be restarted). </summary>
        public abstract bool IsNotAckTooLong();
    }
}
