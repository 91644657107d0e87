// Stand-in for Unity's audio (AudioSource, AudioClip, AudioListener, Microphone, AudioSettings, AudioMixer): values kept, no sound;
// the microphone records the voice that the host has the user speak.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public enum AudioSpeakerMode { Raw = 0, Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }
    public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }
    public enum AudioSourceCurveType { CustomRolloff = 0, SpatialBlend = 1, ReverbZoneMix = 2, Spread = 3 }
    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

    public sealed class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);
        float[] m_Data = new float[0];
        PCMReaderCallback m_Reader;
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public bool isReadyToPlay => true;
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;
        public bool preloadAudioData => true;
        public bool loadInBackground => false;
        public bool ambisonic => false;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) data[i] = m_Data.Length == 0 ? 0f : m_Data[(start + i) % m_Data.Length];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length && m_Data.Length > 0; i++) m_Data[(start + i) % m_Data.Length] = data[i];
            return true;
        }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => Create(name, lengthSamples, channels, frequency, stream, null, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) => Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels], m_Reader = pcmreadercallback };
        }
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        bool m_Playing, m_Paused;
        float m_StartTime;
        float m_Time;
        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool spatialize { get; set; }
        public bool spatializePostEffects { get; set; }
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool isVirtual => false;
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (loop || clip == null) return m_Playing;
                if (Time.time - m_StartTime >= clip.length / Math.Max(1e-3f, Math.Abs(pitch))) m_Playing = false;
                return m_Playing;
            }
        }
        public float time
        {
            get { if (!m_Playing || clip == null || clip.length <= 0f) return m_Time; float t = m_Time + (Time.time - m_StartTime) * pitch; return loop ? t % clip.length : Math.Min(t, clip.length); }
            set { m_Time = value; m_StartTime = Time.time; }
        }
        public int timeSamples { get => clip == null ? 0 : (int)(time * clip.frequency); set { if (clip != null) time = (float)value / clip.frequency; } }
        public void Play() { m_Playing = true; m_Paused = false; m_StartTime = Time.time; m_Time = 0f; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); m_StartTime += delay; }
        public void PlayScheduled(double time) => Play();
        public void SetScheduledStartTime(double time) { }
        public void SetScheduledEndTime(double time) { }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; }
        public void Pause() { if (m_Playing) { m_Time = time; m_Paused = true; } }
        public void UnPause() { if (m_Paused) { m_Paused = false; m_StartTime = Time.time; } }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
        public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
        public void SetSpatializerFloat(int index, float value) { }
        public bool GetSpatializerFloat(int index, out float value) { value = 0f; return false; }
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => new AnimationCurve();
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { }
    }

    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public static void GetOutputData(float[] samples, int channel) => Array.Clear(samples, 0, samples.Length);
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples, 0, samples.Length);
    }

    public sealed class AudioReverbZone : Behaviour { public float minDistance { get; set; } = 10f; public float maxDistance { get; set; } = 15f; }
    public sealed class AudioLowPassFilter : Behaviour { public float cutoffFrequency { get; set; } = 5000f; }
    public sealed class AudioHighPassFilter : Behaviour { public float cutoffFrequency { get; set; } = 5000f; }
    public sealed class AudioEchoFilter : Behaviour { public float delay { get; set; } = 500f; }

    // The machine's one microphone: a recording fills its clip as the time passes (its position the samples recorded, round
    // the clip when it loops) with what the microphone hears: silence, or the user's voice while the host has the user speak.
    public sealed class Microphone
    {
        const string Device = "Microphone";
        static AudioClip s_Clip;
        static bool s_Loop;
        static float s_StartTime;
        static int s_Recorded;
        static float s_VoiceUntil;

        static readonly List<string> s_Plugged = new List<string>();

        public static string[] devices => new[] { Device }.Concat(s_Plugged).ToArray();
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (!string.IsNullOrEmpty(deviceName) && Array.IndexOf(devices, deviceName) < 0) return null;
            s_Clip = AudioClip.Create(Device, lengthSec * frequency, 1, frequency, false);
            s_Loop = loop;
            s_StartTime = Time.realtimeSinceStartup;
            s_Recorded = 0;
            return s_Clip;
        }
        public static void End(string deviceName) { s_Clip = null; }
        public static bool IsRecording(string deviceName) => s_Clip != null && (s_Loop || Record() < s_Clip.samples);
        public static int GetPosition(string deviceName) => s_Clip == null ? 0 : Record() % s_Clip.samples;
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }

        /// <summary>The host's side: a second microphone of that name is plugged in (a headset's), which hears what the machine's one hears.</summary>
        public static void Plug(string deviceName) => s_Plugged.Add(deviceName);

        /// <summary>The host's side: the user speaks into the microphone for the seconds from now (a voice at speaking level).</summary>
        public static void Speak(float seconds)
        {
            Record();
            s_VoiceUntil = Time.realtimeSinceStartup + seconds;
        }

        // Records up to now: a 200 Hz voice while the user speaks, else silence; the samples recorded so far.
        static int Record()
        {
            int frequency = s_Clip.frequency;
            int now = (int)((Time.realtimeSinceStartup - s_StartTime) * frequency);
            if (!s_Loop) now = Math.Min(now, s_Clip.samples);
            if (now > s_Recorded)
            {
                var heard = new float[now - s_Recorded];
                for (int i = 0; i < heard.Length; i++)
                {
                    float t = (float)(s_Recorded + i) / frequency;
                    heard[i] = s_StartTime + t < s_VoiceUntil ? 0.3f * (float)Math.Sin(2 * Math.PI * 200 * t) : 0f;
                }
                s_Clip.SetData(heard, s_Recorded % s_Clip.samples);
                s_Recorded = now;
            }
            return s_Recorded;
        }

        internal static void ResetState() { s_Clip = null; s_VoiceUntil = 0f; s_Plugged.Clear(); }
    }

    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
        public int dspBufferSize;
        public int sampleRate;
        public int numRealVoices;
        public int numVirtualVoices;
    }

    public sealed class AudioSettings
    {
        static AudioConfiguration s_Config = new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo, dspBufferSize = 1024, sampleRate = 48000, numRealVoices = 32, numVirtualVoices = 512 };
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);
        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;
        public static AudioSpeakerMode driverCapabilities => AudioSpeakerMode.Stereo;
        public static AudioSpeakerMode speakerMode { get => s_Config.speakerMode; set => s_Config.speakerMode = value; }
        public static int outputSampleRate { get => s_Config.sampleRate; set => s_Config.sampleRate = value; }
        public static double dspTime => Time.unscaledTime;
        public static AudioConfiguration GetConfiguration() => s_Config;
        public static bool Reset(AudioConfiguration config) { s_Config = config; OnAudioConfigurationChanged?.Invoke(false); return true; }
        public static void GetDSPBufferSize(out int bufferLength, out int numBuffers) { bufferLength = s_Config.dspBufferSize; numBuffers = 4; }
        public static string GetSpatializerPluginName() => "";
        public static void SetSpatializerPluginName(string pluginName) { }
    }
}

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    public class AudioMixer : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> m_Params = new System.Collections.Generic.Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }
        public bool SetFloat(string name, float value) { m_Params[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Params.TryGetValue(name, out value);
        public bool ClearFloat(string name) => m_Params.Remove(name);
        readonly System.Collections.Generic.List<AudioMixerGroup> m_Groups = new System.Collections.Generic.List<AudioMixerGroup>();
        public AudioMixer() { }
        /// <summary>A mixer asset with its groups, each given by its path from the master group ("Master/Sound2D"; host, not a Unity API).</summary>
        public AudioMixer(string name, params string[] groupPaths)
        {
            this.name = name;
            foreach (var path in groupPaths) m_Groups.Add(new AudioMixerGroup { name = path.Substring(path.LastIndexOf('/') + 1), audioMixer = this, path = path });
        }
        /// <summary>The groups whose path contains subPath, in the mixer's order.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => m_Groups.FindAll(g => g.path.Contains(subPath ?? "")).ToArray();
        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name, audioMixer = this };
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
    }
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
        internal string path = "";
    }
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }
        public void TransitionTo(float timeToReach) { }
    }
}
