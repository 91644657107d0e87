// Stand-in for Agora RTC 4.x (Agora.Rtc): enums, options and the event handler base classes.
using System;

namespace Agora.Rtc
{
    public enum CHANNEL_PROFILE_TYPE { CHANNEL_PROFILE_COMMUNICATION = 0, CHANNEL_PROFILE_LIVE_BROADCASTING = 1, CHANNEL_PROFILE_GAME = 2, CHANNEL_PROFILE_CLOUD_GAMING = 3, CHANNEL_PROFILE_COMMUNICATION_1v1 = 4 }
    public enum CLIENT_ROLE_TYPE { CLIENT_ROLE_BROADCASTER = 1, CLIENT_ROLE_AUDIENCE = 2 }
    public enum AUDIENCE_LATENCY_LEVEL_TYPE { AUDIENCE_LATENCY_LEVEL_LOW_LATENCY = 1, AUDIENCE_LATENCY_LEVEL_ULTRA_LOW_LATENCY = 2 }
    public enum AUDIO_SCENARIO_TYPE { AUDIO_SCENARIO_DEFAULT = 0, AUDIO_SCENARIO_GAME_STREAMING = 3, AUDIO_SCENARIO_CHATROOM = 5, AUDIO_SCENARIO_CHORUS = 7, AUDIO_SCENARIO_MEETING = 8, AUDIO_SCENARIO_NUM = 9 }
    public enum AUDIO_PROFILE_TYPE { AUDIO_PROFILE_DEFAULT = 0, AUDIO_PROFILE_SPEECH_STANDARD = 1, AUDIO_PROFILE_MUSIC_STANDARD = 2, AUDIO_PROFILE_MUSIC_STANDARD_STEREO = 3, AUDIO_PROFILE_MUSIC_HIGH_QUALITY = 4, AUDIO_PROFILE_MUSIC_HIGH_QUALITY_STEREO = 5, AUDIO_PROFILE_IOT = 6, AUDIO_PROFILE_NUM = 7 }
    public enum AREA_CODE : uint { AREA_CODE_CN = 0x00000001, AREA_CODE_NA = 0x00000002, AREA_CODE_EU = 0x00000004, AREA_CODE_AS = 0x00000008, AREA_CODE_JP = 0x00000010, AREA_CODE_IN = 0x00000020, AREA_CODE_GLOB = 0xFFFFFFFF }
    public enum LOG_FILTER_TYPE : uint { LOG_FILTER_OFF = 0, LOG_FILTER_DEBUG = 0x080f, LOG_FILTER_INFO = 0x000f, LOG_FILTER_WARN = 0x000e, LOG_FILTER_ERROR = 0x000c, LOG_FILTER_CRITICAL = 0x0008 }
    public enum LOG_LEVEL { LOG_LEVEL_NONE = 0, LOG_LEVEL_INFO = 1, LOG_LEVEL_WARN = 2, LOG_LEVEL_ERROR = 4, LOG_LEVEL_FATAL = 8 }
    public enum RAW_AUDIO_FRAME_OP_MODE_TYPE { RAW_AUDIO_FRAME_OP_MODE_READ_ONLY = 0, RAW_AUDIO_FRAME_OP_MODE_READ_WRITE = 2 }
    public enum AUDIO_FRAME_POSITION { AUDIO_FRAME_POSITION_NONE = 0, AUDIO_FRAME_POSITION_PLAYBACK = 1, AUDIO_FRAME_POSITION_RECORD = 2, AUDIO_FRAME_POSITION_MIXED = 4, AUDIO_FRAME_POSITION_BEFORE_MIXING = 8, AUDIO_FRAME_POSITION_EAR_MONITORING = 16 }
    public enum OBSERVER_MODE { INTPTR = 0, RAW_DATA = 1 }
    public enum CLOUD_PROXY_TYPE { NONE_PROXY = 0, UDP_PROXY = 1, TCP_PROXY = 2 }
    public enum ORIENTATION_MODE { ORIENTATION_MODE_ADAPTIVE = 0, ORIENTATION_MODE_FIXED_LANDSCAPE = 1, ORIENTATION_MODE_FIXED_PORTRAIT = 2 }
    public enum DEGRADATION_PREFERENCE { MAINTAIN_QUALITY = 0, MAINTAIN_FRAMERATE = 1, MAINTAIN_BALANCED = 2, MAINTAIN_RESOLUTION = 3, DISABLED = 100 }
    public enum VIDEO_MIRROR_MODE_TYPE { VIDEO_MIRROR_MODE_AUTO = 0, VIDEO_MIRROR_MODE_ENABLED = 1, VIDEO_MIRROR_MODE_DISABLED = 2 }
    public enum VIDEO_CODEC_TYPE { VIDEO_CODEC_NONE = 0, VIDEO_CODEC_VP8 = 1, VIDEO_CODEC_H264 = 2, VIDEO_CODEC_H265 = 3, VIDEO_CODEC_GENERIC = 6, VIDEO_CODEC_AV1 = 12, VIDEO_CODEC_VP9 = 13 }
    public enum FRAME_RATE { FRAME_RATE_FPS_1 = 1, FRAME_RATE_FPS_7 = 7, FRAME_RATE_FPS_10 = 10, FRAME_RATE_FPS_15 = 15, FRAME_RATE_FPS_24 = 24, FRAME_RATE_FPS_30 = 30, FRAME_RATE_FPS_60 = 60 }
    public enum ENCRYPTION_MODE { AES_128_XTS = 1, AES_128_ECB = 2, AES_256_XTS = 3, SM4_128_ECB = 4, AES_128_GCM = 5, AES_256_GCM = 6, AES_128_GCM2 = 7, AES_256_GCM2 = 8, MODE_END = 9 }
    public enum VIDEO_SOURCE_TYPE { VIDEO_SOURCE_CAMERA_PRIMARY = 0, VIDEO_SOURCE_CAMERA = 0, VIDEO_SOURCE_CAMERA_SECONDARY = 1, VIDEO_SOURCE_SCREEN_PRIMARY = 2, VIDEO_SOURCE_SCREEN = 2, VIDEO_SOURCE_SCREEN_SECONDARY = 3, VIDEO_SOURCE_CUSTOM = 4, VIDEO_SOURCE_MEDIA_PLAYER = 5, VIDEO_SOURCE_RTC_IMAGE_PNG = 6, VIDEO_SOURCE_RTC_IMAGE_JPEG = 7, VIDEO_SOURCE_RTC_IMAGE_GIF = 8, VIDEO_SOURCE_REMOTE = 9, VIDEO_SOURCE_TRANSCODED = 10, VIDEO_SOURCE_UNKNOWN = 100 }
    public enum CONNECTION_STATE_TYPE { CONNECTION_STATE_DISCONNECTED = 1, CONNECTION_STATE_CONNECTING = 2, CONNECTION_STATE_CONNECTED = 3, CONNECTION_STATE_RECONNECTING = 4, CONNECTION_STATE_FAILED = 5 }
    public enum CONNECTION_CHANGED_REASON_TYPE { CONNECTION_CHANGED_CONNECTING = 0, CONNECTION_CHANGED_JOIN_SUCCESS = 1, CONNECTION_CHANGED_INTERRUPTED = 2, CONNECTION_CHANGED_BANNED_BY_SERVER = 3, CONNECTION_CHANGED_JOIN_FAILED = 4, CONNECTION_CHANGED_LEAVE_CHANNEL = 5, CONNECTION_CHANGED_INVALID_APP_ID = 6, CONNECTION_CHANGED_INVALID_CHANNEL_NAME = 7, CONNECTION_CHANGED_INVALID_TOKEN = 8, CONNECTION_CHANGED_TOKEN_EXPIRED = 9, CONNECTION_CHANGED_REJECTED_BY_SERVER = 10 }
    public enum USER_OFFLINE_REASON_TYPE { USER_OFFLINE_QUIT = 0, USER_OFFLINE_DROPPED = 1, USER_OFFLINE_BECOME_AUDIENCE = 2 }
    public enum REMOTE_VIDEO_STATE { REMOTE_VIDEO_STATE_STOPPED = 0, REMOTE_VIDEO_STATE_STARTING = 1, REMOTE_VIDEO_STATE_DECODING = 2, REMOTE_VIDEO_STATE_FROZEN = 3, REMOTE_VIDEO_STATE_FAILED = 4 }
    public enum REMOTE_VIDEO_STATE_REASON { REMOTE_VIDEO_STATE_REASON_INTERNAL = 0, REMOTE_VIDEO_STATE_REASON_NETWORK_CONGESTION = 1, REMOTE_VIDEO_STATE_REASON_NETWORK_RECOVERY = 2, REMOTE_VIDEO_STATE_REASON_LOCAL_MUTED = 3, REMOTE_VIDEO_STATE_REASON_LOCAL_UNMUTED = 4, REMOTE_VIDEO_STATE_REASON_REMOTE_MUTED = 5, REMOTE_VIDEO_STATE_REASON_REMOTE_UNMUTED = 6, REMOTE_VIDEO_STATE_REASON_REMOTE_OFFLINE = 7 }

