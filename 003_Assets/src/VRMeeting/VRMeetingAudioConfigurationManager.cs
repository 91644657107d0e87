/*
 * Chooses the audio route and the voice engine's audio mode from the headset and Bluetooth state
 * reported by NativeAudioManager. UpdateAudioMode picks the Agora engine's Media mode when a
 * Bluetooth headset is connected and Communication mode otherwise. It then calls
 * UpdateNativeAudioMode to switch native VoIP mode and the loudspeaker, and restarts microphone
 * capture and the voice chat audio source. The enableVoIP flag, set through EnableVoIp, matters
 * only when no wired or Bluetooth device is present. The device-event handlers call these updates,
 * and a change in the output channel count switches Unity's speaker mode between mono and stereo
 * and raises an AudioSourceRestart event.
 */
using UnityEngine;
using VRMeeting.Events.Bluetooth;
using VRMeeting.Events.MobileNative;
using CommonComponent.MicrophoneRecording;
using VRMeeting.Events.Audio;
using VRMeeting;

namespace VRMeeting
{
    public class VRMeetingAudioConfigurationManager : CommonComponent.ManagerComponent<VRMeetingAudioConfigurationManager>
    {
        /// <summary>
        /// Starts false, so native VoIP mode stays off until EnableVoIp(true) is called while no
        /// headset or Bluetooth device is connected.
        /// </summary>
        private bool enableVoIP;

        private void Start()
        {
            return;
        }

        private void OnDestroy()
        {
        }

        private void OnApplicationQuit()
        {
        }

        private void OnApplicationPause(bool pause)
        {
        }

        /// <summary>
        /// A Bluetooth headset change can alter both the engine mode and the route, so this handler
        /// also reinitializes Unity's audio settings.
        /// </summary>
        private void OnBluetoothHeadsetActiveEvent(BluetoothHeadsetActiveEvent inEvent)
        {
            Debug.Log("[VRMeetingAudioConfigurationManager][OnBluetoothHeadsetActiveEvent] value:" + inEvent.isActive.ToString());
            UpdateAudioMode();
            RestartAudioSettings();
        }

        private void OnBluetoothOutputDeviceActiveEvent(BluetoothOutputDeviceActiveEvent inEvent)
        {
            Debug.Log("[VRMeetingAudioConfigurationManager][OnBluetoothOutputDeviceActiveEvent] value:" + inEvent.isActive.ToString());
            UpdateAudioMode();
            RestartAudioSettings();
        }

        /// <summary>
        /// A wired plug-in or removal only reroutes audio. Unlike the Bluetooth handlers, it does
        /// not reset Unity's AudioSettings.
        /// </summary>
        private void OnMobileHeadsetPlugInOutEvent(MobileHeadsetPlugInOutEvent theEvent)
        {
            Debug.Log("[VRMeetingAudioConfigurationManager][OnMobileHeadsetPlugInOutEvent] isPlugOut:" + theEvent.isPlugOut.ToString());
            UpdateAudioMode();
        }

        public void EnableVoIp(bool enable)
        {
            // Only a real change reapplies the native mode. The engine mode and the recording are
            // left as they are.
            if (enableVoIP != enable)
            {
                enableVoIP = enable;
                UpdateNativeAudioMode();
            }
        }

