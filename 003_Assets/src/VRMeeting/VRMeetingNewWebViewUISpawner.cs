/*
 * Spawns a popup browser window when a hosted WebView asks to open a new page, and keeps track of
 * the chain of such popups. PopupNewWebViewUI lets BeforeNewWebViewUIPopuped subscribers cancel
 * the popup. It then builds the window from a prefab under this object, copies render-texture
 * settings from this object's WebView, and links the window into the parent/child chain so any
 * earlier popup hangs beneath the new one. When the child WebView finishes initializing, UpdateUI
 * broadcasts a window-status event and DoReloadCoroutine may reload video pages. The static popup
 * counter and the WebViewUnShareEvent handling act only in cast mode.
 */
using System.Collections;
using System.Collections.Generic;
using SelteRen;
using VRMeeting;
using VRMeeting.Events.WebView;
using UnityEngine;

namespace VRMeeting
{
    public class VRMeetingNewWebViewUISpawner : INewWebViewUISpawner
    {
        /// <summary>
        /// Shared by every spawner instance; it goes up in PopupNewWebViewUI and down in
        /// DestroyPopupWebviewObj, both only when isCastMode is true.
        /// </summary>
        private static int popupCount = 0;

        public static int PopupCount 
        { 
            get { return popupCount;} 
        } 
        /// <summary>
        /// Reset to true at the start of each PopupNewWebViewUI call; a BeforeNewWebViewUIPopuped
        /// handler sets it to false to cancel that popup.
        /// </summary>
        public bool CanPopup = true;
        /// <summary>
        /// Defaults to true; it picks the cursor size and drag factor, and decides whether popups
        /// are counted and whether unshare events close the child.
        /// </summary>
        private bool isCastMode = true;
        private VRMeeting.Menu.WebViewKeyBoardSpawner webpageKeyboardSpawner;
        /// <summary>
        /// Passed to each new child through WebViewActionsUtil.SetWebViewToFreedomMode, so set it
        /// before the popup is opened.
        /// </summary>
        private bool isFreedomMode = false;

        /// <summary>
        /// Stored by SetActionsHandler and handed unchanged to each new child WebView, so only
        /// popups opened after that call receive them.
        /// </summary>
        private System.EventHandler<IVVideoWebViewActionHandler.ChangedToOwnHtmlPlayerEventArgs> onChangedToOwnHtmlPlayer;
        private System.EventHandler<IVVideoWebViewActionHandler.AfterChangedToOwnHtmlPlayerEventArgs> onAfterChangedToOwnHtmlPlayer;
        private System.EventHandler<IVVideoWebViewActionHandler.VideoStatusChangedEventArgs> onVideoStatusChanged;

        /// <summary>
        /// Raised synchronously with the requested URL before any window is built; its current
        /// handlers are also added to an older child's spawner when a newer popup is inserted above
        /// it.
        /// </summary>
        public System.EventHandler<string> BeforeNewWebViewUIPopuped;

        private void Start ()
        {
            // Paired with the StopListeningEvent in OnDestroy so the bus holds no handler for a
            // destroyed spawner.
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.WebView.WebViewUnShareEvent>(OnWebViewUnShare);
        }

        protected override void OnDestroy()
        {
            Debug.Log("[VRMeetingNewWebViewUISpawner::OnDestroy]");
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.WebView.WebViewUnShareEvent>(OnWebViewUnShare);
            // Announces a closed window with a null WebView, and UpdateUI skips the keyboard step
            // in that case.
            UpdateUI(false, null);
            base.OnDestroy ();
        }

        public void SetCastMode(bool bCastMode)
        {
            isCastMode = bCastMode;
        }

        public void SetKeyboardSpawner(VRMeeting.Menu.WebViewKeyBoardSpawner webpageKeyboardSpawner)
        {
            this.webpageKeyboardSpawner = webpageKeyboardSpawner;
        }

