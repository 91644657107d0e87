/*
 * Tracks which requesters want the local microphone muted as a bit mask, and mutes the voice-chat
 * local player while any bit is set. On enable it subscribes to mute and unmute events, then
 * raises a USER mute or unmute from three stored flags and clears two of them. On disable it
 * unsubscribes, unmutes the player and resets the mask.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.LocalMic;

namespace VRMeeting.Menu
{
    public class LocalMicDevice : MonoBehaviour
    {
        /// <summary>
        /// Bit mask of requesters currently asking for mute. A mute event ORs its requester in and
        /// an unmute event clears it, so the mic stays muted until every requester that muted has
        /// unmuted.
        /// </summary>
        private int muteRequester = 0;

        void OnEnable()
        {
            EventBus.StartListeningEvent<LocalMicMuteEvent>(new CommonComponent.Callback<LocalMicMuteEvent>(OnMicRequestMute));
            EventBus.StartListeningEvent<LocalMicUnmuteEvent>(new CommonComponent.Callback<LocalMicUnmuteEvent>(OnMicRequestUnmute));
            bool defaultMutePortal = AppFlowUtils.DefaultMuteFromPortal;
            bool defaultMuteSetting = AppFlowUtils.JoinMeetingByMuted;
            bool userMuteSetting = AppFlowUtils.UserMuteSetting;
            Debug.Log($"[LocalMicDevice][OnEnable] DefaultMuteFromPortal: {defaultMutePortal}, JoinMeetingByMuted: {defaultMuteSetting}, UserMuteSetting: {userMuteSetting}");
            // Any one of the three flags is enough to start muted. The event reaches this object's
            // own handlers through the bus, so the subscriptions above must come first.
            if (defaultMutePortal || defaultMuteSetting || userMuteSetting)
            {
                EventBus.TriggerEvent(new LocalMicMuteEvent(LocalMicRequester.USER));
            }
            else 
            {
                EventBus.TriggerEvent(new LocalMicUnmuteEvent(LocalMicRequester.USER));
            }
            // The portal and join flags are reset so they affect only this enable. UserMuteSetting
            // is kept and updated by the handlers instead.
            AppFlowUtils.DefaultMuteFromPortal = false;
            AppFlowUtils.JoinMeetingByMuted = false;
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<LocalMicMuteEvent>(new CommonComponent.Callback<LocalMicMuteEvent>(OnMicRequestMute));
            EventBus.StopListeningEvent<LocalMicUnmuteEvent>(new CommonComponent.Callback<LocalMicUnmuteEvent>(OnMicRequestUnmute));
            if (VRMeetingVoiceChatManager.instance != null)
            {
                // Leaves the local player unmuted once this component stops tracking requests, in
                // step with the mask reset below.
                VRMeetingVoiceChatManager.instance.MuteLocalPlayer(false);
            }
            muteRequester = 0;
        }

        void OnMicRequestMute(LocalMicMuteEvent localMicMuteEvent)
        {
            // Without a voice-chat manager the request is dropped and not recorded in the mask.
            if (VRMeetingVoiceChatManager.instance == null)
                return;
            muteRequester |= localMicMuteEvent.requester;
            UnityEngine.Debug.LogFormat("[LocalMicDevice::OnMicRequestMute] request by {0}, current mute requesters are {1}", localMicMuteEvent.requester, muteRequester);

            // Only a request carrying the USER bit changes the stored user preference.
            if ((localMicMuteEvent.requester & (LocalMicRequester.USER)) > 0)
            {
                UnityEngine.Debug.LogFormat("[LocalMicDevice::OnMicRequestMute] Set user mute setting to true.");
                AppFlowUtils.UserMuteSetting = true;
            }

            if (muteRequester != 0 && !VRMeetingVoiceChatManager.instance.IsLocalPlayerMute())
            {
                VRMeetingVoiceChatManager.instance.MuteLocalPlayer(true);
                UnityEngine.Debug.Log("[LocalMicDevice::OnMicRequestMute] mute local player");
            }
            else
            {
                UnityEngine.Debug.Log("[LocalMicDevice::OnMicRequestMute] skip mute local player, it's already mute");
            }
        }

        void OnMicRequestUnmute(LocalMicUnmuteEvent localMicUnmuteEvent)
        {
            if (VRMeetingVoiceChatManager.instance == null)
                return;
            // Clears only this requester's bits. For example, a mask of binary 11 with requester
            // 01 leaves 10, so the mic stays muted.
            muteRequester &= ~localMicUnmuteEvent.requester;
            UnityEngine.Debug.LogFormat("[LocalMicDevice::OnMicRequestUnmute] request by {0}, current mute requesters are {1}", localMicUnmuteEvent.requester, muteRequester);

            if ((localMicUnmuteEvent.requester & (LocalMicRequester.USER)) > 0)
            {
                UnityEngine.Debug.LogFormat("[LocalMicDevice::OnMicRequestMute] Set user mute setting to false.");
                AppFlowUtils.UserMuteSetting = false;
            }

            // Unmutes only when no requester remains in the mask.
            if (muteRequester == 0 && VRMeetingVoiceChatManager.instance.IsLocalPlayerMute())
            {
                VRMeetingVoiceChatManager.instance.MuteLocalPlayer(false);
                UnityEngine.Debug.Log("[LocalMicDevice::OnMicRequestUnmute] unmute local player");
            }
            else
            {
                UnityEngine.Debug.Log("[LocalMicDevice::OnMicRequestUnmute] skip unmute local player, there are other requesters");
            }
        }
    }
}
