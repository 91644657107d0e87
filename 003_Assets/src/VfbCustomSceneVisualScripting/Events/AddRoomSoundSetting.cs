using System.Collections.Generic;
using UnityEngine;
using VfbCustomSceneVisualScripting.Models;

namespace VfbCustomSceneVisualScripting.Events
{
    // The voice audio settings of the room and of its sub regions.
    public class AddRoomSoundSetting
    {
        public GameObject theGameobject;
        public AudioSource theDefaultAudio;
        /// <summary>
        /// Entries with no voice source, or with no ISubregion on subRegion, are skipped.
        /// </summary>
        public List<AudioRegionSetting> listAudioRegionSetting = new List<AudioRegionSetting>();
    }
}
