using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// An audio resource recorded into a looping clip (the microphone's, a remote voice's stream): its format and samples are the clip's
    /// </summary>
    public abstract class AudioClipResource : IAudioResource
    {
        protected abstract AudioClip Clip { get; }

        public abstract bool IsRunning();

        /// <summary>
        /// Position in samples that the source has written up to.
        /// </summary>
        public abstract int GetWritePosition();

        /// <summary>
        /// Every getter below returns zero values without a clip, so callers need no null checks.
        /// </summary>
        public bool IsValid()
        {
            return Clip != null;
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

        public bool GetData(float[] data, int position)
        {
            return IsValid() && Clip.GetData(data, position);
        }
    }
}
