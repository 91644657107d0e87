using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// Records the microphone into a looping clip; the clip is the audio resource the recognizers read from
    /// </summary>
    public class AudioRecordingManager : SceneMonoSingleton<AudioRecordingManager>, IAudioResource
    {
        /// <summary>
        /// Length of the looping clip; after this many seconds the oldest samples are overwritten.
        /// </summary>
        [SerializeField]
        private int recordingLengthSec = 10;

        [SerializeField]
        private int recordingFrequency = 16000;

        // empty: the default microphone
        [SerializeField]
        private string microphoneName = string.Empty;

        private AudioClip recordedClip;

        public string MicrophoneName
        {
            get { return microphoneName; }
            set { microphoneName = value ?? string.Empty; }
        }

        private string DeviceName
        {
            // Unity's Microphone API takes null for the default device, so an empty name maps to
            // null.
            get { return string.IsNullOrEmpty(microphoneName) ? null : microphoneName; }
        }

        public bool StartRecording()
        {
            // Already recording: the running clip is kept instead of restarting the microphone.
            if (IsRunning())
            {
                return true;
            }
            // Looping clip: writing wraps to position zero, so readers must handle the write
            // position wrapping.
            recordedClip = Microphone.Start(DeviceName, true, recordingLengthSec, recordingFrequency);
            if (recordedClip == null)
            {
                Debug.LogError("[AudioRecordingManager::StartRecording] microphone not available: " + (DeviceName ?? "default"));
                return false;
            }
            return true;
        }

        public void StopRecording()
        {
            if (Microphone.IsRecording(DeviceName))
            {
                Microphone.End(DeviceName);
            }
        }

        public AudioClip GetRecordedClip()
        {
            return recordedClip;
        }

        public bool IsValid()
        {
            return recordedClip != null;
        }

        public bool IsRunning()
        {
            return recordedClip != null && Microphone.IsRecording(DeviceName);
        }

        public int GetFrequency()
        {
            // Without a clip, the requested frequency and one channel are reported.
            return recordedClip != null ? recordedClip.frequency : recordingFrequency;
        }

        public int GetChannels()
        {
            return recordedClip != null ? recordedClip.channels : 1;
        }

        public int GetSampleLength()
        {
            return recordedClip != null ? recordedClip.samples : 0;
        }

        public float GetLengthInSecs()
        {
            return recordedClip != null ? recordedClip.length : 0f;
        }

        public int GetWritePosition()
        {
            // Asked of the microphone itself, so a value is returned even without a clip.
            return Microphone.GetPosition(DeviceName);
        }

        public bool GetData(float[] data, int position)
        {
            return recordedClip != null && recordedClip.GetData(data, position);
        }

        private void OnDestroy()
        {
            StopRecording();
        }
    }
}
