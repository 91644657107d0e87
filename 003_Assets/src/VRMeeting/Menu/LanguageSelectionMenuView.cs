using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    public class LanguageSelectionMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI[] labelTexts = new TextMeshProUGUI[0];
        [SerializeField] private string[] labelTextKeys = new string[0];

        public void ChangeLanguage()
        {
            // Labels and keys are paired by index, and only the shorter length is used: with 3
            // labels and 2 keys, two labels are updated.
            int count = Mathf.Min(labelTexts.Length, labelTextKeys.Length);
            for (int i = 0; i < count; i++)
            {
                // Skips a missing label or an empty key and leaves that label's text as it is.
                if (labelTexts[i] != null && !string.IsNullOrEmpty(labelTextKeys[i]))
                {
                    labelTexts[i].text = LanguageManager.Instance.GetTextValue(labelTextKeys[i]);
                }
            }
        }
    }
}
