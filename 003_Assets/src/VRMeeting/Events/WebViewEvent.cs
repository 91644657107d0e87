/*
 * Web view events: a self-sharing marker, a streaming mode flag, title and URL changes, and a
 * fieldless preview UI update marker.
 */
namespace VRMeeting.Events
{
    public class WebViewSharedBySelfEvent { }

    public class WebViewStreamingModeChangedEvent
    {
        public readonly bool isStreamingMode;

        public WebViewStreamingModeChangedEvent(bool isStreamingMode)
        {
            this.isStreamingMode = isStreamingMode;
        }
    }

    public class WebViewTitleChangedEvent
    {
        /// <summary>
        /// As with url below, the constructor always overwrites the "" initializer with its
        /// argument, which may be null.
        /// </summary>
        public readonly string title = "";

        public WebViewTitleChangedEvent(string title)
        {
            this.title = title;
        }
    }

    public class WebViewUrlChangedEvent
    {
        public readonly string url = "";

        public WebViewUrlChangedEvent(string url)
        {
            this.url = url;
        }
    }
    
    public class WwwUpdatePreviewUIEvent 
    {
    }
}
