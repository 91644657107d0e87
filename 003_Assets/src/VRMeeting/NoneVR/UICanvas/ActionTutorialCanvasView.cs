/*
 * Fills the action tutorial panel's title and content labels with localized strings whenever the
 * language changes, looking each key up through the language manager and writing the result into
 * the matching label.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ActionTutorialCanvasView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI doubleClickTitleText;
        [SerializeField]
        private TextMeshProUGUI doubleClickContentText;
        [SerializeField]
        private TextMeshProUGUI rightClickTitleText;
        [SerializeField]
        private TextMeshProUGUI rightClickContentText;
        [SerializeField]
        private TextMeshProUGUI cameraTitleText;
        [SerializeField]
        private TextMeshProUGUI cameraContentText;

        /// <summary>
        /// Call after the language manager has loaded a culture; each label is looked up on its
        /// own, so one unassigned label does not stop the others from updating.
        /// </summary>
        public void OnLanguageChange()
        {
            UpdateTextByLocalization(doubleClickTitleText, "STRING_Viewer_InRoom_ActionTutorial_DoubleClick_Title");
            UpdateTextByLocalization(doubleClickContentText, "STRING_Viewer_InRoom_ActionTutorial_DoubleClick_Content");
            UpdateTextByLocalization(rightClickTitleText, "STRING_Viewer_InRoom_ActionTutorial_RightClickDrag_Title");
            UpdateTextByLocalization(rightClickContentText, "STRING_Viewer_InRoom_ActionTutorial_RightClickDrag_Content");
        }


        /// <summary>
        /// Does nothing when the language manager has no instance yet or the label is unassigned,
        /// so an early call leaves the label's existing text in place.
        /// </summary>
        private void UpdateTextByLocalization(TextMeshProUGUI textPro, string localizationKey)
        {
            if (SmartLocalization.LanguageManager.Instance == null || textPro == null)
            {
                return;
            }
                textPro.text = SmartLocalization.LanguageManager.Instance.GetTextValue(localizationKey);
        }
    }
}
