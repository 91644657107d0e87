using SelteRen;
using UnityEngine;

namespace SyncImage
{
    /// <summary>
    /// Source of the image to share: the texture of a web view.
    /// </summary>
    public class WebViewSyncImageRenderTexture : SyncImageRenderTexture
    {
        private WebView webView;

        public void SetWebView(WebView webView)
        {
            this.webView = webView;
        }

        public override Texture GetTexture()
        {
            // Without a web view, this falls back to the base render texture, which may be null.
            return webView != null ? webView.GetTexture() : base.GetTexture();
        }
    }
}
