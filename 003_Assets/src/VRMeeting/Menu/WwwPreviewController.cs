/*
 * Runs a web page preview panel in the meeting menu. It shows a local, non-interactive webview of
 * the chosen page (nowShareBookmarkData). When the user casts, it hands that webview object to the
 * shared meeting webview controller and shows the shared material instead. Most entry points, both
 * the menu buttons wired in Awake and the EventBus events subscribed in Start, end in UpdateUI.
 * UpdateUI re-reads the controller's state (host lock, renderer open, playing, capture, streaming)
 * to pick one of four layouts, and UpdateBookmarkUI repeats the same case choice for the bookmark
 * button. The static nowCastShareBookmarkData holds what is being cast and is compared by URL with
 * the preview data, which tells "previewing the cast page" apart from "previewing some other
 * page".
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Events.Multiplayer;
using VRMeeting;
using SelteRen;
using VRMeeting.Events.WebView;

namespace VRMeeting.Menu
{
    public class WwwPreviewController : MonoBehaviour
    {
        [SerializeField]
        private GameObject webviewPrefab;
        [SerializeField]
        private GameObject searchUIObjPrefab;

        /// <summary>
        /// Data of the page currently being cast, shared by every instance of this class because it
        /// is static. Set when casting starts, cleared when casting stops, and edited in place by
        /// the bookmark and video back handlers.
        /// </summary>
        public static WebViewContentHandler.WebViewData nowCastShareBookmarkData;
        /// <summary>
        /// Data of the page this panel previews. Set from search results or SetShareBookmarkData,
        /// and reset to the cast data by the replace back and video bar handlers.
        /// </summary>
        private WebViewContentHandler.WebViewData nowShareBookmarkData;

        /// <summary>
        /// Local preview webview instance. Set to null whenever it is destroyed or handed to the
        /// shared controller, so the next InitWebViewObj instantiates a fresh one.
        /// </summary>
        private GameObject webviewObj;
        private WebView webView;

        private WwwPreviewMenuView wwwPreviewMenuView;
        public Renderer previewRenderer;
        private GameObject searchUIObj;

        /// <summary>
        /// Local offset of 0.001 along -Z relative to this panel; the same pose is reapplied in
        /// OnBackClick before destruction.
        /// </summary>
        private readonly Vector3 webviewPos = new Vector3(0, 0, -0.001f);
        private readonly Vector3 webviewScale = new Vector3(1f, 1f, 0.2f);
        
        /// <summary>
        /// Search panel sits 0.05 along local -Z, further out than the webview's 0.001, and is
        /// scaled to 96% in X and Y.
        /// </summary>
        private readonly Vector3 searchPos = new Vector3(0, 0, -0.05f);
        private readonly Vector3 searchScale = new Vector3(0.96f, 0.96f, 1f);

        /// <summary>
        /// Written by the sub-layer open and close handlers; not read anywhere in this class.
        /// </summary>
        private bool isAllSubLayerClosed = true;

        private void Awake()
        {
            // The view must be on the same GameObject; every other method uses this reference, so
            // Awake must run before any button or event handler.
            wwwPreviewMenuView = GetComponent<WwwPreviewMenuView>();

            // Each button gets its action plus OnInactiveBtnClick as its callback for when it is
            // clicked while inactive.
            wwwPreviewMenuView.CreateBookmarkBtn(OnBookmarkClick, OnInactiveBtnClick);
            wwwPreviewMenuView.CreateCastBtn(OnCastClick, OnInactiveBtnClick);
            wwwPreviewMenuView.CreatePrevPageBtn(OnPrevPageClick, OnInactiveBtnClick);
            wwwPreviewMenuView.CreateNextPageBtn(OnNextPageClick, OnInactiveBtnClick);
            wwwPreviewMenuView.CreateReloadBtn(OnReloadClick, OnInactiveBtnClick);
            wwwPreviewMenuView.CreateSearchBtn(OnSearchClick, OnInactiveBtnClick);
            wwwPreviewMenuView.CreateBackBtn(OnBackClick, OnInactiveBtnClick);
            wwwPreviewMenuView.CreateReplaceSearchBtn(OnReplaceSearchClick, OnInactiveBtnClick);
            wwwPreviewMenuView.CreateReplaceBackBtn(OnReplaceBackClick, OnInactiveBtnClick);
            wwwPreviewMenuView.CreateReplaceAcceptBtn(OnReplaceAcceptClick, OnInactiveBtnClick);
            wwwPreviewMenuView.CreateYouTubeVideoBackBtn(OnYouTubeVideoBackClick, OnInactiveBtnClick);
            wwwPreviewMenuView.CreateYouTubeVideoReloadBtn(OnYouTubeVideoReloadClick, OnInactiveBtnClick);
            // Label is localized once here and reapplied by UpdateShareMaterial and
            // OnAllSubLayerClosed.
            string text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_www_preview");
            wwwPreviewMenuView.SetPreviewText(text);
        }

        private void Start()
        {
            // Subscriptions are made in Start and removed in OnDestroy with the same delegates, so
            // each Start registration has a matching removal.
            EventBus.StartListeningEvent<WwwSearchCancelEvent>(OnWwwSearchCancelClicked);
            EventBus.StartListeningEvent<WwwSearchUrlEvent>(OnWwwSearchUrlClicked);
            EventBus.StartListeningEvent<WwwChangeToVideoControlBarEvent>(OnWwwChangeToVideoControlBar);
            EventBus.StartListeningEvent<SaveWebViewPresenterStateEvent>(OnSaveWebViewPresenterState);
            EventBus.StartListeningEvent<ClearWebViewPresenterStateEvent>(OnClearWebViewPresenterState);
            EventBus.StartListeningEvent<SetBigScreenPresenterEvent>(OnSetBigScreenPresenter);
            EventBus.StartListeningEvent<VRMeetingMultiplayerExtraScreenCloseEvent>(OnExtraScreenClose);
            EventBus.StartListeningEvent<WwwUpdatePreviewUIEvent>(OnWwwUpdatePreviewUI);
            EventBus.StartListeningEvent<LeftSubLayerOpenEvent>(OnLeftSubLayerOpen);
            EventBus.StartListeningEvent<MidSubLayerOpenEvent>(OnMidSubLayerOpen);
            EventBus.StartListeningEvent<AllSubLayerClosedEvent>(OnAllSubLayerClosed);
            EventBus.StartListeningEvent<UiStopDragEvent>(OnUiStopDrag);
            EventBus.StartListeningEvent<WebViewUrlChangedEvent>(OnUrlChanged);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<WwwSearchCancelEvent>(OnWwwSearchCancelClicked);
            EventBus.StopListeningEvent<WwwSearchUrlEvent>(OnWwwSearchUrlClicked);
            EventBus.StopListeningEvent<WwwChangeToVideoControlBarEvent>(OnWwwChangeToVideoControlBar);
            EventBus.StopListeningEvent<SaveWebViewPresenterStateEvent>(OnSaveWebViewPresenterState);
            EventBus.StopListeningEvent<ClearWebViewPresenterStateEvent>(OnClearWebViewPresenterState);
            EventBus.StopListeningEvent<SetBigScreenPresenterEvent>(OnSetBigScreenPresenter);
            EventBus.StopListeningEvent<VRMeetingMultiplayerExtraScreenCloseEvent>(OnExtraScreenClose);
            EventBus.StopListeningEvent<WwwUpdatePreviewUIEvent>(OnWwwUpdatePreviewUI);
            EventBus.StopListeningEvent<LeftSubLayerOpenEvent>(OnLeftSubLayerOpen);
            EventBus.StopListeningEvent<MidSubLayerOpenEvent>(OnMidSubLayerOpen);
            EventBus.StopListeningEvent<AllSubLayerClosedEvent>(OnAllSubLayerClosed);
            EventBus.StopListeningEvent<UiStopDragEvent>(OnUiStopDrag);
            EventBus.StopListeningEvent<WebViewUrlChangedEvent>(OnUrlChanged);
            // Closes the view after all listeners are removed, so no event can reopen it during
            // teardown.
            wwwPreviewMenuView.Close();
        }

        private void InitWebViewObj()
        {
            // Reuses an existing preview object; only the transform and component settings below
            // are reapplied.
            if (webviewObj == null)
            {
                webviewObj = Instantiate(webviewPrefab);
            }
            webviewObj.transform.SetParent(this.gameObject.transform);
            webviewObj.transform.localPosition = webviewPos;
            webviewObj.transform.localRotation = Quaternion.identity;
            webviewObj.transform.localScale = webviewScale;

            webView = webviewObj.GetComponent<WebView>();
            WebViewActionsController webViewActionsController = webviewObj.GetComponent<WebViewActionsController>();
            // Curve mode is set on here, but ShowPreviewWebViewObj turns it off again right after
            // calling this method.
            webViewActionsController.SetIsCurveScreen(true);

            CursorPresenter cursorPresenter = webviewObj.GetComponent<CursorPresenter>();
            cursorPresenter.SetCursorSize(0.6f);

            // Puts the webview in preview mode and turns freedom mode off before any URL is loaded
            // into it.
            WebViewActionsUtil.SetWebViewToPreviewMode(webView, true);
            WebViewActionsUtil.SetWebViewToFreedomMode(webView, false);
        }

        public void SetShareBookmarkData(WebViewContentHandler.WebViewData shareBookmarkData)
        {
            // Stores a new WebViewData built from the argument rather than the caller's reference.
            nowShareBookmarkData = new WebViewContentHandler.WebViewData(shareBookmarkData);
        }

        private void OnUrlChanged(WebViewUrlChangedEvent theEvent)
        {
            Debug.Log("[WebViewPreviewController::OnUrlChanged] url:" + theEvent.url);
            // Any URL change of a webview re-evaluates the bookmark button state against the
            // current URL.
            UpdateBookmarkUI();
        }

        public void UpdateUI(bool bForceOff = false)
        {
            //can't cast when host device is in cast mode
            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            if (nowController != null)
            {
                // Case 1 applies when the host has locked sharing, the renderer is open, or
                // someone else's share is playing. The preview is shown with casting and page
                // controls disabled, and the method returns before wwwPreviewMenuView.Open.
                if ((nowController.IsHostLocked() || nowController.IsRendererOpen()
                    || (nowController.IsPlaying() && !nowController.IsShareOwner())))
                {
                    Debug.Log("WebViewPreviewController UpdateUI: Case 1 -- client");
                    ShowPreviewWebViewObj(nowShareBookmarkData);
                    wwwPreviewMenuView.ShowCastControlBar();
                    wwwPreviewMenuView.SetCastButtonActive(false);
                    wwwPreviewMenuView.SetWebViewControlBtnsActive(false);
                    UpdateBookmarkUI();
                    return;
                }
            }

            //Case 2: can cast
            if (nowController != null && !nowController.IsCapture() && !nowController.IsPlaying())
            {
                Debug.Log("WebViewPreviewController UpdateUI: Case 2 -- can cast");
                ShowPreviewWebViewObj(nowShareBookmarkData);
                wwwPreviewMenuView.ShowCastControlBar();
                wwwPreviewMenuView.SetCastButtonActive(false);
                wwwPreviewMenuView.SetWebViewControlBtnsActive(false);
                UpdateBookmarkUI();
                return;
            }

            //Case 3: is sharing
            if (IsSameAsNowShareBookmarkData())
            {
                Debug.Log("WebViewPreviewController UpdateUI: Case 3 -- is sharing");
                if (webviewObj)
                {
                    // The local preview is no longer needed because the shared webview's material
                    // is shown on previewRenderer instead.
                    Destroy(webviewObj);
                    webviewObj = null;
                }

                if (nowController != null)
                {
                    UpdateShareMaterial(nowController.GetWebView());
                }

                // A null controller also falls into the else branch and gets the YouTube video
                // bar.
                if (nowController != null && !nowController.IsStreamingMode())
                {
                    wwwPreviewMenuView.ShowCastControlBar();
                    wwwPreviewMenuView.SetCastButtonActive(true);
                    wwwPreviewMenuView.SetCastButtonClicked();
                    wwwPreviewMenuView.SetWebViewControlBtnsActive(true);
                }
                else
                {
                    wwwPreviewMenuView.ShowYoutubeVideoControlBar();
                }
            }
            //Case 4: is sharing and in other bookmark
            else
            {
                Debug.Log("WebViewPreviewController UpdateUI: Case 4 -- is sharing and in other bookmark");
                ShowPreviewWebViewObj(nowShareBookmarkData);
                // The replace bar lets the user either cast this page in place of the current
                // share or return to it.
                wwwPreviewMenuView.ShowReplaceControlBar();
            }
            // Runs for cases 3 and 4 only, followed by opening the view.
            UpdateBookmarkUI();

            wwwPreviewMenuView.Open();
        }

        private void OnBookmarkClick()
        {
            Debug.Log("[WebViewPreviewController::OnBookmarkClick]");
            string url;
            string title;

            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            // The share owner bookmarks the page open in the active shared webview; anyone else
            // bookmarks the page in the local preview webview.
            if (nowController != null && nowController.IsShareOwner())
            {
                url = WebViewActionsController.ActiveWebView.GetNowUrl();
                title = WebViewActionsController.ActiveWebView.CurrentTitle;
            }
            else
            {
                url = webView.GetNowUrl();
                title = webView.CurrentTitle;
            }


            // Toggles: a URL not yet bookmarked is added and the button shown as clicked; an
            // existing one is removed and the button left active but unclicked.
            if (!VRMeetingWebViewBookmarkManager.instance.IsBookmarkExist(url))
            {
                Debug.Log("[WebViewPreviewController::OnBookmarkClick] bookmark exist, add it");
                VRMeetingWebViewBookmarkManager.instance.AddBookmark(title, url);
                wwwPreviewMenuView.SetBookmarkButtonActive(true);
                wwwPreviewMenuView.SetBookmarkButtonClicked();

                // The owner also writes the title and URL into the static cast data, which is the
                // same object as nowShareBookmarkData after ReplaceWebviewAndUpdateUI assigned one
                // to the other.
                if (nowController != null && nowController.IsShareOwner())
                {
                    WwwPreviewController.nowCastShareBookmarkData.Title = title;
                    WwwPreviewController.nowCastShareBookmarkData.Url = url;
                }
            }
            else
            {
                Debug.Log("[WebViewPreviewController::OnBookmarkClick] bookmark not exist, remove it");
                VRMeetingWebViewBookmarkManager.instance.RemoveBookmark(title, url);
                wwwPreviewMenuView.SetBookmarkButtonActive(true);
            }
        }

        private void UpdateBookmarkUI()
        {
            //can't cast when host device is in cast mode
            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            if (nowController != null)
            {
                if ((nowController.IsHostLocked() || nowController.IsRendererOpen()
                    || (nowController.IsPlaying() && !nowController.IsShareOwner())))
                {
                    Debug.Log("WebViewPreviewController UpdateBookmarkUI: Case 1 -- client");
                    // Case 1 makes the bookmark button inactive, while case 4 below uses
                    // SetBookmarkButtonEnable instead.
                    wwwPreviewMenuView.SetBookmarkButtonActive(false);
                    return;
                }
            }

            //Case 2: can cast
            if (nowController != null && !nowController.IsCapture() && !nowController.IsPlaying())
            {
                Debug.Log("WebViewPreviewController UpdateBookmarkUI: Case 2 -- can cast");
                UpdateBookmarkBtnStatus();
                return;
            }

            //Case 3: is sharing
            if (IsSameAsNowShareBookmarkData())
            {
                Debug.Log("WebViewPreviewController UpdateBookmarkUI: Case 3 -- is sharing");
                UpdateBookmarkBtnStatus();
            }
            //Case 4: is sharing and in other bookmark
            else
            {
                Debug.Log("WebViewPreviewController UpdateBookmarkUI: Case 4 -- is sharing and in other bookmark");
                wwwPreviewMenuView.SetBookmarkButtonEnable(false);
            }
        }

        private void UpdateBookmarkBtnStatus()
        {
            string url;
            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            // Same URL source rule as OnBookmarkClick: active shared webview for the share owner,
            // local preview otherwise.
            if (nowController != null && nowController.IsShareOwner())
            {
                url = WebViewActionsController.ActiveWebView.GetNowUrl();
            }
            else
            {
                url = webView.GetNowUrl();
            }

            // Both branches make the button active; only a URL already bookmarked also marks it
            // clicked.
            if (VRMeetingWebViewBookmarkManager.instance.IsBookmarkExist(url))
            {
                wwwPreviewMenuView.SetBookmarkButtonActive(true);
                wwwPreviewMenuView.SetBookmarkButtonClicked();
            }
            else
            {
                wwwPreviewMenuView.SetBookmarkButtonActive(true);
            }
        }

        private bool IsSameAsNowShareBookmarkData()
        {
            bool bResult = false;

            // Returns false if either side is null, for example before anything has been cast.
            if (nowCastShareBookmarkData != null && nowShareBookmarkData != null)
            {
                bResult = nowCastShareBookmarkData.Url.Equals(nowShareBookmarkData.Url);
            }
            return bResult;
        }

        /// <summary>
        /// The parameter hides the field of the same name; the lambda below captures this
        /// parameter's value from the time of the call.
        /// </summary>
        private void ShowPreviewWebViewObj(WebViewContentHandler.WebViewData nowShareBookmarkData)
        {
            // The loading indicator stays on until OnLoaded receives a successful load.
            wwwPreviewMenuView.ShowLoading(true);

            InitWebViewObj();

            // An uninitialized webview loads the URL from its initialized handler after Init,
            // because SetUrl is only called once the webview has initialized.
            if (!webView.IsInitialized())
            {
                webView.initialized += (object sender, System.EventArgs e) =>
                {
                    if (nowShareBookmarkData == null)
                    {
                        Debug.LogError("ShowPreviewWebViewObj nowShareBookmarkData is null");
                        return;
                    }

                    if (webView == null)
                        Debug.LogError("ShowPreviewWebViewObj webView is null");

                    webView.SetUrl(nowShareBookmarkData.Url, true, OnLoaded);
                };
                webView.Init();
            }
            else
            {
                // With no data, the method returns here and skips the collider and interactivity
                // setup below.
                if (nowShareBookmarkData == null)
                    return;

                webView.SetUrl(nowShareBookmarkData.Url, true, OnLoaded);
            }

            // Overrides the curve setting from InitWebViewObj, shows the webview, and turns off
            // its collider and interactivity, so the preview can only be looked at, not clicked.
            WebViewActionsController actionController = webviewObj.GetComponent<WebViewActionsController>();
            actionController.SetIsCurveScreen(false);
            actionController.Show(true, false);
            actionController.SetColliderOn(false);
            webView.SetInteractive(false);
        }

        /// <summary>
        /// Load callback passed to SetUrl by ShowPreviewWebViewObj.
        /// </summary>
        public void OnLoaded(bool bLoaded)
        {
            Debug.Log("[WebViewPreviewController::OnLoaded]" + bLoaded.ToString());

            // A failed or paused load keeps the loading indicator and makes the cast and bookmark
            // buttons inactive.
            if (!bLoaded)
            {
                //paused loading buttons
                wwwPreviewMenuView.SetCastButtonActive(false);
                wwwPreviewMenuView.SetBookmarkButtonActive(false);
                wwwPreviewMenuView.ShowLoading(true);
                return;
            }

            wwwPreviewMenuView.ShowLoading(false);

            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            if (nowController != null)
            {
                // When the host has locked sharing or the renderer is open, the loading indicator
                // is hidden but the buttons are left as they are.
                if (nowController.IsHostLocked() || nowController.IsRendererOpen())
                {
                    return;
                }
            }

            // The owner of a playing share sees cast as active and clicked; an idle controller
            // gets an active, unclicked cast button. Other states leave the cast button unchanged.
            if (nowController != null && nowController.IsPlaying() && nowController.IsShareOwner())
            {
                wwwPreviewMenuView.SetCastButtonActive(true);
                wwwPreviewMenuView.SetCastButtonClicked();
            }

            if (nowController != null && !nowController.IsPlaying() && !nowController.IsCapture())
            {
                wwwPreviewMenuView.SetCastButtonActive(true);
            }
            UpdateBookmarkUI();
        }

        public void OnCastClick()
        {
            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            if (nowController == null)
            {
                Debug.LogWarning("[WebViewPreviewController::OnCastClick] -- nowController is null");
                return;
            }

            // An open renderer blocks casting with no click sound.
            if (nowController != null && nowController.IsRendererOpen())
            {
                Debug.LogWarning("[WebViewPreviewController::OnCastClick] -- IsRendererOpen true return");
                return;
            }

            EventBus.TriggerEvent(new ClickEvent());

            // When not capturing, the click starts casting this preview; when already capturing,
            // it stops the share and goes back to previewing.
            if (nowController != null && !nowController.IsCapture())
            {
                ReplaceWebviewAndUpdateUI();
            }
            else
            {
                if (nowController != null)
                    nowController.SendUnShareMessagesAndEvents(false);

                ShowPreviewAndSetControlBtnsFlase();
            }
        }

        private void ReplaceWebviewAndUpdateUI()
        {
            // The preview webview is set to the blank URL before the checks below, so it is
            // already cleared even if this method returns early.
            webView.SetUrl(WebView.blankURL);

            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            if (nowController == null)
            {
                Debug.LogWarning("[WebViewPreviewController::ReplaceWebviewAndUpdateUI] -- nowController is null");
                return;
            }

            if (webviewObj == null)
            {
                Debug.LogWarning("[WebViewPreviewController::ReplaceWebviewAndUpdateUI] -- webviewObj is null");
                return;
            }

            if (nowController != null)
            {
                // The controller takes ownership of the preview GameObject, and clearing
                // webviewObj right after stops UpdateUI, OnBackClick or InitWebViewObj from
                // touching or destroying it.
                nowController.ReplaceWebViewObj(webviewObj);
            }

            webviewObj = null;
            // Parses the data using the action handlers of the webview being handed over, before
            // the controller opens the URL and sends the share messages.
            nowShareBookmarkData.DoParse(webView.GetAllActionsHandlers());

            if (nowController != null)
            {
                nowController.OpenUrlAndSendShareMessagesAndEvents(nowShareBookmarkData);
            }

            // previewRenderer now shows the handed-over webview's material; then the local webView
            // reference is dropped.
            UpdateShareMaterial(webView);
            webView = null;

            // From here on both fields point to the same object, so IsSameAsNowShareBookmarkData
            // is true and UpdateBookmarkUI reaches case 3 unless the controller state selects case
            // 1 or 2.
            nowCastShareBookmarkData = nowShareBookmarkData;
            wwwPreviewMenuView.ShowCastControlBar();
            wwwPreviewMenuView.SetCastButtonClicked();
            wwwPreviewMenuView.SetWebViewControlBtnsActive(true);
            UpdateBookmarkUI();
        }

        private void ShowPreviewAndSetControlBtnsFlase()
        {
            // Recreates a local preview of the same page, since the previous one was handed to the
            // controller when casting began.
            ShowPreviewWebViewObj(nowShareBookmarkData);
            // Clearing the static cast data makes later comparisons fall into case 4 until
            // something is cast again.
            nowCastShareBookmarkData = null;
            wwwPreviewMenuView.SetWebViewControlBtnsActive(false);
        }

        public void OnPrevPageClick()
        {
            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            if (nowController == null)
            {
                Debug.LogWarning("OnPrevPageClick -- nowController is null");
                return;
            }

            // Page navigation is allowed only while the controller reports capture, and it acts on
            // the shared active webview, not the local preview.
            bool canGoPageAction = false;
            if (nowController != null)
            {
                canGoPageAction = nowController.IsCapture();
            }

            if (!canGoPageAction)
            {
                Debug.LogWarning("OnPrevPageClick -- already casting");
                return;
            }

            EventBus.TriggerEvent(new ClickEvent());

            if (WebViewActionsController.ActiveWebView != null)
            {
                WebViewActionsController.ActiveWebView.GoBack();
            }
        }

        public void OnNextPageClick()
        {
            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            if (nowController == null)
            {
                Debug.LogWarning("OnNextPageClick -- nowController is null");
                return;
            }

            // Same capture check as OnPrevPageClick.
            bool canGoPageAction = false;
            if (nowController != null)
            {
                canGoPageAction = nowController.IsCapture();
            }

            if (!canGoPageAction)
            {
                Debug.LogWarning("OnNextPageClick -- already casting");
                return;
            }

            EventBus.TriggerEvent(new ClickEvent());

            if (WebViewActionsController.ActiveWebView != null)
            {
                WebViewActionsController.ActiveWebView.GoForward();
            }

        }

        public void OnReloadClick()
        {
            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            if (nowController == null)
            {
                Debug.LogWarning("OnReloadClick -- nowController is null");
                return;
            }

            // Same capture check as OnPrevPageClick.
            bool canGoPageAction = false;
            if (nowController != null)
            {
                canGoPageAction = nowController.IsCapture();
            }

            if (!canGoPageAction)
            {
                Debug.LogWarning("OnReloadClick -- already casting");
                return;
            }

            EventBus.TriggerEvent(new ClickEvent());

            if (WebViewActionsController.ActiveWebView != null)
            {
                WebViewActionsController.ActiveWebView.Reload();
            }
        }

        public void OnSearchClick()
        {
            // Hides every menu button while the search panel is open; the search URL or cancel
            // events make them visible again.
            EventBus.TriggerEvent(new ClickEvent());
            ShowSearchUI();
            wwwPreviewMenuView.SetAllBtnsVisible(false);
        }

        private void ShowSearchUI()
        {
            // Only one search panel exists at a time. Unity's == treats a destroyed object as
            // null, so a new panel is created once the previous one has been destroyed.
            if (searchUIObj != null)
            {
                return;
            }
            searchUIObj = Instantiate(searchUIObjPrefab);
            searchUIObj.transform.SetParent(this.gameObject.transform);
            searchUIObj.transform.localScale = searchScale;
            searchUIObj.transform.localPosition = searchPos;
            searchUIObj.transform.localRotation = Quaternion.identity;
        }

        private void OnWwwSearchUrlClicked(WwwSearchUrlEvent theEvent)
        {
            wwwPreviewMenuView.SetAllBtnsVisible(true);
            // Builds preview data holding only the searched URL, with empty strings, false and
            // zeros for the other constructor arguments.
            WebViewContentHandler.WebViewData shareBookmarkData = new WebViewContentHandler.WebViewData(string.Empty, theEvent.Url, string.Empty, false, 0f, 0);
            shareBookmarkData.Url = theEvent.Url;
            SetShareBookmarkData(shareBookmarkData);
            // The search result becomes the preview page, and UpdateUI picks the layout; while
            // casting, a new URL lands in case 4 with the replace bar.
            UpdateUI();
        }

        public bool CheckURLValid(string source)
        {
            Uri uriResult;
            return Uri.TryCreate(source, UriKind.Absolute, out uriResult) && uriResult.Scheme == Uri.UriSchemeHttp;
        }


        public void OnBackClick()
        {
            wwwPreviewMenuView.SetAllBtnsVisible(false);
            EventBus.TriggerEvent(new ClickEvent());
            EventBus.TriggerEvent(new WwwPreviewBackClickedEvent());
            if (webviewObj != null)
            {
                webviewObj.transform.localPosition = webviewPos;
                webviewObj.transform.localRotation = Quaternion.identity;
                // Destroy removes the object only after the current update, so scaling it to zero
                // keeps it from being drawn in the meantime.
                webviewObj.transform.localScale = Vector3.zero;
                Destroy(webviewObj);
                webviewObj = null;
            }
        }

        /// <summary>
        /// Shared callback for every button created in Awake when it is clicked while inactive.
        /// </summary>
        public void OnInactiveBtnClick()
        {
            Debug.Log("WwwPreviewController::OnInactiveBtnClick");
            EventBus.TriggerEvent(new NonselectableEvent());
        }

        private void OnWwwSearchCancelClicked(WwwSearchCancelEvent theEvent)
        {
            Debug.Log("[WwwPreviewController::OnWwwSearchCancelClickeds]");
            wwwPreviewMenuView.ShowLoading(false);
            // Buttons are restored only when the search was started from this panel rather than
            // from the bookmark menu.
            if (!theEvent.IsCallFromBookMarkMenu)
            {
                wwwPreviewMenuView.SetAllBtnsVisible(true);
            }
        }

        private void OnReplaceSearchClick()
        {
            Debug.Log("[WwwPreviewController::OnReplaceSearchClick]");

            EventBus.TriggerEvent(new ClickEvent());
            ShowSearchUI();
            wwwPreviewMenuView.SetAllBtnsVisible(false);
        }

        private void OnReplaceBackClick()
        {
            Debug.Log("[WwwPreviewController::OnReplaceBackClick]");

            EventBus.TriggerEvent(new ClickEvent());

            // Points the preview back at the cast page, so UpdateUI can choose case 3; with
            // nothing cast, both are null and case 4 is chosen.
            nowShareBookmarkData = nowCastShareBookmarkData;
            wwwPreviewMenuView.ShowLoading(false);
            UpdateUI();
        }

        private void OnReplaceAcceptClick()
        {
            Debug.Log("[WwwPreviewController::OnReplaceAcceptClick]");

            EventBus.TriggerEvent(new ClickEvent());

            wwwPreviewMenuView.ShowLoading(false);
            // Accepting casts the page being previewed in place of the current share, using the
            // same path as starting a cast.
            ReplaceWebviewAndUpdateUI();
        }

        private void OnWwwChangeToVideoControlBar(WwwChangeToVideoControlBarEvent nowEvent)
        {
            Debug.Log("[WwwPreviewController::OnWwwChangeToVideoControlBar]");

            nowShareBookmarkData = nowCastShareBookmarkData;
            wwwPreviewMenuView.ShowLoading(false);
            // UpdateUI chooses its own bar first, and the call after it then forces the video
            // control bar regardless of the case chosen.
            UpdateUI();
            wwwPreviewMenuView.ShowYoutubeVideoControlBar();
        }

        private void OnYouTubeVideoBackClick()
        {
            Debug.Log("[WwwPreviewController::OnYouTubeVideoBackClick]");

            EventBus.TriggerEvent(new ClickEvent());

            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            // Outside streaming mode, there is no video to leave, so the layout is only refreshed.
            if (nowController != null && !nowController.IsStreamingMode())
            {
                Debug.LogError("WwwPreviewController::OnYouTubeVideoBackClick IsStreamingMode is false");
                UpdateUI();
                return;
            }

            string url = string.Empty;
            if (WebViewActionsController.ActiveWebView == null)
            {
                Debug.LogError("WwwPreviewController::OnYouTubeVideoBackClick ActiveWebView is null");
                UpdateUI();
                return;
            }

            List<string> urlHistory = WebViewActionsController.ActiveWebView.GetUrlHistory();

            // Walks history backwards from the entry before the current one and stops at the first
            // URL that is not a video. For example, with history [page, video, video] and the
            // current index 2, index 1 is skipped and index 0 is chosen.
            for (int i = WebViewActionsController.ActiveWebView.GetNowHistoryIdx() - 1; i >= 0; i--)
            {
                WebViewContentHandler.WebViewData webViewData = new WebViewContentHandler.WebViewData(urlHistory[i]);
                if (!WebViewActionsUtil.IsVideoUrl(WebViewActionsController.ActiveWebView, webViewData))
                {
                    // Moves the active webview to that history entry and uses the URL it returns.
                    url = WebViewActionsController.ActiveWebView.SetToHistoryIdx(i);
                    break;
                }
            }

            if (!string.IsNullOrEmpty(url))
            {
                if (nowController != null)
                {
                    nowController.SendEmptyShareEventsAndUpdateUI();
                }

                WebViewActionsController.ActiveWebView.SetInteractive(true);
                // Updates the static cast URL only for bookmarked URLs, and only when cast data
                // exists.
                if (VRMeetingWebViewBookmarkManager.instance.IsBookmarkExist(url))
                {
                    WwwPreviewController.nowCastShareBookmarkData.Url = url;
                }
                UpdateUI();
            }
            else
            {
                // With no earlier non-video page, an open popup webview is destroyed and another
                // active webview is set; without popups, the share is stopped.
                if (VRMeetingNewWebViewUISpawner.PopupCount > 0)
                {
                    Destroy(WebViewActionsController.ActiveWebView.gameObject);
                    WebViewActionsController.SetActiveWebView();
                    if (nowController != null)
                    {
                        nowController.SendEmptyShareEventsAndUpdateUI();
                    }
                    UpdateUI();
                }
                else
                {
                    if (nowController != null)
                    {
                        nowController.SendUnShareMessagesAndEvents(false);
                    }
                    UpdateUI();
                }
            }
        }

        private void OnYouTubeVideoReloadClick()
        {
            Debug.Log("[WwwPreviewController::OnYouTubeVideoReloadClick]");

            EventBus.TriggerEvent(new ClickEvent());

            VRMeetingWebViewController nowController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            string url = string.Empty;
            if (WebViewActionsController.ActiveWebView != null)
            {
                url = WebViewActionsController.ActiveWebView.GetNowUrl();
            }

            // Re-shares the current URL as YouTube content; with no active webview or an empty
            // URL, only the click event is sent.
            if (!string.IsNullOrEmpty(url))
            {
                WebViewContentHandler.WebViewData webViewData = new WebViewContentHandler.WebViewData(YoutubeWebViewActionHandler.ContentProviderYouTube, url, string.Empty, false, 0f, 0);
                if (nowController != null)
                {
                    nowController.OpenUrlAndSendShareMessagesAndEvents(webViewData);
                }
            }
        }

        private void OnSaveWebViewPresenterState(SaveWebViewPresenterStateEvent stateEvent)
        {
            Debug.Log("[WwwPreviewController][OnSaveWebViewPresenterState] success, webviewOwnerId:" + stateEvent.webviewOwnerId + ", webviewOwnerName: " + stateEvent.webviewOwnerName);

            bool needForceClose = false;
            // needForceClose is true only when the webview owner is a different, non-empty user
            // id.
            if(stateEvent.webviewOwnerId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id &&
                stateEvent.webviewOwnerId != string.Empty){
                needForceClose = true;
            }

            UpdateUI(needForceClose);
        }

        private void OnClearWebViewPresenterState(ClearWebViewPresenterStateEvent stateEvent)
        {
            Debug.Log("[WwwPreviewController][OnClearWebViewPresenterState] success");

            UpdateUI();
        }

        private void OnExtraScreenClose(VRMeetingMultiplayerExtraScreenCloseEvent theEvent)
        {
            Debug.Log("[WwwPreviewController][OnExtraScreenClose]");

            UpdateUI();
        }

        private void OnSetBigScreenPresenter(SetBigScreenPresenterEvent theEvent)
        {
            Debug.Log("[WwwPreviewController][OnSetBigScreenPresenter]");

            bool needForceClose = false;
            // Same owner test as OnSaveWebViewPresenterState, applied to the big screen presenter
            // data.
            if(theEvent.data.webViewOwnerId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id &&
                theEvent.data.webViewOwnerId != string.Empty){
                needForceClose = true;
            }
            UpdateUI(needForceClose);
        }

        private void OnWwwUpdatePreviewUI(WwwUpdatePreviewUIEvent theEvent)
        {
            UpdateUI();
        }

        private void UpdateShareMaterial(WebView nowWebView)
        {
            // A null webview leaves both the label and previewRenderer's material unchanged.
            if (null == nowWebView)
            {
                Debug.LogError("UpdateShareMaterial -- nowWebView is null!");
                return;
            }

            string text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_www_preview");
            wwwPreviewMenuView.SetPreviewText(text);

            // sharedMaterial assigns the material without making a per-renderer copy, so the panel
            // shows what the shared webview renders into that material.
            previewRenderer.sharedMaterial = nowWebView.GetShareMaterial();
        }

        private void OnLeftSubLayerOpen(LeftSubLayerOpenEvent theEvent)
        {
            Debug.Log("WwwPreviewController::OnLeftSubLayerOpen");

            isAllSubLayerClosed = false;
            // The preview label is cleared while a left or middle sub-layer is open and restored
            // when all are closed.
            wwwPreviewMenuView.SetPreviewText("");
        }

        private void OnMidSubLayerOpen(MidSubLayerOpenEvent theEvent)
        {
            Debug.Log("WwwPreviewController::OnMidSubLayerOpen");

            isAllSubLayerClosed = false;
            wwwPreviewMenuView.SetPreviewText("");
        }

        private void OnAllSubLayerClosed(AllSubLayerClosedEvent theEvent)
        {
            Debug.Log("WwwPreviewController::OnAllSubLayerClosed");

            isAllSubLayerClosed = true;
            string text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_www_preview");
            wwwPreviewMenuView.SetPreviewText(text);
        }

        private void OnUiStopDrag(UiStopDragEvent theEvent)
        {
            Debug.Log("WwwPreviewController::OnUiStopDrag");

            // After a drag ends, the preview's collider is switched off again to keep it
            // non-interactive; nothing happens when no local preview exists.
            if (webviewObj == null)
            {
                return;
            }
            WebViewActionsController actionController = webviewObj.GetComponent<WebViewActionsController>();
            actionController.SetColliderOn(false);
        }
    }
}
