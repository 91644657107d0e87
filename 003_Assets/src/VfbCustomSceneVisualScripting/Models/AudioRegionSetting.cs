using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // The voice audio settings used in a sub region.
    [Serializable]
    public class AudioRegionSetting
    {
        /// <summary>
        /// Each entry pairs one sub region object with the audio source holding its voice settings.
        /// </summary>
        public GameObject subRegion;
        public AudioSource voiceAudioSourceSetting;
    }
}
