// Stand-in for Photon Voice 2 (Photon.Voice, Photon.Voice.Unity, Photon.Voice.PUN): settings kept, no audio is sent; another
// client's player's voice plays on its voice object's speaker as the host has that player send and speak (PunVoiceClient's
// RemoteVoiceFrom, SpeakFrom).
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Voice
{
    public interface ILogger
    {
        void LogError(string fmt, params object[] args);
        void LogWarning(string fmt, params object[] args);
        void LogInfo(string fmt, params object[] args);
        void LogDebug(string fmt, params object[] args);
    }

    public class DeviceInfo
    {
        public static readonly DeviceInfo Default = new DeviceInfo(true, -128, "[Default]", "[Default]");

        public DeviceInfo(int id, string name) { IDInt = id; IDString = ""; Name = name; }
        public DeviceInfo(string id, string name) { IDString = id; Name = name; }
        public DeviceInfo(string name) { IDString = name; Name = name; }
        private DeviceInfo(bool isDefault, int idInt, string idString, string name) { IsDefault = isDefault; IDInt = idInt; IDString = idString; Name = name; }

        public int IDInt { get; private set; }
        public string IDString { get; private set; }
        public string Name { get; private set; }
        public bool IsDefault { get; private set; }

        public override string ToString() { return Name + (IsDefault ? " (default)" : ""); }
    }

    public interface IDeviceEnumerator : IDisposable, IEnumerable<DeviceInfo>
    {
        bool IsSupported { get; }
        void Refresh(Action onReady = null);
        string Error { get; }
    }

    /// <summary>Lists the engine's microphones.</summary>
    public class AudioInEnumerator : IDeviceEnumerator
    {
        private readonly List<DeviceInfo> devices = new List<DeviceInfo>();

        public AudioInEnumerator() { Refresh(); }

        public bool IsSupported => true;
        public string Error { get; private set; }

        public void Refresh(Action onReady = null)
        {
            devices.Clear();
            var names = Microphone.devices;
            if (names != null) foreach (var n in names) devices.Add(new DeviceInfo(n));
            onReady?.Invoke();
        }

        public IEnumerator<DeviceInfo> GetEnumerator() { return devices.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public void Dispose() { }
    }

    public static class Platform
    {
        public static IDeviceEnumerator CreateAudioInEnumerator(ILogger logger)
        {
            return new AudioInEnumerator();
        }
    }

    public enum Codec { Raw = 1, AudioOpus = 11, VideoVP8 = 21, VideoVP9, VideoH264 = 31 }

    public struct VoiceInfo
    {
        public Codec Codec { get; set; }
        public int SamplingRate { get; set; }
        public int Channels { get; set; }
        public int FrameDurationUs { get; set; }
        public int Bitrate { get; set; }
        public object UserData { get; set; }
        public int FrameDurationSamples => (int)(SamplingRate * (long)FrameDurationUs / 1000000);
        public int FrameSize => FrameDurationSamples * Channels;

        public override string ToString() { return "c=" + Codec + " f=" + SamplingRate + " ch=" + Channels + " d=" + FrameDurationUs + " b=" + Bitrate + " ud=" + UserData; }
    }

    public struct RemoteVoiceOptions
    {
        public Action OnRemoteVoiceRemoveAction { get; set; }
        public ILogger Logger;
    }

    public interface IAudioDesc : IDisposable
    {
        int SamplingRate { get; }
        int Channels { get; }
        string Error { get; }
    }

    public interface IAudioReader<T> : IAudioDesc
    {
        bool Read(T[] buffer);
    }

    public interface IAudioPusher<T> : IAudioDesc
    {
        void SetCallback(Action<T[]> callback, ObjectFactory<T[], int> bufferFactory);
    }

    public interface ObjectFactory<TType, TInfo> : IDisposable
    {
        TInfo Info { get; }
        TType New();
        TType New(TInfo info);
        void Free(TType obj);
        void Free(TType obj, TInfo info);
    }

    public class LocalVoice
    {
        public VoiceInfo Info;
        public bool TransmitEnabled = true;
        public byte InterestGroup;
    }

    public class LocalVoiceAudioFloat : LocalVoice { }

    /// <summary>Voice activity detection state; no audio is analysed here, so nothing is detected.</summary>
    public class AudioUtil
    {
        public class VoiceDetector
        {
            public bool On { get; set; }
            public float Threshold { get; set; } = 0.01f;
            public bool Detected { get; internal set; }
            public int ActivityDelayMs { get; set; } = 500;
        }
    }
}

namespace Photon.Voice.Unity
{
    using Photon.Voice;

    public class VoiceLogger : ILogger
    {
        public string Tag = "Voice";
        public void LogError(string fmt, params object[] args) { UnityEngine.Debug.LogError(Tag + ": " + string.Format(fmt, args)); }
        public void LogWarning(string fmt, params object[] args) { UnityEngine.Debug.LogWarning(Tag + ": " + string.Format(fmt, args)); }
        public void LogInfo(string fmt, params object[] args) { UnityEngine.Debug.Log(Tag + ": " + string.Format(fmt, args)); }
        public void LogDebug(string fmt, params object[] args) { UnityEngine.Debug.Log(Tag + ": " + string.Format(fmt, args)); }
    }

    public class VoiceComponentImpl
    {
        public ILogger Logger { get; } = new VoiceLogger();
    }

    public class VoiceComponent : MonoBehaviour
    {
        private readonly VoiceLogger logger = new VoiceLogger();
        public ILogger Logger => logger;
    }

    public class PhotonVoiceCreatedParams
    {
        public LocalVoice Voice { get; set; }
        public IAudioDesc AudioDesc { get; set; }
    }

    /// <summary>Microphone settings of the local voice; values are kept, no audio is captured.</summary>
    public class Recorder : VoiceComponent
    {
        public enum InputSourceType { Microphone, AudioClip, Factory }
        public enum MicType { Unity, Photon }
        public enum SampleTypeConv { None, Short }

        public InputSourceType SourceType = InputSourceType.Microphone;
        public MicType MicrophoneType = MicType.Unity;
        public DeviceInfo MicrophoneDevice = DeviceInfo.Default;
        private Func<IAudioDesc> inputFactory;

        /// <summary>The factory of the voice's input; a new one takes over a running recording from the factory, which starts again on its input.</summary>
        public Func<IAudioDesc> InputFactory
        {
            get { return inputFactory; }
            set
            {
                inputFactory = value;
                if (SourceType == InputSourceType.Factory) RestartRecording();
            }
        }
        public AudioClip AudioClip;
        public bool LoopAudioClip = true;
        public bool TransmitEnabled = true;
        public bool VoiceDetection;
        public float VoiceDetectionThreshold = 0.01f;
        public int VoiceDetectionDelayMs = 500;
        public byte InterestGroup;
        public bool DebugEchoMode;
        public bool Encrypt;
        public bool ReliableMode;
        public int Bitrate = 30000;
        public object UserData;
        public bool StopRecordingWhenPaused;
        public bool UseOnAudioFilterRead;
        public bool TrySamplingRateMatch;
        public bool UseMicrophoneTypeFallback = true;
        public bool RecordOnlyWhenEnabled;
        public bool RecordOnlyWhenJoined = true;

        private bool recordingEnabled;

        public bool RecordingEnabled
        {
            get { return recordingEnabled; }
            set
            {
                if (recordingEnabled == value) return;
                recordingEnabled = value;
                if (value) StartRecording(); else StopRecording();
            }
        }

        public bool IsRecording { get; private set; }
        public AudioUtil.VoiceDetector VoiceDetector { get; } = new AudioUtil.VoiceDetector();
        public bool IsCurrentlyTransmitting => IsRecording && TransmitEnabled;
        public bool IsInitialized => true;
        public float LevelMeterPeak => 0f;

        public void StartRecording()
        {
            recordingEnabled = true;
            if (IsRecording) return;
            IsRecording = true;
            var p = new PhotonVoiceCreatedParams { Voice = new LocalVoiceAudioFloat { TransmitEnabled = TransmitEnabled, InterestGroup = InterestGroup }, AudioDesc = InputFactory != null && SourceType == InputSourceType.Factory ? InputFactory() : null };
            SendMessage("PhotonVoiceCreated", p, SendMessageOptions.DontRequireReceiver);
        }

        public void StopRecording()
        {
            recordingEnabled = false;
            if (!IsRecording) return;
            IsRecording = false;
            SendMessage("PhotonVoiceRemoved", SendMessageOptions.DontRequireReceiver);
        }

        public void RestartRecording(bool force = false)
        {
            if (!IsRecording && !force) return;
            StopRecording();
            StartRecording();
        }

        /// <summary>Restarts capture; false when not recording.</summary>
        public bool ResetLocalAudio()
        {
            if (!IsRecording) return false;
            RestartRecording(true);
            return true;
        }
    }

    public class RemoteVoiceLink
    {
        public readonly VoiceInfo VoiceInfo;
        public readonly int PlayerId;
        public readonly int VoiceId;
        public readonly int ChannelId;

        public RemoteVoiceLink(VoiceInfo info, int playerId, int voiceId, int channelId)
        {
            VoiceInfo = info;
            PlayerId = playerId;
            VoiceId = voiceId;
            ChannelId = channelId;
        }
    }

    /// <summary>Plays a remote voice through its object's AudioSource: a looping clip that the voice's stream fills ahead of the
    /// playing position (PlayDelayMs): a 200 Hz voice while the host has the player speak, else silence.</summary>
    public class Speaker : VoiceComponent
    {
        private AudioSource source;
        private float playStart;
        private float voiceUntil;
        private int received;

        public Action<Speaker> OnRemoteVoiceRemoveAction;
        public int PlayDelayMs = 200;
        public bool PlaybackOnlyWhenEnabled;

        public RemoteVoiceLink RemoteVoice { get; internal set; }
        public bool IsLinked => RemoteVoice != null;
        public bool IsPlaying { get; private set; }
        public int Lag => 0;

        public bool RestartPlayback()
        {
            if (RemoteVoice == null) return false;
            IsPlaying = false;
            IsPlaying = true;
            return true;
        }

        internal void Link(RemoteVoiceLink link)
        {
            RemoteVoice = link;
            IsPlaying = true;
            source = GetComponent<AudioSource>();
            source.clip = AudioClip.Create("RemoteVoice", link.VoiceInfo.SamplingRate, link.VoiceInfo.Channels, link.VoiceInfo.SamplingRate, true);
            source.loop = true;
            source.Play();
            playStart = Time.time;
            received = 0;
        }

        internal void Speak(float seconds)
        {
            voiceUntil = Time.time + seconds;
        }

        private void Update()
        {
            if (RemoteVoice == null || source == null || source.clip == null) return;
            int frequency = source.clip.frequency;
            int upTo = (int)((Time.time - playStart) * frequency) + PlayDelayMs * frequency / 1000;
            if (upTo <= received) return;
            var samples = new float[upTo - received];
            for (int i = 0; i < samples.Length; i++)
            {
                float t = (float)(received + i) / frequency;
                samples[i] = playStart + t < voiceUntil ? 0.3f * (float)Math.Sin(2 * Math.PI * 200 * t) : 0f;
            }
            source.clip.SetData(samples, received % source.clip.samples);
            received = upTo;
        }

        internal void Unlink()
        {
            if (RemoteVoice == null) return;
            IsPlaying = false;
            OnRemoteVoiceRemoveAction?.Invoke(this);
            RemoteVoice = null;
        }
    }

    /// <summary>WebRTC audio processing switches; values are kept.</summary>
    public class WebRtcAudioDsp : VoiceComponent
    {
        public bool AEC = true;
        public bool AecHighPass;
        public bool AGC = true;
        public int AgcCompressionGain = 9;
        public int AgcTargetLevel = 3;
        public bool VAD;
        public bool HighPass;
        public bool NoiseSuppression = true;
        public bool Bypass;
        public int ReverseStreamDelayMs = 120;
    }

    /// <summary>Voice client component: keeps its own in-process LoadBalancingClient and the primary recorder.</summary>
    public class VoiceConnection : VoiceComponent
    {
        public AppSettings Settings;
        public Recorder PrimaryRecorder;
        public GameObject SpeakerPrefab;
        public bool AutoCreateSpeakerIfNotFound = true;
        public bool UsePrimaryRecorder;
        public bool ApplyDontDestroyOnLoad = true;

        public event Action<Speaker> SpeakerLinked;
        public Action<int, int, byte, VoiceInfo> RemoteVoiceAdded;

        private LoadBalancingClient client;

        public LoadBalancingClient Client
        {
            get
            {
                if (client == null) client = new LoadBalancingClient();
                return client;
            }
        }

        public LoadBalancingClient VoiceClient => Client;
        public ClientState ClientState => Client.State;
        public float FramesReceivedPerSecond => 0f;

        public bool ConnectUsingSettings(AppSettings overwriteSettings = null)
        {
            var s = overwriteSettings ?? Settings ?? new AppSettings();
            if (string.IsNullOrEmpty(s.AppIdRealtime)) s.AppIdRealtime = s.AppIdVoice;
            return Client.ConnectUsingSettings(s);
        }

        public void Disconnect()
        {
            Client.Disconnect();
        }

        protected void RaiseSpeakerLinked(Speaker speaker)
        {
            SpeakerLinked?.Invoke(speaker);
        }

        protected virtual void Update()
        {
            Client.Service();
        }
    }
}

namespace Photon.Voice.PUN
{
    using Photon.Pun;
    using Photon.Voice.Unity;

    /// <summary>
    /// The voice client that follows PUN: joins a voice room named after the PUN room. It is made on first use
    /// with a primary Recorder (and its WebRtcAudioDsp), as the prefab in the scene would provide.
    /// </summary>
    public class PunVoiceClient : VoiceConnection
    {
        private static PunVoiceClient instance;
        public bool AutoConnectAndJoin = true;
        public bool AutoLeaveAndDisconnect = true;
        public string VoiceRoomNameSuffix = "_voice_";

        public static PunVoiceClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = UnityEngine.Object.FindObjectOfType<PunVoiceClient>();
                    if (instance == null)
                    {
                        var go = new GameObject("PunVoiceClient");
                        UnityEngine.Object.DontDestroyOnLoad(go);
                        instance = go.AddComponent<PunVoiceClient>();
                    }
                    instance.EnsureRecorder();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null) instance = this;
            EnsureRecorder();
        }

        private void EnsureRecorder()
        {
            if (PrimaryRecorder == null)
            {
                PrimaryRecorder = GetComponent<Recorder>() ?? gameObject.AddComponent<Recorder>();
                if (GetComponent<WebRtcAudioDsp>() == null) gameObject.AddComponent<WebRtcAudioDsp>();
            }
        }

        protected virtual void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        /// <summary>Connects with the PUN settings (voice app id) and joins the voice room of the current PUN room.</summary>
        public bool ConnectAndJoinRoom()
        {
            if (!PhotonNetwork.InRoom)
            {
                Logger.LogError("Cannot connect and join if PUN is not joined.");
                return false;
            }
            var settings = new AppSettings();
            PhotonNetwork.PhotonServerSettings.AppSettings.CopyTo(settings);
            settings.AppIdRealtime = PhotonNetwork.PhotonServerSettings.AppSettings.AppIdVoice;
            string roomName = PhotonNetwork.CurrentRoom.Name + VoiceRoomNameSuffix;
            Client.NickName = PhotonNetwork.NickName;
            if (Client.InRoom) return true;
            if (!Client.IsConnected)
            {
                Client.StateChanged -= JoinWhenOnMaster;
                pendingRoom = roomName;
                Client.StateChanged += JoinWhenOnMaster;
                return Client.ConnectUsingSettings(settings);
            }
            return Client.OpJoinOrCreateRoom(new EnterRoomParams { RoomName = roomName, RoomOptions = new RoomOptions { IsVisible = false } });
        }

        private string pendingRoom;

        /// <summary>The host's side: another client's player sends its voice: the speaker of that player's voice object (a Speaker
        /// on a view the player owns) is linked to the remote voice.</summary>
        public void RemoteVoiceFrom(Photon.Realtime.Player player)
        {
            foreach (var speaker in FindObjectsOfType<Speaker>())
            {
                var view = speaker.GetComponent<PhotonView>();
                if (!speaker.IsLinked && view != null && view.OwnerActorNr == player.ActorNumber)
                {
                    var info = new VoiceInfo { Codec = Codec.AudioOpus, SamplingRate = 24000, Channels = 1, FrameDurationUs = 20000 };
                    speaker.Link(new RemoteVoiceLink(info, player.ActorNumber, 1, 0));
                    RaiseSpeakerLinked(speaker);
                }
            }
        }

        /// <summary>The host's side: that player speaks into its microphone for the seconds from now.</summary>
        public void SpeakFrom(Photon.Realtime.Player player, float seconds)
        {
            foreach (var speaker in FindObjectsOfType<Speaker>())
            {
                if (speaker.IsLinked && speaker.RemoteVoice.PlayerId == player.ActorNumber) speaker.Speak(seconds);
            }
        }

        private void JoinWhenOnMaster(ClientState from, ClientState to)
        {
            if (to == ClientState.ConnectedToMasterServer && pendingRoom != null)
            {
                string name = pendingRoom;
                pendingRoom = null;
                Client.StateChanged -= JoinWhenOnMaster;
                Client.OpJoinOrCreateRoom(new EnterRoomParams { RoomName = name, RoomOptions = new RoomOptions { IsVisible = false } });
            }
            else if (to == ClientState.Disconnected)
            {
                pendingRoom = null;
                Client.StateChanged -= JoinWhenOnMaster;
            }
        }
    }
}
