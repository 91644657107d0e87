using SmartLocalization;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.NewLobby;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// View of the viewer mode web game canvas.
    /// </summary>
    public class ViewerCommonCanvasWebGameView : MenuView
    {
        // The texts of this view and their localization keys.
        [SerializeField]
        private SmartLocalizationTextHelper.SmartLocalizationData[] localizedTexts = new SmartLocalizationTextHelper.SmartLocalizationData[0];

        public void ChangeLanguage()
        {
            // Does nothing without a language manager instance. Null entries, missing texts and
            // empty keys are skipped, so those texts keep their current value.
            if (LanguageManager.Instance == null || localizedTexts == null)
            {
                return;
            }
            foreach (var data in localizedTexts)
            {
                if (data != null && data.textMesh != null && !string.IsNullOrEmpty(data.key))
                {
                    data.textMesh.text = LanguageManager.Instance.GetTextValue(data.key);
                }
            }
        }
    }
}
