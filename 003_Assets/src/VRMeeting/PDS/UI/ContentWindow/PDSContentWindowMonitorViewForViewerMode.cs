/*
 * Extends the monitor view for viewer mode with separate open and close share button objects, an
 * overlay object and a highlight hint, each shown or hidden by its own setter. OnLanguageChange
 * localizes the two button labels from fixed keys. The private helpers ignore unassigned
 * references and call SetActive only when the state differs.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;
using TMPro;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowMonitorViewForViewerMode : PDSContentWindowMonitorView
    {
        [SerializeField] private GameObject openShareButtonObject = null;
        [SerializeField] private GameObject closeShareButtonObject = null;
        [SerializeField] private Button openShareButton = null;
        [SerializeField] private Button closeShareButton = null;
        [SerializeField] private TextMeshProUGUI openShareButtonText = null;
        [SerializeField] private TextMeshProUGUI closeShareButtonText = null;

        [SerializeField] private GameObject overlayUiObject = null;
        [SerializeField] private GameObject highlightHintObject = null;

        public void OnLanguageChange()
        {
            // Each label's text is looked up through LanguageManager from a fixed key.
            SetText(openShareButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_Btn_Open"));
            SetText(closeShareButtonText, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_Close"));
        }

        public void SetOpenShareButtonVisible(bool value)
        {
            SetGameObjectActive(openShareButtonObject, value);
        }

        public void SetCloseShareButtonVisible(bool value)
        {
            SetGameObjectActive(closeShareButtonObject, value);
        }

        public void SetHighlightHintVisible(bool value)
        {
            SetGameObjectActive(highlightHintObject, value);
        }

        public void SetOverlayUiObjectVisible(bool value)
        {
            SetGameObjectActive(overlayUiObject, value);
        }
        
        /// <summary>
        /// Unlike the nested helper's SetText, this one takes already localized text rather than a
        /// key.
        /// </summary>
        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }

        /// <summary>
        /// A null object is ignored, and SetActive runs only when activeSelf differs from the
        /// requested value.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if(obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