    public static class ERROR_CODE_TYPE
    {
        public const int ERR_OK = 0;
        public const int ERR_FAILED = -1;
        public const int ERR_INVALID_ARGUMENT = -2;
        public const int ERR_NOT_READY = -3;
        public const int ERR_REFUSED = -5;
        public const int ERR_NOT_INITIALIZED = -7;
        public const int ERR_JOIN_CHANNEL_REJECTED = -17;
        public const int ERR_LEAVE_CHANNEL_REJECTED = -18;
    }

    /// <summary>A value that may or may not be set.</summary>
    public class Optional<T>
    {
        private T value;
        private bool hasValue;

        public Optional() { }
        public Optional(T v) { SetValue(v); }

        public bool HasValue() { return hasValue; }
        public T GetValue() { return value; }
        public void SetValue(T v) { value = v; hasValue = true; }
        public void SetEmpty() { value = default(T); hasValue = false; }
    }

    public class RtcConnection
    {
        public string channelId;
        public uint localUid;

        public RtcConnection() { channelId = ""; }
        public RtcConnection(string channelId, uint localUid) { this.channelId = channelId; this.localUid = localUid; }
    }

    public class RtcEngineContext
    {
        public string appId;
        public UInt64 context;
        public CHANNEL_PROFILE_TYPE channelProfile = CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING;
        public string license = "";
        public AUDIO_SCENARIO_TYPE audioScenario = AUDIO_SCENARIO_TYPE.AUDIO_SCENARIO_DEFAULT;
        public AREA_CODE areaCode = AREA_CODE.AREA_CODE_GLOB;
        public LOG_LEVEL logLevel = LOG_LEVEL.LOG_LEVEL_INFO;
        public bool autoRegisterAgoraExtensions = true;

