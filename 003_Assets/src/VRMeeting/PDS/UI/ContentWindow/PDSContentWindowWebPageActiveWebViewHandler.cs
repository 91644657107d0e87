/*
 * Keeps track of the web views shown as tabs in a web page content window and which one is active,
 * and mirrors that view's URL, title and zoom into the status bar and menu. Tabs are added and
 * removed by Unity instance ID, and each web view is paired with a tab button instantiated under
 * tabRoot. SetRootWebView sets the first active view, and SetActiveWebViewTab moves the URL, title
 * and zoom subscriptions from the old view to the new one. When a two-hands zoom helper is
 * assigned, zoom goes through it and comes back through OnInnerContentZoomUpdate as a scale
 * relative to defaultZoom; otherwise the view is zoomed directly within fixed bounds. Awake must
 * run before any tab call because it creates both lists, and UpdateUrlText does nothing while
 * isDisableUpdateUrlText is set.
 */
using CommonComponent;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using SelteRen;
using UnityEngine.SceneManagement;
using VRMeetingDataManagerLib;
using TMPro;
using VRMeetingHttpLib;
using VRMeeting.Events.PDS;
namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowWebPageActiveWebViewHandler : MonoBehaviour
    {
        #region SerializeField UI property
        [SerializeField] PDSContentWindowWebPageMenuView menuView;
        [SerializeField] PDSStatusBarForWebPageWindowView statusBarWebPageCtrlView;
        [SerializeField] GameObject tabRoot;
        [SerializeField] GameObject tabPrefab;
        [SerializeField] GameObject moveTabObjs;
        #endregion

        #region WebView zoom
        /// <summary>
        /// Web view zoom that the UI shows as 100%; every displayed percentage and every helper
        /// scale is nowZoomValue divided by this value.
        /// </summary>
        private float defaultZoom = 1.5f;
        private WebView activeWebView;
        /// <summary>
        /// Last zoom applied to or reported by the active web view, in web view units, so a value
        /// equal to defaultZoom means 100%.
        /// </summary>
        private float nowZoomValue;
        [SerializeField] PDSUiTwoHandsZoomHelper uiZoomHelper;
        #endregion

        #region Webview tab          
        private List<WebView> webViews;
        private List<PDSContentWebpageTabBtnController> webViewTabs;
        /// <summary>
        /// Raised from SetActiveWebViewTab with the newly active view, unless the caller passes
        /// false to suppress it.
        /// </summary>
        public EventHandler<WebView> OnAcitveTabChanged;
        #endregion
        private WebView rootWebView;        
        private RectTransform tabRect;
        private bool isPublished = false;
        /// <summary>
        /// While true, UpdateUrlText returns at once, so text placed in the status bar by other
        /// code is not overwritten; ShowPlaylistHintCoroutine clears it.
        /// </summary>
        private bool isDisableUpdateUrlText = false;
        /// <summary>
        /// Kept so that a new delayed request can stop the pending one before starting another.
        /// </summary>
        private Coroutine showPlaylistHintCoroutine = null;

        private void Awake()
        {
            webViews = new List<WebView>();
            webViewTabs = new List<PDSContentWebpageTabBtnController>();
            if (Application.isMobilePlatform)
            {
                defaultZoom = 1.5f;
            }
            else
            {
                defaultZoom = 1.5f;
            }
            nowZoomValue = defaultZoom;
            // Cached so that the left and right buttons can scroll the tab strip by shifting its
            // anchored position.
            tabRect = tabRoot.GetComponent<RectTransform>();
            statusBarWebPageCtrlView.OnBookmarkMenuEnableChanged += OnBookmarkMenuEnableChanged;            
            if (null != uiZoomHelper)
            {
                // Starts the helper at scale 1, which corresponds to defaultZoom and matches
                // nowZoomValue set just above.
                uiZoomHelper.ZoomTo(1f, 1f);
                uiZoomHelper.RegisterCbForZoomUpdate(OnInnerContentZoomUpdate);
            }
        }
        private void OnDestroy()
        {
            statusBarWebPageCtrlView.OnBookmarkMenuEnableChanged -= OnBookmarkMenuEnableChanged;            
            if(null!= uiZoomHelper)
            {
                uiZoomHelper.UnregisterCbForZoomUpdate(OnInnerContentZoomUpdate);
            }
        }
        protected void Start()
        {            
            UpdateUrlText();
        }        
        protected void OnEnable()
        {            
            // The subscription follows the enable state, so settings changes raised while this
            // object is disabled are not seen.
            EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }
        protected void OnDisable()
        {            
            EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }        
        protected virtual void OnPDSSettingsChangedEvent(VRMeeting.Events.PDS.PDSSettingsChangedEvent inEvent)
        {
            // Only a language change matters here, because the bookmark-mode placeholder text is
            // localized.
            if (inEvent != null && inEvent.settingItemId == SettingsItemId.Language)
            {
                UpdateUrlText();
            }
        }                
        public WebView GetActiveWebView()
        {
            return activeWebView;
        }
       
        private void OnBookmarkMenuEnableChanged(System.Object sender, bool isBookmarkMenuEnable)
        {
            Debug.Log($"[PDSContentWindowWebPageActiveWebViewHandler][OnBookmarkMenuEnableChanged] isBookmarkMenuEnable: {isBookmarkMenuEnable}");
            // The tab strip is hidden while the bookmark menu is open, and the status text is then
            // refreshed so it switches between the URL and the search placeholder.
            ShowTitleBar(!isBookmarkMenuEnable);
            UpdateUrlText();
        }
        public void SetIsPublish(bool isPublished)
        {
            this.isPublished = isPublished;
        }
        public void ShowTitleBar(bool isShow)
        {
            tabRoot.SetActive(isShow);
        }       
        #region WebView tab
        public void AddWebViewTab(WebView nowWebView,bool isNoDestoryWebView)
        {
            // Duplicates are found by instance ID; this guard keeps an ID from entering the list
            // twice, which would make SingleOrDefault throw in later lookups.
            WebView webTab = webViews.SingleOrDefault(x => x.GetInstanceID().Equals(nowWebView.GetInstanceID()));
            if (webTab != null)
            {
                Debug.LogWarning($"[PDSContentWindowWebPageActiveWebViewHandler][AddWebView] webview is already existed: {nowWebView.CurrentSetUrl}");
                return;
            }
            webViews.Add(nowWebView);
            Debug.Log($"[PDSContentWindowWebPageActiveWebViewHandler][AddWebView] webview tab add: {nowWebView.CurrentSetUrl} id:{nowWebView.GetInstanceID()}");
            // Each web view gets its own tab button from tabPrefab; the button keeps the view and
            // reports its ID back through GetWebViewId.
            GameObject tabObj = Instantiate(tabPrefab);
            PDSContentWebpageTabBtnController tabItem = tabObj.GetComponent<PDSContentWebpageTabBtnController>();
            tabItem.Init(this, nowWebView, isNoDestoryWebView);
            webViewTabs.Add(tabItem);
            // Passing false keeps the prefab's local layout rather than its world position when it
            // is placed under tabRoot.
            tabObj.transform.SetParent(tabRoot.transform,false);
            // More than three tabs overflow the strip, so the scroll buttons appear; adding a
            // fourth tab turns them on.
            if (webViewTabs.Count > 3)
            {
                moveTabObjs.SetActive(true);
            }
        }
        public void RemoveWebViewTab(int destroyedWebViewInstanceID)
        {
            // Takes an ID instead of a WebView so it can be called for a view that is already
            // being destroyed.
            WebView webView = webViews.SingleOrDefault(x => x.GetInstanceID().Equals(destroyedWebViewInstanceID));
            if (webView == null)
            {
                Debug.LogWarning($"[PDSContentWindowWebPageActiveWebViewHandler][RemoveWebView] webview is not existed: {destroyedWebViewInstanceID}");
                return;
            }
            else
            {
                webViews.Remove(webView);
                Debug.Log($"[PDSContentWindowWebPageActiveWebViewHandler][RemoveWebViewTab] webview tab removed: {destroyedWebViewInstanceID}");

                // The web view entry is already gone from webViews at this point, even if no
                // matching tab button is found below.
                PDSContentWebpageTabBtnController tabObj = webViewTabs.SingleOrDefault(x => x.GetWebViewId().Equals(destroyedWebViewInstanceID));
                if (tabObj == null)
                {
                    Debug.LogWarning($"[PDSContentWindowWebPageActiveWebViewHandler][RemoveWebViewTab] webview tab obj is not existed: {destroyedWebViewInstanceID}");
                    return;
                }
                else
                {
                    webViewTabs.Remove(tabObj);
                    Destroy(tabObj.gameObject);
                    Debug.Log($"[PDSContentWindowWebPageActiveWebViewHandler][RemoveWebViewTab] webview tab obj removed: {destroyedWebViewInstanceID}");
                    // The scroll buttons hide again once three or fewer tabs remain, the same
                    // threshold AddWebViewTab uses to show them.
                    if (webViewTabs.Count <= 3)
                    {
                        moveTabObjs.SetActive(false);
                    }
                }
            }
        }
        /// <summary>
        /// Sets the active view without subscribing to its URL, title or zoom events; only
        /// SetActiveWebViewTab does that.
        /// </summary>
        public void SetRootWebView(WebView nowWebView)
        {
            rootWebView = nowWebView;
            activeWebView = rootWebView;
            // for hover web page client area
            if (null != uiZoomHelper)
            {
                // Registers the view's HoverInteractable so the zoom helper can tell when the
                // pointer is over the page area.
                var handler = activeWebView.gameObject.GetComponent<HoverInteractable>();
                uiZoomHelper.RegisterInteractableEvent(handler);
            }
        }
        public WebView GetRootWebView()
        {
            return rootWebView;
        }
        public void SetActiveWebViewTab(WebView nowWebView, bool isIovokeTabChangedEvent = true)
        {
            if (activeWebView != null)
            {
                activeWebView.Click(new Vector2(-1, -1));
                // Handlers come off the outgoing view so that only the active view drives the
                // status bar and zoom text.
                activeWebView.RemoveUrlChanged(OnUrlChanged);
                activeWebView.titleChanged -= OnTitleChanged;
                activeWebView.zoomChanged -= OnZoomChanged;
                // for unhover old webpage client area
                if (null != uiZoomHelper)
                {
                    var handler = activeWebView.gameObject.GetComponent<HoverInteractable>();
                    uiZoomHelper.UnregisterInteractableEvent(handler);
                }
            }
            activeWebView = nowWebView;
            activeWebView.AddUrlChanged(OnUrlChanged);
            activeWebView.titleChanged += OnTitleChanged;
            activeWebView.zoomChanged += OnZoomChanged;
            // for hover new webpage client area
            if (null != uiZoomHelper)
            {
                var handler = activeWebView.gameObject.GetComponent<HoverInteractable>();
                uiZoomHelper.RegisterInteractableEvent(handler);
            }
            foreach (var item in webViewTabs)
            {
                // Only the tab whose ID matches the new active view is marked active; every other
                // tab is marked inactive.
                item.SetActiveTab(item.GetWebViewId() == activeWebView.GetInstanceID(), false);
            }
            // Passing false keeps nowZoomValue and reapplies it, so the current zoom carries over
            // to the new view instead of going back to 100%.
            ResetZoom(false);
            UpdateUrlText();
            if (isIovokeTabChangedEvent)
            {
                OnAcitveTabChanged?.Invoke(this, nowWebView);
            }            
            // With a single tab, that tab is set active again with the second argument true, such
            // as when only the root view is open.
            if (webViewTabs.Count == 1)
            {
                webViewTabs[0].SetActiveTab(true, true);
            }
        }
        public WebView GetLastPopupWebView()
        {
            // Returns the root view when it has no popup, or when the popup spawner is missing.
            WebView lastPopupWebView = rootWebView;
            if (rootWebView.HasPopup())
            {
                if (null != rootWebView.GetNewBrowserUISpawner())
                {
                    lastPopupWebView = rootWebView.GetNewBrowserUISpawner().GetLastPopupWebView();
                }
                else
                {
                    Debug.LogError($"[PDSContentWindowWebPageActiveWebViewHandler][GetLastPopupWebView] rootWebView.GetNewBrowserUISpawner() is null");
                }
            }

            return lastPopupWebView;
        }
        #endregion

        #region zoom
        public void ZoomIn()
        {
            if (null != uiZoomHelper)
            {
                uiZoomHelper.ZoomInStep();
            }
            else
            {
                // Each step adds 15% of defaultZoom, capped at 150%: with 1.5 the step is 0.225
                // and the cap is 2.25, so 2.1 + 0.225 = 2.325 is clamped to 2.25.
                nowZoomValue += (defaultZoom * 0.15f);
                float maxZoomValue = 1.5f * defaultZoom;
                if (nowZoomValue > maxZoomValue)
                {
                    nowZoomValue = maxZoomValue;
                }
                Zoom(nowZoomValue);
            }
        }
        public void ZoomOut()
        {
            if (null != uiZoomHelper)
            {
                uiZoomHelper.ZoomOutStep();
            }
            else
            {
                // Each step removes 15% of defaultZoom, floored at 25%: with 1.5 the floor is
                // 0.375, so 0.5 - 0.225 = 0.275 is raised to 0.375.
                nowZoomValue -= (defaultZoom * 0.15f);
                float minZoomValue = 0.25f * defaultZoom;
                if (nowZoomValue < minZoomValue)
                {
                    nowZoomValue = minZoomValue;
                }
                Zoom(nowZoomValue);
            }
        }
        public void ResetZoom(bool isDefault = true)
        {
            // With isDefault false, the current level is reapplied instead of being reset to 100%.
            if (isDefault)
            {
                nowZoomValue = defaultZoom;
            }
            if (null != uiZoomHelper)
            {
                // The helper takes a scale relative to defaultZoom; for example, nowZoomValue 2.25
                // / 1.5 gives a scale of 1.5.
                float scale = nowZoomValue / defaultZoom;
                uiZoomHelper.ZoomTo(scale, scale);
            }
            else
            {
                Zoom(nowZoomValue);
                // Without the helper, nothing else updates the text here, so it is refreshed
                // directly.
                UpdateZoomText();
            }
        }
        /// <summary>
        /// Applies the zoom to the given view, which need not be the active one, and leaves the
        /// zoom text unchanged.
        /// </summary>
        public void ResetZoomByWebView(WebView nowWebVeiw, bool isDefault = true)
        {
            if (isDefault)
            {
                nowZoomValue = defaultZoom;
            }
            nowWebVeiw.Zoom(nowZoomValue);
        }
        public void Zoom(float zoom)
        {
            // activeWebView must first be set through SetRootWebView or SetActiveWebViewTab.
            activeWebView.Zoom(zoom);
        }
        private void OnZoomChanged(object sender, float zoom)
        {
            // Keeps nowZoomValue in step with the zoom that the active view reports.
            nowZoomValue = zoom;
            UpdateZoomText();
        }
        public void UpdateZoomText()
        {
            float zoom = 0;
            // A zero zoom is shown as 100% rather than 0%.
            if (nowZoomValue != 0)
            {
                zoom = nowZoomValue / defaultZoom;
            }
            else
            {
                zoom = 1;
            }
            // "P01" formats the ratio as a percentage with one decimal, so a ratio of 1.5 shows as
            // 150.0 percent.
            string returnZoomString = zoom.ToString("P01");
            statusBarWebPageCtrlView.SetZoomText(returnZoomString);
            statusBarWebPageCtrlView.SetZoomInBtnEnable(true);
            statusBarWebPageCtrlView.SetZoomOutBtnEnable(true);
            // Limits are ratios; the fallback values 1.50 and 0.25 match the clamps in ZoomIn and
            // ZoomOut. Only one button is disabled at a time, and the upper limit is checked
            // first.
            float maxZoom = null == uiZoomHelper ? 1.50f : uiZoomHelper.GetZoomMax();
            float minZoom = null == uiZoomHelper ? 0.25f : uiZoomHelper.GetZoomMin();
            if (zoom >= maxZoom)
            {
                statusBarWebPageCtrlView.SetZoomInBtnEnable(false);
            }
            else if (zoom <= minZoom)
            {
                statusBarWebPageCtrlView.SetZoomOutBtnEnable(false);
            }
        }
        #endregion

        #region update urlText
        private void OnUrlChanged(string url, string title)
        {
            Debug.Log($"[PDSContentWindowWebPageActiveWebViewHandler::OnUrlChanged]");
            // Blank URLs and WebView.blankURL are ignored, so a blank page does not replace the
            // shown text.
            if (string.IsNullOrWhiteSpace(url) || string.IsNullOrEmpty(url) || url.Equals(WebView.blankURL))
                return;

            // In title-only mode, OnTitleChanged sets the text, so the URL is not written here.
            if (!statusBarWebPageCtrlView.GetOnlyTitleText())
            {
                UpdateUrlText();
            }
            // Checked only for unpublished windows, and only when the page has no title yet.
            if (!isPublished && string.IsNullOrEmpty(title))
            {
                ForceYouTubeSiteToDesktopView(url);
            }
        }
        private void ForceYouTubeSiteToDesktopView(string url)
        {
            // On mobile only, the desktop/mobile view button is set to true for YouTube, Vimeo or
            // forced-desktop URLs, and to false for all others.
            if (!Application.isMobilePlatform)
            {
                return;
            }
            bool isYouTubeHost = YoutubeWebViewActionHandler.CheckIsYoutube(url);
            bool isVimeoHost = VimeoWebViewActionHandler.CheckIsVimeo(url);
            bool isForceDesktopSite = ForceDesktopModeWebViewActionHandler.CheckForceToDesktopMode(url);
            if (isYouTubeHost || isVimeoHost || isForceDesktopSite)
            {
                menuView.UpdateDesktopMobileViewBtnStatus(true);
            }
            else
            {
                menuView.UpdateDesktopMobileViewBtnStatus(false);
            }
        }
        public void SetDisableUpdateUrlText(bool isDisableUpdateUrlText)
        {
            this.isDisableUpdateUrlText = isDisableUpdateUrlText;
        }
        public void UpdateUrlTextByTime(float time)
        {
            // Restarts the timer, so only the latest request re-enables URL updates after its
            // delay.
            if (showPlaylistHintCoroutine != null)
            {
                StopCoroutine(showPlaylistHintCoroutine);
                showPlaylistHintCoroutine = null;
            }
            showPlaylistHintCoroutine = StartCoroutine(ShowPlaylistHintCoroutine(time));
        }
        public void UpdateUrlText()
        {
            Debug.Log($"[PDSContentWindowWebPageActiveWebViewHandler::UpdateUrlText]");
            if (isDisableUpdateUrlText)
            {
                Debug.Log($"[PDSContentWindowWebPageActiveWebViewHandler::UpdateUrlText] isDisableUpdateUrlText is true, return");
                return;
            }
            // Stays empty when there is no active view, which the empty-text branch below handles.
            string url = "";
            if (activeWebView != null)
            {
                url = activeWebView.CurrentSetUrl;
            }

            // The playlist and bookmark buttons are not updated while their menus are pressed, so
            // their pressed state is kept.
            if (!menuView.GetPlalylistMenuButtonPressed())
            {
                menuView.UpdatePlaylistBtnStatus(url);
            }
            if (!menuView.GetBookmarkMenuButtonPressed())
            {
                if (!string.IsNullOrEmpty(url))
                {
                    statusBarWebPageCtrlView.SetTitleText(url);
                }
                else
                {
                    //標題空白時要輸出一個空白,否則版面會跑掉
                    statusBarWebPageCtrlView.SetTitleText(" ");
                }
                menuView.UpdateBookmarkBtnStatus(url);
            }
            else
            {
                // In bookmark mode, the status bar shows the localized search placeholder and
                // falls back to the key itself when the lookup returns nothing.
                string storeUrlText = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebPage_Search_Placeholder");
                if (string.IsNullOrEmpty(storeUrlText))
                {
                    storeUrlText = "STRING_ContentWindow_WebPage_Search_Placeholder";
                }
                statusBarWebPageCtrlView.SetTitleText(storeUrlText);
            }
        }
        private IEnumerator ShowPlaylistHintCoroutine(float second)
        {
            // Real time is used, so a change to Time.timeScale does not lengthen or shorten the
            // delay.
            yield return new WaitForSecondsRealtime(second);
            Debug.Log($"PDSContentWindowWebPageMenuController::OnEachPlaylistClicked  ShowPlaylistHintCoroutine start update url text");
            SetDisableUpdateUrlText(false);
            UpdateUrlText();
        }
        private void OnTitleChanged(object sender, string title)
        {
            Debug.Log("[PDSContentWindowWebPageActiveWebViewHandler::OnTitleChanged]");
            // The title is used only in title-only mode; otherwise OnUrlChanged sets the text.
            if (statusBarWebPageCtrlView.GetOnlyTitleText())
            {
                if (!string.IsNullOrEmpty(title))
                {
                    statusBarWebPageCtrlView.SetTitleText(title);
                    if (null != menuView)
                    {
                        // Mirrors are identified by the menu GameObject's instance ID, and an
                        // empty title is sent as a single space.
                        EventBus.TriggerEvent(new PDSWebPageTitleChangeInformMirrorEvent(menuView.gameObject.GetInstanceID(), title));
                    }
                    else
                    {
                        Debug.LogError($"[PDSContentWindowWebPageActiveWebViewHandler::OnTitleChanged] menuView is null");
                    }
                }
                else
                {
                    statusBarWebPageCtrlView.SetTitleText(" ");
                    if (null != menuView)
                    {
                        EventBus.TriggerEvent(new PDSWebPageTitleChangeInformMirrorEvent(menuView.gameObject.GetInstanceID(), " "));
                    }
                    else
                    {
                        Debug.LogError($"[PDSContentWindowWebPageActiveWebViewHandler::OnTitleChanged] menuView is null");
                    }
                }                
            }
        }
        #endregion

        #region bottom menu
        public void OnMoveleftBtnClicked()
        {
            Debug.Log($"[PDSContentWindowWebPageActiveWebViewHandler::OnMoveleftBtnClicked]");
            // Each click shifts the tab strip by 277 units; the left button moves the content
            // right so that earlier tabs come into view.
            tabRect.anchoredPosition3D += Vector3.right * 277f;
        }
        public void OnMoveRightBtnClicked()
        {
            Debug.Log($"[PDSContentWindowWebPageActiveWebViewHandler::OnMoveRightBtnClicked]");
            tabRect.anchoredPosition3D += Vector3.left * 277f;
        }
        #endregion       
        private void OnInnerContentZoomUpdate(float inX, float inY, float inScaleX, float inScaleY)
        {
            // Converts the helper's relative scale back to web view units; for example, a scale of
            // 1.2 with defaultZoom 1.5 gives 1.8.
            nowZoomValue = inScaleX * defaultZoom;
            Zoom(nowZoomValue);
            UpdateZoomText();
        }
    }
}
