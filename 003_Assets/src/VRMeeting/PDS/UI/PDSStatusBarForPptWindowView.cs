/*
 * Runs the button bar of a PDS window that shows a ppt file, on top of PDSStatusBarBaseView. It
 * localizes hint texts, shows and enables buttons by role and window state, and keeps the page
 * counter in step with the content. The SetupBtnsWhen* overrides pick button sets from three role
 * flags: owner, space owner/member or dynamic session creator, and everyone else. The paid type
 * can destroy the presentation window buttons, and after that each later step skips them through
 * null checks. Page changes come in through SetPageText, which updates the texts and the prev/next
 * states, then sends a PDSContentWindowChangePageEvent on the EventBus.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Altatro.VFB.Events;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// The status bar of pds ppt window view, only for ppt type
    /// </summary>
    public class PDSStatusBarForPptWindowView : PDSStatusBarBaseView
    {
        // ppt only control bar's texts
        [SerializeField] private TextMeshProUGUI nextPageBtnHintText;
        [SerializeField] private TextMeshProUGUI prevPageBtnHintText;
        [SerializeField] private TextMeshProUGUI reloadBtnHintText;
        [SerializeField] private TextMeshProUGUI muteBtnHintText;
        [SerializeField] private TextMeshProUGUI unmuteBtnHintText;
        [SerializeField] private TextMeshProUGUI openPresentationWindowBtnHintText;
        [SerializeField] private TextMeshProUGUI closePresentationWindowBtnHintText;

        // ppt only control bar's buttons
        [SerializeField] private InteractButton reloadBtn;
        /// <summary>
        /// prevPageBtn and nextPageBtn are used without a null check in
        /// SetPrevNextPageBtnStatusByCurPage, so both must be assigned before any page is set; the
        /// shown code checks the other buttons for null before use.
        /// </summary>
        [SerializeField] private InteractButton prevPageBtn;
        [SerializeField] private InteractButton nextPageBtn;
        [SerializeField] private InteractButton replayCurPageBtn;
        [SerializeField] private InteractButton muteBtn;
        [SerializeField] private InteractButton unMuteBtn;
        [SerializeField] private GameObject volumeBarGo;
        /// <summary>
        /// These two buttons can be destroyed and set to null by RemovePresentationWindowBtns, so
        /// any code that touches them has to keep checking for null.
        /// </summary>
        [SerializeField] protected InteractButton openPresentationWindowBtn;
        [SerializeField] protected InteractButton closePresentationWindowBtn;

        // two buttons for control bar, as keyboard displacement for ppt searching input
        [SerializeField] protected InteractButton openPresentationNoteBtn;
        [SerializeField] protected InteractButton closePresentationNoteBtn;
        /// <summary>
        /// When the presentation window button pair switches, only the local z of these two
        /// colliders is rewritten; x and y keep their current values.
        /// </summary>
        [SerializeField] protected Collider openPresentationWindowBtnCollider;
        [SerializeField] protected Collider closePresentationWindowBtnCollider;

        // displacement for control bar and input field
        [SerializeField] protected TextMeshProUGUI presentationNoteText; // field display input text
        /// <summary>
        /// ShowPresentationNote keeps presentationNoteGo and normalControlBarGo mutually exclusive:
        /// exactly one of the two is active after each call.
        /// </summary>
        [SerializeField] protected GameObject presentationNoteGo;
        [SerializeField] protected GameObject normalControlBarGo;

        // cur page/ total page
        [SerializeField] private TextMeshProUGUI pageText;
        /// <summary>
        /// ShowPageInputUi toggles pageInputRoot and pageText as opposites, so one of them is
        /// always visible, while HideAllButtons hides both.
        /// </summary>
        [SerializeField] private GameObject pageInputRoot;
        [SerializeField] private TextMeshProUGUI pageInputPageText;
        [SerializeField] private TextMeshProUGUI pageInputTotalPageText;

        /// <summary>
        /// Last pair passed to SetPageText, stored before any text is written, including a total of
        /// zero or below.
        /// </summary>
        private int curPage, totalPage;

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Subscribed here and removed in OnDisable with the same handler, so a disabled bar
            // does not react to creator changes and the subscription is never added twice.
            EventBus.StartListeningEvent<VfbSelfUserDynamicSessionCreatorChangedEvent>(OnVfbSelfUserDynamicSessionCreatorChangedEvent);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventBus.StopListeningEvent<VfbSelfUserDynamicSessionCreatorChangedEvent>(OnVfbSelfUserDynamicSessionCreatorChangedEvent);
        }

        /// <summary>
        /// When the local user's dynamic session creator status changes, the bar is rebuilt by
        /// delegating to SetupBtnsBasedOnOwnershipBigScrn, with Enter/Leave log lines around the
        /// call.
        /// </summary>
        private void OnVfbSelfUserDynamicSessionCreatorChangedEvent(VfbSelfUserDynamicSessionCreatorChangedEvent inEvent)
        {
            Debug.Log($"[PDSStatusBarForPptWindowView][OnVfbSelfUserDynamicSessionCreatorChangedEvent][Enter]");

            SetupBtnsBasedOnOwnershipBigScrn();

            Debug.Log($"[PDSStatusBarForPptWindowView][OnVfbSelfUserDynamicSessionCreatorChangedEvent][Leave]");
        }

        protected override void SetupL10nHintTexts()
        {
            base.SetupL10nHintTexts();

            // After the base texts are set, each hint is looked up from SmartLocalization's
            // LanguageManager by a fixed key; a hint text field left unassigned is skipped instead
            // of failing.
            if (null != nextPageBtnHintText)
            {
                nextPageBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PDF_ForwardBtn_Hint");
            }
            if (null != prevPageBtnHintText)
            {
                prevPageBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PDF_BackBtn_Hint");
            }
            if (null != reloadBtnHintText)
            {
                reloadBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_BtnHint_Reload");
            }
            if (null != muteBtnHintText)
            {
                muteBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_MuteBtn_Hint");
            }
            if (null != unmuteBtnHintText)
            {
                unmuteBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_UnmuteBtn_Hint");
            }
            if (null != openPresentationWindowBtnHintText)
            {
                openPresentationWindowBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PresenterWindow_Open_BtnHint");
            }
            if (null != closePresentationWindowBtnHintText)
            {
                closePresentationWindowBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PresenterWindow_Close_BtnHint");
            }
        }

        /// <summary>
        /// Only the open presentation window button is affected and the close button keeps its
        /// state; the null-conditional call does nothing once the buttons were removed for the paid
        /// type.
        /// </summary>
        public override void SetPresentBtnEnable(bool bEnable)
        {
            Debug.Log("[PDSStatusBarForPptWindowView][SetPresentBtnEnable] : " + bEnable);
            openPresentationWindowBtn?.SetBtnEnable(bEnable);
        }

        public override void ShowUpSellBtns()
        {
            // free user is able to use this function in ppt file, so nothing is shown here
            // don't show up sell buttons
            Debug.Log("[PDSStatusBarForPptWindowView][ShowUpSellBtns] Free user can use publish btn for PPT file");
            return;
        }

        /// <summary>
        /// Adds only Enter/Leave logging around the base behaviour.
        /// </summary>
        public override void SetOwnerControlableBtnsEnable(bool inEnable)
        {
            Debug.Log($"[PDSStatusBarForPptWindowView][SetOwnerControlableBtnsEnable][Enter]");

            base.SetOwnerControlableBtnsEnable(inEnable);

            Debug.Log($"[PDSStatusBarForPptWindowView][SetOwnerControlableBtnsEnable][Leave]");
        }

        #region note for prompt keyboard input

        /// <summary>
        /// Writes the given string unchanged into the note field that displays the input text; with
        /// no field assigned, only the log line runs.
        /// </summary>
        public void SetPresentationNoteText(string inStr)
        {
            Debug.Log("[PDSStatusBarForPptWindowView][SetPresentationNoteText] inStr : " + inStr);
            if (null != presentationNoteText)
            {
                presentationNoteText.text = inStr;
            }
        }

        // presenter window
        public override void SwitchToOpenPresentationWindowBtn()
        {
            // show/hide
            if (null != openPresentationWindowBtn)
            {
                // Shows the open button and hides the close one; each side is guarded because
                // RemovePresentationWindowBtns may have set it to null.
                openPresentationWindowBtn.gameObject.SetActive(true);
            }
            if (null != closePresentationWindowBtn)
            {
                closePresentationWindowBtn.gameObject.SetActive(false);
            }

            // turn on/off displacement collider
            if ((null != openPresentationWindowBtnCollider)&&(null != closePresentationWindowBtnCollider))
            {
                // Both colliders get the same local z, -42 when barController reports a window
                // co-owner and -5.9 otherwise, with x and y copied from the current position;
                // nothing moves unless both colliders are assigned.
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

            // In non-VR mode the visible open button is enabled and the hidden close button
            // disabled; in VR mode both enable states are left as they were.
            if (VRSystem.instance.IsNonVRMode)
            {
                openPresentationWindowBtn?.SetBtnEnable(true);
                closePresentationWindowBtn?.SetBtnEnable(false);
            }
        }
        public override void SwitchToClosePresentationWindowBtn()
        {
            // show/hide
            if (null != openPresentationWindowBtn)
            {
                // Same collider placement as SwitchToOpenPresentationWindowBtn, with the
                // visibility of the pair reversed.
                openPresentationWindowBtn.gameObject.SetActive(false);
            }
            if (null != closePresentationWindowBtn)
            {
                closePresentationWindowBtn.gameObject.SetActive(true);
            }

            // turn on/off displacement collider
            if ((null != openPresentationWindowBtnCollider) && (null != closePresentationWindowBtnCollider))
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

            // Unlike the open state, non-VR mode disables both buttons here, including the close
            // button that was just made visible.
            if (VRSystem.instance.IsNonVRMode)
            {
                openPresentationWindowBtn?.SetBtnEnable(false);
                closePresentationWindowBtn?.SetBtnEnable(false);
            }
        }

        /// <summary>
        /// The swap to the close button happens before the ClickEvent is raised, so the bar already
        /// shows the opened state when the event is sent.
        /// </summary>
        public void OnOpenPresentationWindowBtnClick()
        {
            // change state
            SwitchToClosePresentationWindowBtn();

            // trigger press event
            EventBus.TriggerEvent(new ClickEvent());
        }

        /// <summary>
        /// Inverse of OnOpenPresentationWindowBtnClick: it restores the open button first, then
        /// raises the same ClickEvent.
        /// </summary>
        public override void OnClosePresentationWindowBtnClick()
        {
            // change state
            SwitchToOpenPresentationWindowBtn();

            // trigger press event
            EventBus.TriggerEvent(new ClickEvent());
        }

        // note
        public void SwitchToOpenPresentationNoteBtn()
        {
            // show/hide
            if (null != openPresentationNoteBtn)
            {
                // Only visibility changes for the note pair; unlike the presentation window pair,
                // no collider position or enable state is touched.
                openPresentationNoteBtn.gameObject.SetActive(true);
            }
            if (null != closePresentationNoteBtn)
            {
                closePresentationNoteBtn.gameObject.SetActive(false);
            }
        }
        public void SwitchToClosePresentationNoteBtn()
        {
            // show/hide
            if (null != openPresentationNoteBtn)
            {
                openPresentationNoteBtn.gameObject.SetActive(false);
            }
            if (null != closePresentationNoteBtn)
            {
                closePresentationNoteBtn.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Opening swaps to the close-note button, replaces the normal control bar with the note
        /// panel, then raises a ClickEvent; OnClosePresentationNoteBtnClick undoes the first two
        /// steps in the same order.
        /// </summary>
        public void OnOpenPresentationNoteBtnClick()
        {
            // change state
            SwitchToClosePresentationNoteBtn();

            // displacement control bar to show input field
            ShowPresentationNote(true);

            // trigger press event
            EventBus.TriggerEvent(new ClickEvent());
        }

        public void OnClosePresentationNoteBtnClick()
        {
            // change state
            SwitchToOpenPresentationNoteBtn();

            // displacement control bar to show input field
            ShowPresentationNote(false);

            // trigger press event
            EventBus.TriggerEvent(new ClickEvent());
        }

        /// <summary>
        /// true shows the note panel and hides the normal control bar, false does the reverse;
        /// either object may be unassigned, and its null-conditional call is then skipped.
        /// </summary>
        public void ShowPresentationNote(bool inShow)
        {
            presentationNoteGo?.SetActive(inShow);
            normalControlBarGo?.SetActive(!inShow);
        }

        #endregion

        // Owner Only
        public override void ShowOwnerVisibleUis(bool inShow)
        {
            // Only logs; this override shows and hides no owner-only UI.
            Debug.Log("[PDSStatusBarForPptWindowView][ShowOwnerVisibleUis] inShow : " + inShow);
        }

        /// <summary>
        /// Stores the page pair, rewrites the three page texts, updates the prev/next enable
        /// states, then broadcasts the change. For example, (3, 12) writes "3 / 12" into pageText
        /// and "3" and "12" into the input texts, while (1, 0) clears all three to empty strings.
        /// </summary>
        public override void SetPageText(int inCurPage, int inTotalPage)
        {
            Debug.Log("[PDSStatusBarForPptWindowView][SetPageText] inCurPage : " + inCurPage + ", inTotalPage : " + inTotalPage);

            this.curPage = inCurPage;
            this.totalPage = inTotalPage;

            // empty as no ppt loaded
            if (inTotalPage <= 0)
            {
                // Any total of zero or below counts as nothing loaded, whatever the current page
                // is.
                this.pageText.text = string.Empty;
                this.pageInputPageText.text = string.Empty;
                this.pageInputTotalPageText.text = string.Empty;
            }
            else
            {
                // normal content, setup cur/total page
                this.pageText.text = string.Format("{0} / {1}", inCurPage, inTotalPage);
                this.pageInputPageText.text = inCurPage.ToString();
                // The event sent below reads pageText.text as just written, together with the
                // parent UI stack object's GameObject, so listeners receive an empty string when
                // nothing is loaded.
                this.pageInputTotalPageText.text = inTotalPage.ToString();
            }

            // show next/prev btn based on total page
            SetPrevNextPageBtnStatusByCurPage(inCurPage, inTotalPage);

            // Notify listener, so that window can get new pages and pages thumbnail
            EventBus.TriggerEvent(new PDSContentWindowChangePageEvent(this.barController.ParentUiStackObj.gameObject, this.pageText.text));
        }

        /// <summary>
        /// Chooses prev/next enable states from the page numbers alone, testing cur &lt;= 1 first
        /// and cur &gt;= total second. With a total of 10, page 1 gives prev off and next on, page
        /// 10 gives prev on and next off, and page 5 turns both on. Visibility is not changed here.
        /// </summary>
        private void SetPrevNextPageBtnStatusByCurPage(int inCurPage, int inTotalPage)
        {
            if (inCurPage <= 1)
            {
                // enable next, disable prev
                prevPageBtn.SetBtnEnable(false);
                nextPageBtn.SetBtnEnable(true);
            }
            else if (inCurPage >= inTotalPage)
            {
                // disable next, enable prev
                prevPageBtn.SetBtnEnable(true);
                nextPageBtn.SetBtnEnable(false);
            }
            else
            {
                // enable both
                prevPageBtn.SetBtnEnable(true);
                nextPageBtn.SetBtnEnable(true);
            }
        }

        /// <summary>
        /// Returns the displayed page text, or an empty string when pageText is unassigned; an
        /// empty string is also what SetPageText writes when no ppt is loaded.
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
        /// After the base setup, Free and Personal users lose the presentation window buttons for
        /// good: they are destroyed, not hidden, so later setup calls cannot bring them back.
        /// </summary>
        public override void SetupButtonsByPaidType()
        {
            base.SetupButtonsByPaidType();

            // The paid type is read from the local user's data on every call; any type other than
            // Free or Personal keeps the buttons.
            ESyncPaidType paidType = VRMeetingDataManager.instance.UsersData.Me.UserPaidType;
            if((ESyncPaidType.Free == paidType)||(ESyncPaidType.Personal== paidType))
            {
                Debug.Log($"[PDSStatusBarForPptWindowView][SetupButtonsByPaidType] User paid type is {paidType}");
                RemovePresentationWindowBtns();
            }
        }

        /// <summary>
        /// Unity's Destroy removes a GameObject only at the end of the frame, so the fields are set
        /// to null at once; that way every null check in this class skips the buttons straight
        /// away.
        /// </summary>
        private void RemovePresentationWindowBtns()
        {
            if (null != openPresentationWindowBtn)
            {
                Destroy(openPresentationWindowBtn.gameObject);
                openPresentationWindowBtn = null;
            }
            if (null != closePresentationWindowBtn)
            {
                Destroy(closePresentationWindowBtn.gameObject);
                closePresentationWindowBtn = null;
            }
        }

        /// <summary>
        /// Does nothing, so each ShowLowerControlBar(true) call in the setup methods has no effect
        /// for ppt windows.
        /// </summary>
        public override void ShowLowerControlBar(bool inShow)
        {
        }

        /// <summary>
        /// Each Show* helper from here on changes an object's active state only when it differs
        /// from the requested one, and skips references that are not assigned.
        /// </summary>
        private void ShowReloadBtn(bool inShow)
        {
            if ((null != reloadBtn)&&(reloadBtn.gameObject.activeSelf != inShow))
            {
                reloadBtn.gameObject.SetActive(inShow);
            }
        }

        private void ShowPrevPageBtn(bool inShow)
        {
            if ((null != prevPageBtn) && (prevPageBtn.gameObject.activeSelf != inShow))
            {
                prevPageBtn.gameObject.SetActive(inShow);
            }
        }

        private void ShowReplayCurPageBtn(bool inShow)
        {
            if ((null != replayCurPageBtn) && (replayCurPageBtn.gameObject.activeSelf != inShow))
            {
                replayCurPageBtn.gameObject.SetActive(inShow);
            }
        }

        private void ShowNextPageBtn(bool inShow)
        {
            if ((null != nextPageBtn) && (nextPageBtn.gameObject.activeSelf != inShow))
            {
                nextPageBtn.gameObject.SetActive(inShow);
            }
        }

        /// <summary>
        /// Shows either the page input root or the plain page text, never both; unlike the other
        /// helpers, it sets both objects without checking their current state.
        /// </summary>
        private void ShowPageInputUi(bool inShow)
        {
            if (null != pageText)
            {
                pageText.gameObject.SetActive(!inShow);
            }

            if (null != pageInputRoot)
            {
                pageInputRoot.gameObject.SetActive(inShow);
            }
        }

        private void ShowMuteBtn(bool inShow)
        {
            if ((null != muteBtn)&&(muteBtn.gameObject.activeSelf != inShow))
            {
                muteBtn.gameObject.SetActive(inShow);
            }
        }

        private void ShowUnMuteBtn(bool inShow)
        {
            if ((null != unMuteBtn)&&(unMuteBtn.gameObject.activeSelf != inShow))
            {
                unMuteBtn.gameObject.SetActive(inShow);
            }
        }

        /// <summary>
        /// volumeBarGo is already a GameObject, so .gameObject refers to the same object.
        /// </summary>
        private void ShowVolumeBar(bool inShow)
        {
            if ((null != volumeBarGo)&&(volumeBarGo.gameObject.activeSelf != inShow))
            {
                volumeBarGo.gameObject.SetActive(inShow);
            }
        }

        /// <summary>
        /// Set unpublish btn status, pf button will verify if enable 
        /// and then check UnderAuthorization status hint
        /// </summary>
        /// <param name="inEnable"></param>
        public override void SetUnPublishBtnEnable(bool inEnable)
        {   
            // The base runs first. Then the hint-when-disabled flag is cleared, and it is set
            // again only when the button is disabled and VRMeetingPDSContentWindowNumManager
            // reports the private ppt number limit exceeded. Clearing first means a hint set by an
            // earlier call does not stay on once the button is enabled or the limit no longer
            // applies.
            base.SetUnPublishBtnEnable(inEnable);

            if (null != unPublishBtn)
            {
                // if disable, check window amount limit status
                unPublishBtn.SetEnableHintWhenDisabled(false);
                if (false == inEnable)
                {
                    if (true == ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePptNumberLimit())
                    {
                        Debug.Log($"[PDSStatusBarForPptWindowView][SetUnPublishBtnEnable] Over private ppt window number, need to show the warning when hover unpublic button");
                        unPublishBtn.SetEnableHintWhenDisabled(true);
                    }
                }
            }
        }

        public override void HideAllButtons()
        {
            Debug.Log($"[PDSStatusBarForPptWindowView][HideAllButtons][Enter]");

            base.HideAllButtons();

            // The presentation window buttons are hidden directly here, and only if they are
            // currently active; pageText and pageInputRoot are both hidden, unlike
            // ShowPageInputUi, which always leaves one of them shown.
            if ((null != openPresentationWindowBtn) && (openPresentationWindowBtn.gameObject.activeSelf))
            {
                openPresentationWindowBtn.gameObject.SetActive(false);
            }

            if ((null != closePresentationWindowBtn) && (closePresentationWindowBtn.gameObject.activeSelf))
            {
                closePresentationWindowBtn.gameObject.SetActive(false);
            }

            ShowReloadBtn(false);
            ShowPrevPageBtn(false);
            ShowReplayCurPageBtn(false);
            ShowNextPageBtn(false);

            if (null != pageInputRoot)
            {
                pageInputRoot.gameObject.SetActive(false);
            }
            if (null != pageText)
            {
                pageText.gameObject.SetActive(false);
            }

            ShowMuteBtn(false);
            ShowUnMuteBtn(false);
            ShowVolumeBar(false);

            Debug.Log($"[PDSStatusBarForPptWindowView][HideAllButtons][Leave]");
        }

        // Only for transform and ppt specific btns, base style btn will be enable one by one in their own frame, dont disable it in sub frame
        public override void SetAllBtnEnable(bool inEnable)
        {
            // The presentation window buttons and the volume bar are left out here; only the six
            // ppt control buttons follow inEnable.
            Debug.Log($"[PDSStatusBarForPptWindowView][SetAllBtnEnable][Enter]");

            base.SetAllBtnEnable(inEnable);

            // ppt specific btns
            if (null != reloadBtn)
            {
                reloadBtn.SetBtnEnable(inEnable);
            }
            if (null != prevPageBtn)
            {
                prevPageBtn.SetBtnEnable(inEnable);
            }
            if (null != replayCurPageBtn)
            {
                replayCurPageBtn.SetBtnEnable(inEnable);
            }
            if (null != nextPageBtn)
            {
                nextPageBtn.SetBtnEnable(inEnable);
            }
            if (null != muteBtn)
            {
                muteBtn.SetBtnEnable(inEnable);
            }
            if (null != unMuteBtn)
            {
                unMuteBtn.SetBtnEnable(inEnable);
            }

            Debug.Log($"[PDSStatusBarForPptWindowView][SetAllBtnEnable][Leave]");
        }

        /// <summary>
        /// Picks one of three branches by role, testing the owner first, so an owner who is also a
        /// space member or session creator gets the owner set. The owner gets the presentation
        /// window, cast-to-screen, unpublish and close buttons; a space owner/member or dynamic
        /// session creator gets the mirror and close buttons instead; everyone else gets the mirror
        /// button without close. Every branch shows the page and audio controls, with mute shown
        /// and unmute hidden.
        /// </summary>
        public override void SetupBtnsWhenOnBigScreen(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
            Debug.Log($"[PDSStatusBarForPptWindowView][SetupBtnsWhenOnBigScreen][Enter] inIsOwnerSelf : {inIsOwnerSelf}, inIsSpaceOwnerOrMember : {inIsSpaceOwnerOrMember}, inIsDynamicSessionCreator : {inIsDynamicSessionCreator}");

            if ((inIsOwnerSelf))
            {
                ShowLowerControlBar(true);

                ShowLockTransformBtn(true);
                ShowUnlockTransformBtn(false);

                SwitchToOpenPresentationWindowBtn();
                SwitchToOpenCastToScreenSubMenuBtn();
                ShowUnPublishBtn(true);

                SwitchToOpenScaleMenuBtn();

                ShowReloadBtn(true);
                ShowCloseBtn(true);
                ShowReplayCurPageBtn(true);
                ShowPrevPageBtn(true);
                ShowPageInputUi(true);
                ShowNextPageBtn(true);
                ShowMuteBtn(true);
                ShowUnMuteBtn(false);
                ShowVolumeBar(true);

                // transform btns is enabled only when on screen
                SetLockTransformBtnEnable(false);
                // This goes through this class's override, so the over-limit warning hint on the
                // disabled unpublish button is evaluated here as well.
                SetUnPublishBtnEnable(false);
                SetOpenScaleMenuBtnEnable(false);
            }
            else if ((inIsSpaceOwnerOrMember) || (inIsDynamicSessionCreator))
            {
                ShowLowerControlBar(true);

                ShowLockTransformBtn(true);
                ShowUnlockTransformBtn(false);

                SwitchToOpenScaleMenuBtn();

                ShowReloadBtn(true);
                // MirrorBtnsView comes from the base class; the non-owner branches show the mirror
                // button where the owner branch shows the presentation window and cast-to-screen
                // buttons.
                MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                ShowCloseBtn(true);
                ShowReplayCurPageBtn(true);
                ShowPrevPageBtn(true);
                ShowPageInputUi(true);
                ShowNextPageBtn(true);
                ShowMuteBtn(true);
                ShowUnMuteBtn(false);
                ShowVolumeBar(true);

                // transform btns is enabled only when on screen
                SetLockTransformBtnEnable(false);
                SetOpenScaleMenuBtnEnable(false);
            }
            else
            {
                ShowLowerControlBar(true);

                ShowLockTransformBtn(true);
                ShowUnlockTransformBtn(false);

                SwitchToOpenScaleMenuBtn();

                ShowReloadBtn(true);
                MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                ShowReplayCurPageBtn(true);
                ShowPrevPageBtn(true);
                ShowPageInputUi(true);
                ShowNextPageBtn(true);
                ShowMuteBtn(true);
                ShowUnMuteBtn(false);
                ShowVolumeBar(true);

                // transform btns is enabled only when on screen
                SetLockTransformBtnEnable(false);
                SetOpenScaleMenuBtnEnable(false);
            }

            Debug.Log($"[PDSStatusBarForPptWindowView][SetupBtnsWhenOnBigScreen][Leave]");
        }
        /// <summary>
        /// Uses the same role split as SetupBtnsWhenOnBigScreen, but shows the unlock button
        /// instead of the lock one. The owner branch disables cast-to-screen, unpublish, scale and
        /// close; the space owner/member or creator branch disables scale and close; the last
        /// branch disables unlock and scale.
        /// </summary>
        public override void SetupBtnsWhenIsLockedTransform(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
            Debug.Log($"[PDSStatusBarForPptWindowView][SetupBtnsWhenIsLockedTransform][Enter] inIsOwnerSelf : {inIsOwnerSelf}, inIsSpaceOwnerOrMember : {inIsSpaceOwnerOrMember}, inIsDynamicSessionCreator : {inIsDynamicSessionCreator}");

            if (inIsOwnerSelf)
            {
                ShowLowerControlBar(true);

                ShowLockTransformBtn(false);
                ShowUnlockTransformBtn(true);

                SwitchToOpenPresentationWindowBtn();
                SwitchToOpenCastToScreenSubMenuBtn();

                ShowUnPublishBtn(true);

                SwitchToOpenScaleMenuBtn();

                ShowReloadBtn(true);
                ShowCloseBtn(true);
                ShowReplayCurPageBtn(true);
                ShowPrevPageBtn(true);
                ShowPageInputUi(true);
                ShowNextPageBtn(true);
                ShowMuteBtn(true);
                ShowUnMuteBtn(false);
                ShowVolumeBar(true);

                // transform btns is enabled only when on screen
                SetOpenCastToScreenMenuBtnEnable(false);
                // Disabling unpublish here also runs the private ppt limit check in
                // SetUnPublishBtnEnable.
                SetUnPublishBtnEnable(false);
                SetOpenScaleMenuBtnEnable(false);
                SetCloseBtnEnable(false);
            }
            else if ((inIsSpaceOwnerOrMember) || (inIsDynamicSessionCreator))
            {
                ShowLowerControlBar(true);

                ShowLockTransformBtn(false);
                ShowUnlockTransformBtn(true);

                SwitchToOpenScaleMenuBtn();

                ShowReloadBtn(true);
                MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                ShowCloseBtn(true);
                ShowReplayCurPageBtn(true);
                ShowPrevPageBtn(true);
                ShowPageInputUi(true);
                ShowNextPageBtn(true);
                ShowMuteBtn(true);
                ShowUnMuteBtn(false);
                ShowVolumeBar(true);

                // transform btns is enabled only when on screen
                SetOpenScaleMenuBtnEnable(false);
                SetCloseBtnEnable(false);
            }
            else
            {
                ShowLowerControlBar(true);

                ShowLockTransformBtn(false);
                ShowUnlockTransformBtn(true);

                SwitchToOpenScaleMenuBtn();

                ShowReloadBtn(true);
                MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                ShowReplayCurPageBtn(true);
                ShowPrevPageBtn(true);
                ShowPageInputUi(true);
                ShowNextPageBtn(true);
                ShowMuteBtn(true);
                ShowUnMuteBtn(false);
                ShowVolumeBar(true);

                // transform btns is enabled only when on screen
                SetUnLockTransformBtnEnable(false);
                SetOpenScaleMenuBtnEnable(false);
            }

            Debug.Log($"[PDSStatusBarForPptWindowView][SetupBtnsWhenIsLockedTransform][Leave]");
        }
        /// <summary>
        /// Shows the same button sets as the big-screen case, with the lock button visible. The
        /// owner and the space owner/member or creator branches leave all enable states unchanged;
        /// only the last branch disables the lock transform button.
        /// </summary>
        public override void SetupBtnsWhenNotBigScreenAndNotLockTrans(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
            Debug.Log($"[PDSStatusBarForPptWindowView][SetupBtnsWhenNotBigScreenAndNotLockTrans][Enter] inIsOwnerSelf : {inIsOwnerSelf}, inIsSpaceOwnerOrMember : {inIsSpaceOwnerOrMember}, inIsDynamicSessionCreator : {inIsDynamicSessionCreator}");

            if ((inIsOwnerSelf))
            {
                ShowLowerControlBar(true);

                ShowLockTransformBtn(true);
                ShowUnlockTransformBtn(false);

                SwitchToOpenPresentationWindowBtn();
                SwitchToOpenCastToScreenSubMenuBtn();

                ShowUnPublishBtn(true);

                SwitchToOpenScaleMenuBtn();

                ShowReloadBtn(true);
                ShowCloseBtn(true);
                ShowReplayCurPageBtn(true);
                ShowPrevPageBtn(true);
                ShowPageInputUi(true);
                ShowNextPageBtn(true);
                ShowMuteBtn(true);
                ShowUnMuteBtn(false);
                ShowVolumeBar(true);
            }
            else if ((inIsSpaceOwnerOrMember) || (inIsDynamicSessionCreator))
            {
                ShowLowerControlBar(true);

                ShowLockTransformBtn(true);
                ShowUnlockTransformBtn(false);

                SwitchToOpenScaleMenuBtn();

                ShowReloadBtn(true);
                MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                ShowCloseBtn(true);
                ShowReplayCurPageBtn(true);
                ShowPrevPageBtn(true);
                ShowPageInputUi(true);
                ShowNextPageBtn(true);
                ShowMuteBtn(true);
                ShowUnMuteBtn(false);
                ShowVolumeBar(true);
            }
            else
            {
                ShowLowerControlBar(true);

                ShowLockTransformBtn(true);
                ShowUnlockTransformBtn(false);

                SwitchToOpenScaleMenuBtn();

                ShowReloadBtn(true);
                MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                ShowReplayCurPageBtn(true);
                ShowPrevPageBtn(true);
                ShowPageInputUi(true);
                ShowNextPageBtn(true);
                ShowMuteBtn(true);
                ShowUnMuteBtn(false);
                ShowVolumeBar(true);

                // transform btns is enabled only when on screen
                SetLockTransformBtnEnable(false);
            }

            Debug.Log($"[PDSStatusBarForPptWindowView][SetupBtnsWhenNotBigScreenAndNotLockTrans][Leave]");
        }

        // private window
        public override void SetupBtnsWhenPrivate()
        {
            // Private windows get a single button set with no role split. The lock/unlock, reload
            // and mirror buttons are not touched, and SwitchToPublishBtn is used where the other
            // states call ShowUnPublishBtn.
            Debug.Log($"[PDSStatusBarForPptWindowView][SetupBtnsWhenPrivate][Enter]");

            ShowLowerControlBar(true);

            SwitchToOpenPresentationWindowBtn();
            SwitchToOpenCastToScreenSubMenuBtn();
            SwitchToPublishBtn();

            SwitchToOpenScaleMenuBtn();

            ShowCloseBtn(true);
            ShowReplayCurPageBtn(true);
            ShowPrevPageBtn(true);
            ShowPageInputUi(true);
            ShowNextPageBtn(true);
            ShowMuteBtn(true);
            ShowUnMuteBtn(false);
            ShowVolumeBar(true);

            // This runs after SwitchToOpenPresentationWindowBtn, which enables the open button in
            // non-VR mode, so the open button ends up disabled in every mode.
            SetPresentBtnEnable(false);

            Debug.Log($"[PDSStatusBarForPptWindowView][SetupBtnsWhenPrivate][Leave]");
        }
    }
}
