/*
 * Bridges the game's abstract voice chat interface to the Photon Voice client singleton
 * (PunVoiceClient) and its primary recorder. ActivateVoice hooks the client's speaker-linked and
 * state-change events, configures the microphone source and detection threshold for the current
 * headset, enables recording, and then starts a coroutine that spawns the local networked voice
 * object; registering that local object is what connects to the voice room. Remote speakers enter
 * through OnSpeakerCreated, which stores their AudioSource and audio info under the application
 * player id, maps the Photon actor number to that id, and wires speaking callbacks that the remove
 * handler later unwires. Voice group ids are shared with other clients as a bool array kept in the
 * room's "VoiceGroups" custom property, and Update polls local voice detection every 50 ms in
 * non-VR mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent.MicrophoneRecording;
using CommonComponent.Utils;
using Photon.Voice.PUN;
using Photon.Voice.Unity;
using UnityEngine.Audio;
using Debug = UnityEngine.Debug;

namespace CommonComponent
{
    /// <summary>
    /// All state lives in this instance and is reset only by DeactivateVoice. The remote-player
    /// dictionaries, the actor-number map and the event delegates declared on the base type
    /// together carry each remote player from speaker creation to removal.
    /// </summary>
    public class PhotonVoiceChat : IVoiceChat
    {
        /// <summary>
        /// Networked voice object for the local player, created by the delayed coroutine and
        /// destroyed through PhotonNetwork in DeactivateVoice. BroadcastAudioClip dereferences it
        /// directly, so it must exist and carry a PhotonVoiceHelper before that call.
        /// </summary>
        private GameObject localPlayerVoiceObject;
        /// <summary>
        /// Compared against the id passed to RegisterPlayerAudioObject to tell the local player's
        /// voice object from a remote one.
        /// </summary>
        private string localPlayerId;
        /// <summary>
        /// Remote players' AudioSources keyed by application player id. RegisterPlayerAudioObject
        /// overwrites an existing entry instead of adding a second one, and the volume, mixer,
        /// spatial and tracking methods look players up here. Entries are removed only by the Clear
        /// in DeactivateVoice.
        /// </summary>
        private Dictionary<string, AudioSource> otherPlayerAudioSources = new Dictionary<string, AudioSource>();
        /// <summary>
        /// Kept in step with otherPlayerAudioSources: each registration builds a new
        /// SessionAudioInfo from the same AudioSource. The joined-session callbacks index this
        /// dictionary directly, so the entry must have been stored by RegisterPlayerAudioObject
        /// first.
        /// </summary>
        private Dictionary<string, SessionAudioInfo> otherPlayerSessionAudioInfo = new Dictionary<string, SessionAudioInfo>();
        /// <summary>
        /// Maps the remote voice's Photon actor number (RemoteVoice.PlayerId) to the application
        /// player id. The remove handler only receives the Speaker, so it finds which player left
        /// through this map.
        /// </summary>
        private Dictionary<int, string> voiceNetworkIdToPlayerId = new Dictionary<int, string>();
        /// <summary>
        /// Interest groups this client listens to. StartListeningToGroup sends the whole list to
        /// Photon each time, so the list must mirror what the server should hear. It starts empty
        /// and DeactivateVoice resets it to hold group 0.
        /// </summary>
        private List<byte> listeningGroups = new List<byte>();
        /// <summary>
        /// Group ids reserved locally through OccupyVoiceGroup; AcquireVoiceGroupId skips them even
        /// when the shared room array marks them free. Add does not check for duplicates, which
        /// only costs extra entries in the linear scan.
        /// </summary>
        private List<byte> occupiedGroups = new List<byte>();
        private Photon.Voice.Unity.Speaker currentRecordingSpeaker;
        /// <summary>
        /// Per-headset values for the recorder's VoiceDetectionThreshold. This one is written first
        /// in ActivateVoice, so it remains in effect for the case that sets no threshold of its own
        /// and when VRSystem is missing.
        /// </summary>
        private float voiceDetectionThresholdDefault = 0.01f;
        private float voiceDetectionThresholdPurePC = 0.05f;
        private float voiceDetectionThresholdMacOS = 0.02f;
        private float voiceDetectionThresholdFocus = 0.15f;
        private float voiceDetectionThresholdVive = 0.01f;
        private float voiceDetectionThresholdHorus = 0.01f;
        /// <summary>
        /// Shared by the PureAndroid and PureIos cases; the default switch case reuses the Vive
        /// value.
        /// </summary>
        private float voiceDetectionThresholdAndroid = 0.07f;
        private float voiceDetectionThresholdSunrise = 0.01f;
        private float voiceDetectionThresholdHubble = 0.01f;
        /// <summary>
        /// Length of the shared group array, matching the 256 values a byte id can take, so index
        /// 255 is the last valid group. Group 0 is never handed out because StopSpeakingToGroup
        /// uses it as the fallback target.
        /// </summary>
        private int maxVoiceGroupNumber = 256;
        /// <summary>
        /// Held so DeactivateVoice can stop the delayed instantiation if teardown happens within
        /// its one-second wait.
        /// </summary>
        private IEnumerator instantiateVoiceObjectCoroutine;

        /// <summary>
        /// Time.time of the last detection check that passed the throttle in
        /// HandleLocalSpeakingDetectLogic.
        /// </summary>
        private float lastCheckLocalSpeakingTime;
        /// <summary>
        /// With checks at least 0.05 s apart, detection runs at most about 20 times per second
        /// regardless of frame rate.
        /// </summary>
        private const float checkLocalSpeakingPeriod = 0.05f; // 50 ms
        private const float localSpeakingThreshold = 0.1f;
        /// <summary>
        /// Last speaking state reported to listeners; started and stopped events fire only when a
        /// new check disagrees with it.
        /// </summary>
        private bool isLocalPlayerSpeaking = false;

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// Order matters here: the speaker and state handlers are attached before recording starts
        /// and before the voice object is spawned, so speakers linked once the room is joined reach
        /// OnSpeakerCreated. The optional microphone name is passed to whichever source setter the
        /// headset case chooses; an empty name keeps or defaults the device as each setter decides.
        /// </summary>
        public override void ActivateVoice(NetworkSolution solution, GameObject parentObj, string localPlayerId, bool isEnableOtherPlayerSpeakingEvent = false, string microphone = "")
        {
            this.localPlayerId = localPlayerId;
            // Only read when remote speakers are created; changing it later does not hook or
            // unhook players already registered.
            this.isOtherPlayerSpeakingEventEnabled = isEnableOtherPlayerSpeakingEvent;
            // Every new activation starts with spatial audio on for remote players, discarding any
            // earlier SetSpatialize(false).
            this.isOtherPlayerSpatializeEnabled = true;

            Debug.Log($"[PhotonVoiceChat][ActivateVoice] Instantiate PhotonVoice.");

            // Set default voice detection threshold (according different device)
            PunVoiceClient.Instance.SpeakerLinked += OnSpeakerCreated;
            // State changes drive the local joined and disconnected events through OnStateChanged;
            // DeactivateVoice detaches this handler before disconnecting.
            PunVoiceClient.Instance.Client.StateChanged += OnStateChanged;
            // We turn voice detection based on teams, and set different threshold in different device.
            PunVoiceClient.Instance.PrimaryRecorder.VoiceDetectionThreshold = voiceDetectionThresholdDefault;


            // Without a VRSystem instance no microphone source is configured, so the recorder
            // keeps whatever source it already had and the default threshold of 0.01 applies.
            if (VRSystem.instance != null)
            {
                // The four Pure* cases use the Photon native microphone; every other case,
                // including default, uses the factory-based custom microphone. AGC is switched on
                // in every case.
                switch (VRSystem.instance.CurrentHeadSetDevice)
                {
                    case VRHeadSetDevice.PurePc:
                        SetNativeMicrophone(microphone);
                        SetVoiceDetectionThreshold(voiceDetectionThresholdPurePC);
                        EnableAGC(true);
                        break;
                    case VRHeadSetDevice.Focus:
                        SetCustomMicrophone(microphone);
                        SetVoiceDetectionThreshold(voiceDetectionThresholdFocus);
                        EnableAGC(true);
                        break;
                    // Device switch to custom mic from unity mic
                    case VRHeadSetDevice.Hubble:
                        SetCustomMicrophone(microphone);
                        SetVoiceDetectionThreshold(voiceDetectionThresholdHubble);
                        EnableAGC(true);
                        break;
                    case VRHeadSetDevice.Sunrise:
                    case VRHeadSetDevice.Eyra:
                    case VRHeadSetDevice.Sunrise15:
                        SetCustomMicrophone(microphone);
                        SetVoiceDetectionThreshold(voiceDetectionThresholdSunrise);
                        EnableAGC(true);
                        break;
                    // Oculus Quest use cuntom mic setting
                    case VRHeadSetDevice.OculusQuest:
                        // This case sets no threshold, so the default of 0.01 written above stays
                        // in effect.
                        SetCustomMicrophone(microphone);
                        EnableAGC(true);
                        break;
                    case VRHeadSetDevice.Vive:
                        SetCustomMicrophone(microphone);
                        SetVoiceDetectionThreshold(voiceDetectionThresholdVive);
                        EnableAGC(true);
                        break;
                    case VRHeadSetDevice.Horus:
                        SetCustomMicrophone(microphone);
                        SetVoiceDetectionThreshold(voiceDetectionThresholdHorus);
                        EnableAGC(true);
                        break;
                    case VRHeadSetDevice.PureAndroid:
                        SetNativeMicrophone(microphone);
                        SetVoiceDetectionThreshold(voiceDetectionThresholdAndroid);
                        EnableAGC(true);
                        break;
                    case VRHeadSetDevice.PureIos:
                        SetNativeMicrophone(microphone);
                        SetVoiceDetectionThreshold(voiceDetectionThresholdAndroid);
                        EnableAGC(true);
                        break;
                    case VRHeadSetDevice.PureMacOS:
                        SetNativeMicrophone(microphone);
                        SetVoiceDetectionThreshold(voiceDetectionThresholdMacOS);
                        EnableAGC(true);
                        break;
                    // Unlisted headsets fall back to the custom microphone with the Vive
                    // threshold, which is also 0.01.
                    default:
                        SetCustomMicrophone(microphone);
                        SetVoiceDetectionThreshold(voiceDetectionThresholdVive);
                        EnableAGC(true);
                        break;
                }
            }

            Debug.Log($"[PhotonVoiceChat][ActivateVoice] StartRecording");
            // Recording is enabled here even before the voice room is joined; the recorder only
            // transmits once connected.
            PunVoiceClient.Instance.PrimaryRecorder.RecordingEnabled = true;

            // Delay instantiate voice object because we need to wait PunVoiceClient instantiate to handle speaker created callback.
            instantiateVoiceObjectCoroutine = InstantiateVoiceObject(parentObj);
            // The one-second wait inside the coroutine gives PunVoiceClient time to be ready to
            // handle speaker-linked callbacks before the network object appears.
            StartCoroutine(instantiateVoiceObjectCoroutine);
        }

        /// <summary>
        /// Teardown runs in dependency order: the pending spawn is stopped first so it cannot
        /// create an object after cleanup, the state handler is removed before Disconnect, the
        /// local helper's events are unhooked before its object is destroyed, and the maps are
        /// cleared last. occupiedGroups is left as is; only ReleaseOccupiedVoiceGroups clears it.
        /// </summary>
        public override void DeactivateVoice()
        {
            Debug.Log($"[PhotonVoiceChat][DeactivateVoice] DeactivateVoice.");
            if (instantiateVoiceObjectCoroutine != null)
            {
                StopCoroutine(instantiateVoiceObjectCoroutine);
                instantiateVoiceObjectCoroutine = null;
            }

            if (PunVoiceClient.Instance != null && PunVoiceClient.Instance.Client != null)
            {
                // Detaching before Disconnect means the Disconnected state this call produces is
                // never forwarded to localPlayerDisconnectedAction.
                PunVoiceClient.Instance.Client.StateChanged -= OnStateChanged;
                PunVoiceClient.Instance.Disconnect();
            }
            if (localPlayerVoiceObject != null)
            {
                PhotonVoiceHelper photonVoiceHelper = localPlayerVoiceObject.GetComponent<PhotonVoiceHelper>();
                if (photonVoiceHelper != null)
                {
                    photonVoiceHelper.OnLocalPlayerStartedSpeaking -= OnLocalPlayerStartedSpeaking;
                    photonVoiceHelper.OnLocalPlayerStoppedSpeaking -= OnLocalPlayerStoppedSpeaking;
                }
                // PhotonNetwork.Destroy removes the object for every client in the room, not only
                // locally.
                Photon.Pun.PhotonNetwork.Destroy(localPlayerVoiceObject);
                localPlayerVoiceObject = null;
            }

            if (PunVoiceClient.Instance != null)
            {
                PunVoiceClient.Instance.SpeakerLinked -= OnSpeakerCreated;
            }
            voiceNetworkIdToPlayerId.Clear();
            otherPlayerAudioSources.Clear();
            otherPlayerSessionAudioInfo.Clear();
            // A new list is assigned rather than cleared, so the next StartListeningToGroup sends
            // group 0 along with the requested group.
            listeningGroups = new List<byte>() { 0 };
        }

        /// <summary>
        /// Switches the recorder's input source; forceRestart appears only in the log and does not
        /// change behaviour. An unrecognised type logs an error but still falls through to enabling
        /// recording.
        /// </summary>
        public override void SetMicrophone(IVoiceChat.MicrophoneType micType, bool forceRestart, string microphoneName = "")
        {
            // change mic
            switch (micType)
            {
                case IVoiceChat.MicrophoneType.Unity:
                    SetUnityMicrophone(microphoneName);
                    break;
                case IVoiceChat.MicrophoneType.Custom:
                    SetCustomMicrophone(microphoneName);
                    break;
                case IVoiceChat.MicrophoneType.Native:
                    SetNativeMicrophone(microphoneName);
                    break;
                default:
                    Debug.LogError("[PhotonVoiceChat][SetMicrophone] Invalid microphone type.");
                    break;
            }

            // To prevent some instance doesn't restart recording, we always do restart when change mic setting.
            Debug.Log($"[PhotonVoiceChat][SetMicrophone] Restart recording. ForceRestart:{forceRestart}, RecordingEnabled:{PunVoiceClient.Instance.PrimaryRecorder.RecordingEnabled}");
            // Recording is set to enabled whatever its previous state or forceRestart was.
            PunVoiceClient.Instance.PrimaryRecorder.RecordingEnabled = true;
        }

        /// <summary>
        /// Reverses the source setters below: SetCustomMicrophone leaves SourceType as Factory, so
        /// Factory reads as Custom whatever MicrophoneType holds; a Microphone source reads as
        /// Unity or Native by its MicType; anything else is Unknown.
        /// </summary>
        public override IVoiceChat.MicrophoneType GetMicrophoneType()
        {
            if (PunVoiceClient.Instance.PrimaryRecorder.SourceType == Photon.Voice.Unity.Recorder.InputSourceType.Factory)
            {
                return IVoiceChat.MicrophoneType.Custom;
            }
            else
            {
                if ((PunVoiceClient.Instance.PrimaryRecorder.SourceType == Photon.Voice.Unity.Recorder.InputSourceType.Microphone) && (PunVoiceClient.Instance.PrimaryRecorder.MicrophoneType == Photon.Voice.Unity.Recorder.MicType.Unity))
                {
                    return IVoiceChat.MicrophoneType.Unity;
                }
                else if ((PunVoiceClient.Instance.PrimaryRecorder.SourceType == Photon.Voice.Unity.Recorder.InputSourceType.Microphone) && (PunVoiceClient.Instance.PrimaryRecorder.MicrophoneType == Photon.Voice.Unity.Recorder.MicType.Photon))
                {
                    return IVoiceChat.MicrophoneType.Native;
                }
            }

            return IVoiceChat.MicrophoneType.Unknown;
        }

        /// <summary>
        /// Returns an empty string when no recorder or device is set, so an empty result does not
        /// tell those cases apart from an unnamed device.
        /// </summary>
        public override string GetMicrophoneName()
        {
            if (PunVoiceClient.Instance.PrimaryRecorder != null)
            {
                if (PunVoiceClient.Instance.PrimaryRecorder.MicrophoneDevice != null)
                {
                    return PunVoiceClient.Instance.PrimaryRecorder.MicrophoneDevice.Name;
                }
            }

            return "";
        }

        public override void ConnectVoice()
        {
            Debug.Log("[PhotonVoiceChat][ConnectVoice]");
            // The same call is made by RegisterPlayerAudioObject when the local voice object is
            // registered, which is the connection path used during activation.
            PunVoiceClient.Instance.ConnectAndJoinRoom();
        }

        public override void DisconnectVoice()
        {
            Debug.Log("[PhotonVoiceChat][DisconnectVoice]");
            PunVoiceClient.Instance.Disconnect();
        }

        /// <summary>
        /// Runs once per ActivateVoice. If the game network is not connected after the wait,
        /// nothing is spawned and there is no retry.
        /// </summary>
        private IEnumerator InstantiateVoiceObject(GameObject parentObj)
        {
            yield return new WaitForSeconds(1.0f);

            if (NetworkManager.instance && NetworkManager.instance.IsConnected())
            {
                // The spawned object's registration, done in RegisterPlayerAudioObject with the
                // local player id, is what connects to the voice room; this coroutine only creates
                // and places it.
                NetworkManager.instance.InstantiateNetworkObject("PhotonVoice", out localPlayerVoiceObject, false);
                if (localPlayerVoiceObject != null)
                {
                    // A null parent falls back to this component's transform; local position,
                    // rotation and scale are then reset so the object sits exactly on its parent.
                    Transform parent = parentObj == null ? this.transform : parentObj.transform;
                    localPlayerVoiceObject.transform.SetParent(parent);
                    localPlayerVoiceObject.transform.localPosition = Vector3.zero;
                    localPlayerVoiceObject.transform.localRotation = Quaternion.identity;
                    localPlayerVoiceObject.transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }

        /// <summary>
        /// Muting only stops transmission; the recorder keeps capturing, so voice detection and DSP
        /// keep running while muted.
        /// </summary>
        public override void MuteLocalPlayer(bool isMute)
        {
            if (PunVoiceClient.Instance != null && PunVoiceClient.Instance.PrimaryRecorder != null)
            {
                Debug.Log($"[PhotonVoiceChat][MuteLocalPlayer] {isMute}");
                PunVoiceClient.Instance.PrimaryRecorder.TransmitEnabled = !isMute;
            }
        }

        public override void DeafenLocalPlayer(bool IsDeafened)
        {
        }

        public override void LocallyMuteRemotePlayer(string playerId, bool isMute)
        {
        }

        /// <summary>
        /// Reports the player as muted when the client or recorder is unavailable, so callers see a
        /// safe-to-assume state during startup or teardown.
        /// </summary>
        public override bool IsLocalPlayerMute()
        {
            if (PunVoiceClient.Instance != null && PunVoiceClient.Instance.PrimaryRecorder != null)
            {
                return !PunVoiceClient.Instance.PrimaryRecorder.TransmitEnabled;
            }

            return true;
        }

        public override bool IsLocalPlayerDeafening()
        {
            return false;
        }

        public override bool IsRemotePlayerMute(string playerId)
        {
            // Photon didn't have this method
            return false;
        }

        public override void StartSpeakingToAll()
        {
            // NOTE: Photon need to listen speaker ignore event to start/stop speaking.
        }

        public override void StopSpeakingToAll()
        {
            // NOTE: Photon need to listen speaker ignore event to start/stop speaking.
        }

        public override void StartSpeakingToPlayer(string playerId)
        {
            // NOTE: Photon need to listen speaker ignore event to start/stop speaking.
        }

        public override void StopSpeakingToPlayer(string playerId)
        {
            // NOTE: Photon need to listen speaker ignore event to start/stop speaking.
        }

        /// <summary>
        /// The recorder targets a single interest group, so starting to speak to one group replaces
        /// any earlier target.
        /// </summary>
        public override void StartSpeakingToGroup(byte groupId)
        {
            Debug.Log("[PhotonVoiceChat][StartSpeakingToGroup] Group: " + groupId);
            PunVoiceClient.Instance.PrimaryRecorder.InterestGroup = groupId;
        }

        public override void StopSpeakingToGroup(byte groupId)
        {
            Debug.Log("[PhotonVoiceChat][StopSpeakingToGroup] Group: " + groupId);
            // The groupId argument is only logged; the target always returns to group 0, which
            // also ends speaking to any other group set in between.
            PunVoiceClient.Instance.PrimaryRecorder.InterestGroup = 0;
        }

        /// <summary>
        /// Adds the group once and sends the full listening list as groups to add with nothing to
        /// remove. Example: listening to {0, 5}, starting 9 sends add [0, 5, 9]; starting 5 again
        /// sends add [0, 5] unchanged.
        /// </summary>
        public override void StartListeningToGroup(byte groupId)
        {
            if (listeningGroups.Contains(groupId) == false)
            {
                listeningGroups.Add(groupId);
            }

            string groupIds = string.Empty;
            foreach (var id in listeningGroups)
            {
                groupIds += id + " ";
            }
            Debug.Log("[PhotonVoiceChat][StartListeningToGroup] Listening groups: " + groupIds);
            // Re-adding groups already subscribed is repeated on every call, so the server-side
            // set always covers the whole local list.
            PunVoiceClient.Instance.Client.OpChangeGroups(new byte[0], listeningGroups.ToArray());
        }

        /// <summary>
        /// Removes the group from the local list and asks Photon to remove only that group, passing
        /// null for groups to add. A group not in the list is still sent for removal.
        /// </summary>
        public override void StopListeningToGroup(byte groupId)
        {
            if (listeningGroups.Contains(groupId))
            {
                listeningGroups.Remove(groupId);
            }

            string groupIds = string.Empty;
            foreach (var id in listeningGroups)
            {
                groupIds += id + " ";
            }
            Debug.Log("[PhotonVoiceChat][StopListeningToGroup] Listening groups: " + groupIds);
            PunVoiceClient.Instance.Client.OpChangeGroups(new[] { groupId }, null);
        }

        public override void StopAllSpeaking()
        {
            // NOTE: Photon need to listen speaker ignore event to start/stop speaking.
        }

        /// <summary>
        /// Returns null for an unknown player id instead of throwing.
        /// </summary>
        public override AudioSource GetOtherPlayerAudioSource(string playerId)
        {
            AudioSource source = null;
            otherPlayerAudioSources.TryGetValue(playerId, out source);
            return source;
        }

        public override SessionAudioInfo GetOtherPlayerSessionAudioInfo(string playerId)
        {
            SessionAudioInfo info = null;
            otherPlayerSessionAudioInfo.TryGetValue(playerId, out info);
            return info;
        }

        /// <summary>
        /// Moves the remote player's voice object under the target and zeroes its local position
        /// and rotation, so the voice plays from the target's origin. An unknown id does nothing;
        /// targetObj must be non-null when the player is found.
        /// </summary>
        public override void StartSpatialTrackObject(string playerId, GameObject targetObj)
        {
            AudioSource audioSource = null;
            if (otherPlayerAudioSources.TryGetValue(playerId, out audioSource))
            {
                if (audioSource != null)
                {
                    audioSource.gameObject.transform.SetParent(targetObj.transform);
                    audioSource.gameObject.transform.localPosition = Vector3.zero;
                    audioSource.gameObject.transform.localRotation = Quaternion.identity;
                }
                else
                {
                    Debug.Log($"[PhotonVoiceChat][StartSpatialTrackObject] audioSource is null. PhotonVoiceHelper object may not exist.");
                }
            }
        }

        /// <summary>
        /// targetObj is not used. SetParent keeps the world position by default, so the voice
        /// object stays where it was in the world while returning under this component.
        /// </summary>
        public override void StopSpatialTrackObject(string playerId, GameObject targetObj)
        {
            // otherPlayerAudioSources will not contain the playerId when the playerId is not exist
            if (otherPlayerAudioSources != null)
            {
                AudioSource audioSource = null;
                if (otherPlayerAudioSources.TryGetValue(playerId, out audioSource))
                {
                    if (audioSource != null && audioSource.gameObject != null)
                    {
                        audioSource.gameObject.transform.SetParent(this.transform);
                    }
                }
            }
        }

        /// <summary>
        /// Handles both the local voice object and remote speaker objects. For the local id it
        /// connects to the voice room and relays the helper's local speaking events; for other ids
        /// it stores the object's AudioSource and a fresh SessionAudioInfo. A remote object without
        /// an AudioSource is ignored and leaves both maps untouched.
        /// </summary>
        public override void RegisterPlayerAudioObject(string playerId, GameObject audioObj)
        {
            Debug.Log($"[PhotonVoiceChat][RegisterPlayerAudioObject] Register audio object of player: {playerId}");
            var photonView = audioObj.GetComponent<Photon.Pun.PhotonView>();
            if (photonView != null)
            {
                Debug.Log($"[PhotonVoiceChat][RegisterPlayerAudioObject] PhotonView id of audio object: {photonView.ViewID}");

            }
            // Ids are compared by exact string equality with the id given to ActivateVoice.
            if (playerId == localPlayerId)
            {
                // Connect photon voice server after local PhotonVoice instantiated.
                if (NetworkManager.instance != null)
                {
                    // Connection waits for this point so the local voice object already exists
                    // when the voice client joins the room.
                    Debug.Log($"[PhotonVoiceChat][RegisterPlayerAudioObject] PhotonVoice instantiated. Connect to Photon voice network.");
                    PunVoiceClient.Instance.ConnectAndJoinRoom();
                }
                PhotonVoiceHelper helper = audioObj.GetComponent<PhotonVoiceHelper>();
                if (helper != null)
                {
                    // Repeated registration of the same local object adds the handlers again, so
                    // each event would then be relayed more than once.
                    helper.OnLocalPlayerStartedSpeaking += OnLocalPlayerStartedSpeaking;
                    helper.OnLocalPlayerStoppedSpeaking += OnLocalPlayerStoppedSpeaking;
                }
            }
            else
            {
                var audioSource = audioObj.GetComponent<AudioSource>();
                if (audioSource != null)
                {
                    // Remote voice objects are kept under this component until
                    // StartSpatialTrackObject moves them onto an avatar.
                    audioObj.transform.SetParent(this.transform);
                    if (otherPlayerAudioSources.ContainsKey(playerId))
                    {
                        otherPlayerAudioSources[playerId] = audioSource;
                    }
                    else
                    {
                        otherPlayerAudioSources.Add(playerId, audioSource);
                    }
                    // New sources take the current flag, so players registered after SetSpatialize
                    // match those already present.
                    audioSource.spatialize = isOtherPlayerSpatializeEnabled;
                    SessionAudioInfo info = new SessionAudioInfo(audioSource);
                    if (otherPlayerSessionAudioInfo.ContainsKey(playerId))
                    {
                        otherPlayerSessionAudioInfo[playerId] = info;
                    }
                    else
                    {
                        otherPlayerSessionAudioInfo.Add(playerId, info);
                    }
                }
            }
        }

        /// <summary>
        /// Each Start/Stop pair below adds or removes a callback on a delegate declared on the base
        /// type; removing a callback that was never added has no effect, and adding the same one
        /// twice makes it run twice.
        /// </summary>
        public override void StartListeningToLocalPlayerJoinedSessionEvent(System.Action callback)
        {
            localPlayerJoinedSessionAction += callback;
        }

        public override void StopListeningToLocalPlayerJoinedSessionEvent(System.Action callback)
        {
            localPlayerJoinedSessionAction -= callback;
        }

        public override void StartListeningToLocalPlayerDisconnectedEvent(System.Action<VoiceChatDisconnectedCause> callback)
        {
            localPlayerDisconnectedAction += callback;
        }

        public override void StopListeningToLocalPlayerDisconnectedEvent(System.Action<VoiceChatDisconnectedCause> callback)
        {
            localPlayerDisconnectedAction -= callback;
        }

        public override void StartListeningToOtherPlayerJoinedSessionEvent(System.Action<string, SessionAudioInfo> callback)
        {
            otherPlayerJoinedSessionAction += callback;
        }

        public override void StopListeningToOtherPlayerJoinedSessionEvent(System.Action<string, SessionAudioInfo> callback)
        {
            otherPlayerJoinedSessionAction -= callback;
        }

        public override void StartListeningToOtherPlayerLeftSessionEvent(System.Action<string> callback)
        {
            otherPlayerLeftSessionAction += callback;
        }

        public override void StopListeningToOtherPlayerLeftSessionEvent(System.Action<string> callback)
        {
            otherPlayerLeftSessionAction -= callback;
        }

        public override void StartListeningToOtherPlayerStartedSpeakingEvent(System.Action<string, AudioSource> callback)
        {
            otherPlayerStartedSpeakingAction += callback;
        }

        public override void StopListeningToOtherPlayerStartedSpeakingEvent(System.Action<string, AudioSource> callback)
        {
            otherPlayerStartedSpeakingAction -= callback;
        }

        public override void StartListeningToOtherPlayerStoppedSpeakingEvent(System.Action<string> callback)
        {
            otherPlayerStoppedSpeakingAction += callback;
        }

        public override void StopListeningToOtherPlayerStoppedSpeakingEvent(System.Action<string> callback)
        {
            otherPlayerStoppedSpeakingAction -= callback;
        }

        public override void StartListeningToLocalPlayerStartedSpeakingEvent(System.Action callback)
        {
            localPlayerStartedSpeakingAction += callback;
        }

        public override void StopListeningToLocalPlayerStartedSpeakingEvent(System.Action callback)
        {
            localPlayerStartedSpeakingAction -= callback;
        }

        public override void StartListeningToLocalPlayerStoppedSpeakingEvent(System.Action callback)
        {
            localPlayerStoppedSpeakingAction += callback;
        }

        public override void StopListeningToLocalPlayerStoppedSpeakingEvent(System.Action callback)
        {
            localPlayerStoppedSpeakingAction -= callback;
        }

        /// <summary>
        /// The stored flag is used for later registrations and for restoring stereo output in
        /// OnAudioOutputDeviceChannelChanged. Destroyed sources are skipped by Unity's null check.
        /// </summary>
        public override void SetSpatialize(bool isEnable)
        {
            Debug.Log($"[PhotonVoiceChat][SetSpatialize] Set spatialize effect: {isEnable}");
            isOtherPlayerSpatializeEnabled = isEnable;

            // Set spatalize setting
            foreach (var audioSource in otherPlayerAudioSources)
            {
                if (audioSource.Value != null)
                {
                    audioSource.Value.spatialize = isEnable;
                }
            }
        }

        public override bool GetSpatialize()
        {
            return isOtherPlayerSpatializeEnabled;
        }

        /// <summary>
        /// Does nothing when the voice client is not in a room, so writes made before joining are
        /// dropped rather than queued. Only the keys passed in are sent.
        /// </summary>
        public override void SetRoomProperties(Dictionary<string, object> properties)
        {
            if (PunVoiceClient.Instance.Client != null && PunVoiceClient.Instance.Client.InRoom)
            {
                ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
                foreach (var data in properties)
                {
                    h.Add(data.Key, data.Value);
                }
                PunVoiceClient.Instance.Client.CurrentRoom.SetCustomProperties(h);
            }
        }
        /// <summary>
        /// Returns an empty dictionary outside a room. Every property key must be a string, because
        /// each key is cast to string while copying.
        /// </summary>
        public override Dictionary<string, object> GetRoomProperties()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            if (PunVoiceClient.Instance.Client != null && PunVoiceClient.Instance.Client.InRoom)
            {
                foreach (var data in PunVoiceClient.Instance.Client.CurrentRoom.CustomProperties)
                {
                    properties.Add((string)data.Key, data.Value);
                }
            }

            return properties;
        }

        /// <summary>
        /// Sets id to 0 when no free group exists; on success the new group is claimed in the room
        /// property and this client starts listening to it.
        /// </summary>
        public override bool CreateVoiceGroup(out byte id)
        {
            id = 0;
            if (AcquireVoiceGroupId(out id))
            {
                StartListeningToGroup(id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the group's flag in the shared array and writes the whole array back; if the
        /// property is absent only the local listening change happens. The id stays in
        /// occupiedGroups.
        /// </summary>
        public override void RemoveVoiceGroup(byte groupId)
        {
            StopListeningToGroup(groupId);

            var properties = GetRoomProperties();
            if (properties.ContainsKey("VoiceGroups"))
            {
                // Indexing by a byte id assumes the stored array holds at least
                // maxVoiceGroupNumber entries.
                var groups = (bool[])properties["VoiceGroups"];
                if (groups != null)
                {
                    groups[groupId] = false;
                    Debug.Log("[PhotonVoiceChat][RemoveVoiceGroup] Remove group: " + groupId);
                    SetRoomProperties(new Dictionary<string, object>() { { "VoiceGroups", groups } });
                }
            }
        }

        /// <summary>
        /// Reservation is purely local and is never written to the room property.
        /// </summary>
        public override void OccupyVoiceGroup(byte id)
        {
            occupiedGroups.Add(id);
        }

        public override void ReleaseOccupiedVoiceGroups()
        {
            occupiedGroups.Clear();
        }

        /// <summary>
        /// Linear scan; the list is small enough that a set is not needed for correctness.
        /// </summary>
        private bool IsGroupOccupied(byte newId)
        {
            foreach (var id in occupiedGroups)
            {
                if (id == newId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries a random id first, then falls back to the lowest free id. Random.Range with
        /// integer bounds excludes the upper bound, so the first pick is 1 to 254. Example: random
        /// 37 is taken, groups[1] and [2] are true, [3] is free and not occupied, so 3 is claimed.
        /// </summary>
        private bool AcquireVoiceGroupId(out byte groupId)
        {
            bool result = false;
            // Random number cannot be 0 or maxVoiceGroupNumber-1
            groupId = (byte)UnityEngine.Random.Range(1, maxVoiceGroupNumber - 1);
            // When the room has no "VoiceGroups" property yet, a fresh all-false array is used and
            // then written, creating the property.
            bool[] groups;
            Dictionary<string, object> properties = GetRoomProperties();
            if (properties.ContainsKey("VoiceGroups"))
            {
                groups = (bool[])properties["VoiceGroups"];
            }
            else
            {
                groups = new bool[maxVoiceGroupNumber];
            }

            // The scan starts at 1 and runs to 255, so it can return 255 even though the random
            // pick never does.
            if (groups[groupId] == true || IsGroupOccupied(groupId))
            {
                Debug.Log("[PhotonVoiceChat][AcquireVoiceGroupId] " + groupId + " is using, find another one.");

                for (int i = 1; i < maxVoiceGroupNumber; i++)
                {
                    if (groups[i] == false && IsGroupOccupied((byte)i) == false)
                    {
                        result = true;
                        groupId = (byte)i;
                        break;
                    }
                }

                // Reached only when every id from 1 to 255 is set in the room array or reserved
                // locally; groupId then holds the taken random pick and must not be used.
                if (result == false)
                {
                    Debug.Log("[PhotonVoiceChat][AcquireVoiceGroupId] Failed to acquire group id due to all groups are using.");
                    return false;
                }
            }

            Debug.Log("[PhotonVoiceChat][AcquireVoiceGroupId] Found free group id: " + groupId);
            // The whole array is written back, replacing the stored one. Outside a room
            // SetRoomProperties does nothing, yet the id is still returned as acquired.
            groups[groupId] = true;
            SetRoomProperties(new Dictionary<string, object>() { { "VoiceGroups", groups } });
            return true;
        }

        /// <summary>
        /// Matches the voice's UserData, cast to int, against the PhotonView ViewID on each
        /// registered remote source, so the player must already be registered. Returns null when no
        /// source matches.
        /// </summary>
        private string GetPlayerIdByVoiceInfo(Photon.Voice.VoiceInfo voiceInfo)
        {
            Photon.Pun.PhotonView photonView = null;
            foreach (var audioSource in otherPlayerAudioSources)
            {
                if (audioSource.Value != null)
                {
                    photonView = audioSource.Value.gameObject.GetComponent<Photon.Pun.PhotonView>();
                    if (photonView != null && photonView.ViewID == (int)voiceInfo.UserData)
                    {
                        Debug.Log("[PhotonVoiceChat][GetPlayerIdByVoiceInfo] Get playerId: " + audioSource.Key);
                        return audioSource.Key;
                    }
                }
            }

            Debug.Log($"[PhotonVoiceChat][GetPlayerIdByVoiceInfo] can not find player id by voiceinfo.");
            return null;
        }

        /// <summary>
        /// Filters out what is not a remote voice chat speaker, then registers it, records its
        /// actor number, raises the joined event and, when enabled, hooks speaking events. A
        /// missing MultiplayerSpeakerIdentifier only warns and processing continues. Every speaker
        /// that passes the filters gets the remove handler attached exactly once, either just
        /// before the early return after hooking or at the end.
        /// </summary>
        private void OnSpeakerCreated(Photon.Voice.Unity.Speaker speaker)
        {
            if (speaker == null)
            {
                Debug.LogError($"[PhotonVoiceChat][OnSpeakerCreated] Speaker is null.");
                return;
            }

            // Voice Network ID (Photon Player Number)
            if (speaker.RemoteVoice == null)
            {
                // Without RemoteVoice there is no actor number to key the player map, so the
                // speaker is not tracked.
                Debug.LogError($"[PhotonVoiceChat][OnSpeakerCreated] Speaker RemoteVoice is null.");
                return;
            }
            Debug.Log($"[PhotonVoiceChat][OnSpeakerCreated] Voice network id: {speaker.RemoteVoice.PlayerId}");

            var identifier = speaker.gameObject.GetComponent<MultiplayerSpeakerIdentifier>();
            if (identifier != null)
            {
                // Speakers tagged for any other purpose than voice chat are ignored entirely,
                // including removal tracking.
                if (identifier.Speaker != MultiplayerSpeakerIdentifier.SpeakerIdentifier.VoiceChat)
                {
                    Debug.Log($"[PhotonVoiceChat][OnSpeakerCreated] Not a voice chat speaker.");
                    return;
                }
            }
            else
            {
                Debug.LogWarning($"[PhotonVoiceChat][OnSpeakerCreated] Can not get MultiplayerSpeakerIdentifier component.");
            }

            var view = speaker.gameObject.GetComponent<Photon.Pun.PhotonView>();
            if (view == null)
            {
                Debug.LogError($"[PhotonVoiceChat][OnSpeakerCreated] Can not get PhotonView component.");
                // The owner of this view is how the speaker is tied to a player.
                return;
            }

            // Ignore handling local speaker created case.
            if (view.IsMine)
            {
                // The local player's own speaker is skipped; local audio is registered separately
                // via the spawned voice object.
                Debug.Log($"[PhotonVoiceChat][OnSpeakerCreated] Do not handle mine speaker created case.");
                return;
            }

            // Handling other player speaker created case
            var playerInfo = PhotonNetworkUtility.GetPlayerInfoFromPhotonPlayer(view.Owner);

            if (playerInfo != null && !string.IsNullOrEmpty(playerInfo.playerId))
            {
                // Registration must come first: it fills otherPlayerSessionAudioInfo, which the
                // joined event below indexes directly.
                RegisterPlayerAudioObject(playerInfo.playerId, speaker.gameObject);

                // Save the voice network id (Photon Player Number) to player id mapping
                if (voiceNetworkIdToPlayerId.ContainsKey(speaker.RemoteVoice.PlayerId))
                {
                    voiceNetworkIdToPlayerId[speaker.RemoteVoice.PlayerId] = playerInfo.playerId;
                }
                else
                {
                    voiceNetworkIdToPlayerId.Add(speaker.RemoteVoice.PlayerId, playerInfo.playerId);
                }

                if (otherPlayerJoinedSessionAction != null)
                {
                    // The joined event receives the SessionAudioInfo just built, so listeners see
                    // the same object later returned by GetOtherPlayerSessionAudioInfo.
                    otherPlayerJoinedSessionAction(playerInfo.playerId, otherPlayerSessionAudioInfo[playerInfo.playerId]);
                }

                // Register start/stop speaking event
                if (isOtherPlayerSpeakingEventEnabled)
                {
                    // The helper lives on the speaker object registered above, so the lookup goes
                    // through the stored AudioSource rather than the speaker directly.
                    if (otherPlayerAudioSources.ContainsKey(playerInfo.playerId) && otherPlayerAudioSources[playerInfo.playerId] != null && otherPlayerAudioSources[playerInfo.playerId].gameObject != null)
                    {
                        var audioSourceGo = otherPlayerAudioSources[playerInfo.playerId].gameObject;
                        PhotonVoiceHelper helper = audioSourceGo.GetComponent<PhotonVoiceHelper>();
                        if (helper != null)
                        {
                            helper.OnStartedSpeaking += OnOtherPlayerStartedSpeaking;
                            helper.OnStoppedSpeaking += OnOtherPlayerStoppedSpeaking;
                            Debug.Log($"[PhotonVoiceChat][OnSpeakerCreated] Register start/stop speaking event of player: {playerInfo.playerId}");
                            speaker.OnRemoteVoiceRemoveAction += OnRemoteVoiceRemoveActionHandler;
                            return;
                        }
                    }

                    Debug.LogError("[PhotonVoiceChat][OnSpeakerCreated] Failed to register start/stop speaking event due to other player audio source not found or is null.");
                }
            }
            else
            {
                Debug.LogError($"[PhotonVoiceChat][OnSpeakerCreated] Other player speaker created but can not get player info.");
            }

            // Register speaker remove action and do logic in OnRemoteVoiceRemoveActionHandler
            speaker.OnRemoteVoiceRemoveAction += OnRemoteVoiceRemoveActionHandler;
        }

        /// <summary>
        /// Follows the same steps as OnSpeakerCreated but finds the player through the voice's
        /// UserData instead of the PhotonView owner, and does not register the audio object or
        /// attach the remove handler.
        /// </summary>
        private void OnRemoteVoiceInfoActionHandler(int channelId, int voiceNetworkId, byte voiceId, Photon.Voice.VoiceInfo voiceInfo, ref Photon.Voice.RemoteVoiceOptions options)
        {
            Debug.Log($"[PhotonVoiceChat][OnRemoteVoiceInfoActionHandler] Voice channel id: {channelId}, network Id: {voiceNetworkId}, voice Id: {voiceId}");

            // A null result means no registered remote source carries the matching view id, and
            // the handler stops silently.
            var playerId = GetPlayerIdByVoiceInfo(voiceInfo);

            if (string.IsNullOrEmpty(playerId) == false)
            {
                // Save the voice network id (Photon Player Number) to player id mapping
                if (voiceNetworkIdToPlayerId.ContainsKey(voiceNetworkId))
                {
                    voiceNetworkIdToPlayerId[voiceNetworkId] = playerId;
                }
                else
                {
                    voiceNetworkIdToPlayerId.Add(voiceNetworkId, playerId);
                }

                // This step used to trigger others know that a player is joined PhotonVoice chat session
                if (otherPlayerJoinedSessionAction != null)
                {
                    otherPlayerJoinedSessionAction(playerId, otherPlayerSessionAudioInfo[playerId]);
                }

                // Register start/stop speaking event
                if (isOtherPlayerSpeakingEventEnabled)
                {
                    if (otherPlayerAudioSources.ContainsKey(playerId) && otherPlayerAudioSources[playerId] != null && otherPlayerAudioSources[playerId].gameObject != null)
                    {
                        var audioSourceGo = otherPlayerAudioSources[playerId].gameObject;
                        PhotonVoiceHelper helper = audioSourceGo.GetComponent<PhotonVoiceHelper>();
                        if (helper != null)
                        {
                            helper.OnStartedSpeaking += OnOtherPlayerStartedSpeaking;
                            helper.OnStoppedSpeaking += OnOtherPlayerStoppedSpeaking;
                            Debug.Log($"[PhotonVoiceChat][OnRemoteVoiceInfoActionHandler] Register start/stop speaking event.");
                            return;
                        }
                    }

                    Debug.LogError("[PhotonVoiceChat][OnRemoteVoiceInfoActionHandler] Failed to register start/stop speaking event due to other player audio source not found or is null.");
                }
            }
        }

        /// <summary>
        /// Reverses OnSpeakerCreated: finds the player through the actor-number map, raises the
        /// left event and unhooks speaking callbacks. The player's AudioSource and audio info
        /// entries are kept, so lookups still succeed after the player leaves.
        /// </summary>
        private void OnRemoteVoiceRemoveActionHandler(Photon.Voice.Unity.Speaker speaker)
        {
            if (speaker == null)
            {
                Debug.LogError($"[PhotonVoiceChat][OnRemoteVoiceRemoveActionHandler] Speaker is null.");
                return;
            }

            // Voice Network ID (Photon Player Number)
            if (speaker.RemoteVoice == null)
            {
                Debug.LogError($"[PhotonVoiceChat][OnRemoteVoiceRemoveActionHandler] Speaker RemoteVoice is null.");
                return;
            }

            // The local actor number is needed for the final check below, so the handler stops if
            // it cannot be read.
            if (PunVoiceClient.Instance == null || PunVoiceClient.Instance.Client == null || PunVoiceClient.Instance.Client.LocalPlayer == null)
            {
                Debug.LogError($"[PhotonVoiceChat][OnRemoteVoiceRemoveActionHandler] LocalPlayer is null.");
                return;
            }

            Debug.Log($"[PhotonVoiceChat][OnRemoteVoiceRemoveActionHandler] Local voice network id: {PunVoiceClient.Instance.Client.LocalPlayer.ActorNumber}, remote voice network id: {speaker.RemoteVoice.PlayerId}");

            // Voice Network ID (Photon Player Number)
            string playerId = null;
            // An actor number missing from the map gives a null id, which skips the left event and
            // goes straight to the local-player check.
            if (voiceNetworkIdToPlayerId.ContainsKey(speaker.RemoteVoice.PlayerId))
            {
                playerId = voiceNetworkIdToPlayerId[speaker.RemoteVoice.PlayerId];
            }

            if (string.IsNullOrEmpty(playerId) == false)
            {
                // This step used to trigger others know that a player is leave PhotonVoice chat session
                if (otherPlayerLeftSessionAction != null)
                {
                    // The left event fires whether or not speaking events were enabled.
                    otherPlayerLeftSessionAction(playerId);
                }

                // Deregister start/stop speaking event
                if (isOtherPlayerSpeakingEventEnabled)
                {
                    if (otherPlayerAudioSources.ContainsKey(playerId) && otherPlayerAudioSources[playerId] != null && otherPlayerAudioSources[playerId].gameObject != null)
                    {
                        var audioSourceGo = otherPlayerAudioSources[playerId].gameObject;

                        PhotonVoiceHelper helper = audioSourceGo.GetComponent<PhotonVoiceHelper>();
                        if (helper != null)
                        {
                            helper.OnStartedSpeaking -= OnOtherPlayerStartedSpeaking;
                            helper.OnStoppedSpeaking -= OnOtherPlayerStoppedSpeaking;
                            Debug.Log($"[PhotonVoiceChat][OnRemoteVoiceRemoveActionHandler] Unregister start/stop speaking event.");
                            // This return skips the local-player check below, which therefore runs
                            // only when no player id was found, speaking events are disabled, or
                            // the helper was not found.
                            return;
                        }
                    }
                }
            }

            // A remove callback carrying the local actor number is reported as a disconnect with
            // cause Exception.
            if (PunVoiceClient.Instance.Client.LocalPlayer.ActorNumber == speaker.RemoteVoice.PlayerId)
            {
                Debug.LogError($"[PhotonVoiceChat][OnRemoteVoiceRemoveActionHandler] Unexpected callback for local player.");
                if (localPlayerDisconnectedAction != null)
                {
                    localPlayerDisconnectedAction(VoiceChatDisconnectedCause.Exception);
                }
            }
        }

        /// <summary>
        /// The started event passes the player's AudioSource, so players not in the map are
        /// skipped; empty ids are ignored.
        /// </summary>
        private void OnOtherPlayerStartedSpeaking(string playerId)
        {
            if (!string.IsNullOrEmpty(playerId))
            {
                if (otherPlayerStartedSpeakingAction != null && otherPlayerAudioSources.ContainsKey(playerId))
                {
                    otherPlayerStartedSpeakingAction(playerId, otherPlayerAudioSources[playerId]);
                }
            }
        }

        /// <summary>
        /// Unlike the started relay, this does not require the player to be in the source map.
        /// </summary>
        private void OnOtherPlayerStoppedSpeaking(string playerId)
        {
            if (!string.IsNullOrEmpty(playerId))
            {
                if (otherPlayerStoppedSpeakingAction != null)
                {
                    otherPlayerStoppedSpeakingAction(playerId);
                }
            }
        }

        /// <summary>
        /// Relays the local helper's event to subscribers; HandleLocalSpeakingDetectLogic raises
        /// the same delegates in non-VR mode.
        /// </summary>
        private void OnLocalPlayerStartedSpeaking()
        {
            if (localPlayerStartedSpeakingAction != null)
            {
                localPlayerStartedSpeakingAction();
            }
        }

        private void OnLocalPlayerStoppedSpeaking()
        {
            if (localPlayerStoppedSpeakingAction != null)
            {
                localPlayerStoppedSpeakingAction();
            }
        }

        /// <summary>
        /// Only the Joined and Disconnected states are forwarded; every other transition is just
        /// logged.
        /// </summary>
        private void OnStateChanged(Photon.Realtime.ClientState fromState, Photon.Realtime.ClientState toState)
        {
            Debug.LogFormat("[PhotonVoiceChat][OnStateChangeAction]Photon Voice Client State Changed to {0}", toState);

            switch (toState)
            {
                case Photon.Realtime.ClientState.Joined:
                    if (localPlayerJoinedSessionAction != null)
                    {
                        localPlayerJoinedSessionAction();
                    }
                    break;
                case Photon.Realtime.ClientState.Disconnected:
                    if (localPlayerDisconnectedAction != null)
                    {
                        // Maps Photon's disconnect cause to the application enum by exact,
                        // case-sensitive name. A cause whose name also exists in
                        // VoiceChatDisconnectedCause maps across; any other name becomes
                        // Exception.
                        localPlayerDisconnectedAction(System.Enum.TryParse(PunVoiceClient.Instance.Client.DisconnectedCause.ToString(), out VoiceChatDisconnectedCause cause) ? cause : VoiceChatDisconnectedCause.Exception);
                    }
                    break;
            }
        }

        /// <summary>
        /// Mono output turns spatialization off for every remote source without changing the stored
        /// flag, so returning to two or more channels restores the flag's value. A missing
        /// NativeAudioManager stops the handler before any change.
        /// </summary>
        private void OnAudioOutputDeviceChannelChanged(VRMeeting.Events.Audio.AudioOutputDeviceChannelChanged theEvent)
        {
            if (otherPlayerAudioSources == null)
            {
                Debug.LogError($"[PhotonVoiceChat][OnAudioOutputDeviceChannelChanged] otherPlayerAudioSources is null.");
                return;
            }

            if (NativeAudioManager.instance == null)
            {
                Debug.LogError($"[PhotonVoiceChat][OnAudioOutputDeviceChannelChanged] NativeAudioManager instance is null.");
                return;
            }

            Debug.Log($"[PhotonVoiceChat][OnAudioOutputDeviceChannelChanged] Channel count: {theEvent.outputChannelCount}");

            if (theEvent.outputChannelCount == 1)
            {
                foreach (var audioSource in otherPlayerAudioSources)
                {
                    if (audioSource.Value != null)
                    {
                        audioSource.Value.spatialize = false;
                    }
                }
            }
            else if (theEvent.outputChannelCount >= 2)
            {
                foreach (var audioSource in otherPlayerAudioSources)
                {
                    if (audioSource.Value != null)
                    {
                        audioSource.Value.spatialize = isOtherPlayerSpatializeEnabled;
                    }
                }
            }
            else if (theEvent.outputChannelCount <= 0)
            {
                Debug.LogError($"[PhotonVoiceChat][OnAudioOutputDeviceChannelChanged] Invalid channel count.");
            }
        }

        /// <summary>
        /// Selects Unity's microphone capture. An empty name leaves the previously chosen device in
        /// place.
        /// </summary>
        private void SetUnityMicrophone(string microphone)
        {
            Debug.LogWarning($"[PhotonVoiceChat][SetUnityMicrophone] Mic name: {microphone}");
            PunVoiceClient.Instance.PrimaryRecorder.SourceType = Photon.Voice.Unity.Recorder.InputSourceType.Microphone;
            PunVoiceClient.Instance.PrimaryRecorder.MicrophoneType = Photon.Voice.Unity.Recorder.MicType.Unity;
            if (!string.IsNullOrEmpty(microphone))
            {
                Debug.Log($"[PhotonVoiceChat][SetUnityMicrophone] Using microphone: {microphone}");
                PunVoiceClient.Instance.PrimaryRecorder.MicrophoneDevice = new Photon.Voice.DeviceInfo(microphone);
            }
        }

        // NOTE: Mark as private, avoid ADK use this setting.
        private void SetNativeMicrophone(string microphone)
        {
            // Selects Photon's platform microphone. A named device is looked up by exact name
            // among enumerated inputs; if none matches, the source type has already switched but
            // the device stays unchanged. An empty name selects the default device.
            Debug.Log($"[PhotonVoiceChat][SetNativeMicrophone] Mic name: {microphone}");
            PunVoiceClient.Instance.PrimaryRecorder.SourceType = Photon.Voice.Unity.Recorder.InputSourceType.Microphone;
            PunVoiceClient.Instance.PrimaryRecorder.MicrophoneType = Photon.Voice.Unity.Recorder.MicType.Photon;
            if (!string.IsNullOrEmpty(microphone))
            {
                var enumeratorIn = Photon.Voice.Platform.CreateAudioInEnumerator(new Photon.Voice.Unity.VoiceComponentImpl().Logger);
                bool success = false;
                foreach (var device in enumeratorIn)
                {
                    Debug.Log($"[PhotonVoiceChat][SetNativeMicrophone] Microphone: {device.Name} in DeviceEnumerator.");
                    if (device.Name == microphone)
                    {
                        Debug.Log($"[PhotonVoiceChat][SetNativeMicrophone] Found microphone: {microphone} in DeviceEnumerator.");
                        PunVoiceClient.Instance.PrimaryRecorder.MicrophoneDevice = device;
                        success = true;
                        break;
                    }
                }

                if (!success)
                {
                    Debug.LogError($"[PhotonVoiceChat][SetNativeMicrophone] Failed to set native mic because not found microphone: {microphone} in DeviceEnumerator.");
                    return;
                }
            }
            else
            {
                Debug.Log($"[PhotonVoiceChat][SetNativeMicrophone] Set photon default mic");
                PunVoiceClient.Instance.PrimaryRecorder.MicrophoneDevice = Photon.Voice.DeviceInfo.Default;
            }
        }

        // NOTE: Mark as private, avoid ADK use this setting.
        private void SetCustomMicrophone(string microphone)
        {
            // Selects a factory-created input. Any external recording on a different device is
            // stopped first, presumably so two captures do not hold the microphone. SourceType
            // must end as Factory for GetMicrophoneType to report Custom.
            Debug.Log($"[PhotonVoiceChat][SetCustomMicrophone] Mic name: {microphone}");
            if (MicrophoneRecordingManager.IsRecording() && MicrophoneRecordingManager.MicrophoneDeviceName != microphone)
            {
                Debug.Log("[PhotonVoiceChat][SetCustomMicrophone] Mic different. Stop current mic.");
                MicrophoneRecordingManager.StopRecording();
            }

            PunVoiceClient.Instance.PrimaryRecorder.MicrophoneType = Photon.Voice.Unity.Recorder.MicType.Unity;
            PunVoiceClient.Instance.PrimaryRecorder.SourceType = Photon.Voice.Unity.Recorder.InputSourceType.Factory;
            
            if (!string.IsNullOrEmpty(microphone))
            {
                Debug.Log($"[PhotonVoiceChat][SetCustomMicrophone] Using microphone: {microphone}");
                // With an empty name the recorder's device stays unchanged, while the wrapper
                // below still receives the empty string.
                PunVoiceClient.Instance.PrimaryRecorder.MicrophoneDevice = new Photon.Voice.DeviceInfo(microphone);
            }
            // The lambda captures the name, so each time the recorder opens its input it creates a
            // new wrapper for that same microphone.
            PunVoiceClient.Instance.PrimaryRecorder.InputFactory = () => new BraribexMicWrapper(microphone);
        }

        /// <summary>
        /// Needs the local voice object to exist and carry a PhotonVoiceHelper, which holds only
        /// after the delayed instantiation succeeded.
        /// </summary>
        public override void BroadcastAudioClip(bool isBroadcast)
        {
            localPlayerVoiceObject.GetComponent<PhotonVoiceHelper>().BroadcastAudioClip(isBroadcast);
        }

        public override void StartRecording()
        {
            var rec = PunVoiceClient.Instance.PrimaryRecorder;
            if (rec != null)
            {
                Debug.Log($"[PhotonVoiceChat][StartRecording] type:{rec.MicrophoneType}, isDefaultMic:{rec.MicrophoneDevice.IsDefault}, micName:{rec.MicrophoneDevice.Name}");
                rec.RecordingEnabled = true;
            }
        }

        public override void StopRecording()
        {
            var rec = PunVoiceClient.Instance.PrimaryRecorder;
            if (rec != null)
            {
                Debug.Log($"[PhotonVoiceChat][StopRecording] type:{rec.MicrophoneType}, isDefaultMic:{rec.MicrophoneDevice.IsDefault}, micName:{rec.MicrophoneDevice.Name}");
                rec.RecordingEnabled = false;
            }
        }

        /// <summary>
        /// Turning recording off and on again makes the recorder reopen its input with the current
        /// source and device settings.
        /// </summary>
        public override void RestartAudioSource()
        {
            var rec = PunVoiceClient.Instance.PrimaryRecorder;
            if (rec != null)
            {   
                rec.RecordingEnabled = false;
                rec.RecordingEnabled = true;
                Debug.Log($"[PhotonVoiceChat][RestartAudioSource] type:{rec.MicrophoneType}, isDefaultMic:{rec.MicrophoneDevice.IsDefault}, micName:{rec.MicrophoneDevice.Name}");
            }
        }

        /// <summary>
        /// The WebRTC processing component must sit on the recorder's own GameObject; if it is
        /// absent the request is only logged.
        /// </summary>
        public override void EnableAEC(bool enable)
        {
            Debug.Log($"[PhotonVoiceChat][EnableAEC] Set AEC to: {enable}");
            Photon.Voice.Unity.WebRtcAudioDsp webRtcDsp = PunVoiceClient.Instance.PrimaryRecorder.gameObject.GetComponent<Photon.Voice.Unity.WebRtcAudioDsp>();
            if (webRtcDsp != null)
            {
                if (enable)
                {
                    webRtcDsp.AEC = true;
                }
                else
                {
                    webRtcDsp.AEC = false;
                }
            }
            else
            {
                Debug.LogError($"[PhotonVoiceChat][EnableAEC] WebRtcAudioDsp not found.");
            }
        }

        public override void EnableNoiseSuppression(bool enable)
        {
            Debug.Log($"[PhotonVoiceChat][EnableNoiseSuppression] Set Noise Suppression to: {enable}");
            Photon.Voice.Unity.WebRtcAudioDsp webRtcDsp = PunVoiceClient.Instance.PrimaryRecorder.gameObject.GetComponent<Photon.Voice.Unity.WebRtcAudioDsp>();
            if (webRtcDsp != null)
            {
                webRtcDsp.NoiseSuppression = enable;
            }
            else
            {
                Debug.LogError($"[PhotonVoiceChat][EnableNoiseSuppression] WebRtcAudioDsp not found.");
            }
        }

        /// <summary>
        /// Returns false when the processing component is missing, which callers cannot tell apart
        /// from the feature being off.
        /// </summary>
        public override bool IsAECEnabled()
        {
            Photon.Voice.Unity.WebRtcAudioDsp webRtcDsp = PunVoiceClient.Instance.PrimaryRecorder.gameObject.GetComponent<Photon.Voice.Unity.WebRtcAudioDsp>();
            if (webRtcDsp != null)
            {
                Debug.Log($"[PhotonVoiceChat][IsAECEnabled] Current AEC: {webRtcDsp.AEC}");
                return webRtcDsp.AEC;
            }
            else
            {
                Debug.LogError($"[PhotonVoiceChat][IsAECEnabled] WebRtcAudioDsp not found.");
                return false;
            }
        }

        public override bool IsNoiseSuppressionEnabled()
        {
            Photon.Voice.Unity.WebRtcAudioDsp webRtcDsp = PunVoiceClient.Instance.PrimaryRecorder.gameObject.GetComponent<Photon.Voice.Unity.WebRtcAudioDsp>();
            if (webRtcDsp != null)
            {
                Debug.Log($"[PhotonVoiceChat][IsNoiseSuppressionEnabled] Current NoiseSuppression: {webRtcDsp.NoiseSuppression}");
                return webRtcDsp.NoiseSuppression;
            }
            else
            {
                Debug.LogError($"[PhotonVoiceChat][IsNoiseSuppressionEnabled] WebRtcAudioDsp not found.");
                return false;
            }
        }

        /// <summary>
        /// Called for every headset case during activation.
        /// </summary>
        public override void EnableAGC(bool enable)
        {
            Debug.Log($"[PhotonVoiceChat][EnableAGC] Set AGC to: {enable}");
            Photon.Voice.Unity.WebRtcAudioDsp webRtcDsp = PunVoiceClient.Instance.PrimaryRecorder.gameObject.GetComponent<Photon.Voice.Unity.WebRtcAudioDsp>();
            if (webRtcDsp != null)
            {
                webRtcDsp.AGC = enable;
            }
            else
            {
                Debug.LogError($"[PhotonVoiceChat][EnableAGC] WebRtcAudioDsp not found.");
            }
        }

        public override bool IsAGCEnabled()
        {
            Photon.Voice.Unity.WebRtcAudioDsp webRtcDsp = PunVoiceClient.Instance.PrimaryRecorder.gameObject.GetComponent<Photon.Voice.Unity.WebRtcAudioDsp>();
            if (webRtcDsp != null)
            {
                Debug.Log($"[PhotonVoiceChat][IsAGCEnabled] Current AGC: {webRtcDsp.AGC}");
                return webRtcDsp.AGC;
            }
            else
            {
                Debug.LogError($"[PhotonVoiceChat][IsAGCEnabled] WebRtcAudioDsp not found.");
                return false;
            }
        }

        /// <summary>
        /// Values come from the per-headset fields during activation or from callers later; the
        /// recorder's detector uses this level to decide when the local player is speaking.
        /// </summary>
        public override void SetVoiceDetectionThreshold(float threshold)
        {
            if (PunVoiceClient.Instance != null && PunVoiceClient.Instance.PrimaryRecorder != null)
            {
                Debug.Log($"[PhotonVoiceChat][SetVoiceDetectionThreshold] Set VoiceDetectionThreshold to {threshold}");
                PunVoiceClient.Instance.PrimaryRecorder.VoiceDetectionThreshold = threshold;
            }
            else
            {
                Debug.LogError("[PhotonVoiceChat][SetVoiceDetectionThreshold] Can not find Recorder");
            }
        }

        /// <summary>
        /// Returns 0 when no recorder is available.
        /// </summary>
        public override float GetVoiceDetectionThreshold()
        {
            float threshold = 0.0f;
            if (PunVoiceClient.Instance != null && PunVoiceClient.Instance.PrimaryRecorder != null)
            {
                threshold = PunVoiceClient.Instance.PrimaryRecorder.VoiceDetectionThreshold;
            }
            else
            {
                Debug.LogError("[PhotonVoiceChat][GetVoiceDetectionThreshold] Can not find Recorder");
            }

            return threshold;
        }

        /// <summary>
        /// Changes only the device, not the source type, and restarts recording so the new device
        /// takes effect; an empty name does nothing.
        /// </summary>
        public override void SetMicrophone(string microphone)
        {
            // change mic by switch device, some device like Android, ios
            if (!string.IsNullOrEmpty(microphone))
            {
                Debug.Log($"[PhotonVoiceChat][SetMicrophone] Set microphone device: {microphone}");
                PunVoiceClient.Instance.PrimaryRecorder.MicrophoneDevice = new Photon.Voice.DeviceInfo(microphone);
                PunVoiceClient.Instance.PrimaryRecorder.RestartRecording();
            }
        }

        /// <summary>
        /// Unknown players are logged and skipped; the volume is written straight to the stored
        /// AudioSource.
        /// </summary>
        public override void SetOthersVoiceChatVolume(string playerId, float volume)
        {
            if (!otherPlayerAudioSources.ContainsKey(playerId) || otherPlayerAudioSources[playerId] == null)
            {
                Debug.Log($"[PhotonVoiceChat][SetOthersVoiceChatVolume] can not find player audioSource by playerId:" + playerId);
                return;
            }
            otherPlayerAudioSources[playerId].volume = volume;
        }

        /// <summary>
        /// Returns false for unknown players so callers can tell whether the routing was applied.
        /// </summary>
        public override bool SePlayerAudioMixerGroup(string playerId, AudioMixerGroup audioMixerGroup)
        {
            if (!otherPlayerAudioSources.ContainsKey(playerId) || otherPlayerAudioSources[playerId] == null)
            {
                Debug.Log($"[PhotonVoiceChat][SePlayerAudioMixerGroup] can not find player audioSource by playerId:" + playerId);
                return false;
            }
            otherPlayerAudioSources[playerId].outputAudioMixerGroup = audioMixerGroup;
            return true;
        }

        /// <summary>
        /// Copies settings from the given AudioSource onto the player's source, then applies the
        /// distance and direction choices, which are set last and so override any copied values for
        /// those fields.
        /// </summary>
        public override void SetOtherPlayerSpatializeEffect(string playerId, bool ignoreDistance, AudioSource audioSourceSetting, bool ignoreDirection)
        {
            Debug.Log($"[PhotonVoiceChat][SetOtherPlayerSpatializeEffect] Ignore distance: {ignoreDistance}, ignore direction: {ignoreDirection} for player: {playerId}");

            if (!otherPlayerAudioSources.ContainsKey(playerId) || otherPlayerAudioSources[playerId] == null)
            {
                Debug.LogWarning($"[PhotonVoiceChat][SetOtherPlayerSpatializeEffect] Can not find player audioSource by playerId:{playerId}");
                return;
            }

            AudioSource originalAudioSource = otherPlayerAudioSources[playerId];
            AudioMixerGroup originalAudioMixerGroup = originalAudioSource.outputAudioMixerGroup;

            if (audioSourceSetting != null)
            {
                Debug.Log($"[PhotonVoiceChat][SetOtherPlayerSpatializeEffect] Apply new audio source setting.");
                bool excludeAudioSource = true; // AudioSource setting would be set in photon voice and would be overwritten if we don't copy
                ComponentUtils.CopyAudioSource(audioSourceSetting, originalAudioSource, excludeAudioSource);

                // If the audio source was not excluded, then we need to reapply the original audio mixer group
                if(!excludeAudioSource)
                {
                    // Restore the audio mixer group
                    originalAudioSource.outputAudioMixerGroup = originalAudioMixerGroup;

                    // Restart the playback to apply the new audio source setting
                    Speaker speaker = originalAudioSource.GetComponent<Speaker>();
                    if(speaker != null)
                    {
                        speaker.RestartPlayback();
                    }
                }
            }
            else
            {
                Debug.Log($"[PhotonVoiceChat][SetOtherPlayerSpatializeEffect] No new audio source setting.");
            }

            // spatialBlend 0 plays the voice fully 2D with no distance falloff; 1 makes it fully
            // 3D so distance from the listener affects it.
            if (ignoreDistance)
            {
                originalAudioSource.spatialBlend = 0;
            }
            else
            {
                originalAudioSource.spatialBlend = 1;
            }

            // Ignoring direction turns off the spatializer and spreads the sound over 180 degrees;
            // otherwise the spatializer is on and spread is 0, a point source.
            if (ignoreDirection)
            {
                originalAudioSource.spatialize = false;
                originalAudioSource.spread = 180;
            }
            else
            {
                originalAudioSource.spatialize = true;
                originalAudioSource.spread = 0;
            }

            Debug.Log("[PhotonVoiceChat][SetOtherPlayerSpatializeEffect] Successfully. Player: " + playerId);
        }

        public override bool IsJoinedVoiceChatSession()
        {
            // Only the Joined state counts; connecting or in-between states return false.
            if(PunVoiceClient.Instance.ClientState != Photon.Realtime.ClientState.Joined)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when the client or recorder is missing, otherwise whatever the recorder
        /// reports.
        /// </summary>
        public override bool ResetLocalAudio()
        {
            if(PunVoiceClient.Instance!=null && PunVoiceClient.Instance.PrimaryRecorder!=null)
                return PunVoiceClient.Instance.PrimaryRecorder.ResetLocalAudio();
            return false;
        }

        /// <summary>
        /// Reads the component's enabled state, which EnableWebRtcDsp keeps in step with Bypass.
        /// </summary>
        public override bool IsWebRtcDspEnabled()
        {
            Photon.Voice.Unity.WebRtcAudioDsp webRtcDsp = PunVoiceClient.Instance.PrimaryRecorder.gameObject.GetComponent<Photon.Voice.Unity.WebRtcAudioDsp>();
            if (webRtcDsp != null)
            {
                Debug.Log($"[PhotonVoiceChat][IsWebRtcDspEnabled] Current webRtcDsp: {webRtcDsp.enabled}");
                return webRtcDsp.enabled;
            }
            else
            {
                Debug.LogError($"[PhotonVoiceChat][IsWebRtcDspEnabled] WebRtcAudioDsp not found.");
                return false;
            }
        }

        /// <summary>
        /// Bypass and enabled are set together so the processing is either fully active or fully
        /// skipped.
        /// </summary>
        public override void EnableWebRtcDsp(bool enable)
        {
            Debug.Log($"[PhotonVoiceChat][EnableWebRtcDsp] Set WebRTC to: {enable}");
            Photon.Voice.Unity.WebRtcAudioDsp webRtcDsp = PunVoiceClient.Instance.PrimaryRecorder.gameObject.GetComponent<Photon.Voice.Unity.WebRtcAudioDsp>();
            if (webRtcDsp != null)
            {
                webRtcDsp.Bypass = !enable;
                webRtcDsp.enabled = enable;
            }
            else
            {
                Debug.LogError($"[PhotonVoiceChat][EnableWebRtcDsp] WebRtcAudioDsp not found.");
            }
        }

        public override void SetPhotonAudioProcessSetting(bool bAEC, bool bAGC, bool bNS)
        {
            Debug.Log($"[PhotonVoiceChat][SetPhotonAudioProcessSetting] Unsupport API in this platform");
        }

        /// <summary>
        /// Restarts playback for each remote source that has a Speaker; destroyed sources are
        /// skipped and a missing Speaker is logged.
        /// </summary>
        public override void RestartOtherSpeakers()
        {
            foreach (var audioSource in otherPlayerAudioSources)
            {
                if (audioSource.Value != null)
                {
                    Photon.Voice.Unity.Speaker speaker = audioSource.Value.GetComponent<Speaker>();
                    if (speaker != null)
                    {
                        Debug.Log($"[PhotonVoiceChat][RestartOtherSpeakers] Restart user:" + audioSource.Key);
                        speaker.RestartPlayback();
                    }
                    else
                    {
                        Debug.LogError("[PhotonVoiceChat][RestartOtherSpeakers] Can't find speaker script.");
                    }
                }
            }
        }

        /// <summary>
        /// Pulls the player's voice object back under this component and zeroes its local position
        /// and rotation, unlike StopSpatialTrackObject, which keeps the world position.
        /// </summary>
        public override void KeepOtherPlayerVoiceObject(string playerId)
        {
            Debug.Log($"[PhotonVoiceChat][KeepOtherPlayerVoiceObject]");
            AudioSource otherPlayerSource = GetOtherPlayerAudioSource(playerId);
            if (otherPlayerSource != null)
            {
                Debug.Log($"[PhotonVoiceChat][KeepOtherPlayerVoiceObject] Found audio source of {playerId}.");
                otherPlayerSource.gameObject.transform.SetParent(this.transform);
                otherPlayerSource.gameObject.transform.localPosition = Vector3.zero;
                otherPlayerSource.gameObject.transform.localRotation = Quaternion.identity;
            }
            else
            {
                Debug.Log($"[PhotonVoiceChat][KeepOtherPlayerVoiceObject] Not found audio source of {playerId}.");
            }
        }

        /// <summary>
        /// Polls the recorder and raises local speaking events on each change. It returns early
        /// when the client is missing, outside non-VR mode, or within 50 ms of the last check.
        /// Example: a check at Time.time 10.00 means the next one runs no earlier than 10.05.
        /// </summary>
        private void HandleLocalSpeakingDetectLogic()
        {
            if (PunVoiceClient.Instance == null || PunVoiceClient.Instance.PrimaryRecorder == null)
            {
                return;
            }

            // Also returns when VRSystem is missing, so detection runs only when non-VR mode is
            // confirmed.
            if (VRSystem.instance == null || VRSystem.instance.IsNonVRMode == false)
            {
                // We only support non-VR mode to check speaking
                return;
            }

            if (Time.time < lastCheckLocalSpeakingTime + checkLocalSpeakingPeriod)
            {
                return;
            }

            bool isTransmitting = PunVoiceClient.Instance.PrimaryRecorder.IsCurrentlyTransmitting;
            // Detection counts only while the recorder is transmitting, so voice picked up while
            // not transmitting is reported as silence.
            bool isVoiceDetected = PunVoiceClient.Instance.PrimaryRecorder.VoiceDetector.Detected & isTransmitting;
            if (isLocalPlayerSpeaking != isVoiceDetected)
            {
                if (isVoiceDetected)
                {
                    localPlayerStartedSpeakingAction?.Invoke();
                }
                else
                {
                    localPlayerStoppedSpeakingAction?.Invoke();
                }
                isLocalPlayerSpeaking = isVoiceDetected;
            }
            // The timestamp advances on every check that passes the throttle, whether or not the
            // state changed.
            lastCheckLocalSpeakingTime = Time.time;
        }

        /// <summary>
        /// Runs every frame; the throttle inside decides whether a check actually happens.
        /// </summary>
        private void Update()
        {
            HandleLocalSpeakingDetectLogic();
        }
    }
}
