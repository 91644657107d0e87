/*
 * Renders one bulletin card on a canvas, taking every text, alignment and button state from the
 * AltatroBulletinViewModel passed to SetData. Awake resolves unassigned serialized references by
 * child path, and Start hides the card and arrow overlays through ShowDefault. One of three Show
 * methods then fills the title, type and middle texts for a persistent space, a dynamic space with
 * a session, or a dynamic space without one. Each Show method ends by refreshing the prev and next
 * buttons from the view model's current index. SetData must run before any Show or button method,
 * since they dereference the view model.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.Bulletin
{
    public class AltatroBulletinView : MenuView
    {
        //===================================
        //  SerializeField
        //===================================
        [SerializeField] private GameObject canvas;

        [SerializeField] private GameObject content;

        [SerializeField] private GameObject conentEmpty;

        [Header("Action")]
        [SerializeField] private InteractButton prevBtn;
        [SerializeField] private InteractButton nextBtn;
        [SerializeField] private InteractButton viewBtn;
        [SerializeField] private GameObject page;

        [Header("Top")]
        [SerializeField] private TMP_Text spaceName;
        [SerializeField] private TMP_Text versionName;
        [SerializeField] private TMP_Text meetingType;

        [Header("Mid")]
        [SerializeField] private TMP_Text time;
        [SerializeField] private TMP_Text midMsg;
        [SerializeField] private TMP_Text subMsg;

        [Header("Err")]
        [SerializeField] private TMP_Text status;
        [SerializeField] private TMP_Text noData;

        [Header("Bottom")]
        [SerializeField] private TMP_Text viewAgenda;
        //===================================

        AltatroBulletinViewModel viewModel;
        /// <summary>
        /// Only stores the reference; nothing is redrawn here, so the display changes on the next
        /// Show call.
        /// </summary>
        public void SetData(AltatroBulletinViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        void Awake()
        {
            // Path lookup runs only when canvas was not wired in the inspector; each path must
            // match the hierarchy, or Find returns null and the following .gameObject or
            // GetComponent call throws.
            if (canvas == null)
            {
                canvas = transform.Find("Canvas").gameObject;
                prevBtn = canvas.transform.Find("ContentArea/PrevBt").GetComponent<InteractButton>();
                nextBtn = canvas.transform.Find("ContentArea/NextBt").GetComponent<InteractButton>();
                viewBtn = canvas.transform.Find("ViewBt").GetComponent<InteractButton>();
                page = canvas.transform.Find("PageNavi").gameObject;
                spaceName = canvas.transform.Find("TitleRoot/Title").GetComponent<TextMeshProUGUI>();
                versionName = canvas.transform.Find("TitleRoot/TypeRoot/Version").GetComponent<TextMeshProUGUI>();
                meetingType = canvas.transform.Find("TitleRoot/TypeRoot/Type").GetComponent<TextMeshProUGUI>();
                time = canvas.transform.Find("ContentArea/Scroll View/Viewport/Content/SpaceCardInfoItem/Content/Time").GetComponent<TextMeshProUGUI>();
                midMsg = canvas.transform.Find("ContentArea/Scroll View/Viewport/Content/SpaceCardInfoItem/Content/MeetingTitle").GetComponent<TextMeshProUGUI>();
                subMsg = canvas.transform.Find("ContentArea/Scroll View/Viewport/Content/SpaceCardInfoItem/Content/Name").GetComponent<TextMeshProUGUI>();
            }

            // Runs whenever a canvas exists, so it overrides any inspector value and the
            // "ViewBt/Text (TMP)" child must exist in both wiring modes.
            if (canvas != null)
            {
                viewAgenda = canvas.transform.Find("ViewBt/Text (TMP)").GetComponent<TextMeshProUGUI>();
            }
        }

        private void Start()
        {
            // The card stays hidden from startup until one of the Show methods activates the
            // canvas.
            ShowDefault();
        }

        public void Hide()
        {
            Debug.Log("[AltatroBulletinView][Hide]");
            // Only the canvas is deactivated; texts and button child states keep their last
            // values.
            canvas.SetActive(false);
        }

        public void ShowPrevBtn()
        {
            // The collider follows whether there are several bulletins, the enabled state follows
            // the index, and child 3 shows when IsPrevDisableBtnActive is true; with 3 bulletins
            // at index 0 the collider is on, enable is false and child 3 is shown.
            prevBtn.SetColliderEnable(viewModel.IsPrevBtnActive());
            prevBtn.SetBtnEnable(viewModel.IsPrevBtnEnable());
            prevBtn.transform.GetChild(3).gameObject.SetActive(viewModel.IsPrevDisableBtnActive());
        }

        public void ShowNextBtn()
        {
            // With 3 bulletins at index 2 the collider is on, enable is false and child 3 is
            // shown; at index 0 or 1 enable is true and child 3 is hidden.
            nextBtn.SetColliderEnable(viewModel.IsNextBtnActive());
            nextBtn.SetBtnEnable(viewModel.IsNextBtnEnable());
            nextBtn.transform.GetChild(3).gameObject.SetActive(viewModel.IsNextDisableBtnActive());
        }

        public void ShowDefault()
        {
            Debug.Log("[AltatroBulletinView][ShowDefault]");
            // A missing reference or a button with fewer than four children makes a step throw;
            // the error is only logged and every step after it is skipped.
            try
            {
                canvas.SetActive(false);
                // Children 0 and 3 of each arrow and the page navigation are turned off;
                // ShowPrevBtn and ShowNextBtn turn child 3 back on where needed, while child 0 and
                // page stay off in this code.
                prevBtn.transform.GetChild(0).gameObject.SetActive(false);
                nextBtn.transform.GetChild(0).gameObject.SetActive(false);
                prevBtn.transform.GetChild(3).gameObject.SetActive(false);
                nextBtn.transform.GetChild(3).gameObject.SetActive(false);
                page.SetActive(false);
            }
            catch (Exception ex)
            {
                Debug.Log("[AltatroBulletinView][ShowDefault][ERROR] " + ex.Message);
            }
        }

        public void ShowPersistent()
        {
            Debug.Log("[AltatroBulletinView][ShowPersistent]");
            // A persistent space has no time or owner line, so those are blanked and the middle
            // line carries the localized available text.
            canvas.SetActive(true);
            spaceName.text = viewModel.GetFirstBulletinSpaceName();
            versionName.text = viewModel.GetFirstBulletinVersionName();
            // Hidden with a single bulletin, when GetFirstBulletinVersionName also returns an
            // empty string.
            versionName.gameObject.SetActive(viewModel.IsVersionTxtActive());
            meetingType.text = viewModel.GetPersistentTxt();
            meetingType.alignment = viewModel.GetMeetingTypeTextAlignment();
            time.text = "";
            midMsg.text = viewModel.GetBulletinAvailableTxt();
            subMsg.text = "";
            ShowNextBtn();
            ShowPrevBtn();
        }

        public void ShowDynamicSessions()
        {
            Debug.Log("[AltatroBulletinView][ShowDynamicSessions]");
            canvas.SetActive(true);
            spaceName.text = viewModel.GetFirstBulletinSpaceName();
            versionName.text = viewModel.GetFirstBulletinVersionName();
            versionName.gameObject.SetActive(viewModel.IsVersionTxtActive());
            meetingType.text = viewModel.GetDynamicTxt();
            meetingType.alignment = viewModel.GetMeetingTypeTextAlignment();
            // These getters cast the current entry to dynamic data; for any other entry they catch
            // the null reference and return empty strings.
            time.text = viewModel.GetFirstBulletinSessionTime();
            midMsg.text = viewModel.GetFirstBulletinSessionName();
            subMsg.text = viewModel.GetFirstBulletinSessionOwnerName();
            ShowNextBtn();
            ShowPrevBtn();
        }

        public void ShowDynamicNoSessions()
        {
            Debug.Log("[AltatroBulletinView][ShowDynamicNoSessions]");
            canvas.SetActive(true);
            spaceName.text = viewModel.GetFirstBulletinSpaceName();
            versionName.text = viewModel.GetFirstBulletinVersionName();
            versionName.gameObject.SetActive(viewModel.IsVersionTxtActive());
            meetingType.text = viewModel.GetDynamicTxt();
            meetingType.alignment = viewModel.GetMeetingTypeTextAlignment();
            time.text = "";
            // The middle line carries the no-sessions text and the sub line the available text.
            midMsg.text = viewModel.GetBulletinNoDynamicSessonsTxt();
            subMsg.text = viewModel.GetBulletinAvailableTxt();
            ShowNextBtn();
            ShowPrevBtn();
        }

        public void UpdateLocalization()
        {
            // viewAgenda stays null only when Awake found no canvas; its label is not filled at
            // startup, only when this method runs.
            if (viewAgenda != null)
            {
                viewAgenda.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_Viewagenda");
            }
        }
    }
}
