/*
 * Drives the status bar shown on a web-page content window: it localizes hint labels, decides
 * which browser, media, publish and cast buttons are visible and enabled, and reacts to hand
 * hovers over the URL and search area. Unity lifecycle calls OnEnable, which wires the hover and
 * event-bus listeners and resolves the owning web-page menu controller, and OnDisable removes
 * those listeners again. The base class calls the SetupBtns* overrides with the viewer's role, and
 * each override shows its own set of buttons and then asks the active web view handler to refresh
 * the zoom label. Hovering the search group swaps the URL display for search and edit buttons, and
 * a single 0.5 second coroutine, tracked in one field, swaps them back. Bookmark-menu state is
 * shared by the hover handlers, the public toggle methods and the publish and cast snapshot logic.
 */
namespace VRMeeting.PDS.UI
{
    using System;
    using System.Collections;
    using CommonComponent;
    using Menu.InteractionMenu;
    using SmartLocalization;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using VRMeeting.PDS.UI.ContentWindow;
    using VRMeeting.Altatro.VFB.Events;
    public class PDSStatusBarForWebPageWindowView : PDSStatusBarBaseView
    {
        /// <summary>
        /// Every hint text below is filled from a localization key in SetupL10nHintTexts; a missing
        /// reference is only logged there, not thrown.
        /// </summary>
        [SerializeField] private TextMeshProUGUI replayBtnHintText;
        [SerializeField] private TextMeshProUGUI playBtnHintText;
        [SerializeField] private TextMeshProUGUI pauseBtnHintText;
        [SerializeField] private TextMeshProUGUI stopBtnHintText;
        [SerializeField] private TextMeshProUGUI muteBtnHintText;
        [SerializeField] private TextMeshProUGUI unmuteBtnHintText;
        [SerializeField] private TextMeshProUGUI keyboardBtnHintText;
        [SerializeField] private TextMeshProUGUI backBtnHintText;
        [SerializeField] private TextMeshProUGUI reloadBtnHintText;
        [SerializeField] private TextMeshProUGUI forwardBtnHintText;
        [SerializeField] private TextMeshProUGUI bookmarkBtnHintText;
        [SerializeField] private TextMeshProUGUI bookmarkMenuBtnHintText;
        [SerializeField] private TextMeshProUGUI zoomInBtnHintText;
        [SerializeField] private TextMeshProUGUI zoomOutBtnHintText;
        [SerializeField] private TextMeshProUGUI playlistMenuHintText;
        [SerializeField] private TextMeshProUGUI playlistHintText;
        /// <summary>
        /// Written directly by SetZoomText without a null check, so this reference must be assigned
        /// whenever zoom text is pushed.
        /// </summary>
        [SerializeField] private TextMeshProUGUI zoomValueText;
        [SerializeField] private GameObject zoomIconGo;
        [SerializeField] private TextMeshProUGUI desktopViewBtnText;
        [SerializeField] private TextMeshProUGUI mobileViewBtnText;
        [SerializeField] private TextMeshProUGUI keywordSearchText;
        [SerializeField] private TextMeshProUGUI urlSearchText;
        /// <summary>
        /// Both title objects are deactivated by SetOnlyTitleText, which also has no null check, so
        /// they must be assigned before that call.
        /// </summary>
        [SerializeField] private GameObject titleObj;
        [SerializeField] private GameObject titleColider;
        /// <summary>
        /// Background images around the title and URL that are recolored together with the bar's
        /// published or private style; null entries are skipped.
        /// </summary>
        [SerializeField] private Image[] titleUrlImage;
        /// <summary>
        /// Hover source for the whole search group; entering it starts the swap from the URL
        /// display to the search and edit buttons.
        /// </summary>
        [SerializeField] private HoverInteractable searchGroupOnHoverInteractable;
        /// <summary>
        /// The search and URL-edit hover sources share one stay handler and one exit handler, so
        /// either one keeps the swapped state alive.
        /// </summary>
        [SerializeField] private HoverInteractable searchOnHoverInteractable;
        [SerializeField] private HoverInteractable urlEditOnHoverInteractable;
        /// <summary>
        /// URL display shown in the resting state; it is hidden whenever the search or edit buttons
        /// are shown, and the reverse.
        /// </summary>
        [SerializeField] private GameObject urlDisplayBtn;
        [SerializeField] private InteractButton refreshBtn;
        [SerializeField] private GameObject editUrlBtn;
        [SerializeField] private GameObject searchKeywordBtn;
        [SerializeField] private GameObject barForReceivers;
        [SerializeField] private InteractButton zoomInBtn;
        [SerializeField] private InteractButton zoomOutBtn;
        [SerializeField] private InteractButton prevPageBtn;
        [SerializeField] private InteractButton nextPageBtn;
        [SerializeField] private InteractButton reloadBtn;
        [SerializeField] private InteractButton openKeyboardBtn;
        [SerializeField] private InteractButton addToFavoriteBtn;
        [SerializeField] private InteractButton switchToFavoriteBtn;
        [SerializeField] private InteractButton muteBtn;
        [SerializeField] private InteractButton unMuteBtn;
        [SerializeField] private GameObject volumeBarGo;
        /// <summary>
        /// Set only by SetOnlyTitleText and never cleared within this class; it is read back
        /// through GetOnlyTitleText.
        /// </summary>
        private bool isOnlyTitleText;
        /// <summary>
        /// When true, hovering the search group keeps the URL display instead of showing search and
        /// edit buttons.
        /// </summary>
        private bool isBookmarkMenuEnable;
        public bool IsBookmarkMenuEnable
        {
            get { return this.isBookmarkMenuEnable; }
        }

