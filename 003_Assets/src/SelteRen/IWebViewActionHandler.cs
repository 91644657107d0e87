/*
 * Base component for web view action handlers. It requires a WebView on the same GameObject,
 * fetches it in Start, and declares virtual hooks for URL, title and message callbacks, provider
 * matching, history skipping and pause or resume. Each hook by default does nothing or returns
 * false.
 */
using UnityEngine;

namespace SelteRen
{
    [RequireComponent(typeof(WebView))]
    public class IWebViewActionHandler : MonoBehaviour
    {
        /// <summary>
        /// Null until Start runs, so code in Awake or called before the first frame cannot use it.
        /// </summary>
        protected WebView webView;
        protected string contentProviderType = "NOT ASSIGN";

        private void Start()
        {
            webView = GetComponent<WebView>();
        }

        public virtual string GetContentType()
        {
            return contentProviderType;
        }

        public virtual bool IsFitContentProvider(string Url)
        {
            return false;
        }

        public virtual bool IsUrlAutoChangeUA(string Url)
        {
            return false;
        }

        public virtual void OnUrlChanged(string url, string title)
        {

        }
        public virtual void OnTitleChanged(string url, string title)
        {

        }
        public virtual void OnMessage(string type, string value)
        {

        }

        public virtual bool IsHandledUrl(string url)
        {
            return false;
        }

        public virtual bool IsSkipUrlToHistory(string url)
        {
            return false;
        }

        public virtual void Pause()
        {

        }

        public virtual void Resume()
        {

        }


    }
}
