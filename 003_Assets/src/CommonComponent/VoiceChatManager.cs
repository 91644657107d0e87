using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using CommonComponent.Vad;

namespace CommonComponent
{
    public class VoiceChatManager : MonoBehaviour
    {
        #region PlayerPref Key
        private const string PREF_MIC_TYPE = "PreferredMicType";
        private const string PREF_MIC_NAME_NATIVE = "PreferredMicNameNative";
        private const string PREF_MIC_NAME_UNITY = "PreferredMicNameUnity";
        private const string PREF_MIC_NAME_CUSTOM = "PreferredMicNameCustom";
        #endregion

        #region Enum define
        private enum State
        {
            Disconnected,
            Connected,
            Reconnecting
        }
        #endregion

        #region Public Variable
        ///<summary>The solution to do voice chat.</summary>
        public VoiceChatSolution voiceChatSolution;
        ///<summary>The prefab to do voice chat with Photon on PC.</summary>
        public GameObject photonVoiceChatPrefab;
        ///<summary>The prefab to do voice chat with Photon on iOS platform.</summary>
        public GameObject photonVoiceChatMobileIOSPrefab;
        ///<summary>The prefab to do voice chat with Photon on MacOS platform.</summary>
        public GameObject photonVoiceChatMobileMacOSPrefab;
        ///<summary>The prefab to do voice chat with Photon on Android platform.</summary>
        [SerializeField]
        private GameObject photonVoiceChatMobileAndroidPrefab;
        ///<summary>Is enable the event that detect other player started to speak or stopped speak </summary>
        [SerializeField]
        protected bool isEnableOtherPlayerSpeakingEvent;
        ///<summary> The voice activity detection script used to detect when the local player speaks. </summary>
        [SerializeField]
        protected VadUtil vadUtil;
        ///<summary>The current voice chat instance.</summary>
        protected IVoiceChat currentVoiceChatInstance;
        ///<summary>True when the voice chat system finish initialization.</summary>
        protected bool isVoiceChatReady;
        private bool isResuming;
        protected int currentReconnectCount;
        #endregion

        #region Private Variable Define
        ///<summary>The current voice chat state.</summary>
        private State currentState;
        private VoiceChatDisconnectedCause lastDisconnectedCause;

        ///<summary>The singleton instance.</summary>
        private static VoiceChatManager _instance = null;
        #endregion

        #region public property
        /// <summary>True if the preferred mic setting should be returned</summary>
        public bool RememberPreferredMic => true;
        #endregion

        #region Override Function
        ///<summary>The singleton instance.</summary>
        public static VoiceChatManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(VoiceChatManager)) as VoiceChatManager;