        /// <summary>
        /// Raised with this view as sender and the new bookmark-menu state, both by
        /// SetBookmarkMenuEnable and by ToggleBookmarkMenu.
        /// </summary>
        public EventHandler<bool> OnBookmarkMenuEnableChanged;
        /// <summary>
        /// Each listener added here has a matching removal in OnDisable, so enable and disable
        /// cycles never stack duplicate handlers.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            this.searchGroupOnHoverInteractable.everySingleHandHoverEnterEvents.AddListener(this.OnSearchGroupEverySingleHandHoverEnter);
            this.searchOnHoverInteractable.everySingleHandHoverStayEvents.AddListener(this.OnSearchOrUrlEditEverySingleHandHoverStay);
            this.searchOnHoverInteractable.everySingleHandHoverExitEvents.AddListener(this.OnSearchOrUrlEditEverySingleHandHoverExit);

            this.urlEditOnHoverInteractable.everySingleHandHoverStayEvents.AddListener(this.OnSearchOrUrlEditEverySingleHandHoverStay);
            this.urlEditOnHoverInteractable.everySingleHandHoverExitEvents.AddListener(this.OnSearchOrUrlEditEverySingleHandHoverExit);

            // The listener is registered only while the bar is enabled, so a disabled bar does not
            // react when the event fires.
            EventBus.StartListeningEvent<VfbSelfUserDynamicSessionCreatorChangedEvent>(this.OnVfbSelfUserDynamicSessionCreatorChangedEvent);

            // The `as` cast gives null when the parent stack object is not a web-page menu
            // controller, and every zoom refresh below checks for that null.
            this.windowController = this.barController.ParentUiStackObj as PDSContentWindowWebPageMenuController;
        }

