namespace SelteRen
{
    /// <summary>
    /// Fills a WebViewData from the action handlers of a web view
    /// </summary>
    public static class WebViewDataParser
    {
        /// <summary>
        /// Find the content provider of the url from the action handlers of the web view
        /// </summary>
        public static void DoParse(this WebViewContentHandler.WebViewData data, IWebViewActionHandler[] handlers)
        {
            // With no url or no handlers, nothing changes and ContentProvider keeps its current
            // value.
            if (data == null || handlers == null || string.IsNullOrEmpty(data.Url))
            {
                return;
            }
            // The first non-null handler that fits wins, so the order of handlers decides the
            // provider when several match.
            foreach (IWebViewActionHandler handler in handlers)
            {
                if (handler != null && handler.IsFitContentProvider(data.Url))
                {
                    data.ContentProvider = handler.GetContentType();
                    return;
                }
            }
        }

        /// <summary>
        /// Whether one of the action handlers of the web view handles the url (a video page it can control)
        /// </summary>
        public static bool IsHandledUrl(this WebViewContentHandler.WebViewData data, IWebViewActionHandler[] handlers)
        {
            if (data == null || handlers == null || string.IsNullOrEmpty(data.Url))
            {
                return false;
            }
            // True as soon as any non-null handler handles the url; false for a null or empty url.
            foreach (IWebViewActionHandler handler in handlers)
            {
                if (handler != null && handler.IsHandledUrl(data.Url))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