                    if (_instance == null)
                    {
                        Debug.LogError("There need to be one active VoiceChatManager script on a GameObject in your scene.");
                    }
                }

                return _instance;
            }
        }

        protected virtual void Start()
        {
            switch (this.voiceChatSolution)
            {
                case VoiceChatSolution.Photon:
                {
                    GameObject platformPrefab = this.photonVoiceChatPrefab;
#if UNITY_IOS
                    platformPrefab = this.photonVoiceChatMobileIOSPrefab;
#elif UNITY_ANDROID
                    platformPrefab = this.photonVoiceChatMobileAndroidPrefab;
#elif UNITY_STANDALONE_OSX
                    platformPrefab = this.photonVoiceChatMobileMacOSPrefab;
#endif
                    if (platformPrefab != null)
                    {
                        GameObject voiceChatInstanceGameObj =  Instantiate(platformPrefab, transform);
                        currentVoiceChatInstance = voiceChatInstanceGameObj.GetComponent<IVoiceChat>();
                        Photon.Voice.PUN.PunVoiceClient.Instance.AutoConnectAndJoin = false;
                        Debug.Log("[VoiceChatManager][Start] Instantiate Photon voice chat prefab: " + platformPrefab.name);
                    }

                    break;
                }
                default:
                {
                    Debug.Log("[VoiceChatManager][Start] Voice chat solution not supported!!!");
                    return;
                }
            }

            if (this.autoBindToNetworkManagerEvent)
            {
                Debug.Log("[VoiceChatManager][Start] Auto bind to NetworkManager event");
                this.StartListeningNetworkManagerEvent();
            }

        }

        protected virtual void OnDestroy()
        {
            this.StopListeningNetworkManagerEvent();
        }
        #endregion

        #region Private Function
        protected void ApplicationPauseHandler(bool pauseStatus)
        {
            Debug.Log("[VoiceChatManager][ApplicationPauseHandler] Pause status: " + pauseStatus);

            if (pauseStatus)
            {
                this.StartPausing();
            }
            else
            {
                this.StartResuming();
            }
        }

        private void ReconnectChecker()
        {
            Debug.Log("[VoiceChatManager][ReconnectChecker]");

            if (this.currentState == State.Reconnecting)
            {
                Debug.Log("[VoiceChatManager][ReconnectChecker] Current is reconnecting.");
                if (currentReconnectCount < maxReconnectCount)
                {
                    Debug.Log(string.Format("[VoiceChatManager][ReconnectChecker] Reconnecting time: {0}, retry again.", currentReconnectCount));
                    currentReconnectCount++;
                    this.OnLocalPlayerStartRejoiningSession(currentReconnectCount);
                    if (this.currentVoiceChatInstance != null)
                    {
                        currentVoiceChatInstance.ConnectVoice();
                    }
                    Invoke("ReconnectChecker", reconnectInterval);
                }
                else
                {
                    Debug.Log("[VoiceChatManager][ReconnectChecker] Reconnecting time reaches max, stop reconnecting.");
                    this.DeactivateVoice();
                    currentState = State.Disconnected;
                    this.OnLocalPlayerRejoinSessionFailed(lastDisconnectedCause);
                    this.OnDisconnectedFromNetwork(lastDisconnectedCause);
                }
            }
            else
            {
                Debug.Log("[VoiceChatManager][ReconnectChecker] Not reconnecting. Ignore.");
            }
        }

        public void NotifyReconnectProgress(int retryCount)
        {
            this.currentReconnectCount = retryCount;

            this.OnLocalPlayerStartRejoiningSession(retryCount);
        }

        protected void ActivateVoice(string microphone = "")
        {
            if (this.currentVoiceChatInstance != null)
            {
                GameObject headObj = VRSystem.instance.HmdManager.CameraHeadObj == null ? null : VRSystem.instance.HmdManager.CameraHeadObj;

                //Activate voice, but not start to speaking yet
                this.currentVoiceChatInstance.ActivateVoice(NetworkManager.instance.GetNetworkSolution(NetworkManager.instance.GetNetworkType()),
                                                        headObj,
                                                        this.GetLocalPlayerId(),
                                                        this.isEnableOtherPlayerSpeakingEvent,
                                                        microphone);

                this.currentVoiceChatInstance.StartListeningToLocalPlayerJoinedSessionEvent(LocalPlayerJoinedSessionCallback);
                this.currentVoiceChatInstance.StartListeningToLocalPlayerDisconnectedEvent(LocalPlayerDisconnectedCallback);
                this.currentVoiceChatInstance.StartListeningToOtherPlayerJoinedSessionEvent(OnOtherPlayerJoinedSession);
                this.currentVoiceChatInstance.StartListeningToOtherPlayerLeftSessionEvent(OnOtherPlayerLeftSession);

                if (this.isEnableOtherPlayerSpeakingEvent)
                {
                    this.currentVoiceChatInstance.StartListeningToOtherPlayerStartedSpeakingEvent(OnOtherPlayerStartedSpeaking);
                    this.currentVoiceChatInstance.StartListeningToOtherPlayerStoppedSpeakingEvent(OnOtherPlayerStoppedSpeaking);
                }

                this.currentVoiceChatInstance.StartListeningToLocalPlayerStartedSpeakingEvent(OnLocalPlayerStartedSpeaking);
                this.currentVoiceChatInstance.StartListeningToLocalPlayerStoppedSpeakingEvent(OnLocalPlayerStoppedSpeaking);

                this.isVoiceChatReady = true;
                this.lastDisconnectedCause = VoiceChatDisconnectedCause.None;
                this.currentReconnectCount = 0;
            }
        }

        protected void DeactivateVoice()
        {
            Debug.Log("[VoiceChatManager][DeactivateVoice]");
            if (this.currentVoiceChatInstance != null)
            {
                this.currentVoiceChatInstance.StopListeningToLocalPlayerJoinedSessionEvent(LocalPlayerJoinedSessionCallback);
                this.currentVoiceChatInstance.StopListeningToLocalPlayerDisconnectedEvent(LocalPlayerDisconnectedCallback);
                this.currentVoiceChatInstance.StopListeningToOtherPlayerJoinedSessionEvent(OnOtherPlayerJoinedSession);
                this.currentVoiceChatInstance.StopListeningToOtherPlayerLeftSessionEvent(OnOtherPlayerLeftSession);

                if (this.isEnableOtherPlayerSpeakingEvent)
                {
                    this.currentVoiceChatInstance.StopListeningToOtherPlayerStartedSpeakingEvent(OnOtherPlayerStartedSpeaking);
                    this.currentVoiceChatInstance.StopListeningToOtherPlayerStoppedSpeakingEvent(OnOtherPlayerStoppedSpeaking);
                }

                this.currentVoiceChatInstance.StopListeningToLocalPlayerStartedSpeakingEvent(OnLocalPlayerStartedSpeaking);
                this.currentVoiceChatInstance.StopListeningToLocalPlayerStoppedSpeakingEvent(OnLocalPlayerStoppedSpeaking);

                this.currentVoiceChatInstance.DeactivateVoice();
            }

            this.currentState = State.Disconnected;
            this.isVoiceChatReady = false;
        }

        public void SetMicrophone(IVoiceChat.MicrophoneType micType, bool forceRestart = false, string microphoneName = "")
        {
            if (this.currentVoiceChatInstance != null)
            {
                this.currentVoiceChatInstance.SetMicrophone(micType, forceRestart, microphoneName);
            }
        }

        public IVoiceChat.MicrophoneType GetMicrophoneType()
        {
            if (this.currentVoiceChatInstance != null)
            {
                return this.currentVoiceChatInstance.GetMicrophoneType();
            }

            return IVoiceChat.MicrophoneType.Unknown;
        }

        public string GetMicrophoneName()
        {
            if (this.currentVoiceChatInstance != null)
            {
                return this.currentVoiceChatInstance.GetMicrophoneName();
            }

            return "";
        }
        #endregion

        #region Public Function
        public void StartListeningNetworkManagerEvent()
        {
            //Deal with voice chat
            if (NetworkManager.instance != null && NetworkManager.instance.GetNetworkType() != NetworkType.None)
            {
                Debug.Log("[VoiceChatManager][Start] Adding callbacks to NetworkManager.");
                NetworkManager.instance.StartListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
                NetworkManager.instance.StartListenOnLeftGameEvent(PlayerLeftRoomCallback);
                NetworkManager.instance.StartListenOnDisconnectedFromNetworkEvent(DisconnectedFromNetworkCallback);
                NetworkManager.instance.StartListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
            }
        }

        public void StopListeningNetworkManagerEvent()
        {
            this.isResuming = false;
            this.DeactivateVoice();
            //Deal with voice chat
            if (NetworkManager.instance != null && NetworkManager.instance.GetNetworkType() != NetworkType.None)
            {
                NetworkManager.instance.StopListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
                NetworkManager.instance.StopListenOnLeftGameEvent(PlayerLeftRoomCallback);
                NetworkManager.instance.StopListenOnDisconnectedFromNetworkEvent(DisconnectedFromNetworkCallback);
                NetworkManager.instance.StopListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
            }
        }

        public bool IsJoinedVoiceChatSession()
        {
            return this.currentVoiceChatInstance.IsJoinedVoiceChatSession();
        }

        public void StartSpeakingToAll()
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.StartSpeakingToAll();
        }

        public void StopSpeakingToAll()
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.StopSpeakingToAll();
        }

        public void StartSpeakingToGroup(byte groupId)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.StartSpeakingToGroup(groupId);
        }

        public void StopSpeakingToGroup(byte groupId)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.StopSpeakingToGroup(groupId);
        }

        public void StartListeningToGroup(byte groupId)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.StartListeningToGroup(groupId);
        }

        public void StopListeningToGroup(byte groupId)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.StopListeningToGroup(groupId);
        }

        public virtual void MuteLocalPlayer(bool isMute)
        {
            Debug.Log("[VoiceChatManager][MuteLocalPlayer] " + isMute);
            this.currentVoiceChatInstance.MuteLocalPlayer(isMute);

            this.OnLocalPlayerMute(isMute);
        }

        public void DeafeningLocalPlayer(bool isDeafen)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.DeafenLocalPlayer(isDeafen);
        }

        public void LocallyMuteRemotePlayer(string playerId, bool isMute)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.LocallyMuteRemotePlayer(playerId, isMute);
        }

        public virtual bool IsLocalPlayerMute()
        {
            return this.currentVoiceChatInstance.IsLocalPlayerMute();
        }

        public bool IsLocalPlayerDeafening()
        {
            if (!this.isVoiceChatReady)
            {
                return true;
            }

            return this.currentVoiceChatInstance.IsLocalPlayerDeafening();
        }

        public bool IsRemotePlayerMute(string playerId)
        {
            if (NetworkManager.instance != null && !string.IsNullOrEmpty(playerId))
            {
                int playerNumber = NetworkManager.instance.GetPlayerNetworkId(playerId);

                if (playerNumber != -1)
                {
                    PlayerInfo remotePlayerInfo = NetworkManager.instance.GetRemotePlayerInfo(playerNumber);

                    if (remotePlayerInfo != null)
                    {
                        return remotePlayerInfo.isMute;
                    }
                }
            }

            return false;
        }

        public AudioSource GetOtherPlayerAudioSource(string playerId)
        {
            Debug.Log("[VoiceChatManager][GetOtherPlayerAudioSource] Player id: " + playerId);

            if (!this.isVoiceChatReady)
            {
                return null;
            }

            return this.currentVoiceChatInstance.GetOtherPlayerAudioSource(playerId);
        }

        public SessionAudioInfo GetOtherPlayerSessionAudioInfo(string playerId)
        {
            Debug.Log("[VoiceChatManager][GetOtherPlayerSessionAudioInfo] Player id: " + playerId);
            if (!this.isVoiceChatReady)
            {
                return null;
            }

            return this.currentVoiceChatInstance.GetOtherPlayerSessionAudioInfo(playerId);
        }

        public void StartSpatialTrackObject(string playerId, GameObject targetObj)
        {
            if (this.isVoiceChatReady && !string.IsNullOrEmpty(playerId) && targetObj != null)
            {
                Debug.Log("[VoiceChatManager][StartSpatialTrackObject] Player id: " + playerId);
                this.currentVoiceChatInstance.StartSpatialTrackObject(playerId, targetObj);
            }
        }

        public void StopSpatialTrackObject(string playerId, GameObject targetObj)
        {
            if (this.isVoiceChatReady && !string.IsNullOrEmpty(playerId) && targetObj != null)
            {
                Debug.Log("[VoiceChatManager][StopSpatialTrackObject] Player id: " + playerId);
                this.currentVoiceChatInstance.StopSpatialTrackObject(playerId, targetObj);
            }
        }

        public void RegisterPlayerAudioObject(string playerId, GameObject audioObj)
        {
            if (this.isVoiceChatReady && !string.IsNullOrEmpty(playerId) && audioObj != null)
            {
                Debug.Log("[VoiceChatManager][RegisterPlayerAudioObject] Player id: " + playerId);
                this.currentVoiceChatInstance.RegisterPlayerAudioObject(playerId, audioObj);
            }
        }

        public void SetSpatialize(bool isEnable)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.SetSpatialize(isEnable);
        }

        public bool GetSpatialize()
        {
            if (!this.isVoiceChatReady)
            {
                return false;
            }

            return this.currentVoiceChatInstance.GetSpatialize();
        }

        public void StartDetectLocalPlayerSpeak()
        {
            if (this.vadUtil != null && this.vadUtil.IsSupportVadFeature)
            {
                Debug.Log("[VoiceChatManager][StartDetectLocalPlayerSpeak]");
                this.vadUtil.StartListeningToDetectedEvent(this.OnVadDetected);
                this.vadUtil.StartVAD();
            }
        }

        public void StopDetectLocalPlayerSpeak()
        {
            if (this.vadUtil != null && this.vadUtil.IsSupportVadFeature)
            {
                Debug.Log("[VoiceChatManager][StopDetectLocalPlayerSpeak]");
                this.vadUtil.StopVAD();
                this.vadUtil.StopListeningToDetectedEvent(this.OnVadDetected);
            }
        }

        public bool IsLocalPlayerSpeaking()
        {
            if (this.vadUtil != null)
            {
                return this.vadUtil.IsSpeaking();
            }

            return false;
        }

        public void RestartAudioSource()
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.RestartAudioSource();
        }

        public void StartRecording()
        {
            this.currentVoiceChatInstance.StartRecording();
        }

        public void StopRecording()
        {
            this.currentVoiceChatInstance.StopRecording();
        }

        public void EnableAEC(bool enable)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.EnableAEC(enable);
        }

        public void EnableNoiseSuppression(bool enable)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.EnableNoiseSuppression(enable);
        }

        public bool IsAECEnabled()
        {
            if (!this.isVoiceChatReady)
            {
                return false;
            }

            return this.currentVoiceChatInstance.IsAECEnabled();
        }

        public bool IsNoiseSuppressionEnabled()
        {
            if (!this.isVoiceChatReady)
            {
                return false;
            }

            return this.currentVoiceChatInstance.IsNoiseSuppressionEnabled();
        }

        public void EnableAGC(bool enable)
        {
            this.currentVoiceChatInstance.EnableAGC(enable);
        }

        public bool IsAGCEnabled()
        {
            if (!this.isVoiceChatReady)
            {
                return false;
            }

            return this.currentVoiceChatInstance.IsAGCEnabled();
        }

        public void SetVoiceDetectionThreshold(float threshold)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.SetVoiceDetectionThreshold(threshold);
        }

        public float GetVoiceDetectionThreshold()
        {
            if (!this.isVoiceChatReady)
            {
                return 0;
            }

            return this.currentVoiceChatInstance.GetVoiceDetectionThreshold();
        }

        public void SetRoomProperties(Dictionary<string, object> properties)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.SetRoomProperties(properties);
        }

        public Dictionary<string, object> GetRoomProperties()
        {
            if (!this.isVoiceChatReady)
            {
                return new Dictionary<string, object>();
            }

            return this.currentVoiceChatInstance.GetRoomProperties();
        }

        public bool CreateVoiceGroup(out byte groupId)
        {
            groupId = 0;

            if (!this.isVoiceChatReady)
            {
                return false;
            }

            return this.currentVoiceChatInstance.CreateVoiceGroup(out groupId);
        }

        public void RemoveVoiceGroup(byte groupId)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.RemoveVoiceGroup(groupId);
        }

        public void OccupyVoiceGroup(byte id)
        {
            if (this.currentVoiceChatInstance != null)
            {
                this.currentVoiceChatInstance.OccupyVoiceGroup(id);
            }
        }

        public void ReleaseOccupiedVoiceGroups()
        {
            if (this.currentVoiceChatInstance != null)
            {
                this.currentVoiceChatInstance.ReleaseOccupiedVoiceGroups();
            }
        }

        public void SetMicrophone(string microphone)
        {
            this.currentVoiceChatInstance.SetMicrophone(microphone);
        }

        public void SetOthersVoiceChatVolume(string playerId, float volume)
        {
            this.currentVoiceChatInstance.SetOthersVoiceChatVolume(playerId, volume);
        }

        public bool ResetLocalAudio()
        {
            return this.currentVoiceChatInstance == null ? false : this.currentVoiceChatInstance.ResetLocalAudio();
        }

        public bool IsWebRtcDspEnabled()
        {
            if (!this.isVoiceChatReady)
            {
                return false;
            }

            return this.currentVoiceChatInstance.IsWebRtcDspEnabled();
        }

        public void EnableWebRtcDsp(bool enable)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.EnableWebRtcDsp(enable);
        }

        public void SetPhotonAudioProcessSetting(bool bAEC, bool bAGC, bool bNS)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.SetPhotonAudioProcessSetting(bAEC, bAGC, bNS);
        }

        public void RestartOtherSpeakers()
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.RestartOtherSpeakers();
        }

        public void KeepOtherPlayerVoiceObject(string playerId)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }

            this.currentVoiceChatInstance.KeepOtherPlayerVoiceObject(playerId);
        }
        #endregion

        #region NetworkManager callback function
        private void DisconnectedFromNetworkCallback(NetworkConnectionErrorCode errorCode)
        {
            this.DeactivateVoice();

            this.OnDisconnectedFromNetwork();
        }

        private void PlayerJoinedRoomCallback(PlayerInfo[] playerInfoList)
        {
            Debug.Log("[VoiceChatManager][PlayerJoinedRoomCallback]");

            string preferredMicName = "";
            if (RememberPreferredMic)
            {
                preferredMicName = GetPreferredMic(GetMicrophoneType());
            }

            this.ActivateVoice(preferredMicName);

            string[] playerIdList = new string[playerInfoList.Length];
            for (int i = 0; i < playerInfoList.Length; i++)
            {
                playerIdList[i] = playerInfoList[i].playerId;
            }

            this.OnPlayerJoinedRoom(playerIdList);
        }

        private void PlayerLeftRoomCallback()
        {
            this.DeactivateVoice();

            this.OnPlayerLeftRoom();
        }

        private void SaveCurrentStatus()
        {
            this.voiceChatStoredStatus.isLocalPlayerMute = this.IsLocalPlayerMute();

            Debug.Log("[VoiceChatManager][SaveCurrentStatus] isLocalPlayerMute: " + this.voiceChatStoredStatus.isLocalPlayerMute);
        }

        private void RestoreStatus()
        {
            this.MuteLocalPlayer(this.voiceChatStoredStatus.isLocalPlayerMute);
            Debug.Log("[VoiceChatManager][RestoreStatus] isLocalPlayerMute: " + this.voiceChatStoredStatus.isLocalPlayerMute);
        }

        private void OtherPlayerJoinedRoomCallback(PlayerInfo playerInfo)
        {
            this.OnOtherPlayerJoinedRoom(playerInfo.playerId);
        }
        #endregion

        #region VoiceChat callback
        private void LocalPlayerDisconnectedCallback(VoiceChatDisconnectedCause disconnectedCause)
        {
            Debug.Log("[VoiceChatManager][LocalPlayerDisconnectedCallback] currentState: " + currentState + ", disconnectedCause: " + disconnectedCause);
            switch (this.currentState)
            {
                case State.Connected:
                    {
                        if (disconnectedCause == VoiceChatDisconnectedCause.None || disconnectedCause == VoiceChatDisconnectedCause.DisconnectByClientLogic || disconnectedCause == VoiceChatDisconnectedCause.ApplicationQuit)
                        {
                            this.currentState = State.Disconnected;
                            this.OnDisconnectedFromNetwork(disconnectedCause);
                        }
                        else
                        {
                            this.currentState = State.Reconnecting;
                            currentReconnectCount = 0;
                            lastDisconnectedCause = disconnectedCause;
                            ReconnectChecker();
                            this.OnLocalPlayerVoiceConnectionFail(disconnectedCause);
                        }
                        break;
                    }
                case State.Reconnecting:
                    {
                        if (currentReconnectCount == maxReconnectCount)
                        {
                            this.currentState = State.Disconnected;
                            this.OnLocalPlayerRejoinSessionFailed(lastDisconnectedCause);
                            this.OnDisconnectedFromNetwork(lastDisconnectedCause);
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        private void LocalPlayerJoinedSessionCallback()
        {
            Debug.Log("[VoiceChatManager][LocalPlayerJoinedSessionCallback]");
            switch (this.currentState)
            {
                case State.Disconnected:
                    {
                        if (isResuming)
                        {
                            isResuming = false;
                            this.RestoreStatus();
                        }
                        this.OnLocalPlayerJoinedSession();
                        break;
                    }
                case State.Reconnecting:
                    {
                        this.OnLocalPlayerRejoinedSession();
                        break;
                    }
            }
            this.currentState = State.Connected;
        }

        private void OnVadDetected(bool detected)
        {
            if (detected)
            {
                this.OnLocalPlayerStartedSpeaking();
            }
            else
            {
                this.OnLocalPlayerStoppedSpeaking();
            }
        }
        #endregion

        #region Virtual function that you need to implement
        protected virtual string GetLocalPlayerId()
        {
            Debug.Log("[VoiceChatManager][GetLocalPlayerId]Not implemented.");

            return string.Empty;
        }

        protected virtual void OnPlayerJoinedRoom(string[] playersId)
        {
            Debug.Log("[VoiceChatManager][OnPlayerJoinedRoom]Not implemented.");
        }

        protected virtual void OnPlayerLeftRoom()
        {
            Debug.Log("[VoiceChatManager][OnPlayerLeftRoom]Not implemented.");
        }

        protected virtual void OnDisconnectedFromNetwork()
        {
            Debug.Log("[VoiceChatManager][OnDisconnectedFromNetwork]Not implemented.");
        }

        protected virtual void OnDisconnectedFromNetwork(VoiceChatDisconnectedCause disconnectedCause)
        {
            Debug.Log("[VoiceChatManager][OnDisconnectedFromNetwork]Not implemented.");
        }

        protected virtual void OnLocalPlayerVoiceConnectionFail(VoiceChatDisconnectedCause disconnectedCause)
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerVoiceConnectionFail]Not implemented.");
        }

        protected virtual void OnOtherPlayerVoiceStatusChanged(string playerId)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerVoiceStatusChanged]Not implemented.");
        }

        protected virtual void OnOtherPlayerJoinedRoom(string playerId)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerJoinedRoom]Not implemented.");
        }

        protected virtual void OnLocalPlayerJoinedSession()
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerJoinedSession]");
        }

        public virtual void OnLocalPlayerStartRejoiningSession(int retryCount)
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerStartRejoiningSession]Not implemented.");
        }

        public virtual void OnLocalPlayerRejoinedSession()
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerRejoinedSession]Not implemented.");
        }

        public virtual void OnLocalPlayerRejoinSessionFailed(VoiceChatDisconnectedCause lastDisconnectedCause)
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerRejoinSessionFailed]Not implemented.");
        }


        protected virtual void OnOtherPlayerJoinedSession(string playerId, SessionAudioInfo audioSource)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerJoinedSession]Not implemented.");
        }

        protected virtual void OnOtherPlayerLeftSession(string playerId)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerLeftSession]Not implemented.");
        }

        protected virtual void OnOtherPlayerStartedSpeaking(string playerId, AudioSource audioSource)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerStartedSpeaking]Not implemented.");
        }

        protected virtual void OnOtherPlayerStoppedSpeaking(string playerId)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerStoppedSpeaking]Not implemented.");
        }

        protected virtual void OnLocalPlayerStartedSpeaking()
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerStartedSpeaking]Not implemented.");
        }

        protected virtual void OnLocalPlayerStoppedSpeaking()
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerStoppedSpeaking]Not implemented.");
        }

        protected virtual void OnLocalPlayerMute(bool isMute)
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerMute]Not implemented.");
        }

        protected virtual void StartPausing()
        {

            Debug.Log("[VoiceChatManager][StartPausing]");

            this.SaveCurrentStatus();

            if (this.currentVoiceChatInstance != null)
            {
                this.currentVoiceChatInstance.StopRecording();
            }
        }

        protected virtual void StartResuming()
        {
            Debug.Log("[VoiceChatManager][StartResuming]");
            this.isResuming = true;
        }

        /// <summary>return audio mixer group on remote speaker. This function must overwrite.</summary>
        public virtual AudioMixerGroup GetAudioMixerGroup3DSpeech()
        {
            Debug.Log("[VoiceChatManager][GetAudioMixerGroup3DSpeech] Not implemented.");
            return null;
        }

        /// <summary>return audio mixer group on local speaker. This function must overwrite.</summary>
        public virtual AudioMixerGroup GetAudioMixerGroup2DSpeech()
        {
            Debug.Log("[VoiceChatManager][GetAudioMixerGroup2DSpeech] Not implemented.");
            return null;
        }

        public virtual bool SePlayerAudioMixerGroup(string playerId, string groupName)
        {
            Debug.Log("[VoiceChatManager][SePlayerAudioMixerGroup] Not implemented.");
            return false;
        }

        public virtual void SetOtherPlayerSpatializeEffect(string playerId, bool ignoreDistance, UnityEngine.AudioSource audioSourceSetting, bool ignoreDirection)
        {
            if (!this.isVoiceChatReady)
            {
                return;
            }
            this.currentVoiceChatInstance.SetOtherPlayerSpatializeEffect(playerId, ignoreDistance, audioSourceSetting, ignoreDirection);
        }
        #endregion

        #region Preferred microphone
        public virtual void SetPreferredMic(IVoiceChat.MicrophoneType micType, string micName)
        {
            Debug.Log(string.Format("[VoiceChatManager][SetPreferredMic] Mic type: {0}, name: {1}", micType, micName));
            switch (micType)
            {
                case IVoiceChat.MicrophoneType.Unity:
                    {
                        PlayerPrefs.SetString(PREF_MIC_NAME_UNITY, micName);
                        PlayerPrefs.Save();
                        break;
                    }
                case IVoiceChat.MicrophoneType.Native:
                    {
                        PlayerPrefs.SetString(PREF_MIC_NAME_NATIVE, micName);
                        PlayerPrefs.Save();
                        break;
                    }
                case IVoiceChat.MicrophoneType.Custom:
                    {
                        PlayerPrefs.SetString(PREF_MIC_NAME_CUSTOM, micName);
                        PlayerPrefs.Save();
                        break;
                    }
            }
        }

        public virtual string GetPreferredMic(IVoiceChat.MicrophoneType micType)
        {
            string micName = "";
            switch (micType)
            {
                case IVoiceChat.MicrophoneType.Unity:
                    {
                        micName = PlayerPrefs.GetString(PREF_MIC_NAME_UNITY, "");
                        break;
                    }
                case IVoiceChat.MicrophoneType.Native:
                    {
                        micName = PlayerPrefs.GetString(PREF_MIC_NAME_NATIVE, "");
                        break;
                    }
                case IVoiceChat.MicrophoneType.Custom:
                    {
                        micName = PlayerPrefs.GetString(PREF_MIC_NAME_CUSTOM, "");
                        break;
                    }
            }

            Debug.Log(string.Format("[VoiceChatManager][GetPreferredMic] Mic type: {0}, name: {1}", micType, micName));
            return micName;
        }

        public virtual void ClearPreferredMic()
        {
            PlayerPrefs.DeleteKey(PREF_MIC_NAME_NATIVE);
            PlayerPrefs.DeleteKey(PREF_MIC_NAME_UNITY);
            PlayerPrefs.DeleteKey(PREF_MIC_NAME_CUSTOM);
        }

        public bool IsSupportVadFeature()
        {
            if (this.vadUtil != null)
            {
                return this.vadUtil.IsSupportVadFeature;
            }

            return false;
        }
        #endregion

        [SerializeField]
        protected bool autoBindToNetworkManagerEvent = true;
        private VoiceChatStoredStatus voiceChatStoredStatus = new VoiceChatStoredStatus();

        protected int maxReconnectCount = 15;
        protected int reconnectInterval = 2;
    }
}
