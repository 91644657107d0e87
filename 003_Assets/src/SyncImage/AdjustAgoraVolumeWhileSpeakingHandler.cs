/*
 * Turns down the Agora loopback signal volume while another player is speaking and turns it back
 * up when they stop. Handle must be called once: it caches the engine and subscribes both handlers
 * to the voice chat events, and OnDestroy unsubscribes them. Both handlers share the cached
 * agoraEngine field. Before calling AdjustLoopbackSignalVolume they check static audio toggles
 * owned by the panel and content window controllers.
 */
using Agora.Rtc;
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.VoiceChat;
using VRMeeting.PDS;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Panel;

namespace SyncImage
{
    public class AdjustAgoraVolumeWhileSpeakingHandler : MonoBehaviour
    {
        /// <summary>
        /// Stays null if AgoraEngineInstance had no instance when Handle ran; the handlers then
        /// fetch it lazily.
        /// </summary>
        public IRtcEngineEx agoraEngine;

        /// <summary>
        /// Volume applied while someone is speaking. It has no initializer, so it defaults to 0
        /// unless set in the Inspector.
        /// </summary>
        public int volumeMin;

        /// <summary>
        /// Volume restored when the speaker stops.
        /// </summary>
        public int volumeMax = 100;

        /// <summary>
        /// Gates only DebugLog output; the lifecycle logs in Handle and OnDestroy always print.
        /// </summary>
        public bool DEBUG;

        private void DebugLog(string str)
        {
            if (DEBUG)
            {
                Debug.Log(str);
            }
        }

        private void OnDestroy()
        {
            Debug.Log("[AdjustAgoraVolumeWhileSpeakingHandler][OnDestroy]");
            EventBus.StopListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnVoiceChatOtherPlayerStartedSpeakingEvent);
            EventBus.StopListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnVoiceChatOtherPlayerStoppedSpeakingEvent);
        }

        public void Handle()
        {
            Debug.Log("[AdjustAgoraVolumeWhileSpeakingHandler][Handle]");
            if (AgoraEngineInstance.Instance != null)
            {
                agoraEngine = AgoraEngineInstance.Instance.GetEngine();
            }
            EventBus.StartListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnVoiceChatOtherPlayerStartedSpeakingEvent);
            EventBus.StartListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnVoiceChatOtherPlayerStoppedSpeakingEvent);
        }

        private void OnVoiceChatOtherPlayerStartedSpeakingEvent(VoiceChatOtherPlayerStartedSpeakingEvent theEvent)
        {
            DebugLog("[AdjustAgoraVolumeWhileSpeakingHandler][OnVoiceChatOtherPlayerStartedSpeakingEvent]");
            // When the engine was missing, this event is used only to fetch it and is then
            // dropped, so the first start event that can lower the volume is the next one.
            if (agoraEngine == null)
            {
                DebugLog("[AdjustAgoraVolumeWhileSpeakingHandler][OnVoiceChatOtherPlayerStartedSpeakingEvent] agoraEngine == null, return");
                if (AgoraEngineInstance.Instance != null)
                {
                    agoraEngine = AgoraEngineInstance.Instance.GetEngine();
                }
                return;
            }
            // 如果「共享設備音訊」沒有開啟，不會進行音量調整，也不會再把共享畫面的音量調大起來
            if (!PDSPanelShareDeviceAudioController.EnableShareDeviceAudio)
            {
                DebugLog("[AdjustAgoraVolumeWhileSpeakingHandler][OnVoiceChatOtherPlayerStartedSpeakingEvent] PDSPanelShareDeviceAudioController.EnableShareDeviceAudio == false, return");
                return;
            }
            // 如果「虛擬桌面音量」沒有開啟，不會進行音量調整，也不會再把共享畫面的音量調大起來
            if (!PDSContentWindowVirtualDesktopMenuController.IsEnableVirtualDesktopAudio)
            {
                DebugLog("[AdjustAgoraVolumeWhileSpeakingHandler][OnVoiceChatOtherPlayerStartedSpeakingEvent] PDSContentWindowVirtualDesktopMenuController.IsEnableVirtualDesktopAudio == false, return");
                return;
            }
            // Agora returns 0 on success. Any other code is logged only when DEBUG is set, and the
            // call is not retried.
            int result = agoraEngine.AdjustLoopbackSignalVolume(volumeMin);
            if (result != 0)
            {
                DebugLog($"[AdjustAgoraVolumeWhileSpeakingHandler][OnVoiceChatOtherPlayerStartedSpeakingEvent] AdjustLoopbackSignalVolume failed, result: {result}");
            }
        }

        private void OnVoiceChatOtherPlayerStoppedSpeakingEvent(VoiceChatOtherPlayerStoppedSpeakingEvent theEvent)
        {
            DebugLog("[AdjustAgoraVolumeWhileSpeakingHandler][OnVoiceChatOtherPlayerStoppedSpeakingEvent]");
            // Same lazy fetch as the start handler; this stop event restores nothing.
            if (agoraEngine == null)
            {
                DebugLog("[AdjustAgoraVolumeWhileSpeakingHandler][OnVoiceChatOtherPlayerStoppedSpeakingEvent] agoraEngine == null, return");
                if (AgoraEngineInstance.Instance != null)
                {
                    agoraEngine = AgoraEngineInstance.Instance.GetEngine();
                }
                return;
            }
            // 如果「虛擬桌面音量」沒有開啟，不會進行音量調整，也不會再把共享畫面的音量調大起來
            if (!PDSContentWindowVirtualDesktopMenuController.IsEnableVirtualDesktopAudio)
            {
                DebugLog("[AdjustAgoraVolumeWhileSpeakingHandler][OnVoiceChatOtherPlayerStoppedSpeakingEvent] PDSContentWindowVirtualDesktopMenuController.IsEnableVirtualDesktopAudio == false, return");
                return;
            }
            int result = agoraEngine.AdjustLoopbackSignalVolume(volumeMax);
            if (result != 0)
            {
                DebugLog($"[AdjustAgoraVolumeWhileSpeakingHandler][OnVoiceChatOtherPlayerStoppedSpeakingEvent] AdjustLoopbackSignalVolume failed, result: {result}");
            }
        }
    }
}