        public void UpdateAudioMode()
        {
            Debug.Log("[VRMeetingAudioConfigurationManager][UpdateAudioMode]");

            // Without NativeAudioManager the device state cannot be read, so nothing changes,
            // recording included.
            if (CommonComponent.NativeAudioManager.instance == null)
            {
                Debug.LogError("[VRMeetingAudioConfigurationManager][UpdateAudioMode] NativeAudioManager is null.");
                return;
            }

            // Always use the Agora media mode while a bluetooth headset is connected.
            if (CommonComponent.NativeAudioManager.instance.IsBluetoothHeadsetConnected())
            {
                Debug.Log("[VRMeetingAudioConfigurationManager][UpdateAudioMode] Set custom solution");
                // Compared first, so SetAudioMode is called only when the mode actually differs.
                if (SyncImage.AgoraEngineInstance.CurrentAudioMode != SyncImage.AgoraEngineInstance.AudioMode.Media)
                {
                    SyncImage.AgoraEngineInstance.SetAudioMode(SyncImage.AgoraEngineInstance.AudioMode.Media);
                }
            }
            else
            {
                Debug.Log("[VRMeetingAudioConfigurationManager::UpdateAudioMode] Set native solution");
                if (SyncImage.AgoraEngineInstance.CurrentAudioMode != SyncImage.AgoraEngineInstance.AudioMode.Communication)
                {
                    SyncImage.AgoraEngineInstance.SetAudioMode(SyncImage.AgoraEngineInstance.AudioMode.Communication);
                }
            }

            // Runs after the engine mode is set. The recording is then restarted so capture
            // follows the new route.
            UpdateNativeAudioMode();
            RestartAudioInput();
            RestartAudioOutput();
        }

        private void UpdateNativeAudioMode()
        {
            Debug.Log("[VRMeetingAudioConfigurationManager][UpdateNativeAudioMode]");

            if (CommonComponent.NativeAudioManager.instance == null)
            {
                Debug.LogError("[VRMeetingAudioConfigurationManager][UpdateNativeAudioMode] NativeAudioManager is null.");
                return;
            }

            // All three states are read once, so both decision chains below work from the same
            // snapshot.
            bool isBluetoothHeadsetConnected = CommonComponent.NativeAudioManager.instance.IsBluetoothHeadsetConnected();
            bool isBluetoothOutputDeviceConnected = CommonComponent.NativeAudioManager.instance.IsBluetoothOutputDeviceConnected();
            bool isHeadsetOn = CommonComponent.NativeAudioManager.instance.IsHeadsetOn();
            Debug.Log(string.Format("[VRMeetingAudioConfigurationManager][UpdateNativeAudioMode] BT headset(in/out) " +
                "connected status: {0}, isHeadsetOn: {1}, isBtOutputConnected(out): {2}", 
                isBluetoothHeadsetConnected, isHeadsetOn, isBluetoothOutputDeviceConnected));

            // VoIP mode starts only when no Bluetooth device or wired headset is present and
            // enableVoIP is true. Every other case stops it and clears the force parameter.
            if (isBluetoothHeadsetConnected || isBluetoothOutputDeviceConnected)
            {
                CommonComponent.NativeAudioManager.instance.StopVoipMode(true);
                CommonComponent.NativeAudioManager.instance.SetForceVoIPParameter(false);
            }
            else if (isHeadsetOn)
            {
                CommonComponent.NativeAudioManager.instance.StopVoipMode(true);
                CommonComponent.NativeAudioManager.instance.SetForceVoIPParameter(false);
            }
            else if (enableVoIP == true)
            {
                Debug.Log("[VRMeetingAudioConfigurationManager][UpdateNativeAudioMode] Start voip mode.");
                CommonComponent.NativeAudioManager.instance.StartVoipMode(true);
                CommonComponent.NativeAudioManager.instance.SetForceVoIPParameter(true);
            }
            else
            {
                Debug.Log("[VRMeetingAudioConfigurationManager][UpdateNativeAudioMode] Do not start voip mode.");
                CommonComponent.NativeAudioManager.instance.StopVoipMode(true);
                CommonComponent.NativeAudioManager.instance.SetForceVoIPParameter(false);
            }

            // The speaker follows the same priority. Any Bluetooth or wired device turns it off,
            // and only the device-free case plays through the loudspeaker, whatever enableVoIP is.
            if (isBluetoothHeadsetConnected || isBluetoothOutputDeviceConnected)
            {
                CommonComponent.NativeAudioManager.instance.SetSpeakerOn(false);
            }
            else if (isHeadsetOn)
            {
                CommonComponent.NativeAudioManager.instance.SetSpeakerOn(false);
            }
            else
            {
                CommonComponent.NativeAudioManager.instance.SetSpeakerOn(true);
            }
        }

