// Stand-in for Agora RTC 4.x's engine (Agora.Rtc.RtcEngine, IRtcEngine, IRtcEngineEx, VideoSurface): in process; the users of other
// clients (a PC sharing its screen) join a channel and send their video frames through the host's calls on RtcChannels.
using System.Collections.Generic;
using UnityEngine;

namespace Agora.Rtc
{
    public abstract class IRtcEngine
    {
        public abstract int Initialize(RtcEngineContext context);
        public abstract int InitEventHandler(IRtcEngineEventHandler engineEventHandler);
        public abstract void Dispose(bool sync = false);
        public abstract string GetVersion(ref int build);
        public abstract int SetParameters(string parameters);
        public abstract int SetLogFile(string filePath);
        public abstract int SetLogFilter(uint filter);
        public abstract int SetChannelProfile(CHANNEL_PROFILE_TYPE profile);
        public abstract int SetClientRole(CLIENT_ROLE_TYPE role, ClientRoleOptions options);
        public abstract int SetClientRole(CLIENT_ROLE_TYPE role);
        public abstract int SetAudioProfile(AUDIO_PROFILE_TYPE profile, AUDIO_SCENARIO_TYPE scenario);
        public abstract int SetCloudProxy(CLOUD_PROXY_TYPE proxyType);
        public abstract int EnableVideo();
        public abstract int DisableVideo();
        public abstract int EnableAudio();
        public abstract int DisableAudio();
        public abstract int EnableLocalAudio(bool enabled);
        public abstract int MuteLocalAudioStream(bool mute);
        public abstract int MuteLocalVideoStream(bool mute);
        public abstract int MuteAllRemoteAudioStreams(bool mute);
        public abstract int AdjustLoopbackSignalVolume(int volume);
        public abstract int AdjustRecordingSignalVolume(int volume);
        public abstract int AdjustPlaybackSignalVolume(int volume);
        public abstract int SetVideoEncoderConfiguration(VideoEncoderConfiguration config);
        public abstract int EnableEncryption(bool enabled, EncryptionConfig config);
        public abstract int JoinChannel(string token, string channelId, uint uid, ChannelMediaOptions options);
        public abstract int JoinChannel(string token, string channelId, string info = "", uint uid = 0);
        public abstract int LeaveChannel();
        public abstract int SetPlaybackAudioFrameParameters(int sampleRate, int channel, RAW_AUDIO_FRAME_OP_MODE_TYPE mode, int samplesPerCall);
        public abstract int RegisterAudioFrameObserver(IAudioFrameObserver audioFrameObserver, AUDIO_FRAME_POSITION position, OBSERVER_MODE mode = OBSERVER_MODE.INTPTR);
        public abstract int UnRegisterAudioFrameObserver();
    }

    public abstract class IRtcEngineEx : IRtcEngine
    {
        public abstract int JoinChannelEx(string token, RtcConnection connection, ChannelMediaOptions options);
        public abstract int LeaveChannelEx(RtcConnection connection);
        public abstract int EnableEncryptionEx(RtcConnection connection, bool enabled, EncryptionConfig config);
        public abstract int MuteAllRemoteAudioStreamsEx(bool mute, RtcConnection connection);
        public abstract int MuteLocalAudioStreamEx(bool mute, RtcConnection connection);
        public abstract int SetVideoEncoderConfigurationEx(VideoEncoderConfiguration config, RtcConnection connection);
    }

    /// <summary>
    /// The engine keeps its settings and the channels it joined; joining or leaving answers through the
    /// event handler on a later frame, as the SDK does, and so does a remote user's joining or leaving a channel it is in.
    /// </summary>
    public sealed class RtcEngine : IRtcEngineEx
    {
        private static RtcEngine instance;

        private IRtcEngineEventHandler handler;
        private bool initialized;
        private readonly Dictionary<string, RtcConnection> channels = new Dictionary<string, RtcConnection>();
        private readonly Dictionary<string, bool> remoteAudioMutedEx = new Dictionary<string, bool>();
        private readonly Dictionary<string, VideoEncoderConfiguration> encoderConfigEx = new Dictionary<string, VideoEncoderConfiguration>();
        private readonly Dictionary<string, EncryptionConfig> encryptionEx = new Dictionary<string, EncryptionConfig>();
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();
        private string mainChannel;

