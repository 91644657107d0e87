using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Audio routing of the device: VoIP (communication) mode, speaker or earpiece, wired and bluetooth headsets.
    /// A scene singleton; the platform's own manager (if any) is reachable through CurrentNativeAudioManager.
    /// </summary>
    public class NativeAudioManager : MonoBehaviour
    {
        private static NativeAudioManager nativeAudioManager;

        /// <summary>
        /// Looks the component up in the scene on first use or after it was destroyed. Returns null
        /// when none exists.
        /// </summary>
        public static NativeAudioManager instance
        {
            get
            {
                if (!nativeAudioManager)
                {
                    nativeAudioManager = FindObjectOfType(typeof(NativeAudioManager)) as NativeAudioManager;
                }
                return nativeAudioManager;
            }
        }

        [SerializeField] private MonoBehaviour platformNativeAudioManager = null;
        /// <summary>
        /// No method here changes these; they keep their Inspector values.
        /// </summary>
        [SerializeField] private bool isHeadsetOn = false;
        [SerializeField] private bool isBluetoothHeadsetConnected = false;
        [SerializeField] private bool isBluetoothOutputDeviceConnected = false;

        private bool isVoipMode = false;
        private bool isForceVoipParameter = false;
        private bool isSpeakerOn = true;

        public MonoBehaviour CurrentNativeAudioManager
        {
            get { return platformNativeAudioManager; }
        }

        /// <summary>
        /// Editors map to the same value as the player on their OS. Any other platform gives None.
        /// </summary>
        public NativeAudioPlatform NativePlatform
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android: return NativeAudioPlatform.Android;
                    case RuntimePlatform.IPhonePlayer: return NativeAudioPlatform.IOS;
                    case RuntimePlatform.WindowsPlayer:
                    case RuntimePlatform.WindowsEditor: return NativeAudioPlatform.Windows;
                    case RuntimePlatform.OSXPlayer:
                    case RuntimePlatform.OSXEditor: return NativeAudioPlatform.Mac;
                    default: return NativeAudioPlatform.None;
                }
            }
        }

        public bool IsVoipMode()
        {
            return isVoipMode;
        }

        /// <param name="routeToDefaultDevice">Route the voice to the default output (speaker unless a headset is on).</param>
        public void StartVoipMode(bool routeToDefaultDevice)
        {
            isVoipMode = true;
            if (routeToDefaultDevice)
            {
                // The speaker is chosen only when neither a wired nor a bluetooth headset is
                // reported. With false the earlier speaker state is kept.
                isSpeakerOn = !IsHeadsetOn() && !IsBluetoothHeadsetConnected();
            }
            Debug.Log("[NativeAudioManager::StartVoipMode] speaker on: " + isSpeakerOn);
        }

        /// <param name="restoreSpeaker">Give the output back to the speaker.</param>
        public void StopVoipMode(bool restoreSpeaker)
        {
            isVoipMode = false;
            // With false, whatever speaker state was set during the call remains.
            if (restoreSpeaker)
            {
                isSpeakerOn = true;
            }
            Debug.Log("[NativeAudioManager::StopVoipMode]");
        }

        /// <summary>
        /// Keep the VoIP audio parameters even when the audio system would reset them.
        /// </summary>
        public void SetForceVoIPParameter(bool force)
        {
            isForceVoipParameter = force;
        }

        public void SetSpeakerOn(bool on)
        {
            isSpeakerOn = on;
        }

        public bool IsSpeakerOn()
        {
            return isSpeakerOn;
        }

        public bool IsHeadsetOn()
        {
            return isHeadsetOn;
        }

        public bool IsBluetoothHeadsetConnected()
        {
            return isBluetoothHeadsetConnected;
        }

        public bool IsBluetoothOutputDeviceConnected()
        {
            // A bluetooth headset counts as a bluetooth output device too.
            return isBluetoothOutputDeviceConnected || isBluetoothHeadsetConnected;
        }
    }
}