        /// <summary>
        /// Removes exactly the listeners OnEnable added; the running revert coroutine is left alone
        /// here.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            this.searchGroupOnHoverInteractable.everySingleHandHoverEnterEvents.RemoveListener(this.OnSearchGroupEverySingleHandHoverEnter);
            this.searchOnHoverInteractable.everySingleHandHoverStayEvents.RemoveListener(this.OnSearchOrUrlEditEverySingleHandHoverStay);
            this.searchOnHoverInteractable.everySingleHandHoverExitEvents.RemoveListener(this.OnSearchOrUrlEditEverySingleHandHoverExit);
            this.urlEditOnHoverInteractable.everySingleHandHoverStayEvents.RemoveListener(this.OnSearchOrUrlEditEverySingleHandHoverStay);
            this.urlEditOnHoverInteractable.everySingleHandHoverExitEvents.RemoveListener(this.OnSearchOrUrlEditEverySingleHandHoverExit);
            EventBus.StopListeningEvent<VfbSelfUserDynamicSessionCreatorChangedEvent>(this.OnVfbSelfUserDynamicSessionCreatorChangedEvent);
        }

        /// <summary>
        /// Hands off to the base method SetupBtnsBasedOnOwnershipBigScrn each time the self-user
        /// dynamic session creator event arrives, with enter and leave log lines around the call.
        /// </summary>
        private void OnVfbSelfUserDynamicSessionCreatorChangedEvent(VfbSelfUserDynamicSessionCreatorChangedEvent inEvent)
        {
            Debug.Log("[PDSStatusBarForWebPageWindowView][OnVfbSelfUserDynamicSessionCreatorChangedEvent][Enter]");
            this.SetupBtnsBasedOnOwnershipBigScrn();
            Debug.Log("[PDSStatusBarForWebPageWindowView][OnVfbSelfUserDynamicSessionCreatorChangedEvent][Leave]");
        }

        /// <summary>
        /// Runs the base localization first and then fills this bar's own hint labels; each key
        /// passes through SetLocalizationKey and falls back to the raw key when it has no
        /// translation.
        /// </summary>
        protected override void SetupL10nHintTexts()
        {
            base.SetupL10nHintTexts();

            this.SetLocalizationKey(this.replayBtnHintText, "STRING_ContentWindow_WebViPlayer_ReplayBtn_Hint");
            this.SetLocalizationKey(this.playBtnHintText, "STRING_ContentWindow_WebViPlayer_PlayBtn_Hint");
            this.SetLocalizationKey(this.pauseBtnHintText, "STRING_ContentWindow_WebViPlayer_PauseBtn_Hint");
            this.SetLocalizationKey(this.stopBtnHintText, "STRING_ContentWindow_WebViPlayer_StopBtn_Hint");
            this.SetLocalizationKey(this.muteBtnHintText, "STRING_ContentWindow_WebViPlayer_MuteBtn_Hint");
            this.SetLocalizationKey(this.unmuteBtnHintText, "STRING_ContentWindow_WebViPlayer_UnmuteBtn_Hint");
            this.SetLocalizationKey(this.keyboardBtnHintText, "STRING_ContentWindow_WebPage_OpenKeyBoardBtn_Hint");
            this.SetLocalizationKey(this.backBtnHintText, "STRING_ContentWindow_WebPage_BackBtn_Hint");
            this.SetLocalizationKey(this.reloadBtnHintText, "STRING_ContentWindow_WebPage_ReloadBtn_Hint");
            this.SetLocalizationKey(this.forwardBtnHintText, "STRING_ContentWindow_WebPage_ForwardBtn_Hint");
            this.SetLocalizationKey(this.bookmarkBtnHintText, "STRING_ContentWindow_WebPage_BookmarkBtn_Hint");
            this.SetLocalizationKey(this.bookmarkMenuBtnHintText, "STRING_ContentWindow_WebPage_BookmarkList_Hint");
            this.SetLocalizationKey(this.zoomInBtnHintText, "STRING_ContentWindow_ZoomInBtn_HintText");
            this.SetLocalizationKey(this.zoomOutBtnHintText, "STRING_ContentWindow_ZoomOutBtn_HintText");
            // The desktop, mobile, keyword-search and URL-edit labels use keys from different key
            // families, but they are resolved the same way.
            this.SetLocalizationKey(this.desktopViewBtnText, "STRING_BtnHint_Enable_DesktopMode");
            this.SetLocalizationKey(this.mobileViewBtnText, "STRING_BtnHint_Enable_MobileMode");
            this.SetLocalizationKey(this.keywordSearchText, "STRING_BtnHint_SearchBtn");
            this.SetLocalizationKey(this.urlSearchText, "STRING_ContentWindow_WebPage_Search_EditURL");
            this.SetLocalizationKey(this.playlistMenuHintText, "STRING_Lofi_Playlist_BtnHint");
            this.SetLocalizationKey(this.playlistHintText, "STRING_Lofi_AddToPlaylist_BtnHint");
        }

        /// <summary>
        /// Toggling enabled off and on makes each search label go through its disable and enable
        /// cycle, which prompts the text component to refresh what it shows; each label is skipped
        /// when unassigned.
        /// </summary>
        public override void ReEnableTitleText()
        {
            base.ReEnableTitleText();

            if(this.keywordSearchText != null)
            {
                this.keywordSearchText.enabled = false;
                this.keywordSearchText.enabled = true;
            }

            if(this.urlSearchText != null)
            {
                this.urlSearchText.enabled = false;
                this.urlSearchText.enabled = true;
            }
        }

        /// <summary>
        /// Chooses the bookmark hint from the toggle state: true shows the remove-bookmark text,
        /// false shows the add-bookmark text, which is also the value set in SetupL10nHintTexts.
        /// </summary>
        public void SetBookmarkHitText(bool isClicked)
        {
            string key = "STRING_ContentWindow_WebPage_BookmarkBtn_Hint";

            if(isClicked)
            {
                key = "STRING_ContentWindow_WebPage_RemoveBookmarkBtn_Hint";
            }

            this.SetLocalizationKey(this.bookmarkBtnHintText, key);
        }

        /// <summary>
        /// Same pattern for the playlist hint: true gives the remove-from-playlist key, false the
        /// add-to-playlist key.
        /// </summary>
        public void SetPlaylistHitText(bool isClicked)
        {
            string key = "STRING_Lofi_AddToPlaylist_BtnHint";

            if(isClicked)
            {
                key = "STRING_Lofi_RemoveFromPlaylist_BtnHint";
            }

            this.SetLocalizationKey(this.playlistHintText, key);
        }

        /// <summary>
        /// Shared by every hint update in this class, so a missing label only logs a warning with
        /// the key and never throws.
        /// </summary>
        private void SetLocalizationKey(TextMeshProUGUI uguiText, string key)
        {
            if(uguiText == null)
            {
                Debug.LogWarning("[PDSStatusBarForWebPageWindowView][SetLocalizationKey] text is null, key:" + key);
                return;
            }

            // A null lookup result shows the key itself, so an untranslated key stays visible on
            // screen; an empty string that is not null would be shown as empty.
            string localText = LanguageManager.Instance.GetTextValue(key);
            if (localText != null)
            {
                uguiText.text = localText;
            }
            else
            {
                uguiText.text = key;
            }
        }

        /// <summary>
        /// Snapshots of button enable states taken when the bookmark menu opens; they start as
        /// true, so a restore without an earlier snapshot enables the buttons.
        /// </summary>
        private bool isPrePublishBtnEnable = true;
        private bool isPreCastBtnEnable = true;
        private bool isPreUnPublishBtnEnable = true;
        private bool isPreUnCastBtnEnable = true;
        /// <summary>
        /// Once set through SetNotSwitchToUnPublishOnce, this flag stays true for the life of the
        /// component, because no member of the class clears it.
        /// </summary>
        private bool notSwitchToUnPublishOnce;
        public void SetNotSwitchToUnPublishOnce()
        {
            this.notSwitchToUnPublishOnce = true;
        }
        /// <summary>
        /// While the flag is set, the click returns before the base handler runs, so a publish
        /// click does nothing.
        /// </summary>
        public override void OnPublishBtnClick()
        {
            if (this.notSwitchToUnPublishOnce)
            {
                return;
            }
            base.OnPublishBtnClick();
        }
        /// <summary>
        /// Restores a single screen's cast entry in the cast submenu and then resets the root cast
        /// control to its open-submenu form.
        /// </summary>
        public void UnCastToScreenBtnToNormal(int screenIndex)
        {
            base.castToScreenSubMenu.ShowCastBtn(screenIndex);

            base.castToScreenSubMenu.SwitchToOpenCastToScreenSubMenuBtn();
        }

        /// <summary>
        /// Writes the given text as is, so the caller is responsible for any formatting such as a
        /// percent sign.
        /// </summary>
        public void SetZoomText(string text)
        {
            zoomValueText.text = text;
        }

        
        /// <summary>
        /// Replaces the base behavior without calling it: the upsell publish and cast buttons are
        /// shown with a localized plan-limit hint, and the normal publish, unpublish, cast root and
        /// cast lock controls are hidden.
        /// </summary>
        public override void ShowUpSellBtns()
        {
            Debug.Log("[PDSStatusBarForWebPageWindowView][ShowUpSellBtns]");
            if (null != this.publishBtnForUpSell)
            {
                this.publishBtnForUpSell.gameObject.SetActive(true);
            }
            if (null != this.castToScreenBtnForUpSell)
            {
                this.castToScreenBtnForUpSell.gameObject.SetActive(true);
            }
            if (null != this.freeUserUpsellHintText)
            {
                this.freeUserUpsellHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_Plan_Limitation_BtnHint");
            }

            // Each regular control is hidden only when it is assigned, so a prefab without some of
            // them still works.
            if (null != this.publishBtn)
            {
                this.publishBtn.gameObject.SetActive(false);
            }
            if (null != this.unPublishBtn)
            {
                this.unPublishBtn.gameObject.SetActive(false);
            }
            if (null != this.castToScreenRootBtn)
            {
                this.castToScreenRootBtn.gameObject.SetActive(false);
            }
            if (null != this.castToScreenBtnLock)
            {
                this.castToScreenBtnLock.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// This and the following Switch overrides only forward to the base, so the setup methods
        /// below get exactly the base behavior.
        /// </summary>
        public override void SwitchToPublishBtn()
        {
            base.SwitchToPublishBtn();
        }

        public override void SwitchToUnPublishBtn()
        {
            base.SwitchToUnPublishBtn();
        }

        public override void SwitchToPublishBtnLock()
        {
            base.SwitchToPublishBtnLock();
        }

        public override void SwitchToOpenCastToScreenSubMenuBtn()
        {
            base.SwitchToOpenCastToScreenSubMenuBtn();
        }

        public override void SwitchToCloseCastToScreenSubMenuBtn()
        {
            base.SwitchToCloseCastToScreenSubMenuBtn();
        }

        public override void SwitchToOpenCastToScreenSubMenuLock()
        {
            base.SwitchToOpenCastToScreenSubMenuLock();
        }

        /// <summary>
        /// Returns the empty string rather than null when the base title text is not assigned, so
        /// callers can use the result without a check.
        /// </summary>
        public virtual string GetTitleText()
        {
            if (null != this.titleText)
            {
                return this.titleText.text;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Marks the bar as title-only and hides the title object together with its collider, so
        /// the title no longer takes hover or touch input.
        /// </summary>
        public virtual void SetOnlyTitleText()
        {
            this.isOnlyTitleText = true;
            this.titleObj.SetActive(false);
            this.titleColider.SetActive(false);
        }

        public virtual bool GetOnlyTitleText()
        {
            return this.isOnlyTitleText;
        }

        /// <summary>
        /// Calls the base recoloring first and then applies the same published color to every extra
        /// title and URL image.
        /// </summary>
        public override void ChangeBgToPublishedStyle()
        {
            base.ChangeBgToPublishedStyle();

            // If the array is empty nothing happens; null entries are skipped inside
            // SetBgColorByImage.
            foreach (Image image in this.titleUrlImage)
            {
                this.SetBgColorByImage(image, this.publishedBgColor);
            }
        }

        public override void ChangeBgToPrivateStyle()
        {
            base.ChangeBgToPrivateStyle();

            foreach (Image image in this.titleUrlImage)
            {
                this.SetBgColorByImage(image, this.privateBgColor);
            }
        }

        /// <summary>
        /// Null guard, so a gap in the serialized image array does not break the recoloring of the
        /// other images.
        /// </summary>
        private void SetBgColorByImage(Image nowImage, Color color)
        {
            if(null != nowImage)
            {
                nowImage.color = color;
            }
        }

        /// <summary>
        /// Raises the event even when the value does not change, so subscribers must accept
        /// repeated notifications.
        /// </summary>
        public void SetBookmarkMenuEnable(bool isBookmarkMenuEnable)
        {
            this.isBookmarkMenuEnable = isBookmarkMenuEnable;
            this.OnBookmarkMenuEnableChanged?.Invoke(this, isBookmarkMenuEnable);
        }

        /// <summary>
        /// Flips the state and reports the new value; for example, false becomes true and
        /// subscribers receive true.
        /// </summary>
        public void ToggleBookmarkMenu()
        {
            this.isBookmarkMenuEnable = !this.isBookmarkMenuEnable;
            this.OnBookmarkMenuEnableChanged?.Invoke(this, this.isBookmarkMenuEnable);
        }

        /// <summary>
        /// Sticky switch: after ForceDisableAllUrlAndSearchBar sets it, SetBtnsToVideoMode and
        /// SetBtnsToNormalMode return without changing anything.
        /// </summary>
        private bool isForceDisableAllUrlAndSearchBar;
        /// <summary>
        /// Hides the URL display and both search and edit buttons at once and sets the sticky flag
        /// for later mode changes.
        /// </summary>
        public void ForceDisableAllUrlAndSearchBar()
        {
            this.isForceDisableAllUrlAndSearchBar = true;
            this.urlDisplayBtn.SetActive(false);
            this.SetSearchEditButtonActive(false, false);
        }

        /// <summary>
        /// In video mode the URL display and the search and edit buttons are all hidden, unless the
        /// force-disable flag already fixed that state.
        /// </summary>
        public void SetBtnsToVideoMode()
        {
            if(this.isForceDisableAllUrlAndSearchBar)
            {
                return;
            }

            this.urlDisplayBtn.SetActive(false);
            this.SetSearchEditButtonActive(false, false);
        }
        
        /// <summary>
        /// Restores the resting layout, with the URL display shown and search and edit hidden,
        /// unless the force-disable flag is set.
        /// </summary>
        public void SetBtnsToNormalMode()
        {
            if (this.isForceDisableAllUrlAndSearchBar)
            {
                return;
            }

            Debug.Log("[PDSStatusBarForWebPageWindowView][SetBtnsToNormalMode] urlDisplayBtn true");
            this.urlDisplayBtn.SetActive(true);
            this.SetSearchEditButtonActive(false, false);
        }

        
        /// <summary>
        /// Both receiver methods go through ShowRefreshBtn, which is null-guarded and skips the
        /// call when the state already matches.
        /// </summary>
        public void ShowReceiverRefreshBtn()
        {
            Debug.Log("[PDSStatusBarForWebPageWindowView][ShowReceiverRefreshBtn]");
            this.ShowRefreshBtn(true);
        }

        public void HideReceiverRefreshBtn()
        {
            Debug.Log("[PDSStatusBarForWebPageWindowView][HideReceiverRefreshBtn]");
            this.ShowRefreshBtn(false);
        }

        /// <summary>
        /// Cancels any pending revert first, so a new hover entry never lets an older timer swap
        /// the buttons back early.
        /// </summary>
        public void OnSearchGroupEverySingleHandHoverEnter(Hand hand, InputInfo info)
        {
            if(this.hideUrlAndSearchAndShowUrlDisplay != null)
            {
                this.StopCoroutine(this.hideUrlAndSearchAndShowUrlDisplay);
                this.hideUrlAndSearchAndShowUrlDisplay = null;
            }

            // With the bookmark menu closed, the URL display gives way to the search controls for
            // a short time; with it open, the resting layout is forced.
            if (!this.isBookmarkMenuEnable)
            {
                this.urlDisplayBtn.SetActive(false);
                // In non-VR mode only the keyword search button appears; in VR both search and URL
                // edit appear.
                if (VRSystem.instance.IsNonVRMode)
                {
                    this.SetSearchEditButtonActive(true, false);
                }
                else
                {
                    this.SetSearchEditButtonActive(true, true);
                }
                // The revert starts right away, so if the hand never reaches the search or edit
                // buttons, the URL display comes back after 0.5 seconds.
                this.hideUrlAndSearchAndShowUrlDisplay = this.StartCoroutine(this.HideUrlAndSearchAndShowUrlDisplay());
            }
            else
            {
                // Bookmark menu open: the URL display stays and the search controls stay hidden,
                // and no revert timer is started.
                Debug.Log("[PDSStatusBarForWebPageWindowView][OnSearchGroupEverySingleHandHoverEnter] urlDisplayBtn true");
                this.urlDisplayBtn.SetActive(true);
                this.SetSearchEditButtonActive(false, false);
            }
        }

        /// <summary>
        /// Handle of the one pending revert coroutine; every start is preceded by a stop, so at
        /// most one revert is pending at a time.
        /// </summary>
        private Coroutine hideUrlAndSearchAndShowUrlDisplay = null;
        /// <summary>
        /// Called on every hover frame over the search or edit button; cancelling the timer here
        /// keeps those buttons up while the hand stays on them.
        /// </summary>
        public void OnSearchOrUrlEditEverySingleHandHoverStay(Hand hand, InputInfo info)
        {
            if (this.hideUrlAndSearchAndShowUrlDisplay != null)
            {
                this.StopCoroutine(this.hideUrlAndSearchAndShowUrlDisplay);
                this.hideUrlAndSearchAndShowUrlDisplay = null;
            }
        }

        /// <summary>
        /// Restarts the 0.5 second timer when the hand leaves. For example, enter the group at 0 s,
        /// reach the search button at 0.3 s and cancel, leave at 2.0 s, and the revert happens at
        /// 2.5 s.
        /// </summary>
        public void OnSearchOrUrlEditEverySingleHandHoverExit(Hand hand, InputInfo info)
        {
            if (this.hideUrlAndSearchAndShowUrlDisplay != null)
            {
                this.StopCoroutine(this.hideUrlAndSearchAndShowUrlDisplay);
                this.hideUrlAndSearchAndShowUrlDisplay = null;
            }
            this.hideUrlAndSearchAndShowUrlDisplay = this.StartCoroutine(this.HideUrlAndSearchAndShowUrlDisplay());
        }

        /// <summary>
        /// Waits, then restores the resting layout; stopping the coroutine during the wait is what
        /// keeps the search controls visible.
        /// </summary>
        IEnumerator HideUrlAndSearchAndShowUrlDisplay()
        {
            // Scaled game time is used, so a time scale of 0 would keep the search controls up
            // until time resumes.
            yield return new WaitForSeconds(0.5f);
            Debug.Log("[PDSStatusBarForWebPageWindowView][HideUrlAndSearchAndShowUrlDisplay] urlDisplayBtn true");
            this.urlDisplayBtn.SetActive(true);
            this.SetSearchEditButtonActive(false, false);
        }

        /// <summary>
        /// Set in OnEnable; null when the parent is not a web-page menu controller, in which case
        /// the zoom label refresh is skipped.
        /// </summary>
        private PDSContentWindowWebPageMenuController windowController;
        /// <summary>
        /// Must be called with true and later with false: true snapshots the publish, unpublish and
        /// cast enable states and disables them, and false restores the snapshot.
        /// </summary>
        public void DisableCastAndPublishBtnByBookmarkMenu(bool isBookmarkMenuEnable)
        {
            Debug.Log(string.Format("[PDSStatusBarForWebPageWindowView][DisableCastAndPublishBtnByBookmarkMenu] isEnable:{0}", isBookmarkMenuEnable));
            if (isBookmarkMenuEnable)
            {
                // Two true calls in a row would snapshot states that are already disabled, so the
                // later false call would restore them as disabled.
                this.isPrePublishBtnEnable = this.publishBtn.IsEnable;
                this.isPreUnPublishBtnEnable = this.unPublishBtn.IsEnable;
                this.isPreCastBtnEnable = this.castToScreenRootBtn.IsEnable;
                // The disabled hint is turned off so hovering the locked buttons shows no hint
                // while the bookmark menu is open.
                this.publishBtn.SetEnableHintWhenDisabled(false);
                this.publishBtn.SetBtnEnable(false);
                this.unPublishBtn.SetEnableHintWhenDisabled(false);
                this.unPublishBtn.SetBtnEnable(false);
                this.castToScreenRootBtn.SetBtnEnable(false);
            }
            else
            {
                // The hints are turned back on before the saved states are restored, in the same
                // order for publish and unpublish.
                this.publishBtn.SetEnableHintWhenDisabled(true);
                this.unPublishBtn.SetEnableHintWhenDisabled(true);
                this.publishBtn.SetBtnEnable(this.isPrePublishBtnEnable);
                this.unPublishBtn.SetBtnEnable(this.isPreUnPublishBtnEnable);
                this.castToScreenRootBtn.SetBtnEnable(this.isPreCastBtnEnable);
            }
        }

        /// <summary>
        /// The argument order is search then edit; the order in which the two objects are set does
        /// not change the outcome.
        /// </summary>
        private void SetSearchEditButtonActive(bool bEnableSearch, bool bEnableEdit)
        {
            this.editUrlBtn.SetActive(bEnableEdit);
            this.searchKeywordBtn.SetActive(bEnableSearch);
        }

        /// <summary>
        /// This and the other Show helpers below skip unassigned references and call SetActive only
        /// when the state actually changes, so repeated setup calls do not trigger extra activation
        /// callbacks.
        /// </summary>
        private void ShowSearchBar(bool inShow)
        {
            if (null != this.urlDisplayBtn)
            {
                if (this.urlDisplayBtn.activeSelf != inShow)
                {
                    this.urlDisplayBtn.SetActive(inShow);
                }
            }
        }

        /// <summary>
        /// Also used by the receiver show and hide methods, so the refresh button follows the same
        /// null and no-change rules.
        /// </summary>
        private void ShowRefreshBtn(bool inShow)
        {
            if (null != this.refreshBtn)
            {
                if (this.refreshBtn.gameObject.activeSelf != inShow)
                {
                    this.refreshBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowZoomInBtn(bool inShow)
        {
            if (null != this.zoomInBtn)
            {
                if (this.zoomInBtn.gameObject.activeSelf != inShow)
                {
                    this.zoomInBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowZoomOutBtn(bool inShow)
        {
            if (null != this.zoomOutBtn)
            {
                if (this.zoomOutBtn.gameObject.activeSelf != inShow)
                {
                    this.zoomOutBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowZoomValueText(bool inShow)
        {
            if (null != this.zoomValueText)
            {
                if (this.zoomValueText.gameObject.activeSelf != inShow)
                {
                    this.zoomValueText.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowZoomIcon(bool inShow)
        {
            if (null != this.zoomIconGo)
            {
                if (this.zoomIconGo.activeSelf != inShow)
                {
                    this.zoomIconGo.SetActive(inShow);
                }
            }
        }

        private void ShowReloadCurPageBtn(bool inShow)
        {
            if (null != this.reloadBtn)
            {
                if (this.reloadBtn.gameObject.activeSelf != inShow)
                {
                    this.reloadBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowPrevPageBtn(bool inShow)
        {
            if (null != this.prevPageBtn)
            {
                if (this.prevPageBtn.gameObject.activeSelf != inShow)
                {
                    this.prevPageBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowNextPageBtn(bool inShow)
        {
            if (null != this.nextPageBtn)
            {
                if (this.nextPageBtn.gameObject.activeSelf != inShow)
                {
                    this.nextPageBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowOpenKeyboardBtn(bool inShow)
        {
            if (null != this.openKeyboardBtn)
            {
                if (this.openKeyboardBtn.gameObject.activeSelf != inShow)
                {
                    this.openKeyboardBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowAddFavoriteBtn(bool inShow)
        {
            if (null != this.addToFavoriteBtn)
            {
                if (this.addToFavoriteBtn.gameObject.activeSelf != inShow)
                {
                    this.addToFavoriteBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowSwitchToFavoriteBtn(bool inShow)
        {
            if (null != this.switchToFavoriteBtn)
            {
                if (this.switchToFavoriteBtn.gameObject.activeSelf != inShow)
                {
                    this.switchToFavoriteBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowMuteBtn(bool inShow)
        {
            if (null != this.muteBtn)
            {
                if (this.muteBtn.gameObject.activeSelf != inShow)
                {
                    this.muteBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowUnMuteBtn(bool inShow)
        {
            if (null != this.unMuteBtn)
            {
                if (this.unMuteBtn.gameObject.activeSelf != inShow)
                {
                    this.unMuteBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void ShowVolumeBar(bool inShow)
        {
            if (null != this.volumeBarGo)
            {
                if (this.volumeBarGo.activeSelf != inShow)
                {
                    this.volumeBarGo.SetActive(inShow);
                }
            }
        }

        /// <summary>
        /// Changes interactivity only; visibility is handled by ShowZoomInBtn. An unassigned button
        /// is ignored.
        /// </summary>
        public void SetZoomInBtnEnable(bool inEnable)
        {
            if (null != this.zoomInBtn)
            {
                this.zoomInBtn.SetBtnEnable(inEnable);
            }
        }

        public void SetZoomOutBtnEnable(bool inEnable)
        {
            if (null != this.zoomOutBtn)
            {
                this.zoomOutBtn.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// After the base enable call, the disabled hint is off by default and is turned back on
        /// only when the button is being disabled while the private web-page window limit is
        /// exceeded.
        /// </summary>
        public override void SetUnPublishBtnEnable(bool inEnable)
        {
            base.SetUnPublishBtnEnable(inEnable);
            if (null != this.unPublishBtn)
            {
                // Reset on every call, so a hint switched on by an earlier over-limit call does
                // not stay when the button is later enabled.
                this.unPublishBtn.SetEnableHintWhenDisabled(false);

                // Example: inEnable false and limit exceeded turns the hint on; inEnable false
                // within the limit, or inEnable true, leaves it off.
                if(!inEnable && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivateWebPageNumberLimit())
                {
                    Debug.Log("[PDSStatusBarForWebPageWindowView][SetUnPublishBtnEnable] Over private web page window number, need to show the warning when hover unpublic button");
                    this.unPublishBtn.SetEnableHintWhenDisabled(true);
                }
            }
        }

        /// <summary>
        /// The base hides the shared controls, and then every web-page control is hidden through
        /// its null-guarded helper.
        /// </summary>
        public override void HideAllButtons()
        {
            base.HideAllButtons();
            this.ShowSearchBar(false);
            this.ShowRefreshBtn(false);
            this.ShowZoomInBtn(false);
            this.ShowZoomOutBtn(false);
            this.ShowZoomValueText(false);
            this.ShowZoomIcon(false);
            this.ShowReloadCurPageBtn(false);
            this.ShowPrevPageBtn(false);
            this.ShowNextPageBtn(false);
            this.ShowOpenKeyboardBtn(false);
            this.ShowAddFavoriteBtn(false);
            this.ShowSwitchToFavoriteBtn(false);
            this.ShowMuteBtn(false);
            this.ShowUnMuteBtn(false);
            this.ShowVolumeBar(false);
        }

        /// <summary>
        /// Changes interactivity of the base buttons and then of each web-page button; visibility
        /// is left as it is.
        /// </summary>
        public override void SetAllBtnEnable(bool inEnable)
        {
            base.SetAllBtnEnable(inEnable);
            if (null != this.refreshBtn)
            {
                this.refreshBtn.SetBtnEnable(inEnable);
            }
            this.SetZoomInBtnEnable(inEnable);
            this.SetZoomOutBtnEnable(inEnable);
            if (null != this.reloadBtn)
            {
                this.reloadBtn.SetBtnEnable(inEnable);
            }
            if (null != this.prevPageBtn)
            {
                this.prevPageBtn.SetBtnEnable(inEnable);
            }
            if (null != this.nextPageBtn)
            {
                this.nextPageBtn.SetBtnEnable(inEnable);
            }
            if (null != this.openKeyboardBtn)
            {
                this.openKeyboardBtn.SetBtnEnable(inEnable);
            }
            if (null != this.addToFavoriteBtn)
            {
                this.addToFavoriteBtn.SetBtnEnable(inEnable);
            }
            if (null != this.switchToFavoriteBtn)
            {
                this.switchToFavoriteBtn.SetBtnEnable(inEnable);
            }
            if (null != this.muteBtn)
            {
                this.muteBtn.SetBtnEnable(inEnable);
            }
            if (null != this.unMuteBtn)
            {
                this.unMuteBtn.SetBtnEnable(inEnable);
            }

        }
        /// <summary>
        /// The branches are checked in order, so the owner flag wins over the member and
        /// session-creator flags; buttons not named in a branch keep their earlier state.
        /// </summary>
        public override void SetupBtnsWhenOnBigScreen(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
            Debug.Log("[PDSStatusBarForWebPageWindowView][SetupBtnsWhenOnBigScreen][Enter]");
            // Owner layout: full browsing controls (search bar, zoom, navigation, keyboard,
            // favorites) plus cast and unpublish, while lock, unpublish and scale are disabled on
            // the big screen.
            if (inIsOwnerSelf)
            {
                this.ShowLowerControlBar(true);
                this.ShowSearchBar(true);
                this.ShowLockTransformBtn(true);
                this.ShowUnlockTransformBtn(false);
                this.SwitchToOpenCastToScreenSubMenuBtn();
                this.ShowUnPublishBtn(true);
                this.SwitchToOpenScaleMenuBtn();
                this.ShowCloseBtn(true);
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValueText(true);
                this.ShowZoomIcon(true);
                this.ShowPrevPageBtn(true);
                this.ShowReloadCurPageBtn(true);
                this.ShowNextPageBtn(true);
                this.ShowOpenKeyboardBtn(true);
                this.ShowAddFavoriteBtn(true);
                this.ShowSwitchToFavoriteBtn(true);

                this.SetLockTransformBtnEnable(false);
                this.SetUnPublishBtnEnable(false);
                this.SetOpenScaleMenuBtnEnable(false);
            }
            else if (inIsSpaceOwnerOrMember || inIsDynamicSessionCreator)
            {
                // Members and session creators get refresh, mirror, close, mute and volume instead
                // of browsing controls; lock and scale are shown but disabled.
                this.ShowLowerControlBar(true);
                this.ShowLockTransformBtn(true);
                this.SwitchToOpenScaleMenuBtn();
                this.ShowRefreshBtn(true);
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                this.ShowCloseBtn(true);
                this.ShowMuteBtn(true);
                this.ShowVolumeBar(true);

                this.SetLockTransformBtnEnable(false);
                this.SetOpenScaleMenuBtnEnable(false);
            }
            else
            {
                // Other viewers get the same set as members except the close button, which this
                // branch does not touch.
                this.ShowLowerControlBar(true);
                this.ShowLockTransformBtn(true);
                this.SwitchToOpenScaleMenuBtn();
                this.ShowRefreshBtn(true);
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                this.ShowMuteBtn(true);
                this.ShowVolumeBar(true);

                this.SetLockTransformBtnEnable(false);
                this.SetOpenScaleMenuBtnEnable(false);
            }

            // Refreshes the zoom label after the buttons are set up, and only when both the
            // controller and its active web view handler exist.
            if(null != this.windowController && null != this.windowController.ActiveWebViewHandler)
            {
                this.windowController.ActiveWebViewHandler.UpdateZoomText();
            }
            Debug.Log("[PDSStatusBarForWebPageWindowView][SetupBtnsWhenOnBigScreen][Leave]");
        }

        /// <summary>
        /// Locked-transform variant of the same three role branches: the lock button gives way to
        /// unlock where shown, and more controls are disabled than in the free state.
        /// </summary>
        public override void SetupBtnsWhenIsLockedTransform(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
            Debug.Log("[PDSStatusBarForWebPageWindowView][SetupBtnsWhenIsLockedTransform][Enter]");
            if (inIsOwnerSelf)
            {
                this.ShowLowerControlBar(true);
                this.ShowSearchBar(true);
                // The owner sees unlock instead of lock, and cast, unpublish, scale and close are
                // all disabled while the transform is locked.
                this.ShowLockTransformBtn(false);
                this.ShowUnlockTransformBtn(true);
                this.SwitchToOpenCastToScreenSubMenuBtn();
                this.ShowUnPublishBtn(true);
                this.SwitchToOpenScaleMenuBtn();
                this.ShowCloseBtn(true);
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValueText(true);
                this.ShowZoomIcon(true);
                this.ShowPrevPageBtn(true);
                this.ShowReloadCurPageBtn(true);
                this.ShowNextPageBtn(true);
                this.ShowOpenKeyboardBtn(true);
                this.ShowAddFavoriteBtn(true);
                this.ShowSwitchToFavoriteBtn(true);

                this.SetOpenCastToScreenMenuBtnEnable(false);
                this.SetUnPublishBtnEnable(false);
                this.SetOpenScaleMenuBtnEnable(false);
                this.SetCloseBtnEnable(false);
            }
            else if (inIsSpaceOwnerOrMember || inIsDynamicSessionCreator)
            {
                this.ShowLowerControlBar(true);
                // This branch hides the lock button and does not show or hide the unlock button,
                // so unlock keeps whatever state it already had.
                this.ShowLockTransformBtn(false);
                this.SwitchToOpenScaleMenuBtn();
                this.ShowRefreshBtn(true);
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                this.ShowCloseBtn(true);
                this.ShowMuteBtn(true);
                this.ShowVolumeBar(true);

                this.SetOpenScaleMenuBtnEnable(false);
                this.SetCloseBtnEnable(false);
            }
            else
            {
                this.ShowLowerControlBar(true);
                this.ShowLockTransformBtn(false);
                // Other viewers see the unlock button but cannot use it, since it is disabled just
                // below.
                this.ShowUnlockTransformBtn(true);
                this.SwitchToOpenScaleMenuBtn();
                this.ShowRefreshBtn(true);
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                this.ShowMuteBtn(true);
                this.ShowVolumeBar(true);

                this.SetUnLockTransformBtnEnable(false);
                this.SetOpenScaleMenuBtnEnable(false);
            }

            if (null != this.windowController && null != this.windowController.ActiveWebViewHandler)
            {
                this.windowController.ActiveWebViewHandler.UpdateZoomText();
            }
            Debug.Log("[PDSStatusBarForWebPageWindowView][SetupBtnsWhenIsLockedTransform][Leave]");
        }

        /// <summary>
        /// Free-standing, unlocked window: the owner branch disables nothing, so every owner
        /// control shown here stays in its current enable state.
        /// </summary>
        public override void SetupBtnsWhenNotBigScreenAndNotLockTrans(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
            Debug.Log("[PDSStatusBarForWebPageWindowView][SetupBtnsWhenNotBigScreenAndNotLockTrans][Enter]");
            if (inIsOwnerSelf)
            {
                this.ShowLowerControlBar(true);
                this.ShowSearchBar(true);
                this.ShowLockTransformBtn(true);
                this.ShowUnlockTransformBtn(false);
                this.SwitchToOpenCastToScreenSubMenuBtn();
                this.ShowUnPublishBtn(true);
                this.SwitchToOpenScaleMenuBtn();
                this.ShowCloseBtn(true);
                this.ShowZoomInBtn(true);
                this.ShowZoomOutBtn(true);
                this.ShowZoomValueText(true);
                this.ShowZoomIcon(true);
                this.ShowPrevPageBtn(true);
                this.ShowReloadCurPageBtn(true);
                this.ShowNextPageBtn(true);
                this.ShowOpenKeyboardBtn(true);
                this.ShowAddFavoriteBtn(true);
                this.ShowSwitchToFavoriteBtn(true);
            }
            else if (inIsSpaceOwnerOrMember || inIsDynamicSessionCreator)
            {
                // Members and session creators get lock shown and unlock hidden, plus refresh,
                // mirror, close, mute and volume.
                this.ShowLowerControlBar(true);
                this.ShowLockTransformBtn(true);
                this.ShowUnlockTransformBtn(false);
                this.SwitchToOpenScaleMenuBtn();
                this.ShowRefreshBtn(true);
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                this.ShowCloseBtn(true);
                this.ShowMuteBtn(true);
                this.ShowVolumeBar(true);
            }
            else
            {
                this.ShowLowerControlBar(true);
                this.ShowLockTransformBtn(true);
                this.ShowUnlockTransformBtn(false);
                this.SwitchToOpenScaleMenuBtn();
                this.ShowRefreshBtn(true);
                this.MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
                // Unlike the member branch, other viewers have the close button hidden, and the
                // lock button is shown but disabled.
                this.ShowCloseBtn(false);
                this.ShowMuteBtn(true);
                this.ShowVolumeBar(true);

                this.SetLockTransformBtnEnable(false);
            }

            if (null != this.windowController && null != this.windowController.ActiveWebViewHandler)
            {
                this.windowController.ActiveWebViewHandler.UpdateZoomText();
            }
            Debug.Log("[PDSStatusBarForWebPageWindowView][SetupBtnsWhenNotBigScreenAndNotLockTrans][Leave]");
        }

        /// <summary>
        /// Private layout has no role branches; it matches the owner set except that the publish
        /// button replaces unpublish and no lock or unlock buttons are touched.
        /// </summary>
        public override void SetupBtnsWhenPrivate()
        {
            Debug.Log("[PDSStatusBarForWebPageWindowView][SetupBtnsWhenPrivate][Enter]");
            this.ShowLowerControlBar(true);
            this.ShowSearchBar(true);
            this.SwitchToOpenCastToScreenSubMenuBtn();
            // SwitchToPublishBtn is the forwarding override above, so this shows the base publish
            // control.
            this.SwitchToPublishBtn();
            this.SwitchToOpenScaleMenuBtn();
            this.ShowCloseBtn(true);
            this.ShowZoomInBtn(true);
            this.ShowZoomOutBtn(true);
            this.ShowZoomValueText(true);
            this.ShowZoomIcon(true);
            this.ShowPrevPageBtn(true);
            this.ShowReloadCurPageBtn(true);
            this.ShowNextPageBtn(true);
            this.ShowOpenKeyboardBtn(true);
            this.ShowAddFavoriteBtn(true);
            this.ShowSwitchToFavoriteBtn(true);

            // Same guarded zoom label refresh as the other setup methods, run after all buttons
            // are placed.
            if (null != this.windowController && null != this.windowController.ActiveWebViewHandler)
            {
                this.windowController.ActiveWebViewHandler.UpdateZoomText();
            }
            Debug.Log("[PDSStatusBarForWebPageWindowView][SetupBtnsWhenPrivate][Leave]");
        }
    }
}