        public RtcEngineContext() { }

        public RtcEngineContext(string appId, UInt64 context, CHANNEL_PROFILE_TYPE channelProfile, AUDIO_SCENARIO_TYPE audioScenario, AREA_CODE areaCode = AREA_CODE.AREA_CODE_GLOB, LOG_LEVEL logLevel = LOG_LEVEL.LOG_LEVEL_INFO)
        {
            this.appId = appId;
            this.context = context;
            this.channelProfile = channelProfile;
            this.audioScenario = audioScenario;
            this.areaCode = areaCode;
            this.logLevel = logLevel;
        }
    }

    public class ChannelMediaOptions
    {
        public Optional<bool> publishCameraTrack = new Optional<bool>();
        public Optional<bool> publishSecondaryCameraTrack = new Optional<bool>();
        public Optional<bool> publishMicrophoneTrack = new Optional<bool>();
        public Optional<bool> publishScreenTrack = new Optional<bool>();
        public Optional<bool> publishScreenCaptureVideo = new Optional<bool>();
        public Optional<bool> publishScreenCaptureAudio = new Optional<bool>();
        public Optional<bool> publishCustomAudioTrack = new Optional<bool>();
        public Optional<bool> publishCustomVideoTrack = new Optional<bool>();
        public Optional<bool> publishEncodedVideoTrack = new Optional<bool>();
        public Optional<bool> publishMediaPlayerAudioTrack = new Optional<bool>();
        public Optional<bool> publishMediaPlayerVideoTrack = new Optional<bool>();
        public Optional<bool> autoSubscribeAudio = new Optional<bool>();
        public Optional<bool> autoSubscribeVideo = new Optional<bool>();
        public Optional<bool> enableAudioRecordingOrPlayout = new Optional<bool>();
        public Optional<CLIENT_ROLE_TYPE> clientRoleType = new Optional<CLIENT_ROLE_TYPE>();
        public Optional<AUDIENCE_LATENCY_LEVEL_TYPE> audienceLatencyLevel = new Optional<AUDIENCE_LATENCY_LEVEL_TYPE>();
        public Optional<CHANNEL_PROFILE_TYPE> channelProfile = new Optional<CHANNEL_PROFILE_TYPE>();
        public Optional<string> token = new Optional<string>();
    }

    public class ClientRoleOptions
    {
        public AUDIENCE_LATENCY_LEVEL_TYPE audienceLatencyLevel = AUDIENCE_LATENCY_LEVEL_TYPE.AUDIENCE_LATENCY_LEVEL_ULTRA_LOW_LATENCY;
    }

    public class EncryptionConfig
    {
        public ENCRYPTION_MODE encryptionMode = ENCRYPTION_MODE.AES_128_GCM2;
        public string encryptionKey;
        public byte[] encryptionKdfSalt = new byte[32];
        public bool datastreamEncryptionEnabled;
    }

    public class VideoDimensions
    {
        public int width = 640;
        public int height = 480;

        public VideoDimensions() { }
        public VideoDimensions(int w, int h) { width = w; height = h; }
    }

