/*
 * Creates and drives one Vuplex canvas web view for a login menu. It decides from VR mode and
 * platform whether to build the view, then parents it under the menu's login-account root and
 * stretches it to fill that area. When the view finishes initializing, it loads any stored URL,
 * hooks URL-change events and, on Windows or macOS, adds a keyboard input helper. The url field
 * and isInitialize flag are shared state: SetUrl stores the URL so initialization can load it
 * later, and UnInitCanvasWebView resets both. Each URL change is forwarded through
 * UrlChangedCallback, tagged as the Viewer web view type.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using HybridWebView;
using Newtonsoft.Json;
using nimi;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NoneVR;
using Vuplex.WebView;
using eMeetingVR2022;
using VRMeeting.Events;
using WebSocketSharp;
using ZXing;
using WebViewManager = Vuplex.WebView.WebViewManager;
using System;

namespace VRMeeting
{
    /// <summary>
    /// Each instance owns at most one canvas web view, held in canvasWebView; InitCanvasWebView
    /// must run before the other members have any effect.
    /// </summary>
    public class TellemexUserLoginCanvasWebViewMenuControllerImpl
    {
        /// <summary>
        /// Gets the raw, unmasked URL of each navigation paired with WebViewType.Viewer; when
        /// nothing is assigned, the ?.Invoke call skips it.
        /// </summary>
        public Action<string, TellemexUserLoginWebViewMenuController.WebViewType> UrlChangedCallback;

        /// <summary>
        /// Returns true in non-VR mode on any platform; otherwise true only for the Windows or
        /// macOS editor or player. For example, a VR session on Android returns false, so
        /// InitCanvasWebView creates nothing.
        /// </summary>
        bool IsNeedInitilizedCanvasWebView()
        {
            if(CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                return true;
            }
            
            if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer ||
               Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.LogWarning($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::InitCanvasWebView] isn't nonVRMode and platform is {Application.platform}, initialize CanvasWebView");
                return true;
            }
            else
            {
                Debug.LogWarning($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::InitCanvasWebView] isn't nonVRMode and platform is {Application.platform}, don't initialize CanvasWebView");
                return false;
            }
        }

        /// <summary>
        /// Depends only on the platform and ignores VR mode, so a non-VR session on a mobile
        /// platform creates the view but never gets the keyboard helper.
        /// </summary>
        bool IsNeedInitilizeKeyboardConstraintOnWebView()
        {
            if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer ||
               Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
                return true;
            else
                return false;
        }


        // Begin: CanvasWeb 
        Vuplex.WebView.CanvasWebViewPrefab canvasWebView;
        
        public void ResizeWebViewToLoginPageSize()
        {
            Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::ResizeWebViewToLoginPageSize]");

            if (canvasWebView == null)
            {
                return;
            }
            if (!IsNeedInitilizedCanvasWebView())
                return;
        }

        /// <summary>
        /// Does not resize anything itself: it publishes an AvatarCreate canvas-mode event on the
        /// event bus and leaves the layout to subscribers. Nothing is sent if the view was never
        /// created or the platform check fails.
        /// </summary>
        public void ResizeWebViewToCreateAvatarPageSize()
        {
            Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::ResizeWebViewToCreateAvatarPageSize]");

            if (canvasWebView == null)
            {
                return;
            }
            if(!IsNeedInitilizedCanvasWebView())
                return;
            
            CommonComponent.EventBus.TriggerEvent(new ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode.AvatarCreate, eLoginPageType.NotLoginPage));
        }

        /// <summary>
        /// Injects a style element that hides scrollbars through the WebKit scrollbar
        /// pseudo-element and the scrollbar-width and -ms-overflow-style properties.
        /// SetScrollBarVisible matches this exact string when it adds or removes the script.
        /// </summary>
        string hideScrollBarScriptString = @"
                    var styleElement = document.createElement('style');
                    styleElement.innerText = `
                      *::-webkit-scrollbar {
                        display: none;
                      }
                      * {
                        scrollbar-width: none;
                        -ms-overflow-style: none;
                      }
                    `;
                    document.head.appendChild(styleElement);
                ";

        /// <summary>
        /// Registers the hide script as a page-load script, so the change applies to pages loaded
        /// afterwards rather than to the current page. The Contains checks keep the script from
        /// being listed twice, and it returns early until OnCanvasWebViewInitialized has set
        /// isInitialize.
        /// </summary>
        public void SetScrollBarVisible(bool isVisible)
        {
            if (!isInitialize || canvasWebView == null || canvasWebView.WebView == null || canvasWebView.WebView.PageLoadScripts == null)
            {
                return;
            }
            
            IWebView web = canvasWebView.WebView;
            if (web != null)
            {
                if (isVisible)
                {
                    if (web.PageLoadScripts.Count > 0 && web.PageLoadScripts.Contains(hideScrollBarScriptString))
                    {
                        web.PageLoadScripts.Remove(hideScrollBarScriptString);
                    }
                }
                else
                {
                    if (!web.PageLoadScripts.Contains(hideScrollBarScriptString))
                    {
                        web.PageLoadScripts.Add(hideScrollBarScriptString);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed in OnCanvasWebViewInitialized. Only the log line masks the URL with
        /// GetHideString; the callback receives it unmasked.
        /// </summary>
        public void OnCanvasWebUrlChanged(object sender, UrlChangedEventArgs evt)
        {
            Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebUrlChanged] url:" + SyncStringUtils.GetHideString(evt.Url));
            UrlChangedCallback?.Invoke(evt.Url, TellemexUserLoginWebViewMenuController.WebViewType.Viewer);
        }

        /// <summary>
        /// Reports its result only through action, because an async void cannot be awaited: 0 with
        /// a null message on success, 1 when no web view exists, and 2 with the exception text on
        /// failure. If the view exists but is not initialized yet, it calls itself again from the
        /// Initialized event and returns, so the wait starts only after initialization.
        /// </summary>
        public async void WaitWebPageFinished(Action<byte, string> action, string actionNote = "")
        {
            //(byte ret, string message)
            // ret==0 result success, ret==1 webview null, ret==2 runtime error
            if (!isInitialize && canvasWebView != null)
            {
                canvasWebView.Initialized += (sender, args) =>
                {
                    WaitWebPageFinished(action, actionNote);
                };
                return;
            }
            // Reaching this line means either initialization has finished or canvasWebView is
            // null; in the null case webView is null and code 1 is reported.
            IWebView webView = this.canvasWebView?.WebView;

            if (webView != null)
            {
                try
                {
                    Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::WaitWebPageFinished] action:{actionNote} Start");
                    // Completes when the next page load finishes. An exception thrown while
                    // waiting is caught below and reported as code 2.
                    await webView.WaitForNextPageLoadToFinish();

                    Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::WaitWebPageFinished] action:{actionNote} Finish, url={SyncStringUtils.GetHideString(webView.Url)}");
                    action.Invoke( 0, null);
                }
                catch (Exception e)
                {
                    Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::WaitWebPageFinished] action:{actionNote} Fail, url={SyncStringUtils.GetHideString(webView.Url)}, e:{e}");
                    action.Invoke( 2, e.ToString());
                }
            }
            else
            {
                Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::WaitWebPageFinished] action:{actionNote}, Webview not found");
                action.Invoke( 1, "Webview not found");
            }
        }

                
        /// <summary>
        /// Returns early if a view already exists, so repeated calls build only one view. The
        /// remaining setup runs later in OnCanvasWebViewInitialized, after Vuplex raises
        /// Initialized.
        /// </summary>
        public void InitCanvasWebView()
        {
            if (canvasWebView != null)
            {
                Debug.Log("[TellemexUserLoginCanvasWebViewMenuControllerImpl::InitCanvasWebView] canvasWebView already exist");
                return;
            }
            
            if(!IsNeedInitilizedCanvasWebView())
                return ;
            
            Debug.Log("[TellemexUserLoginCanvasWebViewMenuControllerImpl::InitCanvasWebView] ");

            canvasWebView = Vuplex.WebView.CanvasWebViewPrefab.Instantiate();
            // SetParent with one argument keeps the world transform, which is why the offsets,
            // position and scale are reset below.
            canvasWebView.transform.SetParent(VRMeeting2DMenuManager.instance.GetViewerCommonLoginAccountRootRectTrans());

            CommonComponent.EventBus.TriggerEvent(new ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode.LoginAccount, eLoginPageType.NotLoginPage));
            RectTransform canvasWebRectTransform = canvasWebView.transform as RectTransform;
            // Zero offsets make the rect edges match its anchors, so the view fills whatever
            // anchor area the parent root defines.
            canvasWebRectTransform.offsetMax = Vector2.zero;
            canvasWebRectTransform.offsetMin = Vector2.zero;
            canvasWebRectTransform.anchoredPosition3D = Vector3.zero;

            canvasWebView.transform.localScale = Vector3.one;

            canvasWebView.Initialized += OnCanvasWebViewInitialized;
        }

        /// <summary>
        /// Sets isInitialize before touching the web view, so SetScrollBarVisible and
        /// WaitWebPageFinished work from this point even when WebView is null.
        /// </summary>
        void OnCanvasWebViewInitialized(object sender, System.EventArgs args)
        {
            if (canvasWebView.Material != null)
            {
                canvasWebView.Material.SetTextureScale("_MainTex", new Vector2(1f, 1f));
            }
            else
            {
                Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebViewInitialized] Webview material is null.");
            }
            isInitialize = true;
                
			if (canvasWebView != null)
            {

                        
                Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebViewInitialized] {canvasWebView}");

                IWebView web = canvasWebView.WebView;
                if (web != null)
                {
                    Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebViewInitialized] theWeb != null");
                    // Loads a URL that SetUrl stored earlier; SetUrl could not load it itself
                    // because WebView did not exist yet.
                    if(!String.IsNullOrEmpty(url)){
                        Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebViewInitialized] Load Url: " + SyncStringUtils.GetHideString(url));
                        web.LoadUrl(url);
                    }

                    web.UrlChanged += OnCanvasWebUrlChanged;

					RawImage[] rawImages = canvasWebView.GetComponentsInChildren<RawImage>();
                    if (canvasWebView.Material != null)
                        canvasWebView.Material.renderQueue = 3000;

                    // Adds the helper only on Windows or macOS, whatever the VR mode.
                    if (IsNeedInitilizeKeyboardConstraintOnWebView())
                    {
                        // Add the keyboard input constraint to the WebView control.
                        canvasWebView.gameObject.AddComponent<WebViewRestrictedKeyInputHelper>();
                    }
                }
                else
                {
                    Debug.LogError($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebViewInitialized] theWeb is null");
                }
            }
        }

        /// <summary>
        /// Destroys the view and clears the reference even when initialization never finished. The
        /// URL, the flag and the login-account visibility are reset only when it had finished, so a
        /// URL set before Initialized fired is still kept.
        /// </summary>
        public void UnInitCanvasWebView()
        {
            if (canvasWebView != null)
            {
                Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::UnInitCanvasWebView] Destroy canvas webview.");
                UnityEngine.Object.Destroy(canvasWebView.gameObject);
                canvasWebView = null;
            }
            if (!isInitialize)
                return;

            Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::UnInitCanvasWebView]");
            isInitialize = false;
            url = "";
            VRMeeting2DMenuManager.instance.SetViewerCommonLoginAccountVisible(false);
        }

		private static bool isReadyClearAllData = false;
        /// <summary>
        /// Callers cannot await the result, which is only logged. GetAccountDomain returns the
        /// domain and sets isChina through ref. When the domain is null or empty, cookies are
        /// deleted for a fixed account URL instead.
        /// </summary>
        public async void ClearLoginCookie()
        {
            Debug.Log("[TellemexUserLoginCanvasWebViewMenuControllerImpl::ClearLoginCookie] Start");
            
            bool isDeleteSuccess = false;
            bool isChina = false;
            string domain = CommonComponent.SocialManager.instance.GetAccountDomain(ref isChina);

            if (string.IsNullOrEmpty(domain))
            {
                Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::ClearLoginCookie] Unexpected case, force clear prod accoutn info.");
                isDeleteSuccess = await Vuplex.WebView.Web.CookieManager.DeleteCookies("https://account.htcvive.com");
            }
            else
            {
                Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::ClearLoginCookie] url: {SyncStringUtils.GetHideString(domain)}, isChina:{isChina}");
                isDeleteSuccess = await Vuplex.WebView.Web.CookieManager.DeleteCookies(domain);
            }

            Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::ClearLoginCookie] Result:{isDeleteSuccess}");
        }

        string url;
        /// <summary>
        /// Stores the URL before the null checks, so even in the "unexpected case"
        /// OnCanvasWebViewInitialized loads it later. When the web view already exists, the URL
        /// loads at once.
        /// </summary>
        public void SetUrl(string url)
        {
            Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::SetUrl] url: " + SyncStringUtils.GetHideString(url));
            this.url = url;

            if (canvasWebView == null || canvasWebView.WebView == null)
            {
                Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::SetUrl] Unexpected case, ignore this action.");
                return;
            }
            IWebView web = canvasWebView.WebView;
            if (web != null)
            {
                web.LoadUrl(url);
            }
        }

        /// <summary>
        /// Set to true in OnCanvasWebViewInitialized and back to false in UnInitCanvasWebView. It
        /// gates SetScrollBarVisible and decides whether WaitWebPageFinished defers.
        /// </summary>
        bool isInitialize;
        /// <summary>
        /// Sets the prefab's Visible property directly; before InitCanvasWebView creates the view,
        /// it only logs.
        /// </summary>
        public void SetVisible(bool value)
        {
            Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::SetVisible] value: {value}");
            if (canvasWebView == null)
            {
                Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::SetVisible] Unexpected case.");
                return;
            }
            canvasWebView.Visible = value;
        }

        /// <summary>
        /// Change WebView z order
        /// </summary>
        protected void UpdateCanvasRenderQueue(RawImage[] rawImages, int targetRenderQueue)
        {
            // Assigns the same queue value to every RawImage's material and skips null entries;
            // materials with higher queue values draw later.
            foreach(RawImage image in rawImages)
            {
                if(image != null)
                    image.material.renderQueue = targetRenderQueue;
            }
        }

        /// <summary>
        /// Logs the rect's size, anchors, position and offsets for layout debugging and changes
        /// nothing.
        /// </summary>
        void DumpRect(RectTransform rect)
        {
            Debug.Log($"[TellemexUserLoginCanvasWebViewMenuControllerImpl::DumpRect] {rect.sizeDelta}, {rect.anchorMin}, {rect.anchorMax}, {rect.anchoredPosition3D}, {rect.offsetMax}, {rect.offsetMin}");
        }

        // End: CanvasWeb 
        public void ExecuteJavaScript(string jsScript, System.Action<string> resultCallback = null)
        {
            // When the view or its web view is missing, the script is dropped and resultCallback
            // is never invoked.
            if (canvasWebView != null && canvasWebView.WebView != null)
                canvasWebView.WebView.ExecuteJavaScript(jsScript, resultCallback);
        }
    }

}