        public RtcEngineContext Context { get; private set; }
        public CHANNEL_PROFILE_TYPE ChannelProfile { get; private set; }
        public CLIENT_ROLE_TYPE ClientRole { get; private set; } = CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE;
        public AUDIO_PROFILE_TYPE AudioProfile { get; private set; }
        public AUDIO_SCENARIO_TYPE AudioScenario { get; private set; }
        public CLOUD_PROXY_TYPE CloudProxy { get; private set; }
        public bool VideoEnabled { get; private set; }
        public bool AudioEnabled { get; private set; } = true;
        public bool LocalAudioEnabled { get; private set; } = true;
        public bool LocalAudioMuted { get; private set; }
        public bool LocalVideoMuted { get; private set; }
        public bool AllRemoteAudioMuted { get; private set; }
        public int LoopbackSignalVolume { get; private set; } = 100;
        public int RecordingSignalVolume { get; private set; } = 100;
        public int PlaybackSignalVolume { get; private set; } = 100;
        public VideoEncoderConfiguration EncoderConfiguration { get; private set; } = new VideoEncoderConfiguration();
        public EncryptionConfig Encryption { get; private set; }
        public string LogFile { get; private set; }
        public uint LogFilter { get; private set; }
        public IAudioFrameObserver AudioFrameObserver { get; private set; }

        private RtcEngine() { }

        public static IRtcEngine CreateAgoraRtcEngine() { return Get(); }
        public static IRtcEngineEx CreateAgoraRtcEngineEx() { return Get(); }
        public static IRtcEngine Instance => instance;

        private static RtcEngine Get()
        {
            if (instance == null) instance = new RtcEngine();
            return instance;
        }

        public override int Initialize(RtcEngineContext context)
        {
            if (context == null || string.IsNullOrEmpty(context.appId)) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            Context = context;
            ChannelProfile = context.channelProfile;
            AudioScenario = context.audioScenario;
            initialized = true;
            return ERROR_CODE_TYPE.ERR_OK;
        }

        public override int InitEventHandler(IRtcEngineEventHandler engineEventHandler)
        {
            handler = engineEventHandler;
            return ERROR_CODE_TYPE.ERR_OK;
        }

        public override void Dispose(bool sync = false)
        {
            handler = null;
            channels.Clear();
            mainChannel = null;
            initialized = false;
            if (instance == this) instance = null;
        }

        public override string GetVersion(ref int build) { build = 0; return "4.2.6"; }

        public override int SetParameters(string p) { parameters[p ?? ""] = p; return Ok(); }
        public override int SetLogFile(string filePath) { LogFile = filePath; return Ok(); }
        public override int SetLogFilter(uint filter) { LogFilter = filter; return Ok(); }
        public override int SetChannelProfile(CHANNEL_PROFILE_TYPE profile) { ChannelProfile = profile; return Ok(); }

        public override int SetClientRole(CLIENT_ROLE_TYPE role, ClientRoleOptions options) { return SetClientRole(role); }

        public override int SetClientRole(CLIENT_ROLE_TYPE role)
        {
            if (!initialized) return ERROR_CODE_TYPE.ERR_NOT_INITIALIZED;
            var old = ClientRole;
            ClientRole = role;
            if (old != role && mainChannel != null && channels.TryGetValue(mainChannel, out var c))
            {
                Post(h => h.OnClientRoleChanged(c, old, role));
            }
            return ERROR_CODE_TYPE.ERR_OK;
        }

