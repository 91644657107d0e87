// Stand-in for Unity's UnityEngine.Video (VideoPlayer, VideoClip): values kept, nothing decoded.
using System;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }
    public enum VideoAspectRatio { NoScaling = 0, FitVertically = 1, FitHorizontally = 2, FitInside = 3, FitOutside = 4, Stretch = 5 }
    public enum VideoTimeReference { Freerun = 0, InternalTime = 1, ExternalTime = 2 }

    public sealed class VideoClip : Object
    {
        public string originalPath { get; set; } = "";
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30.0;
        public double length { get; set; }
        public uint width { get; set; }
        public uint height { get; set; }
        public ushort audioTrackCount => 0;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public delegate void TimeEventHandler(VideoPlayer source, double seconds);
        public event EventHandler prepareCompleted, loopPointReached, started, frameDropped, seekCompleted;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;
        public event TimeEventHandler clockResyncOccurred;

        bool m_Playing, m_Paused;
        double m_Time;
        float m_StartedAt;
        public VideoSource source { get; set; }
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool isLooping { get; set; }
        public bool skipOnDrop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public float targetCameraAlpha { get; set; } = 1f;
        public Renderer targetMaterialRenderer { get; set; }
        public string targetMaterialProperty { get; set; } = "_MainTex";
        public VideoAspectRatio aspectRatio { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public VideoTimeReference timeReference { get; set; }
        public bool sendFrameReadyEvents { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public bool canSetTime => true;
        public bool canSetPlaybackSpeed => true;
        public bool canStep => true;
        public bool canSetSkipOnDrop => true;
        public bool canSetTimeSource => true;
        public bool canSetDirectAudioVolume => true;
        public Texture texture => targetTexture;
        public double length => clip != null ? clip.length : 0.0;
        public ulong frameCount => clip != null ? clip.frameCount : 0;
        public float frameRate => clip != null ? (float)clip.frameRate : 0f;
        public uint width => clip != null ? clip.width : 0;
        public uint height => clip != null ? clip.height : 0;
        public long frame { get => (long)(time * frameRate); set => time = frameRate > 0 ? value / frameRate : 0.0; }
        public double time
        {
            get => m_Playing && !m_Paused ? m_Time + (Time.time - m_StartedAt) * playbackSpeed : m_Time;
            set { m_Time = value; m_StartedAt = Time.time; seekCompleted?.Invoke(this); }
        }
        public double clockTime => time;
        public double externalReferenceTime { get; set; }
        public ushort audioTrackCount => 0;
        public ushort controlledAudioTrackCount { get; set; }
        public static ushort controlledAudioTrackMaxCount => 64;

        public void Prepare() { isPrepared = true; prepareCompleted?.Invoke(this); }
        public void Play() { if (!isPrepared) Prepare(); m_Playing = true; m_Paused = false; m_StartedAt = Time.time; started?.Invoke(this); }
        public void Pause() { if (m_Playing) { m_Time = time; m_Paused = true; } }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0.0; isPrepared = false; }
        public void StepForward() { m_Time += frameRate > 0 ? 1.0 / frameRate : 0.0; }
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }
        public float GetDirectAudioVolume(ushort trackIndex) => 1f;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { }
        public bool GetDirectAudioMute(ushort trackIndex) => false;
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
        public AudioSource GetTargetAudioSource(ushort trackIndex) => null;
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public bool IsAudioTrackEnabled(ushort trackIndex) => false;
    }
}
