using UnityEngine;
using Vuplex.WebView;

namespace VRMeeting
{
    /// <summary>
    /// Keeps the desktop keyboard from driving the browser itself in the login web view:
    /// browser shortcuts (new window / tab, print, save, find, reload, dev tools) are blocked in the page,
    /// plain typing goes through.
    /// </summary>
    [RequireComponent(typeof(BaseWebViewPrefab))]
    public class WebViewRestrictedKeyInputHelper : MonoBehaviour
    {
        /// <summary>
        /// Runs both on every page load and right away on the current page, so the window flag
        /// keeps it from adding a second listener to the same page. The listener uses the capture
        /// phase, so it sees keys before the page's own handlers do.
        /// </summary>
        private const string RestrictKeyScript =
            "(function(){if(window.__restrictedKeyInput){return;}window.__restrictedKeyInput=true;" +
            "var ctrlKeys=['n','t','w','p','s','o','f','g','h','j','r','u'];" +
            "document.addEventListener('keydown',function(e){" +
            "var k=(e.key||'').toLowerCase();" +
            "if(k==='f5'||k==='f11'||k==='f12'||((e.ctrlKey||e.metaKey)&&ctrlKeys.indexOf(k)>=0)||(e.altKey&&(k==='arrowleft'||k==='arrowright'||k==='home'))){" +
            "e.preventDefault();e.stopPropagation();}},true);})();";

        private BaseWebViewPrefab webViewPrefab;
        private bool isApplied = false;

        private void Start()
        {
            webViewPrefab = GetComponent<BaseWebViewPrefab>();
            if (webViewPrefab == null)
            {
                Debug.LogError("[WebViewRestrictedKeyInputHelper][Start] No web view prefab");
                return;
            }

            if (webViewPrefab.WebView != null)
            {
                Apply(webViewPrefab.WebView);
            }
            else
            {
                // The web view may not exist yet at Start; in that case apply once it is created.
                webViewPrefab.Initialized += OnWebViewInitialized;
            }
        }

        private void OnDestroy()
        {
            if (webViewPrefab != null)
            {
                webViewPrefab.Initialized -= OnWebViewInitialized;
            }
        }

        private void OnWebViewInitialized(object sender, System.EventArgs e)
        {
            webViewPrefab.Initialized -= OnWebViewInitialized;
            Apply(webViewPrefab.WebView);
        }

        private void Apply(IWebView webView)
        {
            // Both the Start path and the Initialized event can reach here, and this guard limits
            // it to one run.
            if (webView == null || isApplied)
            {
                return;
            }

            isApplied = true;
            // Another helper on the same web view may already have added the identical script.
            if (!webView.PageLoadScripts.Contains(RestrictKeyScript))
            {
                webView.PageLoadScripts.Add(RestrictKeyScript);
            }
            // The page that is already shown gets it now; the next pages get it when they load.
            webView.ExecuteJavaScript(RestrictKeyScript, null);
        }
    }
}
