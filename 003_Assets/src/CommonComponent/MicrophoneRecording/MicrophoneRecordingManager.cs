using UnityEngine;

namespace CommonComponent.MicrophoneRecording
{
    /// <summary>
    /// The one microphone recording of the app, shared by its users (voice level meters, logs, speech):
    /// a looping clip that the microphone writes into. Without a microphone device nothing is recorded.
    /// </summary>
    public static class MicrophoneRecordingManager
    {
        /// <summary>
        /// null or empty selects the default device in Unity's Microphone API.
        /// </summary>
        static string microphoneName = null;
        /// <summary>
        /// 10 seconds at 16000 Hz gives a looping clip of 160000 samples per channel.
        /// </summary>
        static int lengthSec = 10;
        static int frequency = 16000;
        static AudioClip recordedClip;
        static string lastRequester = string.Empty;

        /// <summary> The device recorded from (null or empty: the default device). </summary>
        public static string MicrophoneDeviceName => microphoneName;

        /// <summary>
        /// The new length and frequency take effect only on the next StartRecording.
        /// </summary>
        public static void Setup(string micName, int recordingLengthSec, int recordingFrequency)
        {
            microphoneName = micName;
            // Both are clamped to at least 1, because Microphone.Start needs a positive length and
            // frequency.
            lengthSec = Mathf.Max(1, recordingLengthSec);
            frequency = Mathf.Max(1, recordingFrequency);
        }

        /// <summary> Records from another device; a running recording starts again on it. </summary>
        public static void SetupWithNativeMicName(string micName)
        {
            // A running recording is stopped and started again so the new device takes effect. A
            // stopped recording stays stopped.
            bool wasRecording = IsRecording();
            if (wasRecording)
            {
                StopRecording();
            }
            microphoneName = micName;
            if (wasRecording)
            {
                StartRecording(lastRequester);
            }
        }

        public static void StartRecording(string requester)
        {
            // Stored even when recording is already running, so a device switch restarts the
            // recording under the latest requester's name.
            lastRequester = requester ?? string.Empty;
            // A second request while recording does nothing. There is no count of requesters, so
            // one StopRecording ends the recording for every user.
            if (IsRecording())
            {
                return;
            }
            // With no device the clip from any earlier recording stays in recordedClip.
            if (Microphone.devices.Length == 0)
            {
                Debug.LogWarning("[MicrophoneRecordingManager::StartRecording] No microphone device. Requester: " + lastRequester);
                return;
            }
            // loop true makes the clip a ring buffer that the microphone keeps overwriting.
            // Readers therefore compare positions modulo its length.
            recordedClip = Microphone.Start(microphoneName, true, lengthSec, frequency);
        }

        public static void StopRecording()
        {
            if (IsRecording())
            {
                Microphone.End(microphoneName);
            }
        }

        public static bool IsRecording()
        {
            return Microphone.IsRecording(microphoneName);
        }

        public static AudioClip GetRecordedClip()
        {
            return recordedClip;
        }

        /// <summary> Where the microphone writes now in the (looping) clip, in samples. </summary>
        public static int GetWritingPositionInSamples()
        {
            return Microphone.GetPosition(microphoneName);
        }
    }
}
