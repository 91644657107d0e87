/*
 * Drives the viewer's audio settings page. It loads the automatic gain control state and the
 * microphone list into the view, writes user changes back to the voice chat manager and the stored
 * settings, and handles the buttons for native audio mode and speaker. On enable it refreshes
 * localized text, loads page data, and only then attaches the toggle listener, so loading a stored
 * value does not come back as a user change. The view arrives through SetMenuView, and most
 * methods only log while it is missing. The native audio manager reference is captured in
 * InitPageData and read by the mode, speaker and info methods.
 */
using CommonComponent;
using CommonComponent.MicrophoneRecording;
using Photon.Voice;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerSettingsAudioPageController : ViewerSettingsPageController
    {
        /// <summary>
        /// Device names in dropdown order. A dropdown value from the view is used directly as an
        /// index into this list, so the list and the view's options must be rebuilt together.
        /// </summary>
        private List<string> micList = new List<string>();

        // Native audio manager from Common.
        private FocusNativeAudioManager focusNativeAudioMgr;

        // View
        private ViewerSettingsAudioPageView audioPageView;

        // Settings
        [SerializeField] private Toggle enableAgcToggle;

        /// <summary>
        /// Re-read from the voice chat manager on every access, so one method can see different
        /// types across its reads. Unknown is returned when no manager instance exists.
        /// </summary>
        private IVoiceChat.MicrophoneType currentMicType
        {
            get
            {
                if (VRMeetingVoiceChatManager.instance == null)
                {
                    return IVoiceChat.MicrophoneType.Unknown;
                }
                return VRMeetingVoiceChatManager.instance.GetMicrophoneType();
            }
        }
        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(VRMeeting.Menu.MenuView view)
        {
            audioPageView = view as ViewerSettingsAudioPageView;
        }

        private void OnEnable()
        {
            OnLanguageChange();
            InitPageData();
            ListenToggleEvent();
        }

        private void OnDisable()
        {
            StopListenToggleEvent();
        }

        public override void InitPageData()
        {
            if (audioPageView != null)
            {
                // This is a hard cast, so it throws if the current native audio manager is of
                // another type. The mode, speaker and info methods rely on this field being set
                // here.
                focusNativeAudioMgr = (FocusNativeAudioManager) NativeAudioManager.instance.CurrentNativeAudioManager;

                // This runs before ListenToggleEvent in OnEnable, so assigning isOn here does not
                // reach OnToggleValueChanged and save the same value again.
                enableAgcToggle.isOn = VRMeetingVoiceChatManager.instance.IsAGCEnabled();

                UpdateMicDropDownList();
            }
            else
            {
                Debug.LogWarning("[ViewerSettingsAudioPageController::InitPageData] Can't find view.");
            }
        }

        private void ListenToggleEvent()
        {
            Debug.Log("[ViewerSettingsAudioPageController::ListenToggleEvent]");
            // The lambda ignores the new bool and passes the toggle itself, so the handler reads
            // isOn again when it runs.
            enableAgcToggle.onValueChanged.AddListener((a) => { OnToggleValueChanged(enableAgcToggle); });
        }

        private void StopListenToggleEvent()
        {
            Debug.Log("[ViewerSettingsAudioPageController::StopListenToggleEvent]");
            // Clears the listeners added by code, so each enable and disable cycle leaves one
            // listener instead of stacking them.
            enableAgcToggle.onValueChanged.RemoveAllListeners();
        }

        private void OnToggleValueChanged(Toggle changeToggle)
        {
            if (changeToggle.GetInstanceID() == enableAgcToggle.GetInstanceID())
            {
                Debug.Log("[ViewerSettingsAudioPageController::OnToggleValueChanged] enable AGC on toggle change, value:" + enableAgcToggle.isOn.ToString());
                VRMeetingVoiceChatManager.instance.EnableAGC(enableAgcToggle.isOn);
                // The setting is applied live first and then persisted with the same value.
                PDSSettingsUtils.SavePhotonAudioAgcStatus(enableAgcToggle.isOn, true);
            }
            else
            {
                Debug.LogError("[ViewerSettingsAudioPageController::ToggleValueChanged] Unexpect toggle");
            }
        }

        //////////////////////////////
        // Mic related
        public void UpdateMicDropDownList()
        {
            if (audioPageView == null)
            {
                Debug.LogError("[ViewerSettingsAudioPageController::UpdateMicDropDownList] Unexpect toggle");
                return;
            }

            // The list source depends on the mic type. Native enumerates devices through the voice
            // library's platform enumerator, Custom uses Unity's Microphone device names, and any
            // other type leaves the list empty.
            if (currentMicType == IVoiceChat.MicrophoneType.Native)
            {
                Debug.Log("[ViewerSettingsAudioPageController::UpdateMicDropDownList] Get native mic list.");
                IDeviceEnumerator micEnumerator = Platform.CreateAudioInEnumerator(null);

                micList.Clear();
                foreach (DeviceInfo mic in micEnumerator)
                {
                    micList.Add(mic.Name);
                }
            }
            else if (currentMicType == IVoiceChat.MicrophoneType.Custom)
            {
                Debug.Log("[ViewerSettingsAudioPageController::UpdateMicDropDownList] Get custom mic list.");
                // Assigns a new list instead of clearing the old one. Later code reads only
                // through the field, so callers see the same result.
                micList = UnityEngine.Microphone.devices.ToList();
            }
            else
            {
                Debug.Log("[ViewerSettingsAudioPageController::UpdateMicDropDownList] Unexpect mic type.");
                micList.Clear();
            }
            audioPageView.UpdateMicOptions(micList);

            // The selected name comes from the recording manager. If that is null or empty, the
            // first Unity microphone is assumed, or an empty string when there are none, which
            // matches no entry.
            string currentMic = MicrophoneRecordingManager.MicrophoneDeviceName;
            if (string.IsNullOrEmpty(currentMic))
            {
                currentMic = (UnityEngine.Microphone.devices.Length > 0) ? UnityEngine.Microphone.devices[0] : "";
            }

            // Stays 0 when no entry matches. The loop does not break, so with duplicate names the
            // last match wins. Example: list [A, B, A] with current A gives 2.
            int indexOfCurrentMic = 0;
            for (int i = 0; i < micList.Count; i++)
            {
                if (micList[i] == currentMic)
                {
                    indexOfCurrentMic = i;
                }
            }
            audioPageView.SetMicListDropDownValue(indexOfCurrentMic);
        }

        public void OnMicDropDownChange()
        {
            if (audioPageView == null)
            {
                return;
            }

            // Treated as an index into micList, which relies on UpdateMicDropDownList having
            // pushed this same list to the view.
            int index = audioPageView.GetMicListDropDownValue();
            if (index >= micList.Count)
            {
                Debug.LogError("[ViewerSettingsAudioPageController::OnMicDropDownChange] Unexpect index value.");
                return;
            }
            Debug.Log(string.Format("[ViewerSettingsAudioPageController::OnMicDropDownChange] solution:{0}, index:{1}, name:{2}", currentMicType, index, micList[index]));

            // Unknown and Unity types are logged and not applied. Both applied branches pass true
            // and the chosen name. The Native branch also points the recording manager at that
            // name, which UpdateMicDropDownList later reads back as the current mic.
            if (currentMicType == IVoiceChat.MicrophoneType.Unknown || currentMicType == IVoiceChat.MicrophoneType.Unity)
            {
                Debug.LogError("[ViewerSettingsAudioPageController::OnMicDropDownChange] Unexpect case.");
            }
            else if (currentMicType == IVoiceChat.MicrophoneType.Custom)
            {
                VRMeetingVoiceChatManager.instance.SetMicrophone(currentMicType, true, micList[index]);
            }
            else if (currentMicType == IVoiceChat.MicrophoneType.Native)
            {
                VRMeetingVoiceChatManager.instance.SetMicrophone(currentMicType, true, micList[index]);
                MicrophoneRecordingManager.SetupWithNativeMicName(micList[index]);
            }
        }

        public override void OnLanguageChange()
        {
            if (audioPageView != null)
            {
                audioPageView.OnLanguageChange();
            } 
            else
            {
                Debug.LogWarning("[ViewerSettingsAudioPageController::OnLanguageChange] Can't find view.");
            }
        }

        //////////////////////////////
        /**
         * Buttons
         */
        public void OnRefreshInfoButtonClick()
        {
            Debug.Log("[ViewerSettingsAudioPageController::OnRefreshInfoButtonClick] ");
            UpdateInfo();
        }

        public void OnRestartButtonClick()
        {
            Debug.Log("[ViewerSettingsAudioPageController::OnRestartButtonClick] ");
            // After each button action, UpdateInfo re-reads mode and speaker state, so the page
            // shows what the manager reports rather than what was requested.
            VRMeetingVoiceChatManager.instance.RestartAudioSource();
            UpdateInfo();
        }

        public void OnPhotonMicSolutionButtonClick()
        {
            Debug.Log("[ViewerSettingsAudioPageController::OnPhotonMicSolutionButtonClick]");

            // Unlike the dropdown path, this passes false and an empty name. The mic dropdown is
            // not rebuilt here, so its options stay unchanged until UpdateMicDropDownList runs
            // again.
            VRMeetingVoiceChatManager.instance.SetMicrophone(IVoiceChat.MicrophoneType.Native, false, "");
            UpdateInfo();

        }

        public void OnUnityMicSolutionButtonClick()
        {
            Debug.Log("[ViewerSettingsAudioPageController::OnUnityMicSolutionButtonClick]");

            VRMeetingVoiceChatManager.instance.SetMicrophone(IVoiceChat.MicrophoneType.Custom, false, "");
            UpdateInfo();

        }

        public void OnCommunicationModeButtonClick()
        {
            Debug.Log("[ViewerSettingsAudioPageController::OnCommunicationModeButtonClick]");

            // If InitPageData never ran with a view, the field is null. The button then only calls
            // UpdateInfo, which also does nothing without the manager.
            if (focusNativeAudioMgr != null)
            {
                focusNativeAudioMgr.SetSwitchAudioModeLogicActive(true);
                focusNativeAudioMgr.SetMode(FocusNativeAudioManager.AudioMode.ModeInCommunication);
                focusNativeAudioMgr.SetSwitchAudioModeLogicActive(false);
            }

            UpdateInfo();
        }

        public void OnMediaModeButtonClick()
        {
            Debug.Log("[ViewerSettingsAudioPageController::OnMediaModeButtonClick]");

            if (focusNativeAudioMgr != null)
            {
                focusNativeAudioMgr.SetSwitchAudioModeLogicActive(true);
                focusNativeAudioMgr.SetMode(FocusNativeAudioManager.AudioMode.ModeNormal);
                focusNativeAudioMgr.SetSwitchAudioModeLogicActive(false);
            }

            UpdateInfo();
        }

        public void OnSpeakerOnOffButtonClick(bool value)
        {
            Debug.Log("[ViewerSettingsAudioPageController::OnSpeakerOnOffButtonClick] value:" + value.ToString());

            if (focusNativeAudioMgr != null)
            {
                focusNativeAudioMgr.SetSwitchAudioModeLogicActive(true);
                focusNativeAudioMgr.SetSpeakerOn(value);
                focusNativeAudioMgr.SetSwitchAudioModeLogicActive(false);
            }

            UpdateInfo();
        }

        private void UpdateInfo()
        {
            // Needs both the view and the native manager, otherwise the labels keep their previous
            // text. The mode is shown as its enum name and the speaker state as "True" or "False".
            if (audioPageView != null && focusNativeAudioMgr != null)
            {
                audioPageView.SetMode(focusNativeAudioMgr.GetMode().ToString());
                audioPageView.SetSpeakerText(focusNativeAudioMgr.IsSpeakerOn().ToString());
            }
        }
    }
}