    public class VideoEncoderConfiguration
    {
        public VIDEO_CODEC_TYPE codecType = VIDEO_CODEC_TYPE.VIDEO_CODEC_NONE;
        public VideoDimensions dimensions = new VideoDimensions();
        public int frameRate = (int)FRAME_RATE.FRAME_RATE_FPS_15;
        public int bitrate;
        public int minBitrate = -1;
        public ORIENTATION_MODE orientationMode = ORIENTATION_MODE.ORIENTATION_MODE_ADAPTIVE;
        public DEGRADATION_PREFERENCE degradationPreference = DEGRADATION_PREFERENCE.MAINTAIN_QUALITY;
        public VIDEO_MIRROR_MODE_TYPE mirrorMode = VIDEO_MIRROR_MODE_TYPE.VIDEO_MIRROR_MODE_DISABLED;
    }

    public class RtcStats
    {
        public uint duration;
        public uint txBytes;
        public uint rxBytes;
        public uint userCount;
    }

    public class RemoteVideoStats
    {
        public uint uid;
        public int delay;
        public int e2eDelay;
        public int width;
        public int height;
        public int receivedBitrate;
        public int decoderOutputFrameRate;
        public int rendererOutputFrameRate;
        public int frameLossRate;
        public int packetLossRate;
        public int totalFrozenTime;
        public int frozenRate;
        public int avSyncTimeMs;
        public uint totalActiveTime;
        public uint publishDuration;
        public override string ToString() { return "uid:" + uid + " delay:" + delay + " receivedBitrate:" + receivedBitrate; }
    }

    public class RemoteAudioStats
    {
        public uint uid;
        public int quality;
        public int networkTransportDelay;
        public int jitterBufferDelay;
        public int audioLossRate;
        public int numChannels;
        public int receivedSampleRate;
        public int receivedBitrate;
        public int totalFrozenTime;
        public int frozenRate;
        public int mosValue;
        public uint totalActiveTime;
        public uint publishDuration;
        public override string ToString() { return "uid:" + uid + " quality:" + quality + " receivedBitrate:" + receivedBitrate; }
    }

    public class AudioFrame
    {
        public int type;
        public int samplesPerChannel;
        public int bytesPerSample;
        public int channels;
        public int samplesPerSec;
        public byte[] RawBuffer;
        public IntPtr buffer;
        public long renderTimeMs;
        public int avsync_type;
    }

    /// <summary>Base of the application's RTC event handler; every callback does nothing unless overridden.</summary>
    public abstract class IRtcEngineEventHandler
    {
        public virtual void OnError(int err, string msg) { }
        public virtual void OnWarning(int warn, string msg) { }
        public virtual void OnJoinChannelSuccess(RtcConnection connection, int elapsed) { }
        public virtual void OnRejoinChannelSuccess(RtcConnection connection, int elapsed) { }
        public virtual void OnLeaveChannel(RtcConnection connection, RtcStats stats) { }
        public virtual void OnClientRoleChanged(RtcConnection connection, CLIENT_ROLE_TYPE oldRole, CLIENT_ROLE_TYPE newRole) { }
        public virtual void OnUserJoined(RtcConnection connection, uint remoteUid, int elapsed) { }
        public virtual void OnUserOffline(RtcConnection connection, uint remoteUid, USER_OFFLINE_REASON_TYPE reason) { }
        public virtual void OnAudioRoutingChanged(int routing) { }
        public virtual void OnConnectionStateChanged(RtcConnection connection, CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason) { }
        public virtual void OnRemoteVideoStats(RtcConnection connection, RemoteVideoStats stats) { }
        public virtual void OnRemoteAudioStats(RtcConnection connection, RemoteAudioStats stats) { }
        public virtual void OnRemoteVideoStateChanged(RtcConnection connection, uint remoteUid, REMOTE_VIDEO_STATE state, REMOTE_VIDEO_STATE_REASON reason, int elapsed) { }
        public virtual void OnUserEnableLocalVideo(RtcConnection connection, uint remoteUid, bool enabled) { }
    }

    /// <summary>Base of a raw-audio observer; in process no audio frames arrive.</summary>
    public abstract class IAudioFrameObserver
    {
        public virtual bool OnRecordAudioFrame(string channelId, AudioFrame audioFrame) { return true; }
        public virtual bool OnPlaybackAudioFrame(string channelId, AudioFrame audioFrame) { return true; }
        public virtual bool OnMixedAudioFrame(string channelId, AudioFrame audioFrame) { return true; }
        public virtual bool OnEarMonitoringAudioFrame(AudioFrame audioFrame) { return true; }
        public virtual bool OnPlaybackAudioFrameBeforeMixing(string channelId, uint uid, AudioFrame audioFrame) { return true; }
    }
}
