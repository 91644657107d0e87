// Stand-in for RenderHeads AVPro Video (RenderHeads.Media.AVProVideo): the player keeps its state and raises its events; nothing is decoded.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType { AbsolutePathOrURL, RelativeToProjectFolder, RelativeToStreamingAssetsFolder, RelativeToDataFolder, RelativeToPersistentDataFolder }
    public enum ErrorCode { None = 0, LoadFailed = 100, DecodeFailed = 200 }
    public enum StereoPacking { None, TopBottom, LeftRight, CustomUV, TwoTextures }
    public enum StereoEye { Both, Left, Right }

    [Serializable]
    public class MediaPath
    {
        public MediaPathType PathType;
        public string Path;

        public MediaPath() { }
        public MediaPath(string path, MediaPathType pathType) { Path = path; PathType = pathType; }

        /// <summary>The full path or URL the type stands for.</summary>
        public string GetResolvedFullPath()
        {
            switch (PathType)
            {
                case MediaPathType.RelativeToStreamingAssetsFolder: return System.IO.Path.Combine(Application.streamingAssetsPath, Path ?? "");
                case MediaPathType.RelativeToDataFolder: return System.IO.Path.Combine(Application.dataPath, Path ?? "");
                case MediaPathType.RelativeToPersistentDataFolder: return System.IO.Path.Combine(Application.persistentDataPath, Path ?? "");
                default: return Path;
            }
        }
    }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            MetaDataReady, ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Closing, Error, SubtitleChange,
            Stalled, Unstalled, ResolutionChanged, StartedSeeking, FinishedSeeking, StartedBuffering, FinishedBuffering,
            PropertiesChanged, PlaylistItemChanged, PlaylistFinished, TextTracksChanged
        }
    }

    public struct TimeRange
    {
        public double StartTime;
        public double Duration;
        public TimeRange(double startTime, double duration) { StartTime = startTime; Duration = duration; }
        public double EndTime => StartTime + Duration;
    }

    public class TimeRanges
    {
        private readonly TimeRange[] ranges;
        public TimeRanges(params TimeRange[] ranges) { this.ranges = ranges ?? new TimeRange[0]; }
        public int Count => ranges.Length;
        public TimeRange this[int index] => ranges[index];
        public double MinTime => ranges.Length == 0 ? 0 : ranges[0].StartTime;
        public double MaxTime => ranges.Length == 0 ? 0 : ranges[ranges.Length - 1].EndTime;
        public double Duration => MaxTime - MinTime;
    }

    public interface IMediaControl
    {
        bool CanPlay();
        bool IsPlaying();
        bool IsPaused();
        bool IsSeeking();
        bool IsFinished();
        bool IsBuffering();
        bool IsLooping();
        bool IsMuted();
        void Play();
        void Pause();
        void Stop();
        void CloseMedia();
        void Seek(double time);
        void SeekFast(double time);
        double GetCurrentTime();
        void SetLooping(bool looping);
        void MuteAudio(bool mute);
        void SetVolume(float volume);
        float GetVolume();
        void SetPlaybackRate(float rate);
        float GetPlaybackRate();
        TimeRanges GetBufferedTimes();
    }

    public interface IMediaInfo
    {
        double GetDuration();
        int GetVideoWidth();
        int GetVideoHeight();
        bool HasVideo();
        bool HasAudio();
    }

    public interface ITextureProducer
    {
        Texture GetTexture(int index = 0);
        int GetTextureCount();
    }

    public class PlatformOptions
    {
        public bool useTextureMips;
    }

    public class OptionsWindows : PlatformOptions
    {
        public bool useStereoDetection = true;
        public bool useHapNotchLC = true;
    }

    public class OptionsAndroid : PlatformOptions
    {
        public int minBufferMs = 50000;
        public int maxBufferMs = 50000;
        public int bufferForPlaybackMs = 2500;
        public int bufferForPlaybackAfterRebufferMs = 5000;
    }

    /// <summary>
    /// Opens a local file or URL and plays it as a clock: the media reports no picture and an unknown (zero)
    /// duration, its time advances while playing, and the usual events come on the following frame.
    /// </summary>
    public class MediaPlayer : MonoBehaviour, IMediaControl, IMediaInfo, ITextureProducer
    {
        public MediaPath MediaPath = new MediaPath();
        public bool AutoOpen = true;
        public bool AutoStart = true;
        public bool Loop;
        public float AudioVolume = 1f;
        public bool AudioMuted;
        public float PlaybackRate = 1f;
        public int TextureAnisoLevel;
        public FilterMode TextureFilterMode = FilterMode.Bilinear;
        public TextureWrapMode TextureWrapMode = TextureWrapMode.Clamp;
        public OptionsWindows PlatformOptionsWindows = new OptionsWindows();
        public OptionsAndroid PlatformOptionsAndroid = new OptionsAndroid();

        private readonly MediaPlayerEvent events = new MediaPlayerEvent();
        private bool playing;
        private bool paused;
        private bool finished;
        private double currentTime;
        private int openVersion;

        public MediaPlayerEvent Events => events;
        public bool MediaOpened { get; private set; }
        public IMediaControl Control => this;
        public IMediaInfo Info => this;
        public ITextureProducer TextureProducer => this;

        public bool OpenMedia(MediaPathType pathType, string path, bool autoPlay = true)
        {
            return OpenMedia(new MediaPath(path, pathType), autoPlay);
        }

        public bool OpenMedia(MediaPath path, bool autoPlay = true)
        {
            MediaPath = path ?? new MediaPath();
            return OpenMedia(autoPlay);
        }

        public bool OpenMedia(bool autoPlay = true)
        {
            CloseMedia();
            string full = MediaPath.GetResolvedFullPath();
            int version = ++openVersion;
            bool ok = !string.IsNullOrEmpty(full) && (File.Exists(full) || full.StartsWith("http://") || full.StartsWith("https://") || full.StartsWith("rtsp://"));
            MediaOpened = ok;
            Post(() =>
            {
                if (version != openVersion) return;
                if (!ok)
                {
                    events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                    return;
                }
                events.Invoke(this, MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None);
                events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
                if (autoPlay) Play();
                events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
            });
            return ok;
        }

        private void Post(Action a)
        {
            StartCoroutine(NextFrame(a));
        }

        private System.Collections.IEnumerator NextFrame(Action a)
        {
            yield return null;
            a();
        }

        private void Update()
        {
            if (playing && !paused && MediaOpened) currentTime += Time.deltaTime * PlaybackRate;
        }

        public void CloseMedia()
        {
            if (MediaOpened) events.Invoke(this, MediaPlayerEvent.EventType.Closing, ErrorCode.None);
            openVersion++;
            MediaOpened = false;
            playing = false;
            paused = false;
            finished = false;
            currentTime = 0;
        }

        public void Play()
        {
            if (!MediaOpened) return;
            bool wasPlaying = playing && !paused;
            playing = true;
            paused = false;
            finished = false;
            if (!wasPlaying) events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
        }

        public void Pause() { if (playing) paused = true; }
        public void Stop() { playing = false; paused = false; }
        public void Rewind(bool pause) { currentTime = 0; if (pause) Pause(); }

        public bool CanPlay() { return MediaOpened; }
        public bool IsPlaying() { return playing && !paused; }
        public bool IsPaused() { return paused; }
        public bool IsSeeking() { return false; }
        public bool IsFinished() { return finished; }
        public bool IsBuffering() { return false; }
        public bool IsLooping() { return Loop; }
        public bool IsMuted() { return AudioMuted; }

        public void Seek(double time)
        {
            if (!MediaOpened) return;
            currentTime = Math.Max(0, time);
            finished = false;
        }

        public void SeekFast(double time) { Seek(time); }
        public double GetCurrentTime() { return currentTime; }
        public void SetLooping(bool looping) { Loop = looping; }
        public void MuteAudio(bool mute) { AudioMuted = mute; }
        public void SetVolume(float volume) { AudioVolume = Mathf.Clamp01(volume); }
        public float GetVolume() { return AudioVolume; }
        public void SetPlaybackRate(float rate) { PlaybackRate = rate; }
        public float GetPlaybackRate() { return PlaybackRate; }
        public TimeRanges GetBufferedTimes() { return MediaOpened ? new TimeRanges(new TimeRange(0, currentTime)) : new TimeRanges(); }

        public double GetDuration() { return 0; }
        public int GetVideoWidth() { return 0; }
        public int GetVideoHeight() { return 0; }
        public bool HasVideo() { return false; }
        public bool HasAudio() { return false; }

        public Texture GetTexture(int index = 0) { return null; }
        public int GetTextureCount() { return 0; }

        private void OnDestroy() { CloseMedia(); }
    }

    /// <summary>Shows the player's texture on a mesh renderer (no picture here); the settings are kept.</summary>
    public class ApplyToMesh : MonoBehaviour
    {
        public MediaPlayer Player;
        public Renderer MeshRenderer;
        public Texture DefaultTexture;
        public string TexturePropertyName = "_MainTex";
    }

    public class ApplyToMaterial : MonoBehaviour
    {
        public MediaPlayer Player;
        public Material Material;
        public string TexturePropertyName = "_MainTex";
        public Texture DefaultTexture;
    }

    public class UpdateMultiPassStereo : MonoBehaviour
    {
        public Camera Camera;
    }

    public static class VideoRender
    {
        public const string Keyword_StereoTopBottom = "STEREO_TOP_BOTTOM";
        public const string Keyword_StereoLeftRight = "STEREO_LEFT_RIGHT";
        public const string Keyword_StereoCustomUV = "STEREO_CUSTOM_UV";
        public const string Keyword_StereoTwoTextures = "STEREO_TWO_TEXTURES";
        public const string Keyword_ForceEyeLeft = "FORCEEYE_LEFT";
        public const string Keyword_ForceEyeRight = "FORCEEYE_RIGHT";

        /// <summary>Sets the material's stereo keywords for the packing.</summary>
        public static void SetupStereoMaterial(Material material, StereoPacking packing)
        {
            if (material == null) return;
            material.DisableKeyword(Keyword_StereoTopBottom);
            material.DisableKeyword(Keyword_StereoLeftRight);
            material.DisableKeyword(Keyword_StereoCustomUV);
            material.DisableKeyword(Keyword_StereoTwoTextures);
            switch (packing)
            {
                case StereoPacking.TopBottom: material.EnableKeyword(Keyword_StereoTopBottom); break;
                case StereoPacking.LeftRight: material.EnableKeyword(Keyword_StereoLeftRight); break;
                case StereoPacking.CustomUV: material.EnableKeyword(Keyword_StereoCustomUV); break;
                case StereoPacking.TwoTextures: material.EnableKeyword(Keyword_StereoTwoTextures); break;
            }
        }

        public static void SetupStereoEyeModeMaterial(Material material, StereoEye mode)
        {
            if (material == null) return;
            material.DisableKeyword(Keyword_ForceEyeLeft);
            material.DisableKeyword(Keyword_ForceEyeRight);
            if (mode == StereoEye.Left) material.EnableKeyword(Keyword_ForceEyeLeft);
            else if (mode == StereoEye.Right) material.EnableKeyword(Keyword_ForceEyeRight);
        }
    }
}
