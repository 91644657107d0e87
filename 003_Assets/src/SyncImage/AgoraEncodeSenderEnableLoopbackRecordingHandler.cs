using UnityEngine;

namespace SyncImage
{
    /// <summary>
    /// Turns on the loopback recording of a sender when the engine was set up for it.
    /// </summary>
    public class AgoraEncodeSenderEnableLoopbackRecordingHandler
    {
        private AgoraEncodeSender sender;

        public AgoraEncodeSenderEnableLoopbackRecordingHandler WithSender(AgoraEncodeSender sender)
        {
            this.sender = sender;
            return this;
        }

        public void Handle()
        {
            // Does nothing when no sender was given or the engine instance does not exist yet, so
            // the sender keeps its current loopback state.
            if (sender == null || AgoraEngineInstance.Instance == null)
            {
                return;
            }
            bool enable = AgoraEngineInstance.Instance.ShouldEnableLoopbackRecording;
            Debug.Log($"[AgoraEncodeSenderEnableLoopbackRecordingHandler] enable:{enable}");
            sender.EnableLoopbackRecording(enable);
        }
    }
}
