/*
 * Runs a bookmark submenu that pages through stored bookmarks ten at a time and switches between
 * the bookmark list, a search panel and a web view preview. Start wires the view's buttons and
 * subscribes to bus events, and OnDestroy removes that same set of subscriptions and destroys the
 * preview. CheckWwwPreviewShow chooses between the list and the preview: if the web view
 * controller reports that the local user owns the share, the current cast data is previewed;
 * otherwise the current page is listed. Buttons are hidden while the preview or the search panel
 * covers the menu. They are made non-interactive while a left or middle sub-layer is open, or
 * while another user owns the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.UI;
using VRMeeting.Events.UI;
using VRMeeting.Events;
using VRMeeting.Events.WebView;
using VRMeeting.Events.Multiplayer;
using System;

namespace VRMeeting.Menu
{
    public class WwwBookMarkMenuController : SubMenuController
    {
        [SerializeField] private GameObject searchUIObjPrefab;
        [SerializeField] private GameObject webviewPreviewPrefab;

        private int targetScreenId;
        private bool isShared = false;
        /// <summary>
        /// The data handed to the preview: a clicked bookmark, a searched URL, or the current cast
        /// data.
        /// </summary>
        private SelteRen.WebViewContentHandler.WebViewData shareBookmarkData;

        private WwwBookMarkMenuView wwwBookMarkMenuView;

        /// <summary>
        /// Built on first preview and reused afterward; it is cleared only by the preview's back
        /// event and by OnDestroy.
        /// </summary>
        private GameObject webviewPreviewObj;

        /// <summary>
        /// Once created it is reused, and ShowSearchUI does nothing while this reference is set.
        /// </summary>
        private GameObject searchUIObj;

        /// <summary>
        /// Zero-based page index; the view is given idx + 1 when a page is listed.
        /// </summary>
        private int nowPageIdx;
        /// <summary>
        /// Recomputed from the bookmark count each time a page is listed, so it is 0 until the
        /// first listing.
        /// </summary>
        private int pageIdxCount;
        /// <summary>
        /// Keeps buttons inactive until AllSubLayerClosedEvent arrives, even if other paths would
        /// activate them.
        /// </summary>
        private bool isAllSubLayerClosed = true;

        protected override void SetMenuView(MenuView view)
        {
            wwwBookMarkMenuView = view as WwwBookMarkMenuView;
        }

        protected override void CreateMenuModel() { }

        private void Start()
        {

            Debug.Log("WwwBookMarkMenuController::Start");

            // Raised once per instance when it starts.
            CommonComponent.EventBus.TriggerEvent<HandMenuOccupiedEvent>(
                    new HandMenuOccupiedEvent());

            // This lookup only logs; Start continues and builds the buttons even when the
            // controller or web view is missing.
            VRMeetingWebViewController controller = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            if (null != controller)
            {
                SelteRen.WebView webview = controller.GetWebView();
                if (null == webview)
                {
                    Debug.LogError("webview is null in ScreenContent");
                }
            }
            else
            {
                Debug.LogError("controller is null in ScreenContent");
            }

            // Each button gets a normal handler and an inactive-state handler that raises
            // NonselectableEvent.
            wwwBookMarkMenuView.CreatePrevPageBtn(OnPrevPageClick, OnInactiveBtnClick);
            wwwBookMarkMenuView.CreateNextPageBtn(OnNextPageClick, OnInactiveBtnClick);
            wwwBookMarkMenuView.CreateShowBrowserBtn(OnShowBrowserClick, OnInactiveBtnClick);
            wwwBookMarkMenuView.CreateSearchBtn(OnSearchClick, OnInactiveBtnClick);

            CommonComponent.EventBus.StartListeningEvent<ExtraScreenOwnerSetByOtherEvent>(OnExtraScreenOwnerSetByOtherEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeetingMultiplayerShareWebViewEvent>(OnReceiveShareWebView);
            CommonComponent.EventBus.StartListeningEvent<VRMeetingMultiplayerUnShareWebViewEvent>(OnReceiveUnShareWebView);
            CommonComponent.EventBus.StartListeningEvent<SaveWebViewPresenterStateEvent>(OnSaveWebViewPresenterState);
            CommonComponent.EventBus.StartListeningEvent<ClearWebViewPresenterStateEvent>(OnClearWebViewPresenterState);

            CommonComponent.EventBus.StartListeningEvent<WwwPreviewBackClickedEvent>(
                            OnWwwPreviewBackClicked);
            CommonComponent.EventBus.StartListeningEvent<WwwSearchUrlEvent>(
                            OnWwwSearchUrlClicked);
            CommonComponent.EventBus.StartListeningEvent<WwwSearchCancelEvent>(
                            OnWwwSearchCancelClicked);

            CommonComponent.EventBus.StartListeningEvent<LeftSubLayerOpenEvent>(OnLeftSubLayerOpen);
            CommonComponent.EventBus.StartListeningEvent<MidSubLayerOpenEvent>(OnMidSubLayerOpen);
            CommonComponent.EventBus.StartListeningEvent<AllSubLayerClosedEvent>(OnAllSubLayerClosed);

            CommonComponent.EventBus.StartListeningEvent<WebViewBookmarkDataReadyEvent>(OnWebViewBookmarkDataReady);

            CheckWwwPreviewShow();
        }

        private void onEnable()
        {
            Debug.Log("WwwBookMarkMenuController::onEnable");
            wwwBookMarkMenuView.SetAllBtnsVisible(true);
            wwwBookMarkMenuView.UpdatePageIdx(nowPageIdx);
            CheckWwwPreviewShow();
        }

        private void OnDisable()
        {
            Debug.Log("WwwBookMarkMenuController::OnDisable");
        }

        protected override void OnDestroy()
        {
            Debug.Log("WwwBookMarkMenuController::OnDestroy");

            // The reference may be null here when no preview was opened.
            Destroy(webviewPreviewObj);
            webviewPreviewObj = null;

            CommonComponent.EventBus.StopListeningEvent<ExtraScreenOwnerSetByOtherEvent>(OnExtraScreenOwnerSetByOtherEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeetingMultiplayerShareWebViewEvent>(OnReceiveShareWebView);
            CommonComponent.EventBus.StopListeningEvent<VRMeetingMultiplayerUnShareWebViewEvent>(OnReceiveUnShareWebView);
            CommonComponent.EventBus.StopListeningEvent<SaveWebViewPresenterStateEvent>(OnSaveWebViewPresenterState);
            CommonComponent.EventBus.StopListeningEvent<ClearWebViewPresenterStateEvent>(OnClearWebViewPresenterState);

            CommonComponent.EventBus.StopListeningEvent<WwwPreviewBackClickedEvent>(
                OnWwwPreviewBackClicked);
            CommonComponent.EventBus.StopListeningEvent<WwwSearchUrlEvent>(
                OnWwwSearchUrlClicked);
            CommonComponent.EventBus.StopListeningEvent<WwwSearchCancelEvent>(
                OnWwwSearchCancelClicked);

            CommonComponent.EventBus.StopListeningEvent<LeftSubLayerOpenEvent>(OnLeftSubLayerOpen);
            CommonComponent.EventBus.StopListeningEvent<MidSubLayerOpenEvent>(OnMidSubLayerOpen);
            CommonComponent.EventBus.StopListeningEvent<AllSubLayerClosedEvent>(OnAllSubLayerClosed);

            CommonComponent.EventBus.StopListeningEvent<WebViewBookmarkDataReadyEvent>(OnWebViewBookmarkDataReady);
            base.OnDestroy();
        }

        /// <summary>
        /// Runs base.Init first, then resets button visibility and interactability, restores the
        /// page index and re-chooses between preview and list before raising WWWButtonPressedEvent.
        /// </summary>
        public override void Init()
        {
            Debug.Log("WwwBookMarkMenuController::Init " + GetInstanceID());
            base.Init();
            wwwBookMarkMenuView.SetAllBtnsVisible(true);
            wwwBookMarkMenuView.SetAllBtnActive(true);
            wwwBookMarkMenuView.UpdatePageIdx(nowPageIdx);
            CheckWwwPreviewShow();

            CommonComponent.EventBus.TriggerEvent<WWWButtonPressedEvent>(
                new WWWButtonPressedEvent()
                );

        }

        public override void UnInit()
        {
            Debug.Log("WwwBookMarkMenuController::UnInit isShared: " + isShared + " " + GetInstanceID());
            base.UnInit();
        }

        private void OnWebViewBookmarkDataReady(WebViewBookmarkDataReadyEvent theEvent)
        {
            Debug.Log("WwwBookMarkMenuController::OnWebViewBookmarkDataReady");
            // Re-lists the current page once bookmark data is ready, so the page count reflects
            // the loaded bookmarks.
            ShowBookmarkListByPageIdx(nowPageIdx);
        }

        public void OnBookMarkClicked(BookmarkVRButton bookmark)
        {
            Debug.Log("WwwBookMarkMenuController::OnBookMarkClicked " + bookmark.BookmarkData.Url);

            // Wraps the clicked bookmark's data in a new WebViewData; the list buttons are hidden
            // so the preview can take their place.
            shareBookmarkData = new SelteRen.WebViewContentHandler.WebViewData(bookmark.BookmarkData);

            wwwBookMarkMenuView.SetAllBtnsVisible(false);
            ShowWebviewPreview();
        }

        /// <summary>
        /// Creates the preview under this menu at the local origin, scaled to 0.93 in x and y.
        /// Every call passes shareBookmarkData and refreshes the preview with UpdateUI(false),
        /// including when the preview already exists.
        /// </summary>
        public void ShowWebviewPreview()
        {
            if (webviewPreviewObj == null)
            {
                webviewPreviewObj = Instantiate(webviewPreviewPrefab);
                webviewPreviewObj.transform.SetParent(gameObject.transform);
                webviewPreviewObj.transform.localPosition = Vector3.zero;
                webviewPreviewObj.transform.localRotation = Quaternion.identity;
                webviewPreviewObj.transform.localScale = new Vector3(0.93f, 0.93f, 1f);
            }

            WwwPreviewController previewController = webviewPreviewObj.GetComponent<WwwPreviewController>();

            previewController.SetShareBookmarkData(shareBookmarkData);

            previewController.UpdateUI(false);
        }

        private void OnSaveWebViewPresenterState(SaveWebViewPresenterStateEvent stateEvent)
        {
            Debug.Log($"[WwwBookMarkMenuController][OnSaveWebViewPresenterState] success, webviewOwnerId:{stateEvent.webviewOwnerId}, webviewOwnerName: {stateEvent.webviewOwnerName}");
        }

        private void OnClearWebViewPresenterState(ClearWebViewPresenterStateEvent stateEvent)
        {
            Debug.Log($"[WwwBookMarkMenuController][OnClearWebViewPresenterState] success");
        }

        public void OnPrevPageClick()
        {
            // The click event is raised even when the page does not change.
            CommonComponent.EventBus.TriggerEvent<ClickEvent>(new ClickEvent());

            if (nowPageIdx <= 0)
            {
                return;
            }

            nowPageIdx--;
            ShowBookmarkListByPageIdx(nowPageIdx);
        }

        public void OnNextPageClick()
        {
            CommonComponent.EventBus.TriggerEvent<ClickEvent>(new ClickEvent());

            // plus one, refer to real page idx
            if (nowPageIdx >= (pageIdxCount - 1))
            {
                return;
            }

            nowPageIdx++;
            ShowBookmarkListByPageIdx(nowPageIdx);
        }

        public void OnSearchClick()
        {
            // The search panel sits 0.05 units in front of the menu in local z.
            ShowSearchUI();
            wwwBookMarkMenuView.SetAllBtnsVisible(false);
        }

        public void OnShowBrowserClick()
        {
            CheckWwwPreviewShow();
        }

        private void ShowSearchUI()
        {
            if (searchUIObj == null)
            {
                searchUIObj = Instantiate(searchUIObjPrefab);
                searchUIObj.transform.SetParent(gameObject.transform);
                searchUIObj.transform.localPosition = new Vector3(0, 0, -0.05f);
                searchUIObj.transform.localRotation = Quaternion.identity;
                searchUIObj.transform.localScale = new Vector3(0.89f, 0.89f, 1f);
                searchUIObj.GetComponent<WwwSearchController>().SetIsCallFromBookMarkMenu();
            }
        }

        public void OnInactiveBtnClick()
        {
            Debug.Log("WwwBookMarkMenuController::OnInactiveBtnClick");

            CommonComponent.EventBus.TriggerEvent<NonselectableEvent>(new NonselectableEvent());

        }

        private void ShowBookmartList(List<SelteRen.WebViewContentHandler.WebViewData> bookmarkDataList)
        {
            wwwBookMarkMenuView.ShowBookmartList(bookmarkDataList, OnBookMarkClicked, OnInactiveBtnClick);
        }

        private void OnExtraScreenOwnerSetByOtherEvent(ExtraScreenOwnerSetByOtherEvent theEvent)
        {
            Debug.Log("OnExtraScreenOwnerSetByOtherEvent: screenId: " + theEvent.screenId);
            // Events for other screen ids are ignored.
            if (theEvent.screenId != targetScreenId)
            {
                return;
            }

            Debug.Log("owner id: " + theEvent.id);

            StopShareByOther();

            // Buttons stay interactive only when the new owner id is null or empty, meaning nobody
            // owns the screen.
            wwwBookMarkMenuView.SetAllBtnActive(string.IsNullOrEmpty(theEvent.id));
        }


        private void OnReceiveShareWebView(VRMeetingMultiplayerShareWebViewEvent eventArg)
        {
            if (!eventArg.webviewId.Equals(VRMeetingWebViewController.VRmeetingWebViewId))
            {
                return;
            }

            Debug.Log("[WwwBookMarkMenuController::OnReceiveShareWebView]");
        }

        private void OnReceiveUnShareWebView(VRMeetingMultiplayerUnShareWebViewEvent eventArg)
        {
            // Accepts this menu's web view id or the literal "ALL"; both handlers currently only
            // log.
            if (!eventArg.webviewId.Equals(VRMeetingWebViewController.VRmeetingWebViewId) && !eventArg.webviewId.Equals("ALL"))
            {
                return;
            }

            Debug.Log("[WwwBookMarkMenuController::OnReceiveUnShareWebView]");
        }

        private void StopShareByOther()
        {
            Debug.Log("[WwwBookMarkMenuController::StopShareByOther]");
            // Re-activates the buttons only while isShared is true.
            if (isShared)
            {
                wwwBookMarkMenuView.SetAllBtnActive(true);
            }
        }

        private void CheckWwwPreviewShow()
        {
            // An existing preview hides the buttons even when the controller lookup below fails
            // and returns early.
            if (webviewPreviewObj != null)
            {
                wwwBookMarkMenuView.SetAllBtnsVisible(false);
            }

            var vmController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;

            if (vmController == null)
            {
                Debug.Log("[WwwBookMarkMenuController::CheckWwwPreviewShow] controller is null");
                return;
            }

            // The show-browser button is interactive only for the share owner.
            wwwBookMarkMenuView.SetShowBrowserButtonActive(vmController.IsShareOwner());

            if (vmController.IsShareOwner())
            {
                // The owner previews the static cast data held by WwwPreviewController, not the
                // last bookmark clicked in this menu.
                shareBookmarkData = WwwPreviewController.nowCastShareBookmarkData;
                wwwBookMarkMenuView.SetAllBtnsVisible(false);

                ShowWebviewPreview();
            }
            else
            {
                ShowBookmarkListByPageIdx(nowPageIdx);
            }
        }

        private void ShowBookmarkListByPageIdx(int idx)
        {
            // Pages hold ten bookmarks. For example, 23 bookmarks give 2.3 pages, rounded up to 3.
            // Page index 2 then requests up to 10 bookmarks starting at offset 20.
            var allBookmarkCount = VRMeetingWebViewBookmarkManager.instance.GetBookmarkCount();
            var pageCount = allBookmarkCount / 10.0;
            pageIdxCount = (int)(Math.Ceiling(pageCount));
            Debug.Log("[WwwBookMarkMenuController::ShowBookmarkListByPageIdx] pageIdxCount:" + pageIdxCount);
            wwwBookMarkMenuView.SetPageIdxCount(pageIdxCount);

            var bookmarks = VRMeetingWebViewBookmarkManager.instance.GetBookmarks(idx * 10, 10);
            ShowBookmartList(bookmarks);

            wwwBookMarkMenuView.UpdatePageIdx(idx + 1); // real page idx
        }

        private void OnWwwPreviewBackClicked(WwwPreviewBackClickedEvent theEvent)
        {
            // Destroys the preview at once and clears the field, so the next preview request
            // instantiates a fresh object.
            DestroyImmediate(webviewPreviewObj);
            webviewPreviewObj = null;
            wwwBookMarkMenuView.SetAllBtnsVisible(true);

            var vmController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;

            if (vmController != null)
            {
                wwwBookMarkMenuView.SetShowBrowserButtonActive(vmController.IsShareOwner());
            }
        }

        void OnWwwSearchUrlClicked(WwwSearchUrlEvent theEvent)
        {
            // Only the URL is carried; the other fields are empty strings, false and zeros.
            var data = new SelteRen.WebViewContentHandler.WebViewData(
                            string.Empty,
                            theEvent.Url,
                            string.Empty,
                            false,
                            0.0f,
                            0);
            wwwBookMarkMenuView.SetAllBtnsVisible(false);
            shareBookmarkData = data;
            ShowWebviewPreview();
        }

        void OnWwwSearchCancelClicked(WwwSearchCancelEvent theEvent)
        {
            Debug.Log("[WwwBookMarkMenuController::OnWwwSearchCancelClickeds]");
            // Restores the buttons only when the cancelled search was opened from this menu;
            // ShowSearchUI sets that flag on the panel it creates.
            if (theEvent.IsCallFromBookMarkMenu)
            {
                wwwBookMarkMenuView.SetAllBtnsVisible(true);
            }

        }

        /// <summary>
        /// Re-enables buttons only when no sub-layer is open.
        /// </summary>
        private void ActivateAllBtn()
        {
            if (isAllSubLayerClosed)
            {
                wwwBookMarkMenuView.SetAllBtnActive(true);
            }
        }

        private void OnLeftSubLayerOpen(LeftSubLayerOpenEvent theEvent)
        {
            Debug.Log("WwwBookMarkMenuController::OnLeftSubLayerOpen");
            // Either sub-layer opening blocks the buttons until AllSubLayerClosedEvent arrives.
            isAllSubLayerClosed = false;

            wwwBookMarkMenuView.SetAllBtnActive(false);
        }

        private void OnMidSubLayerOpen(MidSubLayerOpenEvent theEvent)
        {
            Debug.Log("WwwBookMarkMenuController::OnMidSubLayerOpen");
            isAllSubLayerClosed = false;

            wwwBookMarkMenuView.SetAllBtnActive(false);
        }

        private void OnAllSubLayerClosed(AllSubLayerClosedEvent theEvent)
        {
            Debug.Log("WwwBookMarkMenuController::OnAllSubLayerClosed");
            isAllSubLayerClosed = true;

            ActivateAllBtn();
        }
    }
}
