using System.Collections.Generic;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    // Audio page of the viewer settings: the microphone list, and the audio mode and speaker state of the device.
    public class ViewerSettingsAudioPageView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private TextMeshProUGUI audioDevicesTitle;
        [SerializeField] private TMP_Dropdown micListDropDown;
        [SerializeField] private TextMeshProUGUI modeText;
        [SerializeField] private TextMeshProUGUI speakerText;

        /// <summary>
        /// Only the title is localized here; the mode and speaker texts are shown exactly as
        /// callers pass them.
        /// </summary>
        public void OnLanguageChange()
        {
            SetText(audioDevicesTitle, LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Audio_AudioDevices"));
        }

        public void UpdateMicOptions(List<string> micNames)
        {
            if (micListDropDown == null)
            {
                return;
            }
            // Options are replaced, not appended; a null list leaves the dropdown empty.
            micListDropDown.ClearOptions();
            if (micNames != null)
            {
                micListDropDown.AddOptions(micNames);
            }
        }

        public void SetMicListDropDownValue(int value)
        {
            if (micListDropDown != null)
            {
                // Sets the index without firing onValueChanged, so restoring a stored choice
                // doesn't look like a user change.
                micListDropDown.SetValueWithoutNotify(value);
            }
        }

        public int GetMicListDropDownValue()
        {
            // Returns 0 when no dropdown is wired, which is the same as the first option.
            return micListDropDown != null ? micListDropDown.value : 0;
        }

        public void SetMode(string mode)
        {
            SetText(modeText, mode);
        }

        public void SetSpeakerText(string speaker)
        {
            SetText(speakerText, speaker);
        }

        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }
    }
}
