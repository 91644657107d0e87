using System;
using CommonComponent.MicrophoneRecording;
using UnityEngine;

namespace CommonComponent.Vad
{
    /// <summary>
    /// Voice activity detection on the microphone recording: the local player speaks while the level of the
    /// latest recorded samples is above a threshold. Needs a microphone.
    /// </summary>
    public class VadUtil
    {
        /// <summary>
        /// Name passed to the recording manager as the one asking to record.
        /// </summary>
        const string Requester = "VadUtil";

        readonly float threshold;
        readonly int windowSamples;
        bool isRunning;
        bool wasSpeaking;
        Action<bool> detectedCallback;

        /// <summary>
        /// threshold is an RMS level on samples in -1..1. windowSamples is the span measured; 512
        /// samples at 16000 Hz cover 32 ms.
        /// </summary>
        public VadUtil(float threshold = 0.02f, int windowSamples = 512)
        {
            this.threshold = threshold;
            this.windowSamples = windowSamples;
        }

        /// <summary>
        /// A microphone device must be present for detection to run.
        /// </summary>
        public bool IsSupportVadFeature => Microphone.devices.Length > 0;

        public void StartListeningToDetectedEvent(Action<bool> callback)
        {
            // A callback added twice is called twice. Each StopListening removes one copy.
            detectedCallback += callback;
        }

        public void StopListeningToDetectedEvent(Action<bool> callback)
        {
            detectedCallback -= callback;
        }

        public void StartVAD()
        {
            // Without a microphone nothing starts, and IsSpeaking then always returns false.
            if (!IsSupportVadFeature)
            {
                return;
            }
            MicrophoneRecordingManager.StartRecording(Requester);
            isRunning = true;
        }

        public void StopVAD()
        {
            // The recording is stopped only when this instance started it.
            if (isRunning)
            {
                MicrophoneRecordingManager.StopRecording();
            }
            isRunning = false;
            // If speech was detected, listeners get a final false, so none keeps a speaking state
            // after stop.
            if (wasSpeaking)
            {
                wasSpeaking = false;
                detectedCallback?.Invoke(false);
            }
        }

        /// <summary> Whether the local player speaks now; reports a change to the listeners. </summary>
        public bool IsSpeaking()
        {
            // The level is measured only when this is polled. Listeners hear only changes, not
            // every poll.
            bool speaking = isRunning && MeasureLevel() > threshold;
            if (speaking != wasSpeaking)
            {
                wasSpeaking = speaking;
                detectedCallback?.Invoke(speaking);
            }
            return speaking;
        }

        // Root mean square of the latest recorded samples.
        float MeasureLevel()
        {
            // The level is taken over the windowSamples samples just before the write position.
            AudioClip clip = MicrophoneRecordingManager.GetRecordedClip();
            // A negative start means fewer than windowSamples samples have been written. The level
            // then counts as silence.
            int position = MicrophoneRecordingManager.GetWritingPositionInSamples() - windowSamples;
            if (clip == null || position < 0)
            {
                return 0.0f;
            }
            float[] samples = new float[windowSamples];
            // A failed read also counts as silence.
            if (!clip.GetData(samples, position))
            {
                return 0.0f;
            }
            float sum = 0.0f;
            foreach (float sample in samples)
            {
                sum += sample * sample;
            }
            // RMS example: a constant sample of 0.1 gives 0.1.
            return Mathf.Sqrt(sum / windowSamples);
        }
    }
}
