/*
 * Runs the Audio page of the settings menu: environment sound mute and volume, a record-and-play
 * voice quality test, microphone selection, automatic gain control and noise cancelling. OnEnable
 * resets per-visit flags, subscribes to language and audio configuration changes, syncs the view
 * and slider from the model and the voice chat manager, and builds the microphone list. OnDisable
 * unsubscribes, aborts any running test, and sends a settings-changed telemetry event only if
 * isSettingsChanged was set during the visit. isRecording and leaveQualityTest coordinate the test
 * with the completion callback handed to the log manager. micList is shared by index between the
 * dropdown options and the selection handler.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.Log;
using VRMeeting.Events.PDS;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Telemetry;
using CommonComponent;
using Photon.Voice;
using Photon.Voice.Unity;
using VRMeeting.SyncUiObj;

namespace VRMeeting.Menu
{
    public class PDSAudioSettingsMenuController : MenuController
    {
        [SerializeField] private UnityEngine.UI.Slider environmentSoundVolumeSlider;
        
        #region Private Variables
        private PDSAudioSettingsMenuView audioSettingsMenuView;
        private PDSAudioSettingsMenuModel audioSettingsMenuModel;
        /// <summary>
        /// True from the moment a test recording starts until the button stops it,
        /// LeaveTestingVoiceQuality aborts it, or the completion callback ends it.
        /// </summary>
        private bool isRecording;
        /// <summary>
        /// Set by LeaveTestingVoiceQuality and cleared only in OnEnable. While it is true,
        /// OnRecordingVoiceCompletely does nothing, so a recording that finishes after the page is
        /// left does not switch the view to playback.
        /// </summary>
        private bool leaveQualityTest;
        /// <summary>
        /// Optional; every use checks it for null first.
        /// </summary>
        public PDSUGUIDropDownHelper microphoneListDropDown = null;
        /// <summary>
        /// Holds device names in the same order as the dropdown options, so a dropdown index
        /// selects micList[index].
        /// </summary>
        private List<string> micList = new List<string>();
        /// <summary>
        /// Reset in OnEnable and checked in OnDisable, so telemetry reports at most one Audio
        /// change per visit to the page.
        /// </summary>
        private bool isSettingsChanged = false;
        #endregion

        #region Properties
        /// <summary>
        /// Falls back to Unknown when no voice chat manager exists. The dropdown code then uses
        /// Unity's microphone list and applies the Custom type.
        /// </summary>
        private IVoiceChat.MicrophoneType currentMicType
        {
            get
            {
                if (VRMeetingVoiceChatManager.instance == null)
                    return IVoiceChat.MicrophoneType.Unknown;

                return VRMeetingVoiceChatManager.instance.GetMicrophoneType();
            }
        } 
        #endregion

        #region Monobehaviour APIs

        protected override void Awake()
        {
            base.Awake();
            //===This function should depend on OnEnable, but we need settings strings to be initialized before Start().===
            audioSettingsMenuView.EnableDeviceGeneralSettings();
            audioSettingsMenuView.EnableDeviceSpecificSettings(VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice);
        }

        protected void OnDestroy()
        {
        }

        public override void Open(System.Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
        }
        public override void Close(System.Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback);
        }
        #endregion

        #region Interface Inherited from MenuController
        protected override void SetMenuView(MenuView view)
        {
            audioSettingsMenuView = view as PDSAudioSettingsMenuView;
        }

        protected override void CreateMenuModel()
        {
            audioSettingsMenuModel = new PDSAudioSettingsMenuModel();
        }
        #endregion

        #region Delegate API for Unity
        protected virtual void OnEnable()
        {
            // Cleared together with leaveQualityTest below, so each visit starts with a fresh
            // change flag and lets a test completion update the view again.
            isSettingsChanged = false;

            // Removed in OnDisable. While subscribed, audio device changes rebuild the microphone
            // list.
            AudioSettings.OnAudioConfigurationChanged += OnAudioConfigurationChangedCallback;
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
            leaveQualityTest = false;

            //===Trigger menu focus event===
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));

            audioSettingsMenuView.ChangeLanguage();
            // Always starts in the pre-test layout, because OnDisable aborted any test from the
            // previous visit.
            audioSettingsMenuView.DisplayBeforeTestingVoiceQuality();
            audioSettingsMenuView.ToggleAGC(VRMeetingVoiceChatManager.instance.IsAGCEnabled());
            audioSettingsMenuView.ToggleNoiseCancelling(audioSettingsMenuModel.NoiseCancelling);
            audioSettingsMenuView.DisplayMuteStatusButton(audioSettingsMenuModel.EnvironmentSoundMute);


            if (environmentSoundVolumeSlider != null)
            {
                // SetValueWithoutNotify keeps the slider's onValueChanged listeners from firing,
                // so showing the saved volume does not write it back or change the mute state.
                environmentSoundVolumeSlider.SetValueWithoutNotify(audioSettingsMenuModel.EnvironmentSoundVolume);
            }

            // Fill dropdown list, it will display mic names.
            UpdateMicDropDownList();

            //===Send funnel viewing page===
            EventBus.TriggerEvent<TelemetryFunnelPageEvent>(new TelemetryFunnelPageEvent(VRMeetingTelemetryDefinition.Funnel.VR_Page_Menu_Settings_Audio));
        }

        protected virtual void OnDisable()
        {
            AudioSettings.OnAudioConfigurationChanged -= OnAudioConfigurationChangedCallback;
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
            //===Trigger menu focus event===
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            // Aborts a running test so that the mic is unmuted and the partial clip deleted before
            // the page is left.
            LeaveTestingVoiceQuality();

            if(isSettingsChanged)
            {
                EventBus.TriggerEvent<TelemetrySettingsChangedEvent>(new TelemetrySettingsChangedEvent("Audio"));
            }
        }
        #endregion

        #region Player Dashboard Settings Controller Callbacks
        private void OnLanguageChanged(PDSSettingsChangedEvent theEvent)
        {
            if(theEvent.settingItemId == SettingsItemId.Language)
            {
                audioSettingsMenuView.ChangeLanguage();
            }
        }
        #endregion

        #region Callback APIs
        /// <summary>
        /// Toggles the test. The first press mutes the local mic for the VoiceQualityTest reason
        /// and starts recording with OnRecordingVoiceCompletely as the callback. A second press
        /// while recording stops it and unmutes for the same reason. Either press counts as a
        /// change for telemetry and closes an open mic dropdown.
        /// </summary>
        public void OnTestVoiceQualityButtonPressed()
        {
            isSettingsChanged = true;
            if (microphoneListDropDown != null && microphoneListDropDown.IsExpanded())
            {
                microphoneListDropDown.HideDropDown();
            }

            if (isRecording)
            {
                Debug.Log("[PDSAudioSettingsMenuController][OnTestVoiceQualityButtonPressed] Stop recording voice for quality test.");
                isRecording = false;
                CommonComponent.LogManager.LogManager.instance.StopRecordingVoiceLog();
                EventBus.TriggerEvent<LocalMicUnmuteEvent>(new LocalMicUnmuteEvent(LocalMicState.UserMuteType.VoiceQualityTest));
            }
            else 
            {
                Debug.Log("[PDSAudioSettingsMenuController][OnTestVoiceQualityButtonPressed] Start recording voice for quality test.");
                isRecording = true;
                audioSettingsMenuView.DisplayDuringTestingVoiceQuality();
                // Mute and unmute use the same VoiceQualityTest reason, so every unmute in this
                // class pairs with this mute.
                EventBus.TriggerEvent<LocalMicMuteEvent>(new LocalMicMuteEvent(LocalMicState.UserMuteType.VoiceQualityTest));
                EventBus.TriggerEvent<StartRecordingVoiceLogEvent>(new StartRecordingVoiceLogEvent());
                //Recording current local input until you receive an "OnRecordingVoiceCompletely" callback.
                CommonComponent.LogManager.LogManager.instance.StartRecordingVoiceLog(OnRecordingVoiceCompletely);
            }
        }

        /// <summary>
        /// Can be called when no test is running; it then only sets leaveQualityTest. While
        /// recording, it stops the recording, deletes the clip, restores the pre-test view and
        /// unmutes the mic.
        /// </summary>
        public void LeaveTestingVoiceQuality()
        {
            // Set before stopping, so a completion callback arriving after this point is ignored.
            leaveQualityTest = true;
            if (isRecording)
            {
                Debug.Log("[PDSAudioSettingsMenuController][LeaveTestingVoiceQuality] Stop voice quality test due to leave audio setting page.");
                isRecording = false;
                CommonComponent.LogManager.LogManager.instance.StopRecordingVoiceLog();
                CommonComponent.LogManager.LogManager.instance.DeleteVoiceLogAudioClip();
                audioSettingsMenuView.DisplayBeforeTestingVoiceQuality();
                EventBus.TriggerEvent<LocalMicUnmuteEvent>(new LocalMicUnmuteEvent(LocalMicState.UserMuteType.VoiceQualityTest));
            }
        }

        /// <summary>
        /// Completion callback passed to StartRecordingVoiceLog. If the page has not been left, it
        /// ends the recording state and plays back the recorded clip, or returns to the pre-test
        /// layout when the clip is null.
        /// </summary>
        public void OnRecordingVoiceCompletely()
        {
            if (!leaveQualityTest)
            {
                isRecording = false;
                if (CommonComponent.LogManager.LogManager.instance.VoiceLogAudioClip != null)
                {
                    audioSettingsMenuView.DisplayDuringPlayingVoiceQuality(CommonComponent.LogManager.LogManager.instance.VoiceLogAudioClip);
                }
                else
                {
                    Debug.LogError("[PDSAudioSettingsMenuController][OnRecordingVoiceCompletely] The recording audio clip is null.");
                    audioSettingsMenuView.DisplayBeforeTestingVoiceQuality();
                }
            }
        }

        /// <summary>
        /// Sets the mute state to false in the view, the model and the mixer manager together so
        /// all three agree, then closes an open mic dropdown.
        /// </summary>
        public void OnEnvironmentSoundMutePressed()
        {
            Debug.Log("[PDSAudioSettingsMenuController][OnEnvironmentSoundMute] Unmute environment sound.");
            isSettingsChanged = true;
            audioSettingsMenuView.DisplayMuteStatusButton(false);
            audioSettingsMenuModel.EnvironmentSoundMute = false;
            VRMeetingAudioMixerManager.instance.SetEnvironmentSoundMuteAndSavePlayerPrefs(false);
            if (microphoneListDropDown != null && microphoneListDropDown.IsExpanded())
            {
                microphoneListDropDown.HideDropDown();
            }
        }

        /// <summary>
        /// Does the same as the handler above, but sets the mute state to true.
        /// </summary>
        public void OnEnvironmentSoundUnmutePressed()
        {
            Debug.Log("[PDSAudioSettingsMenuController][OnEnvironmentSoundUnmute] Mute environment sound.");
            isSettingsChanged = true;
            audioSettingsMenuView.DisplayMuteStatusButton(true);
            audioSettingsMenuModel.EnvironmentSoundMute = true;
            VRMeetingAudioMixerManager.instance.SetEnvironmentSoundMuteAndSavePlayerPrefs(true);
            if (microphoneListDropDown != null && microphoneListDropDown.IsExpanded())
            {
                microphoneListDropDown.HideDropDown();
            }
        }

        /// <summary>
        /// Runs on every slider move. Reaching 0 mutes the mixer and leaving 0 unmutes it, each
        /// only when the mixer's state actually differs. The volume goes to the mixer every time.
        /// For example, dragging from 40 to 0 mutes, and then dragging from 0 to 5 unmutes and sets
        /// 5. The model is updated only in OnSliderValueStopChange.
        /// </summary>
        public void OnSliderValueChanged(float value)
        {
            if (value == 0)
            {
                if (!VRMeetingAudioMixerManager.instance.IsEnvironmentSoundMute())
                {
                    audioSettingsMenuView.DisplayMuteStatusButton(true);
                    VRMeetingAudioMixerManager.instance.SetEnvironmentSoundMuteAndSavePlayerPrefs(true);
                    Debug.Log("[PDSAudioSettingsMenuController][OnSliderValueChanged] Mute environment sound due to volume is 0.");
                }
            }
            else 
            {
                if (VRMeetingAudioMixerManager.instance.IsEnvironmentSoundMute())
                {
                    audioSettingsMenuView.DisplayMuteStatusButton(false);
                    VRMeetingAudioMixerManager.instance.SetEnvironmentSoundMuteAndSavePlayerPrefs(false);
                    Debug.Log("[PDSAudioSettingsMenuController][OnSliderValueChanged] Unmute environment sound due to user changes volume.");
                }
            }

            VRMeetingAudioMixerManager.instance.SetEnvironmentSoundVolumeAndSavePlayerPrefs(value);
            if (microphoneListDropDown != null && microphoneListDropDown.IsExpanded())
            {
                microphoneListDropDown.HideDropDown();
            }
        }

        public void OnSliderValueStopChange()
        {
            Debug.Log("[PDSAudioSettingsMenuController][OnSliderValueStopChange] Save final volume(%) " + ((int)environmentSoundVolumeSlider.value).ToString());
            isSettingsChanged = true;
            // The cast truncates, so 37.8 is stored as 37. The model's mute flag is then true
            // exactly when the stored volume is 0.
            audioSettingsMenuModel.EnvironmentSoundVolume = (int)environmentSoundVolumeSlider.value;
            audioSettingsMenuModel.EnvironmentSoundMute = ((audioSettingsMenuModel.EnvironmentSoundVolume == 0) ? true : false);
        }

        /// <summary>
        /// index must be a valid position in micList. This holds as long as the dropdown options
        /// were built from micList by UpdateMicDropDownList.
        /// </summary>
        public void OnMicrophoneDropDownValueChanged(int index)
        {
            Debug.Log("[PDSAudioSettingsMenuController][OnMicrophoneDropDownValueChanged] index:" + index.ToString() + ", name:" + micList[index]);

            //Save preference for later.
            //VRMeetingVoiceChatManager will restart voice chat if current mic type is native.
            if (currentMicType == IVoiceChat.MicrophoneType.Native)
            {
                Debug.Log("[PDSAudioSettingsMenuController][OnMicrophoneDropDownValueChanged] Current mic type is native.");
                VRMeetingVoiceChatManager.instance.SetMicrophone(currentMicType, true, micList[index]);
                //[Resolution] For analyzing backdrop sound when we record sound with native mic.
                CommonComponent.MicrophoneRecording.MicrophoneRecordingManager.SetupWithNativeMicName(micList[index]);

                // The preferred mic is stored only when the manager's RememberPreferredMic is set.
                if (VRMeetingVoiceChatManager.instance.RememberPreferredMic)
                    VRMeetingVoiceChatManager.instance.SetPreferredMic(currentMicType, micList[index]);
            }
            else 
            {
                Debug.Log(string.Format("[PDSAudioSettingsMenuController][OnMicrophoneDropDownValueChanged] Current mic type is {0}.",currentMicType));
                // Any non-native type, including Unknown, applies the chosen name as a Custom
                // microphone. The preferred mic below is still stored under currentMicType.
                VRMeetingVoiceChatManager.instance.SetMicrophone(IVoiceChat.MicrophoneType.Custom, true, micList[index]);

                if (VRMeetingVoiceChatManager.instance.RememberPreferredMic)
                    VRMeetingVoiceChatManager.instance.SetPreferredMic(currentMicType, micList[index]);
            }
        }

        /// <summary>
        /// Rebuilds micList from the device source that matches the mic type: Photon's audio input
        /// enumerator for Native, Unity's Microphone.devices otherwise. It then rebuilds the
        /// dropdown options and preselects the current mic with SetValueWithoutNotify.
        /// </summary>
        public void UpdateMicDropDownList()
        {
            if (currentMicType == IVoiceChat.MicrophoneType.Native)
            {
                Debug.Log("[PDSAudioSettingsMenuController][UpdateMicDropDownList] Mic Type is native");
                IDeviceEnumerator Recorders = global::Photon.Voice.Platform.CreateAudioInEnumerator(null);
                // The native list is cleared and refilled in place; the other branches replace
                // micList with a new list.
                micList.Clear();
                foreach (DeviceInfo info in Recorders)
                {
                    micList.Add(info.Name);
                }
            }
            else if(currentMicType == IVoiceChat.MicrophoneType.Custom)
            {
                Debug.Log("[PDSAudioSettingsMenuController][UpdateMicDropDownList] Mic Type is custom");
                micList = Microphone.devices.ToList<string>();
            }
            else 
            {
                Debug.Log("[PDSAudioSettingsMenuController::UpdateMicDropDownList] Unexpect mic type. Using Unity Mic list.");
                micList = Microphone.devices.ToList<string>();
            }

            // With no devices the method returns early, leaving the dropdown's previous options
            // and selection unchanged.
            if (micList.Count <= 0)
            {
                Debug.Log("[PDSAudioSettingsMenuController][UpdateMicDropDownList] No mic found.");
                return;
            }
            else
            {
                if (microphoneListDropDown != null)
                {
                    microphoneListDropDown.HideDropDown();
                    string micName = VRMeetingVoiceChatManager.instance.GetMicrophoneName();
                    // When the manager reports no name, the first Unity microphone is assumed to
                    // be in use; if there is none, an empty string is used, which matches no
                    // entry.
                    if (string.IsNullOrEmpty(micName))
                        micName = (Microphone.devices.Length > 0) ? Microphone.devices[0] : "";
                    // Stays 0 when no entry matches, and with duplicate names the last match wins.
                    // For example, with micList A, B, C, a current name B selects index 1, and a
                    // name Z that is not in the list selects index 0.
                    int valueWithoutNotify = 0;

                    microphoneListDropDown.ClearOptions();
                    List<string> list = new List<string>();

                    for (int micIndex = 0; micIndex < micList.Count; micIndex++)
                    {
                        Debug.Log("[PDSAudioSettingsMenuController][UpdateMicDropDownList] Add mic option: " + micList[micIndex] + ".");
                        list.Add(micList[micIndex]);

                        if (micName == micList[micIndex])
                        {
                            valueWithoutNotify = micIndex;
                        }
                    }
                    microphoneListDropDown.AddOptions(list);
                    microphoneListDropDown.SetValueWithoutNotify(valueWithoutNotify);
                }
            }
        }
        #endregion

        #region Other Private Methods
        /// <summary>
        /// Unity raises this on audio configuration changes, and the bool tells whether the device
        /// changed. The list is rebuilt in either case.
        /// </summary>
        private void OnAudioConfigurationChangedCallback(bool value)
        {
            //===Update mic dropdown list===           
            Debug.Log(string.Format("[PDSAudioSettingsMenuController][OnAudioConfigurationChangedCallback] {0}",value));
            UpdateMicDropDownList();

           
        }
        #endregion

        /// <summary>
        /// Flips AGC based on the manager's current state, then reads the state back for the view
        /// and the saved setting. Both therefore follow what the manager reports rather than the
        /// requested value.
        /// </summary>
        public void OnAGCToggled()
        {
            if (VRMeetingVoiceChatManager.instance.IsAGCEnabled())
            {
                VRMeetingVoiceChatManager.instance.EnableAGC(false);
            }
            else 
            {
                VRMeetingVoiceChatManager.instance.EnableAGC(true);
            }
            Debug.Log(string.Format("[PDSAudioSettingsMenuController][OnAGCToggled] Toggle AGC to {0}", VRMeetingVoiceChatManager.instance.IsAGCEnabled()));
            audioSettingsMenuView.ToggleAGC(VRMeetingVoiceChatManager.instance.IsAGCEnabled());
            PDSSettingsUtils.SavePhotonAudioAgcStatus(VRMeetingVoiceChatManager.instance.IsAGCEnabled(), true);
        }

        /// <summary>
        /// Flips the model flag, pushes it to the static NoiseReducerProcessor flag, and counts the
        /// press as a change for telemetry.
        /// </summary>
        public void OnNoiseCancellingPressed()
        {
            Debug.Log("[PDSAudioSettingsMenuController][OnNoiseCancellingPressed]");
            isSettingsChanged = true;
            //===Toggle RNNoise NR status
            audioSettingsMenuModel.NoiseCancelling = !audioSettingsMenuModel.NoiseCancelling;
            //===Apply the RNNoise NR status to VoiceChat NR
            CommonComponent.VoiceChat.NoiseReducerProcessor.enableNoiceReducer = audioSettingsMenuModel.NoiseCancelling;
            //===Update PDS UI===
            audioSettingsMenuView.ToggleNoiseCancelling(audioSettingsMenuModel.NoiseCancelling);
        }
    }
}
