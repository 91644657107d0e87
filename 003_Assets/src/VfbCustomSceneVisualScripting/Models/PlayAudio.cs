using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // Plays the audio source.
    [Serializable]
    public class PlayAudio : InteractReaction
    {
        public AudioSource audioSource;

        /// <summary>
        /// Fixes interactType to PlayAudio, so each serialized entry carries its own kind.
        /// </summary>
        public PlayAudio() : base(InteractType.PlayAudio)
        {
        }
    }
}
