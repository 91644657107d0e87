/*
 * Search window with a localized prompt, an editable URL text and one cancel button. Awake places
 * hologram and top-panel instances under topPanelRoot. CreateCancelBtn builds the button, and
 * SetUrlText and GetUrlText write and read the URL text.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.Menu
{
    /// <summary>
    /// 網頁搜索視窗
    /// </summary>
    public class WwwSearchView : MenuView
    {
        [SerializeField]
        private TextMeshPro searchEnterUrlText;

        [SerializeField]
        private TextMeshPro urlText;

        [SerializeField]
        private Transform controlPanelRoot;

        [SerializeField]
        private Transform topPanelRoot;

        [SerializeField]
        private Transform cancelRoot;

        [SerializeField]
        private Mesh cancelBtnMesh;

        [SerializeField]
        private string cancelBtnHintKey;

        private VRMeetingButtonController cancelButtonController;

        private UnityAction cancelEvent;
        private UnityAction cancelInactiveEvent;

        private VRMeetingButton cancelButton;

        /// <summary>
        /// Unlike the preview view, both instances go under topPanelRoot, and only the hologram is
        /// moved 0.062 units along local z.
        /// </summary>
        private void Awake()
        {
            GameObject hologram = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.PanelPrefabsCategory.panelHologramXLPrefab, topPanelRoot, false);
            GameObject topPanel = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.PanelPrefabsCategory.panelXLPrefab, topPanelRoot, false);

            Vector3 scale = new Vector3(1f, 1f, 1f);
            hologram.transform.localScale = scale;
            hologram.transform.localPosition = new Vector3(0, 0, 0.062f);
            topPanel.transform.localScale = scale;
        }

        /// <summary>
        /// Reads the current language's value for the key each time it runs, so it must be called
        /// again after the language changes.
        /// </summary>
        public void ChangeLanguage()
        {
            searchEnterUrlText.text = LanguageManager.Instance.GetTextValue("STRING_www_search_EnterUrl");
        }

        /// <summary>
        /// Creates the cancel button from the contentBtn2 template with HandExit bounce and
        /// cancelEvent attached.
        /// </summary>
        public void CreateCancelBtn(UnityAction cancelEvent, UnityAction cancelInactiveEvent)
        {
            this.cancelEvent = cancelEvent;
            this.cancelInactiveEvent = cancelInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtn2TemplatePrefab, cancelEvent, cancelRoot, cancelBtnMesh, BtnBounceType.HandExit, cancelBtnHintKey, out cancelButtonController, out cancelButton);
        }

        public void SetAllBtnsVisible(bool visible)
        {
            Debug.Log("SetAllBtnsVisible " + visible);

            controlPanelRoot.gameObject.SetActive(visible);
        }

        public void SetAllBtnActive(bool active)
        {

        }



        public void SetUrlText(string newText)
        {
            urlText.text = newText;
        }

        /// <summary>
        /// Returns urlText's current text, which is what SetUrlText last wrote unless the component
        /// is edited elsewhere.
        /// </summary>
        public string GetUrlText()
        {
            return urlText.text;
        }

    }
}