        public override int SetAudioProfile(AUDIO_PROFILE_TYPE profile, AUDIO_SCENARIO_TYPE scenario) { AudioProfile = profile; AudioScenario = scenario; return Ok(); }
        public override int SetCloudProxy(CLOUD_PROXY_TYPE proxyType) { CloudProxy = proxyType; return Ok(); }
        public override int EnableVideo() { VideoEnabled = true; return Ok(); }
        public override int DisableVideo() { VideoEnabled = false; return Ok(); }
        public override int EnableAudio() { AudioEnabled = true; return Ok(); }
        public override int DisableAudio() { AudioEnabled = false; return Ok(); }
        public override int EnableLocalAudio(bool enabled) { LocalAudioEnabled = enabled; return Ok(); }
        public override int MuteLocalAudioStream(bool mute) { LocalAudioMuted = mute; return Ok(); }
        public override int MuteLocalVideoStream(bool mute) { LocalVideoMuted = mute; return Ok(); }
        public override int MuteAllRemoteAudioStreams(bool mute) { AllRemoteAudioMuted = mute; return Ok(); }

        public override int AdjustLoopbackSignalVolume(int volume)
        {
            if (volume < 0 || volume > 100) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            LoopbackSignalVolume = volume;
            return Ok();
        }

        public override int AdjustRecordingSignalVolume(int volume)
        {
            if (volume < 0 || volume > 400) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            RecordingSignalVolume = volume;
            return Ok();
        }

        public override int AdjustPlaybackSignalVolume(int volume)
        {
            if (volume < 0 || volume > 400) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            PlaybackSignalVolume = volume;
            return Ok();
        }

        public override int SetVideoEncoderConfiguration(VideoEncoderConfiguration config)
        {
            if (config == null) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            EncoderConfiguration = config;
            return Ok();
        }

        public override int EnableEncryption(bool enabled, EncryptionConfig config)
        {
            if (enabled && (config == null || string.IsNullOrEmpty(config.encryptionKey))) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            Encryption = enabled ? config : null;
            return Ok();
        }

        public override int JoinChannel(string token, string channelId, uint uid, ChannelMediaOptions options)
        {
            if (!initialized) return ERROR_CODE_TYPE.ERR_NOT_INITIALIZED;
            if (string.IsNullOrEmpty(channelId)) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            if (mainChannel != null) return ERROR_CODE_TYPE.ERR_JOIN_CHANNEL_REJECTED;
            ApplyOptions(options);
            mainChannel = channelId;
            return Join(new RtcConnection(channelId, uid == 0 ? (uint)Random.Range(1, int.MaxValue) : uid));
        }

        public override int JoinChannel(string token, string channelId, string info = "", uint uid = 0)
        {
            return JoinChannel(token, channelId, uid, null);
        }

        public override int LeaveChannel()
        {
            if (!initialized) return ERROR_CODE_TYPE.ERR_NOT_INITIALIZED;
            if (mainChannel == null) return ERROR_CODE_TYPE.ERR_OK;
            string name = mainChannel;
            mainChannel = null;
            return Leave(name);
        }

        public override int JoinChannelEx(string token, RtcConnection connection, ChannelMediaOptions options)
        {
            if (!initialized) return ERROR_CODE_TYPE.ERR_NOT_INITIALIZED;
            if (connection == null || string.IsNullOrEmpty(connection.channelId)) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            if (channels.ContainsKey(Key(connection))) return ERROR_CODE_TYPE.ERR_JOIN_CHANNEL_REJECTED;
            return Join(connection);
        }

        public override int LeaveChannelEx(RtcConnection connection)
        {
            if (!initialized) return ERROR_CODE_TYPE.ERR_NOT_INITIALIZED;
            if (connection == null) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            return Leave(Key(connection));
        }

        public override int EnableEncryptionEx(RtcConnection connection, bool enabled, EncryptionConfig config)
        {
            if (connection == null) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            if (enabled && (config == null || string.IsNullOrEmpty(config.encryptionKey))) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            if (enabled) encryptionEx[Key(connection)] = config; else encryptionEx.Remove(Key(connection));
            return Ok();
        }

        public override int MuteAllRemoteAudioStreamsEx(bool mute, RtcConnection connection)
        {
            if (connection == null) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            if (!channels.ContainsKey(Key(connection))) return ERROR_CODE_TYPE.ERR_NOT_READY;
            remoteAudioMutedEx[Key(connection)] = mute;
            return ERROR_CODE_TYPE.ERR_OK;
        }