        public override GameObject PopupNewWebViewUI(string url)
        {
            // Reset on every call so a cancel from an earlier popup does not block this one.
            CanPopup = true;
            // raise event
            if ((BeforeNewWebViewUIPopuped != null))
            {
                this.BeforeNewWebViewUIPopuped(this, url);
            }

            if (CanPopup == false)
            {
                Debug.Log("[INewWebViewUISpawner::PopupNewWebViewUI] CanPopup is false return");
                return null;
            }

            var vRMeetingPrefabManager = VRMeetingPrefabManager.instance;
            WebView currentWebView = this.GetComponent<WebView>();
            // instance new webview UI
            GameObject newWebViewUI = Instantiate(vRMeetingPrefabManager.LobbyPrefab.WebviewPrefabsCategory.webViewSpawnerPrefab);
            newWebViewUI.transform.SetParent(this.transform);
            // The window sits 0.1 units in front of this object's local origin with no extra
            // rotation, so it overlays the current page.
            newWebViewUI.transform.localPosition = new Vector3(0f, 0f, 0.1f); 
            newWebViewUI.transform.localRotation = Quaternion.identity;
            if (isCastMode)
            {
                newWebViewUI.GetComponent<CursorPresenter>().SetCursorSize(4f); // Sets the style of the Cursor
            }
            else
            {
                // Outside cast mode the cursor is larger and dragging the screen moves it twice as
                // fast on both axes.
                CursorPresenter oriChildCursor = newWebViewUI.GetComponent<CursorPresenter>();
                oriChildCursor.SetCursorSize(6f); // Sets the style of the Cursor
                VRMeeting.ScreenContentDraggable parentScreen = newWebViewUI.GetComponent < VRMeeting.ScreenContentDraggable>();
                parentScreen.SetDragFactor(new Vector2(2f, 2f));
            }
            newWebViewUI.transform.localScale = new Vector3(1f, 1f, 1f);
            WebViewActionsController theWebViewActionsController = newWebViewUI.GetComponent<WebViewActionsController>();
            theWebViewActionsController.Show(true, true);
            theWebViewActionsController.SetIsCurveScreen(true);
            WebView childWebView = newWebViewUI.GetComponentInChildren<WebView>();
            // The child renders the same way as this object's WebView, including any fixed
            // render-texture width and height.
            childWebView.SetUseRenderTexture(currentWebView.GetIsUseRenderTexture());
            childWebView.SetFixedRenderTextureSize(currentWebView.GetIsFixedRenderTextureSize(), currentWebView.GetFixedRenderTextureSizeWidth(), currentWebView.GetFixedRenderTextureSizeHeight());
            WebViewActionsController.SetActiveWebView(childWebView);

            var nowChildBrowserUISpawner = newWebViewUI.GetComponent<INewWebViewUISpawner>();
            // When a popup already exists, the new window is inserted between this spawner and it.
            // For example, if A had child B, popping C gives the chain A → C → B, with B's object
            // moved under C's window.
            if (this.childWebView != null)
            {
                var itsChildBrowserUISpawner = this.childWebViewObj.GetComponent<INewWebViewUISpawner>();
                WebView itsChildWebView = this.childWebViewObj.GetComponentInChildren<WebView>();
                itsChildBrowserUISpawner.SetParent(nowChildBrowserUISpawner);
                // Only this concrete type has the event; += adds the handlers subscribed at this
                // moment, not any added later.
                if (itsChildBrowserUISpawner is VRMeetingNewWebViewUISpawner)
                {
                    ((VRMeetingNewWebViewUISpawner)itsChildBrowserUISpawner).BeforeNewWebViewUIPopuped += BeforeNewWebViewUIPopuped;
                }

                this.childWebViewObj.transform.SetParent(newWebViewUI.transform);
                nowChildBrowserUISpawner.SetChild(itsChildWebView, this.childWebViewObj);
                     
            }
            nowChildBrowserUISpawner.SetParent(this);
            // The WebView moves out of the new window onto this object, while SetChild records the
            // new window as this spawner's child object.
            childWebView.transform.SetParent(this.transform);
            this.SetChild(childWebView, newWebViewUI);
            // Reads this.childWebView when it runs, so it uses whichever child is current at
            // initialization time.
            childWebView.initialized += (object sender, System.EventArgs e) =>
            {
                UpdateUI(true, this.childWebView);
                StartCoroutine(DoReloadCoroutine());
            };

            WebViewActionsUtil.SetWebViewToFreedomMode(this.childWebView, isFreedomMode);
            childWebView.SetActionsHandler(onChangedToOwnHtmlPlayer, onAfterChangedToOwnHtmlPlayer, onVideoStatusChanged);
            if (isCastMode)
            {
                // Counted only in cast mode so that it matches the decrement in
                // DestroyPopupWebviewObj.
                popupCount++;
            }
            base.PopupNewWebViewUI(url);

            return newWebViewUI;
        }

