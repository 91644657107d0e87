using Photon.Voice;
using UnityEngine;

namespace CommonComponent.MicrophoneRecording
{
    /// <summary>
    /// Voice input that reads the app's shared microphone recording (MicrophoneRecordingManager) frame by frame,
    /// so that the voice chat and the other users of the microphone record one device together.
    /// </summary>
    public class BraribexMicWrapper : IAudioReader<float>
    {
        /// <summary>
        /// Name passed to MicrophoneRecordingManager.StartRecording. The manager keeps it as the
        /// last requester and logs it when no microphone device exists.
        /// </summary>
        private const string REQUESTER = "BraribexMicWrapper";
        private const int DefaultSamplingRate = 16000;

        private readonly AudioClip clip;
        private int readPosition;

        public int SamplingRate { get; private set; }
        public int Channels { get; private set; }
        public string Error { get; private set; }

        public BraribexMicWrapper(string microphone)
        {
            // The device is switched only when a different non-empty name is given. A null or
            // empty name keeps whatever device the shared recording already uses and does not
            // restart it.
            if (!string.IsNullOrEmpty(microphone) && microphone != MicrophoneRecordingManager.MicrophoneDeviceName)
            {
                MicrophoneRecordingManager.SetupWithNativeMicName(microphone);
            }
            MicrophoneRecordingManager.StartRecording(REQUESTER);
            clip = MicrophoneRecordingManager.GetRecordedClip();
            // With no clip the reader still reports 16000 Hz mono so callers get usable format
            // values, and Read then always returns false.
            if (clip == null)
            {
                Error = "[BraribexMicWrapper] No microphone recording.";
                SamplingRate = DefaultSamplingRate;
                Channels = 1;
                return;
            }
            SamplingRate = clip.frequency;
            Channels = clip.channels;
            // Reading starts where the microphone is writing now, so audio recorded before this
            // reader existed is skipped.
            readPosition = MicrophoneRecordingManager.GetWritingPositionInSamples();
        }

        /// <summary> Fills the buffer with the next recorded samples; false while not enough have been recorded. </summary>
        public bool Read(float[] buffer)
        {
            // Also false once the shared recording has stopped, including when another user of
            // MicrophoneRecordingManager stopped it.
            if (clip == null || buffer == null || buffer.Length == 0 || !MicrophoneRecordingManager.IsRecording())
            {
                return false;
            }
            int channels = Mathf.Max(1, Channels);
            // Positions in the clip count frames, not values: a 640-value buffer with 2 channels
            // is 320 frames.
            int frameSamples = buffer.Length / channels;
            int writePosition = MicrophoneRecordingManager.GetWritingPositionInSamples();
            int available = writePosition - readPosition;
            // The clip loops, so a write position behind the read position means the writer has
            // wrapped. At the default 160000-sample clip, read 159000 and write 1000 give 1000 -
            // 159000 + 160000 = 2000 frames available.
            if (available < 0)
            {
                available += clip.samples;
            }
            // Waits for a full buffer instead of returning a partial one.
            if (available < frameSamples)
            {
                return false;
            }
            if (!clip.GetData(buffer, readPosition))
            {
                return false;
            }
            // Moves by frames and wraps at the clip end, so the next read continues where this one
            // stopped.
            readPosition = (readPosition + frameSamples) % clip.samples;
            return true;
        }

        public void Dispose()
        {
        }
    }
}
