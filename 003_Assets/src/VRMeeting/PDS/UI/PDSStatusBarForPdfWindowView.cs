/*
 * Runs the lower status bar of a PDF content window. It localizes hint labels, shows, hides and
 * enables the zoom, paging, fit, reset and presentation-window controls, and keeps the page
 * counter text. The three Setup* layout methods each pick one of three role cases: the user owns
 * the window, the user is a space owner or member or dynamic session creator, or anyone else.
 * SetPageText caches the current and total page, and SetOwnerControlableBtnsEnable later reads
 * that cache to disable paging at the ends. While the object is enabled, an ownership-change event
 * re-applies the big-screen layout through the base class.
 */
using UnityEngine;
using CommonComponent;
using TMPro;
using SmartLocalization;
using VRMeeting.Events.PDS;
using VRMeeting.Altatro.VFB.Events;


namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// Extends the shared status bar view with PDF-only controls. Most Show* and Set*Enable methods
    /// here are null-safe and only act when the requested state differs from the current one, so
    /// repeated calls from the layout methods cost nothing.
    /// </summary>
    public class PDSStatusBarForPdfWindowView : PDSStatusBarBaseView
    {
        /// <summary>
        /// Hint labels for the PDF buttons, filled by SetupL10nHintTexts; a label left unassigned
        /// is skipped there.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI fitScreenBtnHintText;

        [SerializeField]
        private TextMeshProUGUI resetMoveBtnHintText;

        [SerializeField]
        private TextMeshProUGUI fitWidthBtnHintText;

        [SerializeField]
        private TextMeshProUGUI nextPageBtnHintText;

        [SerializeField]
        private TextMeshProUGUI prevPageBtnHintText;

        [SerializeField]
        private TextMeshProUGUI zoomOutBtnHintText;

        [SerializeField]
        private TextMeshProUGUI zoomInBtnHintText;

        [SerializeField]
        private TextMeshProUGUI openPresentationWindowBtnHintText;

        [SerializeField]
        private TextMeshProUGUI closePresentationWindowBtnHintText;

        /// <summary>
        /// Zoom buttons, hidden or disabled as a group by HideAllButtons and SetAllBtnEnable.
        /// </summary>
        [SerializeField]
        private VRMeeting.Menu.InteractionMenu.InteractButton zoomOutBtn;

        [SerializeField]
        private VRMeeting.Menu.InteractionMenu.InteractButton zoomInBtn;

        [SerializeField]
        private TextMeshProUGUI zoomValueText;

        /// <summary>
        /// Paging buttons; their enable state also depends on curPage and totalPage, so they are
        /// reset by SetPageText and SetOwnerControlableBtnsEnable.
        /// </summary>
        [SerializeField]
        private VRMeeting.Menu.InteractionMenu.InteractButton prevPageBtn;

        [SerializeField]
        private VRMeeting.Menu.InteractionMenu.InteractButton nextPageBtn;

        [SerializeField]
        private VRMeeting.Menu.InteractionMenu.InteractButton fitScreenBtn;

        [SerializeField]
        private VRMeeting.Menu.InteractionMenu.InteractButton resetMoveBtn;

        [SerializeField]
        private VRMeeting.Menu.InteractionMenu.InteractButton fitWidthBtn;

        /// <summary>
        /// Presentation-window toggle pair. Only one of the two is meant to be active at a time,
        /// and both are destroyed and set to null for Free and Personal users, which is why every
        /// access null-checks them.
        /// </summary>
        [SerializeField]
        protected VRMeeting.Menu.InteractionMenu.InteractButton openPresentationWindowBtn;

        [SerializeField]
        protected VRMeeting.Menu.InteractionMenu.InteractButton closePresentationWindowBtn;

        /// <summary>
        /// Colliders of the presentation-window buttons, moved along local z by the Switch methods
        /// depending on co-ownership.
        /// </summary>
        [SerializeField]
        protected Collider openPresentationWindowBtnCollider;

        [SerializeField]
        protected Collider closePresentationWindowBtnCollider;

        /// <summary>
        /// Shows "current / total" inside the window. Its text is what GetPageText returns and what
        /// SetPageText broadcasts. SetPageText writes to it and to the two input texts without a
        /// null check.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI pageText;

        /// <summary>
        /// Parent object of the page input group, toggled by ShowPageInput and ShowOwnerVisibleUis.
        /// </summary>
        [SerializeField]
        private GameObject pageInputRoot;

        [SerializeField]
        private TextMeshProUGUI pageInputPageText;

        [SerializeField]
        private TextMeshProUGUI pageInputTotalPageText;

        /// <summary>
        /// Last values passed to SetPageText. Both are 0 until the first call, so an early
        /// SetOwnerControlableBtnsEnable(true) sees curPage &lt;= 1 and curPage &gt;= totalPage and
        /// disables both paging buttons.
        /// </summary>
        private int curPage;
        private int totalPage;

        protected override void Start()
        {
            base.Start();
        }

        #region Event Listener

        /// <summary>
        /// Subscribes to ownership changes only while enabled; the matching unsubscribe in
        /// OnDisable keeps a disabled or destroyed bar from receiving the event.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            EventBus.StartListeningEvent<VfbSelfUserDynamicSessionCreatorChangedEvent>(OnVfbSelfUserDynamicSessionCreatorChangedEvent);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            EventBus.StopListeningEvent<VfbSelfUserDynamicSessionCreatorChangedEvent>(OnVfbSelfUserDynamicSessionCreatorChangedEvent);
        }

        /// <summary>
        /// When the local user's dynamic session creator status changes, re-runs the base
        /// big-screen button setup so the role-based layout below matches the new role.
        /// </summary>
        private void OnVfbSelfUserDynamicSessionCreatorChangedEvent(VfbSelfUserDynamicSessionCreatorChangedEvent inEvent)
        {
            Debug.Log("[PDSStatusBarForPdfWindowView][OnVfbSelfUserDynamicSessionCreatorChangedEvent][Enter]");
            SetupBtnsBasedOnOwnershipBigScrn();
            Debug.Log("[PDSStatusBarForPdfWindowView][OnVfbSelfUserDynamicSessionCreatorChangedEvent][Leave]");
        }

        #endregion //Event Listener

        /// <summary>
        /// Runs the base labels first, then fills each PDF hint from LanguageManager by key. Some
        /// keys name the action differently from the field, for example reset uses the Refresh key
        /// and fit-width uses the FillScreen key.
        /// </summary>
        protected override void SetupL10nHintTexts()
        {
            base.SetupL10nHintTexts();

            if (null != fitScreenBtnHintText)
            {
                fitScreenBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PDF_FitToScreenBtn_Hint");
            }

            if (null != resetMoveBtnHintText)
            {
                resetMoveBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PDF_RefreshBtn_Hint");
            }

            if (null != fitWidthBtnHintText)
            {
                fitWidthBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PDF_FillScreenBtn_Hint");
            }

            if (null != nextPageBtnHintText)
            {
                nextPageBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PDF_ForwardBtn_Hint");
            }

            if (null != prevPageBtnHintText)
            {
                prevPageBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PDF_BackBtn_Hint");
            }

            if (null != zoomOutBtnHintText)
            {
                zoomOutBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_ZoomOutBtn_HintText");
            }

            if (null != zoomInBtnHintText)
            {
                zoomInBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_ZoomInBtn_HintText");
            }

            if (null != openPresentationWindowBtnHintText)
            {
                openPresentationWindowBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PresenterWindow_Open_BtnHint");
            }

            if (null != closePresentationWindowBtnHintText)
            {
                closePresentationWindowBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PresenterWindow_Close_BtnHint");
            }
        }

        /// <summary>
        /// This and the other Show* helpers below only call SetActive when activeSelf differs, so
        /// an already matching state is left alone.
        /// </summary>
        public void ShowZoomInBtn(bool inShow)
        {
            if (null != zoomInBtn)
            {
                if (zoomInBtn.gameObject.activeSelf != inShow)
                {
                    zoomInBtn.gameObject.SetActive(inShow);
                }
            }
        }

        public void ShowZoomOutBtn(bool inShow)
        {
            if (null != zoomOutBtn)
            {
                if (zoomOutBtn.gameObject.activeSelf != inShow)
                {
                    zoomOutBtn.gameObject.SetActive(inShow);
                }
            }
        }

        public void ShowZoomValue(bool inShow)
        {
            if (null != zoomValueText)
            {
                if (zoomValueText.gameObject.activeSelf != inShow)
                {
                    zoomValueText.gameObject.SetActive(inShow);
                }
            }
        }

        /// <summary>
        /// Compares IsEnable before calling SetBtnEnable, so the button is only touched on a real
        /// change; SetZoomInBtnEnable follows the same rule.
        /// </summary>
        public void SetZoomOutBtnEnable(bool inEnable)
        {
            if (null != zoomOutBtn)
            {
                if (zoomOutBtn.IsEnable != inEnable)
                {
                    zoomOutBtn.SetBtnEnable(inEnable);
                }
            }
        }

        public void SetZoomInBtnEnable(bool inEnable)
        {
            if (null != zoomInBtn)
            {
                if (zoomInBtn.IsEnable != inEnable)
                {
                    zoomInBtn.SetBtnEnable(inEnable);
                }
            }
        }

        /// <summary>
        /// Uses the "P1" format, which multiplies by 100 and keeps one decimal, so a scale of 1.25
        /// shows as 125.0 followed by the culture's percent sign.
        /// </summary>
        public void SetZoomValue(float inScale)
        {
            if (null != zoomValueText)
            {
                zoomValueText.text = inScale.ToString("P1");
            }
        }

        public void ShowPrevPageBtn(bool inShow)
        {
            if (null != prevPageBtn)
            {
                if (prevPageBtn.gameObject.activeSelf != inShow)
                {
                    prevPageBtn.gameObject.SetActive(inShow);
                }
            }
        }

        public void ShowNextPageBtn(bool inShow)
        {
            if (null != nextPageBtn)
            {
                if (nextPageBtn.gameObject.activeSelf != inShow)
                {
                    nextPageBtn.gameObject.SetActive(inShow);
                }
            }
        }

        public void ShowPageInput(bool inShow)
        {
            if (null != pageInputRoot)
            {
                if (pageInputRoot.activeSelf != inShow)
                {
                    pageInputRoot.SetActive(inShow);
                }
            }
        }

        /// <summary>
        /// Toggles only the total-page label, independently of the page input group that
        /// ShowPageInput toggles.
        /// </summary>
        public void ShowTotalPageText(bool inShow)
        {
            if (null != pageInputTotalPageText)
            {
                if (pageInputTotalPageText.gameObject.activeSelf != inShow)
                {
                    pageInputTotalPageText.gameObject.SetActive(inShow);
                }
            }
        }

        public void ShowFitScreenBtn(bool inShow)
        {
            if (null != fitScreenBtn)
            {
                if (fitScreenBtn.gameObject.activeSelf != inShow)
                {
                    fitScreenBtn.gameObject.SetActive(inShow);
                }
            }
        }

        public void ShowFitWidthBtn(bool inShow)
        {
            if (null != fitWidthBtn)
            {
                if (fitWidthBtn.gameObject.activeSelf != inShow)
                {
                    fitWidthBtn.gameObject.SetActive(inShow);
                }
            }
        }

        public void ShowResetMoveBtn(bool inShow)
        {
            if (null != resetMoveBtn)
            {
                if (resetMoveBtn.gameObject.activeSelf != inShow)
                {
                    resetMoveBtn.gameObject.SetActive(inShow);
                }
            }
        }

        public override void ShowUpSellBtns()
        {
            Debug.Log("[PDSStatusBarForPdfWindowView][ShowUpSellBtns] Free user can use publish btn for PDF file");
            //Don't have any extra btn need or can show for Free user, do nothing here
        }

        //In pds window, there are more buttons that can only trigger by owner
        public override void SetOwnerControlableBtnsEnable(bool inEnable)
        {
            base.SetOwnerControlableBtnsEnable(inEnable);

            if (null != prevPageBtn)
            {
                prevPageBtn.SetBtnEnable(inEnable);
                prevPageBtn.gameObject.SetActive(inEnable);
            }

            if (null != nextPageBtn)
            {
                nextPageBtn.SetBtnEnable(inEnable);
                nextPageBtn.gameObject.SetActive(inEnable);
            }

            // When disabling, the paging buttons were just hidden and disabled, so no bounds check
            // is needed.
            if (inEnable)
            {
                if (curPage <= 1)
                {
                    if (null != prevPageBtn)
                    {
                        Debug.Log("[PDSStatusBarForPdfWindowView][SetOwnerControlableBtnsEnable] it's first page now, disable prevPageBtn");
                        prevPageBtn.SetBtnEnable(false);
                    }
                    else
                    {
                        Debug.LogError("[PDSStatusBarForPdfWindowView][SetOwnerControlableBtnsEnable] prevPageBtn is null");
                    }
                }

                if (curPage >= totalPage)
                {
                    if (null != nextPageBtn)
                    {
                        Debug.Log("[PDSStatusBarForPdfWindowView][SetOwnerControlableBtnsEnable] it's last page now, disable nextPageBtn");
                        nextPageBtn.SetBtnEnable(false);
                    }
                    else
                    {
                        Debug.LogError("[PDSStatusBarForPdfWindowView][SetOwnerControlableBtnsEnable] nextPageBtn is null");
                    }
                }
            }
        }

        /// <summary>
        /// Shows the open button and hides the close one. Then, only if both colliders are set, it
        /// keeps their x and y and sets local z to -42 for a window co-owner or -5.9 otherwise,
        /// read from barController.IsWindowCoOwner.
        /// </summary>
        public override void SwitchToOpenPresentationWindowBtn()
        {
            if (null != openPresentationWindowBtn)
            {
                openPresentationWindowBtn.gameObject.SetActive(true);
            }

            if (null != closePresentationWindowBtn)
            {
                closePresentationWindowBtn.gameObject.SetActive(false);
            }

            if (null != openPresentationWindowBtnCollider && null != closePresentationWindowBtnCollider)
            {
                if (barController.IsWindowCoOwner)
                {        
                    openPresentationWindowBtnCollider.transform.localPosition = new Vector3(openPresentationWindowBtnCollider.transform.localPosition.x, openPresentationWindowBtnCollider.transform.localPosition.y, -42f);
                    closePresentationWindowBtnCollider.transform.localPosition = new Vector3(closePresentationWindowBtnCollider.transform.localPosition.x, closePresentationWindowBtnCollider.transform.localPosition.y, -42f);
                }
                else
                {
                    openPresentationWindowBtnCollider.transform.localPosition = new Vector3(openPresentationWindowBtnCollider.transform.localPosition.x, openPresentationWindowBtnCollider.transform.localPosition.y, -5.9f);
                    closePresentationWindowBtnCollider.transform.localPosition = new Vector3(closePresentationWindowBtnCollider.transform.localPosition.x, closePresentationWindowBtnCollider.transform.localPosition.y, -5.9f);
                }
            }
        }

        /// <summary>
        /// Mirror of SwitchToOpenPresentationWindowBtn. The collider depth depends only on
        /// co-ownership, not on which of the two buttons is showing, so both methods apply the same
        /// z values.
        /// </summary>
        public override void SwitchToClosePresentationWindowBtn()
        {
            if (null != openPresentationWindowBtn)
            {
                openPresentationWindowBtn.gameObject.SetActive(false);
            }

            if (null != closePresentationWindowBtn)
            {
                closePresentationWindowBtn.gameObject.SetActive(true);
            }

            if (null != openPresentationWindowBtnCollider && null != closePresentationWindowBtnCollider)
            {
                if (barController.IsWindowCoOwner)
                {
                    openPresentationWindowBtnCollider.transform.localPosition = new Vector3(openPresentationWindowBtnCollider.transform.localPosition.x, openPresentationWindowBtnCollider.transform.localPosition.y, -42f);
                    closePresentationWindowBtnCollider.transform.localPosition = new Vector3(closePresentationWindowBtnCollider.transform.localPosition.x, closePresentationWindowBtnCollider.transform.localPosition.y, -42f);
                }
                else
                {
                    openPresentationWindowBtnCollider.transform.localPosition = new Vector3(openPresentationWindowBtnCollider.transform.localPosition.x, openPresentationWindowBtnCollider.transform.localPosition.y, -5.9f);
                    closePresentationWindowBtnCollider.transform.localPosition = new Vector3(closePresentationWindowBtnCollider.transform.localPosition.x, closePresentationWindowBtnCollider.transform.localPosition.y, -5.9f);
                }
            }
        }

        /// <summary>
        /// Swaps to the close button before raising the generic UI click event, so the bar already
        /// shows the new state when listeners react.
        /// </summary>
        public void OnOpenPresentationWindowBtnClick()
        {
            SwitchToClosePresentationWindowBtn();

            EventBus.TriggerEvent(new Events.UI.ClickEvent());
        }

        /// <summary>
        /// Swaps back to the open button, then raises the same generic click event as the open
        /// handler.
        /// </summary>
        public override void OnClosePresentationWindowBtnClick()
        {
            SwitchToOpenPresentationWindowBtn();

            EventBus.TriggerEvent(new Events.UI.ClickEvent());
        }

        /// <summary>
        /// Toggles only the page input group and calls SetActive on every call, without the
        /// activeSelf check the Show* helpers use.
        /// </summary>
        public override void ShowOwnerVisibleUis(bool inShow)
        {
            Debug.Log("[PDSStatusBarForPdfWindowView][ShowOwnerVisibleUis] inShow : " + inShow.ToString());

            if (null != pageInputRoot)
            {
                pageInputRoot.gameObject.SetActive(inShow);
            }
        }

        /// <summary>
        /// Caches both values for SetOwnerControlableBtnsEnable and writes the three page texts.
        /// For example, (3, 10) gives "3 / 10", "3" and "10".
        /// </summary>
        public override void SetPageText(int inCurPage, int inTotalPage)
        {
            Debug.Log("[PDSStatusBarForPdfWindowView][SetPageText] inCurPage : " + inCurPage.ToString() + ", inTotalPage : " + inTotalPage.ToString());
            curPage = inCurPage;
            totalPage = inTotalPage;

            // With no pages (total 0 or negative), all three texts are cleared rather than showing
            // a value such as "0 / 0".
            if (inTotalPage <= 0)
            {
                pageText.text = string.Empty;
                pageInputPageText.text = string.Empty;
                pageInputTotalPageText.text = string.Empty;
            }
            else
            {
                pageText.text = string.Format("{0} / {1}", inCurPage, inTotalPage); //For show page info in window
                pageInputPageText.text = inCurPage.ToString();
                pageInputTotalPageText.text = inTotalPage.ToString();
            }

            // Raised on every call, even when the text has not changed. It carries the parent UI
            // stack object and the possibly empty page text.
            EventBus.TriggerEvent(new PDSContentWindowChangePageEvent(barController.ParentUiStackObj.gameObject, pageText.text));

            // Only adjusts enable state when both paging buttons are visible, so a bar where they
            // were hidden by SetOwnerControlableBtnsEnable(false) stays untouched. Both are
            // enabled first so an earlier end-of-range disable does not stick, then the ends are
            // disabled; with 1 of 1, both end up disabled.
            if (prevPageBtn.gameObject.activeSelf && nextPageBtn.gameObject.activeSelf)
            {
                prevPageBtn.SetBtnEnable(true);
                nextPageBtn.SetBtnEnable(true);

                if (inCurPage <= 1)
                {
                    Debug.Log("[PDSStatusBarForPdfWindowView][SetPageText] it's first page now, disable prevPageBtn");
                    prevPageBtn.SetBtnEnable(false);
                }

                if (inCurPage >= inTotalPage)
                {
                    Debug.Log("[PDSStatusBarForPdfWindowView][SetPageText] it's last page now, disable nextPageBtn");
                    nextPageBtn.SetBtnEnable(false);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when pageText is unassigned instead of failing.
        /// </summary>
        public override string GetPageText()
        {
            if (null != pageText)
            {
                return pageText.text;
            }

            return "";
        }

        /// <summary>
        /// Runs the base setup, then reads the local user's paid type. Only Free and Personal
        /// remove the presentation-window buttons; every other type keeps them.
        /// </summary>
        public override void SetupButtonsByPaidType()
        {
            base.SetupButtonsByPaidType();

            ESyncPaidType paidType = VRMeetingDataManager.instance.UsersData.Me.UserPaidType;

            if (ESyncPaidType.Free == paidType || ESyncPaidType.Personal == paidType)
            {
                Debug.Log("[PDSStatusBarForPdfWindowView][SetupButtonsByPaidType] User paid type is " + paidType.ToString());

                RemovePresentationWindowBtns();
            }
        }

        //Free user and Personal user can't use multi window to cast more content in one big screen
        private void RemovePresentationWindowBtns()
        {
            // Unity's Destroy takes effect later in the frame, so each field is nulled right away
            // so that the null checks in the rest of this view skip the buttons from now on.
            if (null != openPresentationWindowBtn)
            {
                GameObject.Destroy(openPresentationWindowBtn.gameObject);
                openPresentationWindowBtn = null;
            }

            if (null != closePresentationWindowBtn)
            {
                GameObject.Destroy(closePresentationWindowBtn.gameObject);
                closePresentationWindowBtn = null;
            }
        }

        /// <summary>
        /// Runs the base first, then handles the private-window case. The disabled-hover hint is
        /// turned off on every call, and turned back on only when the button is being disabled
        /// while the private PDF window count is over its limit, so an earlier warning does not
        /// linger.
        /// </summary>
        public override void SetUnPublishBtnEnable(bool inEnable)
        {
            base.SetUnPublishBtnEnable(inEnable);

            if (null != unPublishBtn)//For Private pds window
            {
                unPublishBtn.SetEnableHintWhenDisabled(false);//default not allow to hint when can't unpublic
                if (!inEnable && VRMeetingPDSContentWindowNumManager.Instance.IsOverPrivatePdfNumberLimit())
                {
                    Debug.Log("[PDSStatusBarForPdfWindowView][SetUnPublishBtnEnable] Over private pdf window number, need to show the warning when hover unpublic button");
                    unPublishBtn.SetEnableHintWhenDisabled(true);
                }
            }
        }

        //All the buttons in lowerControableBar of PDF window
        public override void HideAllButtons()
        {
            base.HideAllButtons();

            if (null != zoomOutBtn)
            {
                zoomOutBtn.gameObject.SetActive(false);
            }

            if (null != zoomInBtn)
            {
                zoomInBtn.gameObject.SetActive(false);
            }

            if (null != zoomValueText)
            {
                zoomValueText.gameObject.SetActive(false);
            }

            if (null != prevPageBtn)
            {
                prevPageBtn.gameObject.SetActive(false);
            }

            if (null != nextPageBtn)
            {
                nextPageBtn.gameObject.SetActive(false);
            }

            if (null != fitScreenBtn)
            {
                fitScreenBtn.gameObject.SetActive(false);
            }

            if (null != resetMoveBtn)
            {
                resetMoveBtn.gameObject.SetActive(false);
            }

            if (null != fitWidthBtn)
            {
                fitWidthBtn.gameObject.SetActive(false);
            }

            if (null != openPresentationWindowBtn)
            {
                openPresentationWindowBtn.gameObject.SetActive(false);
            }

            if (null != closePresentationWindowBtn)
            {
                closePresentationWindowBtn.gameObject.SetActive(false);
            }

            if (null != pageText)
            {
                pageText.gameObject.SetActive(false);
            }
        }
        

        /// <summary>
        /// Sets every PDF button's enable state without checking its current value and without
        /// applying page bounds. Enabling everything on page 1 leaves prev enabled until
        /// SetPageText or SetOwnerControlableBtnsEnable runs again.
        /// </summary>
        public override void SetAllBtnEnable(bool inEnable)
        {
            base.SetAllBtnEnable(inEnable);

            if (null != zoomOutBtn)
            {
                zoomOutBtn.SetBtnEnable(inEnable);
            }

            if (null != zoomInBtn)
            {
                zoomInBtn.SetBtnEnable(inEnable);
            }

            if (null != prevPageBtn)
            {
                prevPageBtn.SetBtnEnable(inEnable);
            }

            if (null != nextPageBtn)
            {
                nextPageBtn.SetBtnEnable(inEnable);
            }

            if (null != fitScreenBtn)
            {
                fitScreenBtn.SetBtnEnable(inEnable);
            }

            if (null != resetMoveBtn)
            {
                resetMoveBtn.SetBtnEnable(inEnable);
            }

            if (null != fitWidthBtn)
            {
                fitWidthBtn.SetBtnEnable(inEnable);
            }

            if (null != openPresentationWindowBtn)
            {
                openPresentationWindowBtn.SetBtnEnable(inEnable);
            }

            if (null != closePresentationWindowBtn)
            {
                closePresentationWindowBtn.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// Layout for a window cast to the big screen. inIsOwnerSelf takes precedence over the
        /// other two flags, and all three cases show the full set of zoom, paging and fit controls.
        /// Only the owner gets the presentation, cast and unpublish buttons and has unpublish
        /// disabled. Owner and space owner, member or creator get the close button. In every case
        /// the lock button is shown but disabled and the scale menu is disabled.
        /// </summary>
        public override void SetupBtnsWhenOnBigScreen(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
            if (inIsOwnerSelf)
            {
                this.ShowLowerControlBar(true); //if self is owner, window can down show lowerBar by vive trigger

                this.ShowLockTransformBtn(true);
                this.ShowUnlockTransformBtn(false);
                this.SwitchToOpenPresentationWindowBtn();
                this.SwitchToOpenCastToScreenSubMenuBtn();
                this.SwitchToUnPublishBtn();
                this.SwitchToOpenScaleMenuBtn();
                this.ShowCloseBtn(true);
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValue(true);
                this.ShowPrevPageBtn(true);
                this.ShowPageInput(true);
                this.ShowTotalPageText(true);
                this.ShowNextPageBtn(true);
                this.ShowFitScreenBtn(true);
                this.ShowResetMoveBtn(true);
                this.ShowFitWidthBtn(true);

                this.SetLockTransformBtnEnable(false);
                this.SetUnPublishBtnEnable(false);
                this.SetOpenScaleMenuBtnEnable(false);
            }
            else if (inIsSpaceOwnerOrMember || inIsDynamicSessionCreator)
            {
                this.ShowLowerControlBar(true); //if self is owner, window can down show lowerBar by vive trigger

                this.ShowLockTransformBtn(true);
                this.ShowUnlockTransformBtn(false);
                this.SwitchToOpenScaleMenuBtn();
                // Non-owners get the mirror button instead of the owner-only presentation, cast
                // and unpublish buttons.
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                this.ShowCloseBtn(true);
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValue(true);
                this.ShowPrevPageBtn(true);
                this.ShowPageInput(true);
                this.ShowTotalPageText(true);
                this.ShowNextPageBtn(true);
                this.ShowFitScreenBtn(true);
                this.ShowResetMoveBtn(true);
                this.ShowFitWidthBtn(true);

                this.SetLockTransformBtnEnable(false);
                this.SetOpenScaleMenuBtnEnable(false);
            }
            else
            {
                // Everyone else gets the same layout as the previous case, but without the close
                // button.
                this.ShowLowerControlBar(true); //if self is owner, window can down show lowerBar by vive trigger

                this.ShowLockTransformBtn(true);
                this.ShowUnlockTransformBtn(false);
                this.SwitchToOpenScaleMenuBtn();
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValue(true);
                this.ShowPrevPageBtn(true);
                this.ShowPageInput(true);
                this.ShowTotalPageText(true);
                this.ShowNextPageBtn(true);
                this.ShowFitScreenBtn(true);
                this.ShowResetMoveBtn(true);
                this.ShowFitWidthBtn(true);

                this.SetLockTransformBtnEnable(false);
                this.SetOpenScaleMenuBtnEnable(false);
            }
        }

        /// <summary>
        /// Layout for a window whose transform is locked: the unlock button replaces the lock
        /// button. The owner has cast, unpublish, scale and close disabled. Space owner, member or
        /// creator has scale and close disabled. Everyone else cannot use unlock or scale.
        /// </summary>
        public override void SetupBtnsWhenIsLockedTransform(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
            if (inIsOwnerSelf)
            {
                this.ShowLowerControlBar(true); //if self is owner, window can down show lowerBar by vive trigger

                this.ShowLockTransformBtn(false);
                this.ShowUnlockTransformBtn(true);
                this.SwitchToOpenPresentationWindowBtn();
                this.SwitchToOpenCastToScreenSubMenuBtn();
                this.SwitchToUnPublishBtn();
                this.SwitchToOpenScaleMenuBtn();
                this.ShowCloseBtn(true);
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValue(true);
                this.ShowPrevPageBtn(true);
                this.ShowPageInput(true);
                this.ShowTotalPageText(true);
                this.ShowNextPageBtn(true);
                this.ShowFitScreenBtn(true);
                this.ShowResetMoveBtn(true);
                this.ShowFitWidthBtn(true);

                // While locked, the owner keeps only presentation, lock-related and PDF viewing
                // controls usable.
                this.SetOpenCastToScreenMenuBtnEnable(false);
                this.SetUnPublishBtnEnable(false);
                this.SetOpenScaleMenuBtnEnable(false);
                this.SetCloseBtnEnable(false);
            }
            else if (inIsSpaceOwnerOrMember || inIsDynamicSessionCreator)
            {
                this.ShowLowerControlBar(true); //if self is owner, window can down show lowerBar by vive trigger

                this.ShowLockTransformBtn(false);
                this.ShowUnlockTransformBtn(true);
                this.SwitchToOpenScaleMenuBtn();
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                this.ShowCloseBtn(true);
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValue(true);
                this.ShowPrevPageBtn(true);
                this.ShowPageInput(true);
                this.ShowTotalPageText(true);
                this.ShowNextPageBtn(true);
                this.ShowFitScreenBtn(true);
                this.ShowResetMoveBtn(true);
                this.ShowFitWidthBtn(true);

                this.SetOpenScaleMenuBtnEnable(false);
                this.SetCloseBtnEnable(false);
            }
            else
            {
                this.ShowLowerControlBar(true); //if self is owner, window can down show lowerBar by vive trigger

                this.ShowLockTransformBtn(false);
                this.ShowUnlockTransformBtn(true);
                this.SwitchToOpenScaleMenuBtn();
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValue(true);
                this.ShowPrevPageBtn(true);
                this.ShowPageInput(true);
                this.ShowTotalPageText(true);
                this.ShowNextPageBtn(true);
                this.ShowFitScreenBtn(true);
                this.ShowResetMoveBtn(true);
                this.ShowFitWidthBtn(true);

                // Only this case disables the unlock button, so users without a role cannot
                // release the lock.
                this.SetUnLockTransformBtnEnable(false);
                this.SetOpenScaleMenuBtnEnable(false);
            }
        }

        /// <summary>
        /// Layout for a window that is neither on the big screen nor locked. The same role split
        /// and visible controls apply, but no button is disabled except lock for users without a
        /// role. Enable states are not reset to true here.
        /// </summary>
        public override void SetupBtnsWhenNotBigScreenAndNotLockTrans(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
            if (inIsOwnerSelf)
            {
                this.ShowLowerControlBar(true); //if self is owner, window can down show lowerBar by vive trigger

                this.ShowLockTransformBtn(true);
                this.ShowUnlockTransformBtn(false);
                this.SwitchToOpenPresentationWindowBtn();
                this.SwitchToOpenCastToScreenSubMenuBtn();
                this.SwitchToUnPublishBtn();
                this.SwitchToOpenScaleMenuBtn();
                this.ShowCloseBtn(true);
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValue(true);
                this.ShowPrevPageBtn(true);
                this.ShowPageInput(true);
                this.ShowTotalPageText(true);
                this.ShowNextPageBtn(true);
                this.ShowFitScreenBtn(true);
                this.ShowResetMoveBtn(true);
                this.ShowFitWidthBtn(true);
            }
            else if (inIsSpaceOwnerOrMember || inIsDynamicSessionCreator)
            {
                this.ShowLowerControlBar(true); //if self is owner, window can down show lowerBar by vive trigger

                this.ShowLockTransformBtn(true);
                this.ShowUnlockTransformBtn(false);
                this.SwitchToOpenScaleMenuBtn();
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                this.ShowCloseBtn(true);
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValue(true);
                this.ShowPrevPageBtn(true);
                this.ShowPageInput(true);
                this.ShowTotalPageText(true);
                this.ShowNextPageBtn(true);
                this.ShowFitScreenBtn(true);
                this.ShowResetMoveBtn(true);
                this.ShowFitWidthBtn(true);
            }
            else
            {
                this.ShowLowerControlBar(true); //if self is owner, window can down show lowerBar by vive trigger

                this.ShowLockTransformBtn(true);
                this.ShowUnlockTransformBtn(false);
                this.SwitchToOpenScaleMenuBtn();
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValue(true);
                this.ShowPrevPageBtn(true);
                this.ShowPageInput(true);
                this.ShowTotalPageText(true);
                this.ShowNextPageBtn(true);
                this.ShowFitScreenBtn(true);
                this.ShowResetMoveBtn(true);
                this.ShowFitWidthBtn(true);

                this.SetLockTransformBtnEnable(false);
            }
        }

        /// <summary>
        /// Layout for a private window, with no role branching: the publish button replaces
        /// unpublish, the lock buttons and enable states are not touched, and the full set of PDF
        /// viewing controls is shown.
        /// </summary>
        public override void SetupBtnsWhenPrivate()
        {
            this.ShowLowerControlBar(true); //if self is owner, window can down show lowerBar by vive trigger

            this.SwitchToOpenPresentationWindowBtn();
            this.SwitchToOpenCastToScreenSubMenuBtn();
            this.SwitchToPublishBtn();
            this.SwitchToOpenScaleMenuBtn();
            this.ShowCloseBtn(true);
            this.ShowZoomInBtn(true);
            this.ShowZoomOutBtn(true);
            this.ShowZoomValue(true);
            this.ShowPrevPageBtn(true);
            this.ShowPageInput(true);
            this.ShowTotalPageText(true);
            this.ShowNextPageBtn(true);
            this.ShowFitScreenBtn(true);
            this.ShowResetMoveBtn(true);
            this.ShowFitWidthBtn(true);
        }
    }
}
