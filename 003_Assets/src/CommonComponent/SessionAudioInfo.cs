using UnityEngine;

namespace CommonComponent
{
    /// <summary> The audio of another player in the voice chat session. </summary>
    public class SessionAudioInfo
    {
        /// <summary>
        /// Readonly fixes only the reference at construction; the AudioSource itself can still
        /// change.
        /// </summary>
        public readonly AudioSource audioSource;

        public SessionAudioInfo(AudioSource audioSource)
        {
            this.audioSource = audioSource;
        }
    }
}
