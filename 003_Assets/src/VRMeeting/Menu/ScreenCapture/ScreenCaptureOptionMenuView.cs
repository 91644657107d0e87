using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu.ScreenCapture
{
    /// <summary>
    /// View of the screen capture options: the chosen resolution and field of view, and the localized labels.
    /// </summary>
    public class ScreenCaptureOptionMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI resolutionText = null;
        [SerializeField] private TextMeshProUGUI fovDegreeText = null;
        [SerializeField] private TextMeshProUGUI[] labelTexts = new TextMeshProUGUI[0];
        [SerializeField] private string[] labelTextKeys = new string[0];

        public void SetResolutionText(string text)
        {
            if (resolutionText != null)
            {
                resolutionText.text = text;
            }
        }

        public void SetFovDegreeText(string text)
        {
            if (fovDegreeText != null)
            {
                fovDegreeText.text = text;
            }
        }

        /// <summary>
        /// Relocalizes the labels: labelTexts[i] takes the text for labelTextKeys[i], so both
        /// arrays must stay in the same order. Extra entries in the longer array are ignored, and
        /// so are null labels and empty keys.
        /// </summary>
        public void ChangeLanguage()
        {
            int count = Mathf.Min(labelTexts.Length, labelTextKeys.Length);
            for (int i = 0; i < count; i++)
            {
                if (labelTexts[i] != null && !string.IsNullOrEmpty(labelTextKeys[i]))
                {
                    labelTexts[i].text = LanguageManager.Instance.GetTextValue(labelTextKeys[i]);
                }
            }
        }
    }
}
