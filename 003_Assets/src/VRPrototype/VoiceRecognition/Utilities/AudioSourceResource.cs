using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// The looping clip that an audio source plays (a remote voice's stream) as an audio resource: the play position is where
    /// the samples are written up to
    /// </summary>
    public class AudioSourceResource : AudioClipResource
    {
        private readonly AudioSource audioSource;

        public AudioSourceResource(AudioSource audioSource)
        {
            this.audioSource = audioSource;
        }

        /// <summary>
        /// The source's current clip is read on every call, so swapping the clip changes this
        /// resource's format and data.
        /// </summary>
        protected override AudioClip Clip => audioSource != null ? audioSource.clip : null;

        public override bool IsRunning()
        {
            return IsValid() && audioSource.isPlaying;
        }

        public override int GetWritePosition()
        {
            // The play position stands for the write position; zero without a clip.
            return IsValid() ? audioSource.timeSamples : 0;
        }
    }
}
