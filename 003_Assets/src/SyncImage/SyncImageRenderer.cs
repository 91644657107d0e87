using UnityEngine;

namespace SyncImage
{
    /// <summary>
    /// Shows the image shared in a room on this object's mesh, through the decode receiver on the same object.
    /// </summary>
    public class SyncImageRenderer : MonoBehaviour
    {
        public bool enableEncryption = false;
        public string roomId;
        public string token;

        [SerializeField] private MeshRenderer meshRenderer = null;
        [SerializeField] private Material flatMaterial = null;
        [SerializeField] private Material curveMaterial = null;

        private IDecodeReceiver decoder;
        private bool isStarted = false;
        private bool isCurveScreen = false;
        private string currentRoom;
        private string currentToken;
        private bool currentEnableEncryption;

        public bool IsStarted()
        {
            return isStarted;
        }

        public void StartGetTexture(string room, string token, bool enableEncryption)
        {
            // The room, token and encryption flag are kept so that ResetDecoder can restart the
            // same stream on a new receiver.
            currentRoom = room;
            currentToken = token;
            currentEnableEncryption = enableEncryption;

            if (decoder == null)
            {
                // The receiver is looked up on this object once and cached; ResetDecoder replaces
                // it.
                decoder = GetComponent<IDecodeReceiver>();
            }
            // Without a receiver the start is abandoned and isStarted stays false, though the room
            // data is still kept.
            if (decoder == null)
            {
                Debug.LogError("[SyncImageRenderer::StartGetTexture] No decode receiver on " + gameObject.name);
                return;
            }

            decoder.Setup(room, token, enableEncryption, gameObject);
            isStarted = true;
        }

        public void StopGetTexture(bool clearTexture)
        {
            if (decoder != null)
            {
                decoder.Stop();
            }
            isStarted = false;

            // This clears the shared material, so every renderer using that material loses its
            // image too.
            if (clearTexture && MeshRenderer != null && MeshRenderer.sharedMaterial != null)
            {
                MeshRenderer.sharedMaterial.mainTexture = null;
            }
        }

        /// <summary> Switches to another decode receiver, restarting the stream if it runs. </summary>
        public void ResetDecoder(IDecodeReceiver newDecoder)
        {
            bool wasStarted = isStarted;
            if (wasStarted)
            {
                // False keeps the last image on screen while the receiver is switched.
                StopGetTexture(false);
            }

            // If newDecoder is null, the restart looks the receiver up on this object again.
            decoder = newDecoder;

            if (wasStarted)
            {
                StartGetTexture(currentRoom, currentToken, currentEnableEncryption);
            }
        }

        public bool IsNotAckTooLong()
        {
            return isStarted && decoder != null && decoder.IsNotAckTooLong();
        }

        public void SetIsCurveScreen(bool value)
        {
            isCurveScreen = value;
            // If there is no material for the chosen shape, the current one stays in place.
            Material material = isCurveScreen ? curveMaterial : flatMaterial;
            if (material != null && MeshRenderer != null)
            {
                MeshRenderer.sharedMaterial = material;
            }
        }

        public void SetMeshLayer(int layer)
        {
            if (MeshRenderer != null)
            {
                MeshRenderer.gameObject.layer = layer;
            }
        }

        public Material GetShareMaterial()
        {
            return MeshRenderer != null ? MeshRenderer.sharedMaterial : null;
        }

        /// <summary> The renderer the shared image is shown on. </summary>
        public MeshRenderer syncCameraImageRenderer => MeshRenderer;

        private MeshRenderer MeshRenderer
        {
            get
            {
                if (meshRenderer == null)
                {
                    // Inactive children are searched too; once found, the renderer is cached.
                    meshRenderer = GetComponentInChildren<MeshRenderer>(true);
                }
                return meshRenderer;
            }
        }
    }
}