        private void RestartAudioInput()
        {
            Debug.Log("[VRMeetingAudioConfigurationManager][RestartAudioInput] Restart MicrophoneRecordingManager.");
            // Stopping first means StartRecording always begins from a stopped state.
            if (MicrophoneRecordingManager.IsRecording())
            {
                MicrophoneRecordingManager.StopRecording();
            }
            MicrophoneRecordingManager.StartRecording("AudioConfigurationManager");

            Debug.Log("[VRMeetingAudioConfigurationManager][RestartAudioInput] Restart voice chat audio source.");
            // Follows the microphone restart. VRMeetingVoiceChatManager.instance is used without a
            // null check, so it must exist.
            VRMeetingVoiceChatManager.instance.RestartAudioSource();
        }

        private void RestartAudioOutput()
        {
        }

        private void RestartAudioSettings()
        {
            // Resets with the unchanged current configuration. This reinitializes Unity's audio
            // with the same speaker mode, DSP buffer size and sample rate.
            AudioConfiguration theConfig = AudioSettings.GetConfiguration();
            Debug.Log(string.Format("[VRMeetingAudioConfigurationManager][RestartAudioOutput] Reset AudioSettings to " +
                "restart audio output. Current speakerMode: {0}, dspBufferSize: {1}, sampleRate: {2}",
                theConfig.speakerMode, theConfig.dspBufferSize, theConfig.sampleRate));
            AudioSettings.Reset(theConfig);
        }

        private void OnAudioOutputDeviceChannelChanged(AudioOutputDeviceChannelChanged theEvent)
        {
            Debug.Log(string.Format("[VRMeetingAudioConfigurationManager][OnAudioOutputDeviceChannelChanged] Channel count: {0}",
                theEvent.outputChannelCount));
            RestartAudioSettingsByChannelCount(theEvent.outputChannelCount);
        }

        private void RestartAudioSettingsByChannelCount(int outputChannelCount)
        {
            // Zero or negative counts are rejected before the configuration is touched.
            if (outputChannelCount <= 0)
            {
                Debug.LogError(string.Format("[VRMeetingAudioConfigurationManager][RestartAudioSettingsByChannelCount] Invalid channel count {0}.", outputChannelCount));
                return;
            }

            bool speakerModeChanged = false;
            AudioConfiguration theConfig = AudioSettings.GetConfiguration();
            // One channel maps to Mono and any count above one maps to Stereo; for example, 6
            // channels still gives Stereo. A count that already matches the current mode leaves
            // speakerModeChanged false and skips the reset.
            if (outputChannelCount == 1 && theConfig.speakerMode != AudioSpeakerMode.Mono)
            {
                theConfig.speakerMode = AudioSpeakerMode.Mono;
                speakerModeChanged = true;
            }
            else if (outputChannelCount > 1 && theConfig.speakerMode != AudioSpeakerMode.Stereo)
            {
                theConfig.speakerMode = AudioSpeakerMode.Stereo;
                speakerModeChanged = true;
            }

            if (speakerModeChanged)
            {
                // Reset reinitializes Unity's audio. The AudioSourceRestart event that follows
                // tells listeners the new channel count so they can restart their sources.
                AudioSettings.Reset(theConfig);
                Debug.Log(string.Format("[VRMeetingAudioConfigurationManager][OnAudioOutputDeviceChannelChanged] Speaker mode changed. Restart all audio source."));
                CommonComponent.EventBus.TriggerEvent(new AudioSourceRestart(outputChannelCount));
            }
            else
            {
                Debug.Log(string.Format("[VRMeetingAudioConfigurationManager][OnAudioOutputDeviceChannelChanged] Speaker mode not changed."));
            }
        }
    }
}
