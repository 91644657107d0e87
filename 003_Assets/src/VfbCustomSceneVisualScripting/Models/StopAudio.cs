using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // Stops the audio source.
    [Serializable]
    public class StopAudio : InteractReaction
    {
        public AudioSource audioSource;

        /// <summary>
        /// Fixes interactType to StopAudio, so each serialized entry carries its own kind.
        /// </summary>
        public StopAudio() : base(InteractType.StopAudio)
        {
        }
    }
}
