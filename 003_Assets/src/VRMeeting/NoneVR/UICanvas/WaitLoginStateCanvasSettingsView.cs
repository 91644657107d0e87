using TMPro;
using UnityEngine;
using SmartLocalization;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class WaitLoginStateCanvasSettingsView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI[] labelTexts = new TextMeshProUGUI[0];
        [SerializeField]
        private string[] labelTextKeys = new string[0];

        // Visual quality drop-down (phone and tablet).
        [SerializeField]
        private TMP_Dropdown qualityDropdown = null;

        private int selectedIndex = 0;

        public void OnLanguageChange()
        {
            // Labels and keys are paired by index. If the array lengths differ, the extra entries
            // are skipped instead of throwing.
            int count = Mathf.Min(labelTexts.Length, labelTextKeys.Length);
            for (int i = 0; i < count; i++)
            {
                if (labelTexts[i] != null && !string.IsNullOrEmpty(labelTextKeys[i]))
                {
                    labelTexts[i].text = LanguageManager.Instance.GetTextValue(labelTextKeys[i]);
                }
            }
        }

        public void SetDropDownValue(int value)
        {
            selectedIndex = value;
            if (qualityDropdown != null)
            {
                // Sets the value without raising the change event, so restoring a stored choice
                // fires no handlers.
                qualityDropdown.SetValueWithoutNotify(value);
            }
        }

        public int GetSelectedItem()
        {
            if (qualityDropdown != null)
            {
                return qualityDropdown.value;
            }
            // With no drop-down, this returns the last value given to SetDropDownValue, or 0
            // before any call.
            return selectedIndex;
        }
    }
}
