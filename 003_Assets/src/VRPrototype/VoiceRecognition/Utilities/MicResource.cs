using CommonComponent.MicrophoneRecording;
using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// The app's shared microphone recording (MicrophoneRecordingManager) as an audio resource; creating it starts the recording.
    /// </summary>
    public class MicResource : AudioClipResource
    {
        private readonly string requester;

        public MicResource(string requester)
        {
            this.requester = requester;
            // Constructing starts the shared recording under the requester name; nothing in this
            // class stops it.
            MicrophoneRecordingManager.StartRecording(requester);
        }

        public string Requester => requester;

        /// <summary>
        /// Read from the manager on every access, not cached.
        /// </summary>
        protected override AudioClip Clip => MicrophoneRecordingManager.GetRecordedClip();

        public override bool IsRunning()
        {
            return IsValid() && MicrophoneRecordingManager.IsRecording();
        }

        public override int GetWritePosition()
        {
            return MicrophoneRecordingManager.GetWritingPositionInSamples();
        }
    }
}