        public override int MuteLocalAudioStreamEx(bool mute, RtcConnection connection)
        {
            if (connection == null) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            return channels.ContainsKey(Key(connection)) ? ERROR_CODE_TYPE.ERR_OK : ERROR_CODE_TYPE.ERR_NOT_READY;
        }

        public override int SetVideoEncoderConfigurationEx(VideoEncoderConfiguration config, RtcConnection connection)
        {
            if (config == null || connection == null) return ERROR_CODE_TYPE.ERR_INVALID_ARGUMENT;
            encoderConfigEx[Key(connection)] = config;
            return Ok();
        }

        public bool IsRemoteAudioMutedEx(RtcConnection connection)
        {
            return connection != null && remoteAudioMutedEx.TryGetValue(Key(connection), out var m) && m;
        }

        public override int SetPlaybackAudioFrameParameters(int sampleRate, int channel, RAW_AUDIO_FRAME_OP_MODE_TYPE mode, int samplesPerCall) { return Ok(); }

        public override int RegisterAudioFrameObserver(IAudioFrameObserver audioFrameObserver, AUDIO_FRAME_POSITION position, OBSERVER_MODE mode = OBSERVER_MODE.INTPTR)
        {
            AudioFrameObserver = audioFrameObserver;
            return Ok();
        }

        public override int UnRegisterAudioFrameObserver()
        {
            AudioFrameObserver = null;
            return Ok();
        }

        private int Ok() { return initialized ? ERROR_CODE_TYPE.ERR_OK : ERROR_CODE_TYPE.ERR_NOT_INITIALIZED; }

        private static string Key(RtcConnection c) { return c.channelId + "#" + c.localUid; }

        private void ApplyOptions(ChannelMediaOptions options)
        {
            if (options != null && options.clientRoleType != null && options.clientRoleType.HasValue()) ClientRole = options.clientRoleType.GetValue();
        }

        private int Join(RtcConnection connection)
        {
            var conn = new RtcConnection(connection.channelId, connection.localUid);
            channels[Key(conn)] = conn;
            Post(h => h.OnConnectionStateChanged(conn, CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTING, CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_CONNECTING));
            Post(h =>
            {
                if (!channels.ContainsKey(Key(conn))) return;
                h.OnConnectionStateChanged(conn, CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED, CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_JOIN_SUCCESS);
                h.OnJoinChannelSuccess(conn, 0);
                // the users already in the channel
                foreach (uint uid in RtcChannels.RemoteUsers(conn.channelId)) h.OnUserJoined(conn, uid, 0);
            });
            return ERROR_CODE_TYPE.ERR_OK;
        }

        private int Leave(string name)
        {
            RtcConnection conn = null;
            foreach (var kv in channels)
            {
                if (kv.Key == name || kv.Value.channelId == name) { conn = kv.Value; break; }
            }
            if (conn == null) return ERROR_CODE_TYPE.ERR_OK;
            channels.Remove(Key(conn));
            remoteAudioMutedEx.Remove(Key(conn));
            Post(h =>
            {
                h.OnLeaveChannel(conn, new RtcStats());
                h.OnConnectionStateChanged(conn, CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED, CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_LEAVE_CHANNEL);
            });
            return ERROR_CODE_TYPE.ERR_OK;
        }

        // A remote user joined (or left) a channel: each of the engine's connections to it hears of it.
        internal static void RemoteUserChanged(string channelId, uint uid, bool joined)
        {
            var engine = instance;
            if (engine == null) return;
            foreach (var conn in new List<RtcConnection>(engine.channels.Values))
            {
                if (conn.channelId != channelId) continue;
                engine.Post(h =>
                {
                    if (!engine.channels.ContainsKey(Key(conn))) return;
                    if (joined) h.OnUserJoined(conn, uid, 0);
                    else h.OnUserOffline(conn, uid, USER_OFFLINE_REASON_TYPE.USER_OFFLINE_QUIT);
                });
            }
        }

