using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Agora;

namespace SyncImage
{
    /// <summary>
    /// Loopback recording (sending the device's own sound with a shared desktop) is only there on Windows.
    /// </summary>
    public class SetAgoraLoopbackRecordingHandler
    {
        public void Handle()
        {
            // Only the Windows player and editor count, so every other platform, including other
            // editors, gets loopback off.
            bool isEnable = Application.platform == RuntimePlatform.WindowsPlayer
                || Application.platform == RuntimePlatform.WindowsEditor;
            Debug.Log($"[SetAgoraLoopbackRecordingHandler][Handle] isEnable: {isEnable}");
            EventBus.TriggerEvent(new SetLoopbackRecordingEvent(isEnable));
        }
    }
}
