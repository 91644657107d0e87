using System;
using UnityEngine;

namespace SelteRen
{
    /// <summary>
    /// Opens the pages a web view pops up (target=_blank, window.open) in new web view UIs; the popups form a chain parent -> child
    /// </summary>
    public class INewWebViewUISpawner : MonoBehaviour
    {
        public EventHandler<WebView> NewWebViewUIPopuped;
        public EventHandler<int> PopupDestoryed;

        protected INewWebViewUISpawner parentSpawner;
        protected WebView childWebView;
        protected GameObject childWebViewObj;

        public void SetParent(INewWebViewUISpawner parent)
        {
            parentSpawner = parent;
        }

        public void SetChild(WebView webView, GameObject webViewObj)
        {
            childWebView = webView;
            childWebViewObj = webViewObj;
        }

        public WebView GetFirstChildWebView()
        {
            return childWebView;
        }

        /// <summary>
        /// The web view at the end of the popup chain
        /// </summary>
        public WebView GetLastPopupWebView()
        {
            WebView last = childWebView;
            INewWebViewUISpawner spawner = this;
            int guard = 0;
            // Caps the walk at 32 steps so a cycle among spawners cannot loop forever. It also
            // stops when a spawner leads back to itself.
            while (last != null && guard++ < 32)
            {
                INewWebViewUISpawner childSpawner = last.GetNewBrowserUISpawner();
                if (childSpawner == null || childSpawner == spawner || childSpawner.childWebView == null)
                {
                    break;
                }
                spawner = childSpawner;
                last = childSpawner.childWebView;
            }
            return last;
        }

        public virtual GameObject PopupNewWebViewUI(string url)
        {
            // The base class creates nothing and returns null. It raises the event with the
            // current child, which may be null.
            NewWebViewUIPopuped?.Invoke(this, childWebView);
            return null;
        }

        public virtual void DestroyPopupWebviewObj()
        {
            // 0 is sent when there is no child.
            int destroyedId = childWebView != null ? childWebView.GetInstanceID() : 0;
            PopupDestoryed?.Invoke(this, destroyedId);
            // Detaches from the parent only while the parent still points at this child, so a
            // replaced child is not cleared.
            if (parentSpawner != null && parentSpawner.childWebView == childWebView)
            {
                parentSpawner.SetChild(null, null);
            }
        }

        protected virtual void OnDestroy()
        {
            // Handlers are dropped so subscribers are not kept alive by a destroyed spawner.
            NewWebViewUIPopuped = null;
            PopupDestoryed = null;
            parentSpawner = null;
            childWebView = null;
            childWebViewObj = null;
        }
    }
}
