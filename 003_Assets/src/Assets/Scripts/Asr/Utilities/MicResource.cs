using CommonComponent.MicrophoneRecording;
using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// The app's shared microphone recording (MicrophoneRecordingManager) as an audio resource; creating it starts the recording.
    /// </summary>
    public class MicResource : IAudioResource
    {
        private readonly string requester;

        public MicResource(string requester)
        {
            this.requester = requester;
            MicrophoneRecordingManager.StartRecording(requester);
        }

        public string Requester => requester;

        private AudioClip Clip => MicrophoneRecordingManager.GetRecordedClip();

        public bool IsValid()
        {
            return Clip != null;
        }

        public bool IsRunning()
        {
            return IsValid() && MicrophoneRecordingManager.IsRecording();
        }

        public int GetFrequency()
        {
            return IsValid() ? Clip.frequency : 0;
        }

        public int GetChannels()
        {
            return IsValid() ? Clip.channels : 0;
        }

        public int GetSampleLength()
        {
            return IsValid() ? Clip.samples : 0;
        }

        public float GetLengthInSecs()
        {
            return IsValid() ? Clip.length : 0f;
        }

        public int GetWritePosition()
        {
            return MicrophoneRecordingManager.GetWritingPositionInSamples();
        }

        public bool GetData(float[] data, int position)
        {
            return IsValid() && Clip.GetData(data, position);
        }
    }
}
