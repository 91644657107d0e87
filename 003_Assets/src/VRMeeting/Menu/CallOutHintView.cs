using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the call out hint menu: the hint text, localized.
    /// </summary>
    public class CallOutHintView : MenuView
    {
        [SerializeField] private TextMeshProUGUI hintText = null;
        [SerializeField] private string hintKey = string.Empty;

        public void ChangeLanguage()
        {
            // With an empty key, the text set in the prefab is kept.
            if (hintText != null && !string.IsNullOrEmpty(hintKey))
            {
                hintText.text = LanguageManager.Instance.GetTextValue(hintKey);
            }
        }
    }
}
