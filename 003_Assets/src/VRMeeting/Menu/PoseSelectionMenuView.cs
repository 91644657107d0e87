using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Localized title and pose labels. A label left unassigned in the inspector is skipped.
    /// </summary>
    public class PoseSelectionMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private TextMeshProUGUI standingPoseText = null;
        [SerializeField] private TextMeshProUGUI sittingPoseText = null;

        /// <summary>
        /// Called by the controller each time the menu is enabled.
        /// </summary>
        public void ChangeLanguage()
        {
            if (titleText != null)
                titleText.text = LanguageManager.Instance.GetTextValue("STRING_PoseSelection_Title");
            if (standingPoseText != null)
                standingPoseText.text = LanguageManager.Instance.GetTextValue("STRING_PoseSelection_Standing");
            if (sittingPoseText != null)
                sittingPoseText.text = LanguageManager.Instance.GetTextValue("STRING_PoseSelection_Sitting");
        }
    }
}