        private IEnumerator DoReloadCoroutine()
        {
            int tryCount = 0;
            string nowUrl = string.Empty;
            // Polls CurrentSetUrl once per second while it is empty; tryCount runs from 0 to 3, so
            // there are at most four waits (about four seconds) before the check goes on with an
            // empty URL.
            while (string.IsNullOrEmpty(nowUrl) && tryCount <= 3)
            {
                yield return new WaitForSeconds(1);
                nowUrl = childWebView.CurrentSetUrl;
                tryCount++;
            }
            
            bool bIsVideoUrl = SelteRen.WebViewActionsUtil.IsVideoUrl(childWebView, nowUrl);
            if (bIsVideoUrl == true)
            {
                // Loading the blank page and then the same URL half a second later forces a video
                // page to load again.
                childWebView.SetUrl(WebView.blankURL);
                yield return new WaitForSeconds(0.5f);
                childWebView.SetUrl(nowUrl);
            }
        }

        public void SetFreedomMode(bool nowIsFreedomMode)
        {
            isFreedomMode = nowIsFreedomMode;
        }

        public void SetActionsHandler(System.EventHandler<IVVideoWebViewActionHandler.ChangedToOwnHtmlPlayerEventArgs> nowOnChangedToOwnHtmlPlayer, System.EventHandler<IVVideoWebViewActionHandler.AfterChangedToOwnHtmlPlayerEventArgs> nowOnAfterChangedToOwnHtmlPlayer, System.EventHandler<IVVideoWebViewActionHandler.VideoStatusChangedEventArgs> nowOnVideoStatusChanged)
        {
            onChangedToOwnHtmlPlayer = nowOnChangedToOwnHtmlPlayer;
            onAfterChangedToOwnHtmlPlayer = nowOnAfterChangedToOwnHtmlPlayer;
            onVideoStatusChanged = nowOnVideoStatusChanged;
        }

        private void UpdateUI(bool isCreate, WebView webView)
        {
            // The Unity bool check skips the keyboard when no spawner was set or it was destroyed;
            // the keyboard is bound only on creation, while the status event fires in both cases.
            if (isCreate == true && webpageKeyboardSpawner)
            {
                webpageKeyboardSpawner.SetWebViewEditable(webView);
            }
            VRMeeting.Events.WebView.WebViewWindowStatusEvent theEvent = new VRMeeting.Events.WebView.WebViewWindowStatusEvent(isCreate, webView);
            CommonComponent.EventBus.TriggerEvent(theEvent);
        }

        public override void DestroyPopupWebviewObj()
        {

            Debug.Log("[VRMeetingNewWebViewUISpawner::DestroyPopupWebviewObj] DestroyPopupWebviewObj" + gameObject.name);
            // Unity's Destroy takes effect after the current frame, so the counter update and base
            // call below still run on this object.
            Destroy(this.gameObject);

            if (isCastMode)
            {
                popupCount--;
            }
            base.DestroyPopupWebviewObj();
        }

        private void OnWebViewUnShare(VRMeeting.Events.WebView.WebViewUnShareEvent theEvent)
        {
            Debug.Log("[VRMeetingNewWebViewUISpawner::OnWebViewUnShare]");
            // Only cast-mode spawners react, and each guard returns quietly if there is nothing to
            // close; otherwise the child spawner's whole object is destroyed.
            if (isCastMode == false)
            {
                return;
            }
            if (childWebView == null)
            {
                return;
            }
            if (childWebView.GetNewBrowserUISpawner() == null)
            {
                return;
            }
            GameObject nowDestroyGameObject = childWebView.GetNewBrowserUISpawner().gameObject;
            Destroy(nowDestroyGameObject);
        }
    }
}
