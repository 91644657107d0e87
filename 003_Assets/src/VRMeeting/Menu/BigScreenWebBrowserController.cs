using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The web browser shown on the flat big screen: loads the urls into the web view of its id.
    /// </summary>
    public class BigScreenWebBrowserController : MonoBehaviour
    {
        private string webViewId = string.Empty;

        /// <summary>
        /// SetUrl cannot reach a web view until an id is set here.
        /// </summary>
        public void SetWebViewId(string webViewId)
        {
            this.webViewId = webViewId;
        }

        public void SetUrl(string url)
        {
            // An unknown id, or a controller without a web view, only logs an error; the url is
            // dropped.
            IWebViewController controller = IWebViewController.GetWebViewControllerById(webViewId);
            if (controller == null || controller.GetWebView() == null)
            {
                Debug.LogError("[BigScreenWebBrowserController][SetUrl] no web view for id " + webViewId);
                return;
            }

            controller.GetWebView().SetUrl(url);
        }
    }
}
