using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    // General page of the viewer settings: the visual quality and the power save period.
    public class ViewerSettingsGeneralPageView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private TextMeshProUGUI generalTitle;
        [SerializeField] private TMP_Dropdown qualityDropDown;
        [SerializeField] private TMP_Dropdown powerSaveDropDown;

        public void OnLanguageChange()
        {
            if (generalTitle != null)
            {
                generalTitle.SetText(LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Tab_General"));
            }
        }

        public void SetQualityDropDownValue(int value)
        {
            if (qualityDropDown != null)
            {
                // Set without notify, so loading the stored value doesn't run the dropdown's
                // change handler.
                qualityDropDown.SetValueWithoutNotify(value);
            }
        }

        public int GetQualityDropDownValue()
        {
            // Returns 0 if the dropdown is missing; the power save getter below does the same.
            return qualityDropDown != null ? qualityDropDown.value : 0;
        }

        public void SetPowerSaveDropDownValue(int value)
        {
            if (powerSaveDropDown != null)
            {
                powerSaveDropDown.SetValueWithoutNotify(value);
            }
        }

        public int GetPowerSaveDropDownValue()
        {
            return powerSaveDropDown != null ? powerSaveDropDown.value : 0;
        }
    }
}