        private void Post(System.Action<IRtcEngineEventHandler> call)
        {
            AgoraCallbackQueue.Post(() =>
            {
                var h = handler;
                if (h != null) call(h);
            });
        }
    }

    /// <summary>
    /// The other clients of the channels, as the host drives them: a user joins a channel, sends video frames (RGBA, bottom row
    /// first) and leaves it.
    /// </summary>
    public static class RtcChannels
    {
        internal sealed class Frame
        {
            public int Width, Height, Number;
            public byte[] Rgba;
        }

        private static readonly Dictionary<string, List<uint>> users = new Dictionary<string, List<uint>>();
        private static readonly Dictionary<string, Frame> frames = new Dictionary<string, Frame>();

        public static void JoinRemoteUser(string channelId, uint uid)
        {
            lock (users)
            {
                if (!users.TryGetValue(channelId, out var list)) users[channelId] = list = new List<uint>();
                if (list.Contains(uid)) return;
                list.Add(uid);
            }
            RtcEngine.RemoteUserChanged(channelId, uid, true);
        }

        public static void LeaveRemoteUser(string channelId, uint uid)
        {
            lock (users)
            {
                if (!users.TryGetValue(channelId, out var list) || !list.Remove(uid)) return;
                frames.Remove(channelId + "#" + uid);
            }
            RtcEngine.RemoteUserChanged(channelId, uid, false);
        }

        /// <summary>The user's next video frame in the channel, which it has joined.</summary>
        public static void PushVideoFrame(string channelId, uint uid, int width, int height, byte[] rgba)
        {
            if (rgba == null || rgba.Length != width * height * 4) throw new System.ArgumentException("an RGBA frame of " + width + "x" + height);
            lock (users)
            {
                if (!users.TryGetValue(channelId, out var list) || !list.Contains(uid)) throw new System.InvalidOperationException(uid + " is not in " + channelId);
                frames.TryGetValue(channelId + "#" + uid, out var last);
                frames[channelId + "#" + uid] = new Frame { Width = width, Height = height, Rgba = (byte[])rgba.Clone(), Number = (last?.Number ?? 0) + 1 };
            }
        }

        internal static List<uint> RemoteUsers(string channelId)
        {
            lock (users) return users.TryGetValue(channelId, out var list) ? new List<uint>(list) : new List<uint>();
        }

        internal static Frame LastFrame(string channelId, uint uid)
        {
            lock (users) return frames.TryGetValue(channelId + "#" + uid, out var frame) ? frame : null;
        }
    }

    /// <summary>Shows a remote user's video on the object's renderer: each new frame of the user becomes its material's texture.</summary>
    public class VideoSurface : MonoBehaviour
    {
        private int shownFrame;
        private Texture2D texture;

        public uint Uid { get; private set; }
        public string ChannelId { get; private set; }
        public VIDEO_SOURCE_TYPE SourceType { get; private set; } = VIDEO_SOURCE_TYPE.VIDEO_SOURCE_CAMERA_PRIMARY;
        public bool Enable { get; private set; } = true;

        public void SetForUser(uint uid = 0, string channelId = "", VIDEO_SOURCE_TYPE sourceType = VIDEO_SOURCE_TYPE.VIDEO_SOURCE_CAMERA_PRIMARY)
        {
            Uid = uid;
            ChannelId = channelId;
            SourceType = sourceType;
            shownFrame = 0;
        }

        public void SetEnable(bool enable) { Enable = enable; }

        private void Update()
        {
            var frame = Enable && SourceType == VIDEO_SOURCE_TYPE.VIDEO_SOURCE_REMOTE ? RtcChannels.LastFrame(ChannelId, Uid) : null;
            var renderer = GetComponent<Renderer>();
            if (frame == null || frame.Number == shownFrame || renderer == null || renderer.material == null) return;
            if (texture == null || texture.width != frame.Width || texture.height != frame.Height) texture = new Texture2D(frame.Width, frame.Height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(frame.Rgba);
            texture.Apply();
            renderer.material.mainTexture = texture;
            shownFrame = frame.Number;
        }
    }
}
