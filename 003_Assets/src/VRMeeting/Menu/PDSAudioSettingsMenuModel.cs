/*
 * Holds audio settings for the settings menu in two groups. Speaker, microphone, streaming audio
 * and speaking voice volumes live only in this instance's fields; they start at 0 and are not
 * saved by this class. Environment sound volume, environment mute and noise cancelling read and
 * write through PDSSettingsUtils, so every instance sees the same values.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.SavedData;

namespace VRMeeting.Menu
{
    public class PDSAudioSettingsMenuModel
    {
        /// <summary>
        /// No range is enforced on these volumes; any int the setter receives is stored as is.
        /// </summary>
        private int speakerVolume;
        private int microphoneVolume;
        private int streamingAudioVolume;
        private int speakingVoiceVolume;

        public int SpeakerVolume
        {
            get
            {
                return speakerVolume;
            }
            set
            {
                speakerVolume = value;
            }
        }

        public int MicrophoneVolume
        {
            get
            {
                return microphoneVolume;
            }
            set
            {
                microphoneVolume = value;
            }
        }

        public int EnvironmentSoundVolume
        {
            get
            {
                return PDSSettingsUtils.GetEnvironmentSoundVolume();
            }
            set
            {
                // Every assignment calls the save helper with true as its second argument, even
                // when the value is unchanged.
                PDSSettingsUtils.SaveEnvironmentSoundVolume(value, true);
            }
        }

        public bool EnvironmentSoundMute
        {
            get
            {
                return PDSSettingsUtils.GetEnvironmentSoundMute();
            }
            set
            {
                PDSSettingsUtils.SaveEnvironmentSoundMute(value, true);
            }
        }

        public int StreamingAudioVolume
        {
            get
            {
                return streamingAudioVolume;
            }
            set
            {
                streamingAudioVolume = value;
            }
        }

        public int SpeakingVoiceVolume
        {
            get
            {
                return speakingVoiceVolume;
            }
            set
            {
                speakingVoiceVolume = value;
            }
        }

        public bool NoiseCancelling
        {
            get
            {
                return PDSSettingsUtils.GetNoiseCancelling();
            }
            set
            {
                // Uses SetNoiseCancelling rather than a Save method, but is called with the same
                // true flag.
                PDSSettingsUtils.SetNoiseCancelling(value, true);
            }
        }

        public PDSAudioSettingsMenuModel()
        {
        }

        ~PDSAudioSettingsMenuModel()
        {
        }
    }
}
