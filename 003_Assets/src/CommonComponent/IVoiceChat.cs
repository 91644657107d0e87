using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace CommonComponent
{
    /// <summary> The base of the voice chat solutions: session, speaking and listening groups, microphone and audio processing. </summary>
    public abstract class IVoiceChat : MonoBehaviour
    {
        /// <summary> Where the microphone input comes from. </summary>
        public enum MicrophoneType
        {
            /// <summary>
            /// Unknown is 0, the value of an unset MicrophoneType field.
            /// </summary>
            Unknown = 0,
            Native,
            Unity,
            Custom,
        }

        // Listeners of the session and speaking events, raised by the solution.
        protected System.Action localPlayerJoinedSessionAction;
        protected System.Action<VoiceChatDisconnectedCause> localPlayerDisconnectedAction;
        protected System.Action<string, SessionAudioInfo> otherPlayerJoinedSessionAction;
        protected System.Action<string> otherPlayerLeftSessionAction;
        protected System.Action<string, AudioSource> otherPlayerStartedSpeakingAction;
        protected System.Action<string> otherPlayerStoppedSpeakingAction;
        protected System.Action localPlayerStartedSpeakingAction;
        protected System.Action localPlayerStoppedSpeakingAction;

        // Whether other players' speaking events are raised, and whether their voices are spatialized.
        protected bool isOtherPlayerSpeakingEventEnabled = false;
        protected bool isOtherPlayerSpatializeEnabled = true;

        /// <summary>
        /// isEnableOtherPlayerSpeakingEvent defaults to false, matching the field's default; the
        /// microphone argument is optional.
        /// </summary>
        public abstract void ActivateVoice(NetworkSolution solution, GameObject parentObj, string localPlayerId, bool isEnableOtherPlayerSpeakingEvent = false, string microphone = "");
        public abstract void DeactivateVoice();
        /// <summary>
        /// Unlike the one-argument SetMicrophone, this overload also picks the source type and can
        /// force a restart.
        /// </summary>
        public abstract void SetMicrophone(MicrophoneType micType, bool forceRestart, string microphoneName = "");
        public abstract MicrophoneType GetMicrophoneType();
        public abstract string GetMicrophoneName();
        public abstract void ConnectVoice();
        public abstract void DisconnectVoice();
        public abstract void MuteLocalPlayer(bool isMute);
        public abstract void DeafenLocalPlayer(bool IsDeafened);
        /// <summary>
        /// Scoped to one remote player by id; MuteLocalPlayer and DeafenLocalPlayer act on the
        /// local player.
        /// </summary>
        public abstract void LocallyMuteRemotePlayer(string playerId, bool isMute);
        public abstract bool IsLocalPlayerMute();
        public abstract bool IsLocalPlayerDeafening();
        public abstract bool IsRemotePlayerMute(string playerId);
        public abstract void StartSpeakingToAll();
        public abstract void StopSpeakingToAll();
        public abstract void StartSpeakingToPlayer(string playerId);
        public abstract void StopSpeakingToPlayer(string playerId);
        /// <summary>
        /// Group ids are bytes, so at most 256 distinct groups can exist.
        /// </summary>
        public abstract void StartSpeakingToGroup(byte groupId);
        public abstract void StopSpeakingToGroup(byte groupId);
        public abstract void StartListeningToGroup(byte groupId);
        public abstract void StopListeningToGroup(byte groupId);
        public abstract void StopAllSpeaking();
        public abstract AudioSource GetOtherPlayerAudioSource(string playerId);
        public abstract SessionAudioInfo GetOtherPlayerSessionAudioInfo(string playerId);
        public abstract void StartSpatialTrackObject(string playerId, GameObject targetObj);
        public abstract void StopSpatialTrackObject(string playerId, GameObject targetObj);
        public abstract void RegisterPlayerAudioObject(string playerId, GameObject audioObj);
        /// <summary>
        /// Each Start/Stop listening pair takes the same delegate type; stop with the delegate
        /// instance that was registered, since delegate removal matches target and method.
        /// </summary>
        public abstract void StartListeningToLocalPlayerJoinedSessionEvent(System.Action callback);
        public abstract void StopListeningToLocalPlayerJoinedSessionEvent(System.Action callback);
        public abstract void StartListeningToLocalPlayerDisconnectedEvent(System.Action<VoiceChatDisconnectedCause> callback);
        public abstract void StopListeningToLocalPlayerDisconnectedEvent(System.Action<VoiceChatDisconnectedCause> callback);
        public abstract void StartListeningToOtherPlayerJoinedSessionEvent(System.Action<string, SessionAudioInfo> callback);
        public abstract void StopListeningToOtherPlayerJoinedSessionEvent(System.Action<string, SessionAudioInfo> callback);
        public abstract void StartListeningToOtherPlayerLeftSessionEvent(System.Action<string> callback);
        public abstract void StopListeningToOtherPlayerLeftSessionEvent(System.Action<string> callback);
        public abstract void StartListeningToOtherPlayerStartedSpeakingEvent(System.Action<string, AudioSource> callback);
        public abstract void StopListeningToOtherPlayerStartedSpeakingEvent(System.Action<string, AudioSource> callback);
        public abstract void StartListeningToOtherPlayerStoppedSpeakingEvent(System.Action<string> callback);
        public abstract void StopListeningToOtherPlayerStoppedSpeakingEvent(System.Action<string> callback);
        public abstract void StartListeningToLocalPlayerStartedSpeakingEvent(System.Action callback);
        public abstract void StopListeningToLocalPlayerStartedSpeakingEvent(System.Action callback);
        public abstract void StartListeningToLocalPlayerStoppedSpeakingEvent(System.Action callback);
        public abstract void StopListeningToLocalPlayerStoppedSpeakingEvent(System.Action callback);
        public abstract void SetSpatialize(bool isEnable);
        public abstract bool GetSpatialize();
        public abstract void SetRoomProperties(Dictionary<string, object> properties);
        public abstract Dictionary<string, object> GetRoomProperties();
        /// <summary>
        /// Reports success in the return value; use the id only when it is true.
        /// </summary>
        public abstract bool CreateVoiceGroup(out byte id);
        public abstract void RemoveVoiceGroup(byte groupId);
        public abstract void OccupyVoiceGroup(byte id);
        public abstract void ReleaseOccupiedVoiceGroups();
        public abstract void BroadcastAudioClip(bool isBroadcast);
        public abstract void StartRecording();
        public abstract void StopRecording();
        public abstract void RestartAudioSource();
        public abstract void EnableAEC(bool enable);
        public abstract void EnableNoiseSuppression(bool enable);
        public abstract bool IsAECEnabled();
        public abstract bool IsNoiseSuppressionEnabled();
        public abstract void EnableAGC(bool enable);
        public abstract bool IsAGCEnabled();
        public abstract void SetVoiceDetectionThreshold(float threshold);
        public abstract float GetVoiceDetectionThreshold();
        public abstract void SetMicrophone(string microphone);
        public abstract void SetOthersVoiceChatVolume(string playerId, float volume);
        /// <summary>
        /// Returns whether the mixer group was applied to that player.
        /// </summary>
        public abstract bool SePlayerAudioMixerGroup(string playerId, AudioMixerGroup audioMixerGroup);
        public abstract void SetOtherPlayerSpatializeEffect(string playerId, bool ignoreDistance, AudioSource audioSourceSetting, bool ignoreDirection);
        public abstract bool IsJoinedVoiceChatSession();
        public abstract bool ResetLocalAudio();
        public abstract bool IsWebRtcDspEnabled();
        public abstract void EnableWebRtcDsp(bool enable);
        /// <summary>
        /// Sets AEC, AGC and noise suppression together, beside the separate Enable and Is calls
        /// above.
        /// </summary>
        public abstract void SetPhotonAudioProcessSetting(bool bAEC, bool bAGC, bool bNS);
        public abstract void RestartOtherSpeakers();
        public abstract void KeepOtherPlayerVoiceObject(string playerId);
    }
}
