using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Android audio routing of the headset (audio mode, speaker, communication device).
    /// Mode and speaker changes are taken only while the switch logic is active, so nothing else flips them by accident.
    /// </summary>
    public class FocusNativeAudioManager : MonoBehaviour
    {
        // Values of Android's AudioManager modes.
        public enum AudioMode
        {
            ModeNormal = 0,
            ModeRingtone = 1,
            ModeInCall = 2,
            ModeInCommunication = 3,
        }

        // Values of Android's AudioDeviceInfo types.
        public const int AUDIO_DEVICE_NONE = 0;
        public const int AUDIO_DEVICE_BUILTIN_EARPIECE = 1;
        public const int AUDIO_DEVICE_BUILTIN_SPEAKER = 2;
        public const int AUDIO_DEVICE_WIRED_HEADSET = 3;
        public const int AUDIO_DEVICE_BLUETOOTH_SCO = 7;

        /// <summary>
        /// Starts in normal mode with the speaker on. Both change only through the setters, and
        /// only while the switch logic is active.
        /// </summary>
        private AudioMode currentMode = AudioMode.ModeNormal;
        private bool isSpeakerOn = true;
        private bool isSwitchAudioModeLogicActive = false;

        public AudioMode GetMode()
        {
            return currentMode;
        }

        /// <summary>
        /// While the switch logic is inactive, the mode is logged and dropped, not stored for
        /// later.
        /// </summary>
        public void SetMode(AudioMode mode)
        {
            if (!isSwitchAudioModeLogicActive)
            {
                Debug.Log("[FocusNativeAudioManager::SetMode] Switch logic not active, ignore mode:" + mode);
                return;
            }
            currentMode = mode;
        }

        public bool IsSpeakerOn()
        {
            return isSpeakerOn;
        }

        public void SetSpeakerOn(bool on)
        {
            if (!isSwitchAudioModeLogicActive)
            {
                Debug.Log("[FocusNativeAudioManager::SetSpeakerOn] Switch logic not active, ignore.");
                return;
            }
            isSpeakerOn = on;
        }

        /// <summary>
        /// Turning the logic off keeps the current mode and speaker state.
        /// </summary>
        public void SetSwitchAudioModeLogicActive(bool active)
        {
            isSwitchAudioModeLogicActive = active;
        }

        // The device that carries the communication audio: bluetooth SCO, wired headset, speaker or earpiece.
        public int GetCommunicationDevice()
        {
            // Order sets priority: bluetooth beats a wired headset, which beats the speaker flag.
            // With no NativeAudioManager only the speaker flag counts, e.g. speaker off gives 1,
            // the earpiece.
            NativeAudioManager nativeAudio = NativeAudioManager.instance;
            if (nativeAudio != null)
            {
                if (nativeAudio.IsBluetoothHeadsetConnected())
                {
                    return AUDIO_DEVICE_BLUETOOTH_SCO;
                }
                if (nativeAudio.IsHeadsetOn())
                {
                    return AUDIO_DEVICE_WIRED_HEADSET;
                }
            }
            return isSpeakerOn ? AUDIO_DEVICE_BUILTIN_SPEAKER : AUDIO_DEVICE_BUILTIN_EARPIECE;
        }
    }
}
