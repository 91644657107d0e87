using UnityEngine;

namespace VRMeeting
{
    // Voice audio source setting used for the users in a spatial voice region.
    public class SpatialVoiceRegionSetting
    {
        /// <summary>
        /// An AudioSource that holds the settings for one region.
        /// </summary>
        public string regionId;
        public AudioSource voiceAudioSourceSetting;

        /// <summary>
        /// Leaves both fields null.
        /// </summary>
        public SpatialVoiceRegionSetting()
        {
        }

        public SpatialVoiceRegionSetting(string inRegionId, AudioSource inVoiceAudioSourceSetting)
        {
            regionId = inRegionId;
            voiceAudioSourceSetting = inVoiceAudioSourceSetting;
        }
    }
}
