using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    // The welcome page shown to the signed-in user.
    public class WelcomeStateCanvasView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private TextMeshProUGUI welcomeText;
        [SerializeField] private string welcomeTextKey = "";

        public void OnLanguageChange()
        {
            // The text keeps its previous value when the label, the key or the LanguageManager
            // instance is missing.
            if (welcomeText != null && !string.IsNullOrEmpty(welcomeTextKey) && LanguageManager.Instance != null)
            {
                welcomeText.text = LanguageManager.Instance.GetTextValue(welcomeTextKey);
            }
        }
    }
}
