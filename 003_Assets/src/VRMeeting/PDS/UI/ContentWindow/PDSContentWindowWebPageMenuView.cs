/*
 * Drives the menu of a web-page content window: it switches between the normal browser buttons and
 * a video control bar, shows bookmark and playlist state on their buttons, and shows short remind
 * and searching banners. The bookmark menu is built once, synchronously, from a prefab, and the
 * playlist menu once, asynchronously, through Addressables. Each menu gets the click callbacks
 * that were stored before it was built, so the SetClick…/SetShowHide… setters must run before a
 * menu is first opened. isShowHours is written by SetVideoDuration and read by SetVideoPlayTime
 * and the slider hint, so the duration should be set before play times are pushed.
 */
using SelteRen;
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Lofi;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.SyncUiObj;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowWebPageMenuView : PDSContentWindowBaseMenuView
    {
        /// <summary>
        /// Chooses the banner text and icon in ShowRemaind; Alert takes precedence over RemaindType
        /// for the icon and colour.
        /// </summary>
        public enum MessageType
        {
            Add,
            Remove,
            Alert
        }

        public enum RemaindType
        {
            Bookmark,
            Music
        }
        /// <summary>
        /// bookmarkMenuPrefab is instantiated directly, while playlistMenuPrefab is an Addressables
        /// reference loaded asynchronously; the two *Obj fields stay null until each menu is first
        /// opened.
        /// </summary>
        [SerializeField] private GameObject bookmarkMenuPrefab = null;
        [SerializeField] private AssetReference playlistMenuPrefab = null;
        private GameObject bookmarkMenuObj = null;
        private GameObject playlistMenuObj = null;

        [SerializeField] private PDSStatusBarForWebPageWindowView statusbarView = null;
        [SerializeField] private GameObject bookmarkMenuRoot = null;
        [SerializeField] private GameObject playlistMenuRoot = null;

        [SerializeField] private GameObject normalModeObj = null;
        [SerializeField] private GameObject videoModeObj = null;

        /// <summary>
        /// These elements are switched off by SetBtnsToVideoMode when onlyAudioWidget is true, and
        /// switched on again otherwise.
        /// </summary>
        [SerializeField] private GameObject[] hideVideoModeObjElementsOnRequestEnd = null;

        // Control buttons
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton zoomInBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton zoomOutBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton preBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton nextBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton refreshBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton keyboardBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton desktopViewBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton mobileViewBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton bookmarkBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton bookmarkMenuBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton playlistBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton playlistMenuBtn = null;

        //   ========== BROWSER CONTROL BAR ==========
        [SerializeField] private GameObject browserControlBarObj = null;

        //   ========== VIDEO CONTROL BAR ==========
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton audioBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton audioMuteBtn = null;
        [SerializeField] private Slider audioSlider = null;
        [SerializeField] private Slider playTimeSlider = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton playBtn = null;
        [SerializeField] private VRMeeting.Menu.InteractionMenu.InteractButton pauseBtn = null;
        [SerializeField] private TextMeshProUGUI currentTime = null;
        [SerializeField] private TextMeshProUGUI videoDuration = null;
        [SerializeField] private VRMeetingUGUICurvedSliderColliderHandler playTimeSliderHandler = null;

        //   ========== REMIND AND SEARCHING ==========
        [SerializeField] private GameObject bookmarkRemindAndSearchingObj = null;
        [SerializeField] private Image remaindBgImage = null;
        [SerializeField] private Image iconImage = null;

        [SerializeField] private Color bookmarkBgColor = new Color();
        [SerializeField] private Sprite bookmarkSprite = null;
        [SerializeField] private Color playlistBgColor = new Color();
        [SerializeField] private Sprite playlistSprite = null;
        [SerializeField] private Color alertBgColor = new Color();
        [SerializeField] private Sprite alertSprite = null;

        [SerializeField] private GameObject remindIconTextObj = null;
        [SerializeField] private GameObject searchingIconTextObj = null;
        [SerializeField] private TextMeshProUGUI remindText = null;
        [SerializeField] private TextMeshProUGUI searchingText = null;


        //   ========= NOT SUPPORT VIDEO IN CHINA ==========
        [SerializeField] private GameObject notSupportVideoInChinaObj = null;
        [SerializeField] private TextMeshProUGUI notSupportVideoInChinaText = null;

        /// <summary>
        /// Set by SetVideoDuration when the duration reaches at least one hour, so current-time and
        /// hint labels use the same width as the duration label.
        /// </summary>
        private bool isShowHours = false;
        /// <summary>
        /// TimeSpan custom formats need the colon quoted as a literal; 125 s gives "02:05", and
        /// with the hour format 3725 s gives "01:02:05".
        /// </summary>
        private const string noHourformat = "mm':'ss";
        private const string hourFormat = "hh':'mm':'ss";

        /// <summary>
        /// These callbacks are copied into the menu controllers only at menu creation, so changing
        /// them afterwards does not reach an already-built menu.
        /// </summary>
        private System.Action<WebViewContentHandler.WebViewData> clickBookmarkAction = null;
        private System.Action showHideBookmarkMenuAction = null;

        // Playlist
        private System.Action<Music> clickPlaylistAction = null;
        private System.Action showHidePlaylistMenuAction = null;

        /// <summary>
        /// Hooks the play-time slider hint and the status bar's bookmark-menu event, and hides the
        /// keyboard button when running outside VR.
        /// </summary>
        private void Awake()
        {
            playTimeSliderHandler.HintValueChanged += OnHintValueChanged;
            statusbarView.OnBookmarkMenuEnableChanged += OnBookmarkMenuEnableChanged;

            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                SetButtonActive(keyboardBtn, false);
            }
        }

        private void OnDestroy()
        {
            statusbarView.OnBookmarkMenuEnableChanged -= OnBookmarkMenuEnableChanged;
        }

        /// <summary>
        /// Keeps the status bar and this view consistent when the bookmark menu is toggled:
        /// cast/publish are disabled, the menu is shown or hidden (built on first use), and the
        /// desktop/mobile buttons are refreshed, which reads statusbarView.IsBookmarkMenuEnable
        /// again.
        /// </summary>
        private void OnBookmarkMenuEnableChanged(object sender, bool isBookmarkMenuEnable)
        {
            Debug.Log($"[PDSContentWindowWebPageMenuView][OnBookmarkMenuEnableChanged] isBookmarkMenuEnable: {isBookmarkMenuEnable}");

            statusbarView.DisableCastAndPublishBtnByBookmarkMenu(isBookmarkMenuEnable);
            SetBookmarkMenuButtonEnable(isBookmarkMenuEnable);
            UpdateDesktopMobileViewBtnStatus();
        }

        /// <summary>
        /// Hints are only written while the video bar is visible. The slider value is truncated to
        /// whole seconds, e.g. 83.7 becomes 83 and shows "01:23".
        /// </summary>
        private void OnHintValueChanged(object obj, VRMeetingUGUICurvedSliderColliderHandler.HintValueChangedEventArgs args)
        {
            if (!videoModeObj.activeInHierarchy)
            {
                return;
            }

            var integer = (int)args.sliderValue;
            args.HitText.text = SecToTimeFormat(integer, isShowHours);
        }

        private string SecToTimeFormat(int sec, bool showHour)
        {
            var t = System.TimeSpan.FromSeconds(sec);

            if (showHour)
            {
                return t.ToString(hourFormat);
            }
            else
            {
                return t.ToString(noHourformat);
            }
        }

        /// <summary>
        /// Enters video mode and asks the status bar for its lower control bar; SetBtnsToNormalMode
        /// does not undo the status bar or the per-element changes made here.
        /// </summary>
        public void SetBtnsToVideoMode(bool onlyAudioWidget = false)
        {
            normalModeObj.SetActive(false);
            videoModeObj.SetActive(true);

            statusbarView.ShowLowerControlBar(true);

            foreach (var oneObj in hideVideoModeObjElementsOnRequestEnd)
            {
                oneObj.SetActive(!onlyAudioWidget);
            }
        }

        public void SetBtnsToNormalMode()
        {
            normalModeObj.SetActive(true);
            videoModeObj.SetActive(false);
        }

        /// <summary>
        /// The *Show methods change visibility and enable state together, while the *Active methods
        /// only enable or disable a button that keeps its visibility.
        /// </summary>
        public void SetDesktopViewButtonShow(bool show)
        {
            desktopViewBtn.gameObject.SetActive(show);
            desktopViewBtn.SetBtnEnable(show);
        }

        public void SetDesktopViewButtonActive(bool active)
        {
            desktopViewBtn.SetBtnEnable(active);
        }

        public void SetMobileViewButtonShow(bool show)
        {
            mobileViewBtn.gameObject.SetActive(show);
            mobileViewBtn.SetBtnEnable(show);
        }

        public void SetMobileViewButtonActive(bool active)
        {
            mobileViewBtn.SetBtnEnable(active);
        }

        /// <summary>
        /// Does nothing while the bookmark button is not active in the hierarchy. Otherwise it
        /// first resets the button to enabled and unpressed, then marks it pressed if
        /// VRMeetingWebViewBookmarkManager already holds the url.
        /// </summary>
        public void UpdateBookmarkBtnStatus(string url)
        {
            if (!bookmarkBtn.gameObject.activeInHierarchy)
            {
                return;
            }

            var isAddedToBookmark = VRMeetingWebViewBookmarkManager.instance.IsBookmarkExist(url);
            if (isAddedToBookmark)
            {
                SetBookmarkButtonActive(true);
                SetBookmarkButtonClicked();
            }
            else
            {
                SetBookmarkButtonActive(true);
            }
        }

        public void SetBookmarkButtonShow(bool show)
        {
            bookmarkBtn.gameObject.SetActive(show);
        }

        /// <summary>
        /// Besides setting the enable state, this clears the pressed look and the status bar's
        /// bookmark hint, so it also acts as a reset before SetBookmarkButtonClicked.
        /// </summary>
        public void SetBookmarkButtonActive(bool active)
        {
            bookmarkBtn.ForceBtnStateToPressed(false);
            bookmarkBtn.SetBtnEnable(active);
            statusbarView.SetBookmarkHitText(false);
        }

        public void SetBookmarkButtonClicked()
        {
            bookmarkBtn.SetBtnEnable(true);
            bookmarkBtn.ForceBtnStateToPressed(true);
            statusbarView.SetBookmarkHitText(true);
        }

        /// <summary>
        /// On Windows and macOS players and editors both view buttons are hidden and nothing else
        /// runs. Otherwise, with the bookmark menu closed, exactly one is shown: mobile when
        /// SelteRen.WebView.IsMobileView is true, desktop when false. With the menu open, both keep
        /// their visibility but are disabled. forceDisable is applied last, so it overrides the
        /// enable state that the Show calls set.
        /// </summary>
        public void UpdateDesktopMobileViewBtnStatus(bool forceDisable = false)
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                SetDesktopViewButtonShow(false);
                SetMobileViewButtonShow(false);
                return;
            }

            if (!statusbarView.IsBookmarkMenuEnable)
            {
                SetMobileViewButtonShow(SelteRen.WebView.IsMobileView);
                SetDesktopViewButtonShow(!SelteRen.WebView.IsMobileView);
            }
            else
            {
                SetDesktopViewButtonActive(false);
                SetMobileViewButtonActive(false);
            }

            if (forceDisable)
            {
                SetDesktopViewButtonActive(false);
                SetMobileViewButtonActive(false);
            }
        }

        public void SetBookmarkMenuButtonShow(bool show)
        {
            bookmarkMenuBtn.gameObject.SetActive(show);
        }

        public void SetClickBookmarkAction(System.Action<WebViewContentHandler.WebViewData> nowClickBookmarkAction)
        {
            clickBookmarkAction = nowClickBookmarkAction;
        }

        public void SetShowHideBookmarkMenuAction(System.Action nowShowHideBookmarkMenuAction)
        {
            showHideBookmarkMenuAction = nowShowHideBookmarkMenuAction;
        }

        public void SetClickPlaylistAction(System.Action<Music> nowClickPlaylistAction)
        {
            clickPlaylistAction = nowClickPlaylistAction;
        }

        public void SetShowHidePlaylistMenuAction(System.Action nowShowHidePlaylistMenuAction)
        {
            showHidePlaylistMenuAction = nowShowHidePlaylistMenuAction;
        }

        /// <summary>
        /// Opens or closes the bookmark menu, building it on first use. Because InitBookmarkMenuObj
        /// instantiates synchronously, the callback runs before the button updates below. While the
        /// menu is open the pressed state is held on its button and the browser buttons listed here
        /// are disabled.
        /// </summary>
        public void SetBookmarkMenuButtonEnable(bool bActive)
        {
            Debug.Log("[PDSContentWindowWebPageMenuView::SetBookmarkMenuButtonEnable]");
            if (bookmarkMenuObj == null)
            {
                Debug.Log("[PDSContentWindowWebPageMenuView::SetBookmarkMenuButtonEnable] bookmarkMenuObj is null");
                InitBookmarkMenuObj(() =>
               {
                   bookmarkMenuObj.SetActive(bActive);
               });
            }
            else
            {
                Debug.Log("[PDSContentWindowWebPageMenuView::SetBookmarkMenuButtonEnable] bookmarkMenuObj is not null");
                bookmarkMenuObj.SetActive(bActive);
            }

            bookmarkMenuBtn.ForceBtnStateToPressed(bActive);

            bookmarkBtn.SetBtnEnable(!bActive);
            desktopViewBtn.SetBtnEnable(!bActive);
            preBtn.SetBtnEnable(!bActive);
            refreshBtn.SetBtnEnable(!bActive);
            nextBtn.SetBtnEnable(!bActive);
            keyboardBtn.SetBtnEnable(!bActive);
            zoomInBtn.SetBtnEnable(!bActive);
            zoomOutBtn.SetBtnEnable(!bActive);
        }

        /// <summary>
        /// Does nothing unless the menu exists and is active in the hierarchy; deactivating and
        /// then reactivating it makes Unity run OnDisable and OnEnable on its components.
        /// </summary>
        public void ReEnableBookmarkMenu()
        {
            if (bookmarkMenuObj == null)
            {
                Debug.Log("[PDSContentWindowWebPageMenuView::ReEnableBookmarkMenu] bookmarkMenuObj is null");
                return;
            }

            if (!bookmarkMenuObj.activeInHierarchy)
            {
                Debug.Log("[PDSContentWindowWebPageMenuView::ReEnableBookmarkMenu] bookmarkMenuObj is not active return");
                return;
            }

            Debug.Log("[PDSContentWindowWebPageMenuView::ReEnableBookmarkMenu] bookmarkMenuObj re-enable");
            bookmarkMenuObj.SetActive(false);
            bookmarkMenuObj.SetActive(true);
        }

        /// <summary>
        /// If the prefab or root is missing, it logs an error, the callback never runs and
        /// bookmarkMenuObj stays null, so the next call tries again. On success it hands the
        /// controller the stored callbacks and this view's SetBlockerActive. It then turns the
        /// blocker on before running the callback.
        /// </summary>
        void InitBookmarkMenuObj(System.Action action)
        {
            if (bookmarkMenuPrefab == null || bookmarkMenuRoot == null)
            {
                Debug.LogError("[PDSContentWindowWebPageMenuView::InitBookmarkMenuObj] Unexpect case.");
                return;
            }

            Debug.Log("[PDSContentWindowWebPageMenuView::InitBookmarkMenuObj]");
            bookmarkMenuObj = Instantiate(bookmarkMenuPrefab, bookmarkMenuRoot.transform);

            if (bookmarkMenuObj != null)
            {
                Debug.Log("[PDSContentWindowWebPageMenuView::InitBookmarkMenuObj] InstantiateAsync Succeeded load object!!");
                RectTransform rect = bookmarkMenuObj.GetComponent<RectTransform>();
                PDSContentWebpageBookmarksController targetController =
                    bookmarkMenuObj.GetComponent<PDSContentWebpageBookmarksController>();

                targetController.OnEachBookmarkClicked = this.clickBookmarkAction;
                targetController.OnShowHideMenuClicked = this.showHideBookmarkMenuAction;
                targetController.SetBlockerActiveAction = SetBlockerActive;

                SetBlockerActive(true, true);
                action();
            }
            else
            {
                Debug.LogError("[PDSContentWindowWebPageMenuView::InitBookmarkMenuObj] obj is null.");
            }
        }

        /// <summary>
        /// Both getters report the button's pressed state, which the *MenuButtonEnable methods
        /// force to match whether the menu is open.
        /// </summary>
        public bool GetBookmarkMenuButtonPressed()
        {
            return bookmarkMenuBtn.State == CommonComponent.IVRButton.ButtonState.Pressed;
        }

        public bool GetPlalylistMenuButtonPressed()
        {
            return playlistMenuBtn.State == CommonComponent.IVRButton.ButtonState.Pressed;
        }

        public void SetPlaylistButtonShow(bool show)
        {
            playlistBtn.gameObject.SetActive(show);
        }

        /// <summary>
        /// Same reset as SetBookmarkButtonActive, applied to the playlist button and its status bar
        /// hint.
        /// </summary>
        public void SetPlaylistButtonActive(bool active)
        {
            playlistBtn.ForceBtnStateToPressed(false);
            playlistBtn.SetBtnEnable(active);
            statusbarView.SetPlaylistHitText(false);
        }

        public void SetPlaylistButtonClicked()
        {
            playlistBtn.SetBtnEnable(true);
            playlistBtn.ForceBtnStateToPressed(true);
            statusbarView.SetPlaylistHitText(true);
        }

        public void SetPlaylistMenuButtonShow(bool show)
        {
            playlistMenuBtn.gameObject.SetActive(show);
        }

        /// <summary>
        /// The pressed state and the browser button enable states are applied at once, but a
        /// first-time open shows the menu only when the Addressables load completes later. If the
        /// load fails, the menu never appears while the buttons stay in the open state.
        /// </summary>
        public void SetPlaylistMenuButtonEnable(bool bActive)
        {
            Debug.Log($"[PDSContentWindowWebPageMenuView::SetPlaylistMenuButtonEnable] {bActive}");
            if (playlistMenuObj == null)
            {
                Debug.Log("[PDSContentWindowWebPageMenuView::SetPlaylistMenuButtonEnable] playlistMenuObj is null");
                InitPlaylistMenuObj(() =>
                {
                    playlistMenuObj.SetActive(bActive);
                    Debug.Log($"[PDSContentWindowWebPageMenuView::SetPlaylistMenuButtonEnable] after InitPlaylistMenuObj : {bActive}");
                });
            }
            else
            {
                Debug.Log("[PDSContentWindowWebPageMenuView::SetPlaylistMenuButtonEnable] playlistMenuObj is not null");
                playlistMenuObj.SetActive(bActive);
            }

            playlistMenuBtn.ForceBtnStateToPressed(bActive);

            playlistBtn.SetBtnEnable(!bActive);
            desktopViewBtn.SetBtnEnable(!bActive);
            preBtn.SetBtnEnable(!bActive);
            refreshBtn.SetBtnEnable(!bActive);
            nextBtn.SetBtnEnable(!bActive);
            keyboardBtn.SetBtnEnable(!bActive);
            zoomInBtn.SetBtnEnable(!bActive);
            zoomOutBtn.SetBtnEnable(!bActive);
        }

        public void ShowPlaylistBtnHint()
        {
            Debug.Log("[PDSContentWindowWebPageMenuView::ShowPlaylistBtnHint]");
            playlistBtn.SetBtnToHover();
        }

        /// <summary>
        /// Instantiates under playlistMenuRoot in local space. On success it wires the controller
        /// with the stored callbacks, SetBlockerActive and ShowSearching, then runs the callback.
        /// Unlike the bookmark menu, it does not turn the blocker on; on any other status nothing
        /// happens.
        /// </summary>
        void InitPlaylistMenuObj(System.Action action)
        {
            playlistMenuPrefab.InstantiateAsync(playlistMenuRoot.transform, false).Completed += (obj =>
            {
                Debug.Log($"[PDSContentWindowWebPageMenuView::InitPlaylistMenuObj] InstantiateAsync Status:{obj.Status}");
                if (obj.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
                {
                    playlistMenuObj = obj.Result;
                    RectTransform rect = playlistMenuObj.GetComponent<RectTransform>();
                    PDSContentWebpageMusicEditController targetController = playlistMenuObj.GetComponent<PDSContentWebpageMusicEditController>();

                    targetController.OnEachPlaylistClicked = this.clickPlaylistAction;
                    targetController.OnShowHideMenuClicked = this.showHidePlaylistMenuAction;
                    targetController.SetBlockerActiveAction = SetBlockerActive;
                    targetController.SetShowSearchingAction = ShowSearching;

                    action();
                }
            });
        }

        /// <summary>
        /// Same flow as UpdateBookmarkBtnStatus, but membership is checked with
        /// LofiMusicPlayerDataCenter.
        /// </summary>
        public void UpdatePlaylistBtnStatus(string url)
        {
            if (!playlistBtn.gameObject.activeInHierarchy)
            {
                return;
            }

            var isAddedToPlaylist = LofiMusicPlayerDataCenter.instance.IsMusicExist(url);
            if (isAddedToPlaylist)
            {
                SetPlaylistButtonActive(true);
                SetPlaylistButtonClicked();
            }
            else
            {
                SetPlaylistButtonActive(true);
            }
        }

        /// <summary>
        /// Only the browser control bar is hidden; the video bar and mode roots are untouched.
        /// </summary>
        public void HideAllControlObjs()
        {
            browserControlBarObj.SetActive(false);
        }

        //////////// Video control bar ////////////
        public void SetMute(bool isMute)
        {
            // Exactly one of the two audio buttons is visible: the mute button while muted.
            audioBtn.gameObject.SetActive(!isMute);
            audioMuteBtn.gameObject.SetActive(isMute);
        }

        /// <summary>
        /// The int volume is stored in a float slider, and the value read back is whatever the
        /// slider holds after its own min/max clamping.
        /// </summary>
        public void SetAudioVolume(int volume)
        {
            audioSlider.value = volume;
        }

        public float GetAudioVolume()
        {
            return audioSlider.value;
        }

        /// <summary>
        /// Sets the slider range and decides the time format. For example, 3599 s has Hours 0 and
        /// shows "59:59", while 3600 s has Hours 1, sets isShowHours and shows "01:00:00".
        /// </summary>
        public void SetVideoDuration(int duation)
        {
            playTimeSlider.maxValue = duation;
            var t = System.TimeSpan.FromSeconds(duation);
            isShowHours = false;
            if (t.Hours >= 1)
            {
                isShowHours = true;
            }
            videoDuration.text = SecToTimeFormat(duation, isShowHours);
        }

        /// <summary>
        /// The label uses isShowHours from the last SetVideoDuration call.
        /// </summary>
        public void SetVideoPlayTime(int time)
        {
            playTimeSlider.value = time;
            currentTime.text = SecToTimeFormat(time, isShowHours);
        }

        public float GetVideoPlayTime()
        {
            return playTimeSlider.value;
        }

        /// <summary>
        /// isPlay true shows playBtn and hides pauseBtn; false does the reverse, so exactly one is
        /// visible.
        /// </summary>
        public void ShowPlayBtn(bool isPlay)
        {
            if (isPlay)
            {
                playBtn.gameObject.SetActive(true);
                pauseBtn.gameObject.SetActive(false);
            }
            else
            {
                playBtn.gameObject.SetActive(false);
                pauseBtn.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the banner, sets the icon and colour, then picks a localized key from the type
        /// pair. Alert with Bookmark has no key, so remindText keeps its previous text. Each call
        /// starts its own two-second hide timer without stopping earlier ones, so the oldest
        /// pending timer is the one that hides the banner.
        /// </summary>
        public void ShowRemaind(RemaindType remaindType, MessageType messageType)
        {
            bookmarkRemindAndSearchingObj.SetActive(true);
            SetIconAndBgColorByType(remaindType, messageType);

            if (null == remindText)
            {
                return;
            }

            if (messageType == MessageType.Add)
            {
                if (remaindType == RemaindType.Bookmark)
                {
                    SetTextByKey(remindText, "STRING_Bookmark_Added");
                }
                else
                {
                    SetTextByKey(remindText, "STRING_Lofi_Playlist_Added");
                }
            }
            else if (messageType == MessageType.Remove)
            {
                if (remaindType == RemaindType.Bookmark)
                {
                    SetTextByKey(remindText, "STRING_Bookmark_Removed");
                }
                else
                {
                    SetTextByKey(remindText, "STRING_Lofi_Playlist_Removed");
                }
            }
            else if (messageType == MessageType.Alert)
            {
                if (remaindType == RemaindType.Music)
                {
                    SetTextByKey(remindText, "STRING_Lofi_CannotAddToPlaylist");
                }
            }
            StartCoroutine(HideRemindObj());
        }

        /// <summary>
        /// Switches the banner from searching to remind content. The bell Animator on the remind
        /// object is stopped for alerts and runs for bookmark and music messages.
        /// </summary>
        public void SetIconAndBgColorByType(RemaindType remaindType, MessageType messageType)
        {
            searchingIconTextObj.SetActive(false);
            remindIconTextObj.SetActive(true);

            Animator bell = remindIconTextObj.gameObject.GetComponent<Animator>();

            if (messageType == MessageType.Alert)
            {
                iconImage.sprite = alertSprite;
                remaindBgImage.color = alertBgColor;
                bell.enabled = false;
                return;
            }

            if (remaindType == RemaindType.Bookmark)
            {
                iconImage.sprite = bookmarkSprite;
                remaindBgImage.color = bookmarkBgColor;
                bell.enabled = true;
                return;
            }

            if (remaindType == RemaindType.Music)
            {
                iconImage.sprite = playlistSprite;
                remaindBgImage.color = playlistBgColor;
                bell.enabled = true;
                return;
            }
        }

        /// <summary>
        /// Hides the whole banner, including a searching indicator that ShowSearching may have
        /// shown in the meantime.
        /// </summary>
        IEnumerator HideRemindObj()
        {
            yield return new WaitForSeconds(2f);
            bookmarkRemindAndSearchingObj.SetActive(false);
            remindIconTextObj.SetActive(false);
            searchingIconTextObj.SetActive(false);
        }

        /// <summary>
        /// Has no timer: searching stays visible until ShowSearching(false) is called or a pending
        /// remind timer fires.
        /// </summary>
        public void ShowSearching(bool isShow)
        {
            bookmarkRemindAndSearchingObj.SetActive(isShow);
            remindIconTextObj.SetActive(!isShow);
            searchingIconTextObj.SetActive(isShow);

            if (isShow)
            {
                SetTextByKey(searchingText, "STRING_WebPage_Searching_HintText");
            }
        }

        /// <summary>
        /// Checks activeSelf, so it reports the banner's own flag even if a parent is inactive.
        /// </summary>
        public bool IsRemindAndSearchingVisible()
        {
            if (bookmarkRemindAndSearchingObj != null)
            {
                return bookmarkRemindAndSearchingObj.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Only the text shown when visible is set here; hiding leaves the previous text in place.
        /// </summary>
        public void ShowNotSupportYoutubeChina(bool isShow)
        {
            notSupportVideoInChinaObj.SetActive(isShow);

            if (isShow)
            {
                SetTextByKey(notSupportVideoInChinaText, "STRING_ContentWindow_Error_Unsupport_YouTube");
            }
        }

        /// <summary>
        /// Falls back to showing the key itself when LanguageManager returns null or empty. The
        /// object is hidden while the text is swapped and its mesh regenerated with
        /// ForceMeshUpdate, then shown again.
        /// </summary>
        void SetTextByKey(TextMeshProUGUI textObj, string key)
        {
            textObj.gameObject.SetActive(false);
            string text = LanguageManager.Instance.GetTextValue(key);
            if (!string.IsNullOrEmpty(text))
            {
                textObj.text = text;
            }
            else
            {
                textObj.text = key;
            }
            textObj.ForceMeshUpdate();
            textObj.gameObject.SetActive(true);
        }

        /// <summary>
        /// Traces: index 0 of 1 disables both; index 0 of 3 enables only next; index 2 of 3 enables
        /// only previous; index 1 of 3 enables both. Index 0 with a count of 0 falls into the
        /// second branch and enables next.
        /// </summary>
        public void UpdatePrevNextPageBtnStatusByHistory(int nowHistoryIdx, int totalHistoryCount)
        {
            if (nowHistoryIdx == 0 && totalHistoryCount == 1)
            {
                preBtn.SetBtnEnable(false);
                nextBtn.SetBtnEnable(false);
            }
            else if (nowHistoryIdx == 0)
            {
                preBtn.SetBtnEnable(false);
                nextBtn.SetBtnEnable(true);
            }
            else if (nowHistoryIdx >= totalHistoryCount - 1)
            {
                preBtn.SetBtnEnable(true);
                nextBtn.SetBtnEnable(false);
            }
            else
            {
                preBtn.SetBtnEnable(true);
                nextBtn.SetBtnEnable(true);
            }
        }

        /// <summary>
        /// Skips null buttons and changes visibility only when it differs from the wanted value.
        /// </summary>
        void SetButtonActive(InteractButton theButton, bool value)
        {
            if (theButton != null &&
                theButton.gameObject != null &&
                theButton.gameObject.activeSelf != value)
            {
                theButton.gameObject.SetActive(value);
            }
        }
    }
}
