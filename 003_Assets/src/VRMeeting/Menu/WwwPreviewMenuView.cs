/*
 * Builds and drives the VR web preview panel that switches between three button layouts. Awake
 * places hologram and top-panel prefab instances under their roots. The caller then creates each
 * button with a Create*Btn method, passing one handler for the usable state and one for the
 * unusable state. The Set*Active methods swap the button's single listener between those two
 * stored handlers and set its look to Enter or Forbidden. A button field stays null until its
 * Create*Btn call has run, so that call must come before any Set call on the same button.
 */
using SmartLocalization;
using VRMeeting.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// 網頁預覽頁面
    /// 
    /// 會歷經三種按鈕樣式
    /// 1.顯示滾動功能和分享按鈕
    /// 2.只顯示取代上方分享按鈕的搜索、接受、關閉按鈕
    /// 3.只顯示YoutubeVideo專用的滾動功能和取消按钮
    /// </summary>
    public class WwwPreviewMenuView : MenuView
    {
        /// <summary>
        /// Shown or hidden only by ShowLoading.
        /// </summary>
        [SerializeField]
        private GameObject loadingObj;

        /// <summary>
        /// Text is written by SetPreviewText and hidden together with the control panel by
        /// SetAllBtnsVisible.
        /// </summary>
        [SerializeField]
        private TextMeshPro previewText;

        [SerializeField]
        private Transform bookmarkBtnRoot;

        /// <summary>
        /// Parent of the hologram instance made in Awake; SetAllBtnsVisible toggles this whole
        /// subtree.
        /// </summary>
        [SerializeField]
        private Transform controlPanelRoot;

        /// <summary>
        /// Parent of the top panel instance made in Awake.
        /// </summary>
        [SerializeField]
        private Transform topPanelRoot;

        /// <summary>
        /// One of the three layout roots. ShowCastControlBar, ShowReplaceControlBar and
        /// ShowYoutubeVideoControlBar each activate exactly one of them and deactivate the other
        /// two.
        /// </summary>
        [SerializeField]
        private Transform castControlBarRoot;

        [SerializeField]
        private Transform replaceControlBarRoot;

        [SerializeField]
        private Transform youtubeVideoControlBarRoot;

        /// <summary>
        /// Each *Root transform below is the parent that the matching Create*Btn method hands to
        /// MenuUtil.CreateBtn.
        /// </summary>
        [SerializeField]
        private Transform castRoot;

        [SerializeField]
        private Transform prevPageRoot;

        [SerializeField]
        private Transform nextPageRoot;

        [SerializeField]
        private Transform reloadRoot;

        [SerializeField]
        private Transform searchBtnRoot;

        [SerializeField]
        private Transform backRoot;

        [SerializeField]
        private Transform replaceSearchBtnRoot;

        [SerializeField]
        private Transform replaceBackBtnRoot;

        [SerializeField]
        private Transform replaceAcceptBtnRoot;

        [SerializeField]
        private Transform youtubeVideoBackBtnRoot;

        [SerializeField]
        private Transform youtubeVideoReloadBtnRoot;

        //=====分享按鈕=====
        [SerializeField]
        private Mesh bookmarkBtnMesh;

        /// <summary>
        /// Localization key passed to MenuUtil.CreateBtn for the button's hint. Each *HintKey field
        /// below is used the same way.
        /// </summary>
        [SerializeField]
        private string bookmarkBtnHintKey;
        /// <summary>
        /// Filled through the out parameter of MenuUtil.CreateBtn. Its BtnBounceType and state are
        /// changed later by the bookmark Set methods.
        /// </summary>
        private VRMeetingButtonController bookmarkButtonController;

        //=====轉播按鈕====
        [SerializeField]
        private Mesh castBtnMesh;

        [SerializeField]
        private string castBtnHintKey;
        private VRMeetingButtonController castButtonController;

        //=====網頁上一頁按鈕=====
        [SerializeField]
        private Mesh prevPageBtnMesh;

        [SerializeField]
        private string prevPageBtnHintKey;
        private VRMeetingButtonController prevPageButtonController;

        //=====網頁下一頁按鈕=====
        [SerializeField]
        private Mesh nextPageBtnMesh;

        [SerializeField]
        private string nextPageBtnHintKey;
        private VRMeetingButtonController nextPageButtonController;

        //=====網頁重新整理按鈕=====
        [SerializeField]
        private Mesh reloadBtnMesh;

        [SerializeField]
        private string reloadBtnHintKey;
        private VRMeetingButtonController reloadButtonController;

        //=====網頁搜索按鈕=====
        [SerializeField]
        private Mesh searchBtnMesh;

        [SerializeField]
        private string searchBtnHintKey;

        private VRMeetingButtonController searchButtonController;

        //=====網頁返回按鈕=====
        [SerializeField]
        private Mesh backBtnMesh;

        [SerializeField]
        private string backBtnHintKey;

        private VRMeetingButtonController backButtonController;

        //=====網頁替換搜索按鈕=====
        [SerializeField]
        private Mesh replaceSearchBtnMesh;
        [SerializeField]
        private string replaceSearchBtnHintKey;

        private VRMeetingButtonController replaceSearchButtonController;

        //=====網頁替換返回按鈕=====
        [SerializeField]
        private Mesh replaceBackBtnMesh;

        [SerializeField]
        private string replaceBackBtnHintKey;

        private VRMeetingButtonController replaceBackButtonController;

        //=====網頁接受按鈕=====
        [SerializeField]
        private Mesh replaceAcceptBtnMesh;

        [SerializeField]
        private string replaceAcceptBtnHintKey;

        private VRMeetingButtonController replaceAcceptButtonController;

        //=====YouTubeVideo返回按鈕=====
        [SerializeField]
        private Mesh youtubeVideoBackBtnMesh;

        [SerializeField]
        private string youtubeVideoBackBtnHintKey;

        private VRMeetingButtonController youtubeVideoBackButtonController;

        //=====YouTubeVideo重新整理按鈕=====
        [SerializeField]
        private Mesh youtubeVideoReloadBtnMesh;

        [SerializeField]
        private string youtubeVideoReloadBtnHintKey;

        private VRMeetingButtonController youtubeVideoReloadButtonController;

        /// <summary>
        /// Each button keeps a pair of handlers, one for the usable state and one for the unusable
        /// state. Set*Active can then re-attach either handler without the caller supplying it
        /// again.
        /// </summary>
        private UnityAction bookmarkEvent;
        private UnityAction bookmarkInactiveEvent;
        private UnityAction castEvent;
        private UnityAction castInactiveEvent;
        private UnityAction prevPageEvent;
        private UnityAction prevPageInactiveEvent;
        private UnityAction nextPageEvent;
        private UnityAction nextPageInactiveEvent;
        private UnityAction reloadEvent;
        private UnityAction reloadInactiveEvent;
        private UnityAction searchBtnEvent;
        private UnityAction searchBtnInactiveEvent;
        private UnityAction backEvent;
        private UnityAction backInactiveEvent;
        private UnityAction replaceSearchBtnEvent;
        private UnityAction replaceSearchBtnInactiveEvent;
        private UnityAction replaceBackBtnEvent;
        private UnityAction replaceBackBtnInactiveEvent;
        private UnityAction replaceAcceptBtnEvent;
        private UnityAction replaceAcceptBtnInactiveEvent;
        private UnityAction youtubeVideoBackEvent;
        private UnityAction youtubeVideoBackInactiveEvent;
        private UnityAction youtubeVideoReloadEvent;
        private UnityAction youtubeVideoReloadInactiveEvent;

        /// <summary>
        /// Filled by the Create*Btn methods. Their OnPressedEvent listeners are replaced each time
        /// a Set*Active method runs.
        /// </summary>
        private VRMeetingButton bookmarkButton;
        private VRMeetingButton castButton;
        private VRMeetingButton nextPageButton;
        private VRMeetingButton prevPageButton;
        private VRMeetingButton reloadButton;
        private VRMeetingButton searchButton;
        private VRMeetingButton backButton;
        private VRMeetingButton replaceSearchButton;
        private VRMeetingButton replaceBackButton;
        private VRMeetingButton replaceAcceptButton;
        private VRMeetingButton youtubeVideoBackButton;
        private VRMeetingButton youtubeVideoReloadButton;

        // 全息窗口
        private GameObject hologram;

        // 上方窗口
        private GameObject topPanel;
        /// <summary>
        /// Stores both handlers and creates the button from the contentBtn2 template with NoUnpress
        /// bounce. The usable-state handler is passed as the first listener.
        /// </summary>
        public void CreateBookmarkBtn(UnityAction bookmarkEvent, UnityAction bookmarkInactiveEvent)
        {
            this.bookmarkEvent = bookmarkEvent;
            this.bookmarkInactiveEvent = bookmarkInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtn2TemplatePrefab, bookmarkEvent, bookmarkBtnRoot, bookmarkBtnMesh, BtnBounceType.NoUnpress, bookmarkBtnHintKey, out bookmarkButtonController, out bookmarkButton);
        }

        /// <summary>
        /// Same pattern as the bookmark button, but built from the plain content template, still
        /// with NoUnpress bounce.
        /// </summary>
        public void CreateCastBtn(UnityAction castEvent, UnityAction castInactiveEvent)
        {
            this.castEvent = castEvent;
            this.castInactiveEvent = castInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, castEvent, castRoot, castBtnMesh, BtnBounceType.NoUnpress, castBtnHintKey, out castButtonController, out castButton);
        }

        /// <summary>
        /// The page, reload and search buttons use HandExit bounce. The Next/Previous/Reload
        /// Set*Active methods never change that bounce type later.
        /// </summary>
        public void CreatePrevPageBtn(UnityAction prevPageEvent, UnityAction prevPageInactiveEvent)
        {
            this.prevPageEvent = prevPageEvent;
            this.prevPageInactiveEvent = prevPageInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, prevPageEvent, prevPageRoot, prevPageBtnMesh, BtnBounceType.HandExit, prevPageBtnHintKey, out prevPageButtonController, out prevPageButton);
        }

        public void CreateNextPageBtn(UnityAction nextPageEvent, UnityAction nextPageInactiveEvent)
        {
            this.nextPageEvent = nextPageEvent;
            this.nextPageInactiveEvent = nextPageInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, nextPageEvent, nextPageRoot, nextPageBtnMesh, BtnBounceType.HandExit, nextPageBtnHintKey, out nextPageButtonController, out nextPageButton);
        }

        public void CreateReloadBtn(UnityAction reloadEvent, UnityAction reloadInactiveEvent)
        {
            this.reloadEvent = reloadEvent;
            this.reloadInactiveEvent = reloadInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, reloadEvent, reloadRoot, reloadBtnMesh, BtnBounceType.HandExit, reloadBtnHintKey, out reloadButtonController, out reloadButton);
        }

        public void CreateSearchBtn(UnityAction searchBtnEvent, UnityAction searchBtnInactiveEvent)
        {
            this.searchBtnEvent = searchBtnEvent;
            this.searchBtnInactiveEvent = searchBtnInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtn2TemplatePrefab, searchBtnEvent, searchBtnRoot, searchBtnMesh, BtnBounceType.HandExit, searchBtnHintKey, out searchButtonController, out searchButton);
        }


        public void CreateBackBtn(UnityAction backEvent, UnityAction backInactiveEvent)
        {
            this.backEvent = backEvent;
            this.backInactiveEvent = backInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtn2TemplatePrefab, backEvent, backRoot, backBtnMesh, BtnBounceType.HandExit, backBtnHintKey, out backButtonController, out backButton);
        }

        /// <summary>
        /// The stored field is passed to CreateBtn after assignment, so it holds the same value as
        /// the parameter.
        /// </summary>
        public void CreateReplaceSearchBtn(UnityAction replaceSearchEvent, UnityAction replaceSearchInactiveEvent)
        {
            this.replaceSearchBtnEvent = replaceSearchEvent;
            this.replaceSearchBtnInactiveEvent = replaceSearchInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtn2TemplatePrefab, replaceSearchBtnEvent, replaceSearchBtnRoot, replaceSearchBtnMesh, BtnBounceType.HandExit, replaceSearchBtnHintKey, out replaceSearchButtonController, out replaceSearchButton);
        }

        public void CreateReplaceBackBtn(UnityAction replaceBackEvent, UnityAction replaceBackInactiveEvent)
        {
            this.replaceBackBtnEvent = replaceBackEvent;
            this.replaceBackBtnInactiveEvent = replaceBackInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtn2TemplatePrefab, replaceBackBtnEvent, replaceBackBtnRoot, replaceBackBtnMesh, BtnBounceType.HandExit, replaceBackBtnHintKey, out replaceBackButtonController, out replaceBackButton);
        }

        public void CreateReplaceAcceptBtn(UnityAction replaceAcceptEvent, UnityAction replaceAcceptInactiveEvent)
        {
            this.replaceAcceptBtnEvent = replaceAcceptEvent;
            this.replaceAcceptBtnInactiveEvent = replaceAcceptInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtn2TemplatePrefab, replaceAcceptBtnEvent, replaceAcceptBtnRoot, replaceAcceptBtnMesh, BtnBounceType.HandExit, replaceAcceptBtnHintKey, out replaceAcceptButtonController, out replaceAcceptButton);
        }

        public void CreateYouTubeVideoBackBtn(UnityAction youtubeVideoBackEvent, UnityAction youtubeVideoBackInactiveEvent)
        {
            this.youtubeVideoBackEvent = youtubeVideoBackEvent;
            this.youtubeVideoBackInactiveEvent = youtubeVideoBackInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtn2TemplatePrefab, youtubeVideoBackEvent, youtubeVideoBackBtnRoot, youtubeVideoBackBtnMesh, BtnBounceType.HandExit, youtubeVideoBackBtnHintKey, out youtubeVideoBackButtonController, out youtubeVideoBackButton);
        }

        /// <summary>
        /// Uses the plain content template, while the YouTube back button uses the contentBtn2
        /// template.
        /// </summary>
        public void CreateYouTubeVideoReloadBtn(UnityAction youtubeVideoReloadEvent, UnityAction youtubeVideoReloadInactiveEvent)
        {
            this.youtubeVideoReloadEvent = youtubeVideoReloadEvent;
            this.youtubeVideoReloadInactiveEvent = youtubeVideoReloadInactiveEvent;

            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, youtubeVideoReloadEvent, youtubeVideoReloadBtnRoot, youtubeVideoReloadBtnMesh, BtnBounceType.HandExit, youtubeVideoReloadBtnHintKey, out youtubeVideoReloadButtonController, out youtubeVideoReloadButton);
        }

        /// <summary>
        /// Instantiate with worldPositionStays false makes the local position and scale set below
        /// relative to each root.
        /// </summary>
        private void Awake()
        {
            GameObject hologramOriginalPrefab = VRMeetingPrefabManager.instance.InMeetingPrefab.PanelPrefabsCategory.panelHologramXLPrefab;
            hologram = GameObject.Instantiate(hologramOriginalPrefab, controlPanelRoot, false);

            GameObject topPanelOriginalPrefab = VRMeetingPrefabManager.instance.InMeetingPrefab.PanelPrefabsCategory.panelXLPrefab;
            topPanel = GameObject.Instantiate(topPanelOriginalPrefab, topPanelRoot, false);

            Vector3 scale = new Vector3(1f, 1f, 1f);
            // Both panels are offset 0.001 units along the root's local z axis. The scale set on
            // the next lines is set back to 1 again by every Show*ControlBar method.
            hologram.transform.localPosition = new Vector3(0, 0, 0.001f);
            topPanel.transform.localPosition = new Vector3(0, 0, 0.001f);
            hologram.transform.localScale = scale;
            topPanel.transform.localScale = scale;
        }

        /// <summary>
        /// Also reactivates the object, which SetBookmarkButtonEnable(false) may have hidden. It
        /// sets the bounce back to HandExit, undoing the NoUnpress set at creation or by
        /// SetBookmarkButtonClicked. Example: active=false leaves only bookmarkInactiveEvent
        /// attached, with state Forbidden.
        /// </summary>
        public void SetBookmarkButtonActive(bool active)
        {
            bookmarkButton.gameObject.SetActive(true);
            // Clearing first keeps one handler attached. Without it, repeated calls would stack
            // handlers and one press would fire both.
            bookmarkButton.OnPressedEvent.RemoveAllListeners();
            bookmarkButton.OnPressedEvent.AddListener(active ? bookmarkEvent : bookmarkInactiveEvent);
            bookmarkButtonController.BtnBounceType = BtnBounceType.HandExit;
            bookmarkButtonController.SetBtnState(active ? BtnState.Enter : BtnState.Forbidden);
        }

        /// <summary>
        /// Only shows or hides the object; listeners and state stay unchanged.
        /// </summary>
        public void SetBookmarkButtonEnable(bool enable)
        {
            bookmarkButton.gameObject.SetActive(enable);
        }

        /// <summary>
        /// Leaves the listener unchanged. The NoUnpress bounce keeps the Clicked state shown
        /// instead of springing back.
        /// </summary>
        public void SetBookmarkButtonClicked()
        {
            bookmarkButton.gameObject.SetActive(true);
            bookmarkButtonController.BtnBounceType = BtnBounceType.NoUnpress;
            bookmarkButtonController.SetBtnState(BtnState.Clicked);
        }

        /// <summary>
        /// Unlike the bookmark version, this never changes whether the cast button's object is
        /// active.
        /// </summary>
        public void SetCastButtonActive(bool active)
        {
            castButton.OnPressedEvent.RemoveAllListeners();
            castButton.OnPressedEvent.AddListener(active ? castEvent : castInactiveEvent);
            castButtonController.BtnBounceType = BtnBounceType.HandExit;
            castButtonController.SetBtnState(active ? BtnState.Enter : BtnState.Forbidden);
        }

        public void SetCastButtonClicked()
        {
            castButtonController.BtnBounceType = BtnBounceType.NoUnpress;
            castButtonController.SetBtnState(BtnState.Clicked);
        }

        /// <summary>
        /// Does not touch BtnBounceType, so the HandExit bounce from creation stays in effect.
        /// </summary>
        public void SetNextPageButtonActive(bool active)
        {
            nextPageButton.OnPressedEvent.RemoveAllListeners();
            nextPageButton.OnPressedEvent.AddListener(active ? nextPageEvent : nextPageInactiveEvent);
            nextPageButtonController.SetBtnState(active ? BtnState.Enter : BtnState.Forbidden);
        }

        public void SetPreviousPageButtonActive(bool active)
        {
            prevPageButton.OnPressedEvent.RemoveAllListeners();
            prevPageButton.OnPressedEvent.AddListener(active ? prevPageEvent : prevPageInactiveEvent);
            prevPageButtonController.SetBtnState(active ? BtnState.Enter : BtnState.Forbidden);
        }

        public void SetReloadButtonActive(bool active)
        {
            reloadButton.OnPressedEvent.RemoveAllListeners();
            reloadButton.OnPressedEvent.AddListener(active ? reloadEvent : reloadInactiveEvent);
            reloadButtonController.SetBtnState(active ? BtnState.Enter : BtnState.Forbidden);
        }

        public void SetSearchButtonActive(bool active)
        {
            searchButton.OnPressedEvent.RemoveAllListeners();
            searchButton.OnPressedEvent.AddListener(active ? searchBtnEvent : searchBtnInactiveEvent);
            searchButtonController.SetBtnState(active ? BtnState.Enter : BtnState.Forbidden);
        }

        public void SetBackButtonActive(bool active)
        {
            backButton.OnPressedEvent.RemoveAllListeners();
            backButton.OnPressedEvent.AddListener(active ? backEvent : backInactiveEvent);
            backButtonController.SetBtnState(active ? BtnState.Enter : BtnState.Forbidden);
        }

        /// <summary>
        /// Only previewText and controlPanelRoot are changed. The top panel and bookmark root keep
        /// their current state.
        /// </summary>
        public void SetAllBtnsVisible(bool visible)
        {
            Debug.Log("SetAllBtnsVisible " + visible);

            previewText.enabled = visible;
            controlPanelRoot.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Changes only the look of reload, previous and next. Their listeners still hold whatever
        /// handler the last Set*Active call attached.
        /// </summary>
        public void SetWebViewControlBtnsActive(bool active)
        {
            Debug.Log("SetWebViewControlBtnsActive " + active);

            reloadButtonController.SetBtnState(active ? BtnState.Enter : BtnState.Forbidden);
            prevPageButtonController.SetBtnState(active ? BtnState.Enter : BtnState.Forbidden);
            nextPageButtonController.SetBtnState(active ? BtnState.Enter : BtnState.Forbidden);
        }

        public void SetPreviewText(string text)
        {
            previewText.text = text;
        }
        /// <summary>
        /// Layout 1: cast bar with scroll controls and share button. Also sets the hologram and top
        /// panel scale back to 1.
        /// </summary>
        public void ShowCastControlBar()
        {
            castControlBarRoot.gameObject.SetActive(true);
            replaceControlBarRoot.gameObject.SetActive(false);
            youtubeVideoControlBarRoot.gameObject.SetActive(false);

            Vector3 scale = new Vector3(1f, 1f, 1f);
            hologram.transform.localScale = scale;
            topPanel.transform.localScale = scale;
        }
        /// <summary>
        /// Layout 2: the bar with search, accept and close buttons that replaces the upper share
        /// button.
        /// </summary>
        public void ShowReplaceControlBar()
        {
            castControlBarRoot.gameObject.SetActive(false);
            replaceControlBarRoot.gameObject.SetActive(true);
            youtubeVideoControlBarRoot.gameObject.SetActive(false);

            Vector3 scale = new Vector3(1f, 1f, 1f);
            hologram.transform.localScale = scale;
            topPanel.transform.localScale = scale;
        }
        /// <summary>
        /// Layout 3: the YouTube-only bar with its own back and reload buttons.
        /// </summary>
        public void ShowYoutubeVideoControlBar()
        {
            castControlBarRoot.gameObject.SetActive(false);
            replaceControlBarRoot.gameObject.SetActive(false);
            youtubeVideoControlBarRoot.gameObject.SetActive(true);

            Vector3 scale = new Vector3(1f, 1f, 1f);
            hologram.transform.localScale = scale;
            topPanel.transform.localScale = scale;
        }

        /// <summary>
        /// Delegates to MenuView.ShowMenu.
        /// </summary>
        public void Open()
        {
            ShowMenu();
        }

        /// <summary>
        /// Delegates to MenuView.HideMenu.
        /// </summary>
        public void Close()
        {
            HideMenu();
        }

        public void ShowLoading(bool bShow)
        {
            loadingObj.SetActive(bShow);
        }
    }
}
