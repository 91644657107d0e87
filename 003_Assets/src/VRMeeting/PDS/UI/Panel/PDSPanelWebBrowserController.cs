using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.WebView;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// The web browser panel of the sync menu: bookmarks and playlists that open web page windows.
    /// </summary>
    public class PDSPanelWebBrowserController : PDSPanelBaseController
    {
        /// <summary>
        /// Set in the inspector; the bookmark handler calls it without a null check.
        /// </summary>
        [SerializeField]
        private PDSPanelWebBrowserView panelView;

        /// <summary> Lists the user's bookmarks, each opening its page in a web page window. </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            // Listening starts before the request, so a ready event raised while the request runs
            // still reaches this panel.
            EventBus.StartListeningEvent<WebViewBookmarkDataReadyEvent>(OnWebViewBookmarkDataReadyEvent);
            VRMeetingWebViewBookmarkManager.instance.GetBookmarkDataFromServer();
        }

        protected override void OnDisable()
        {
            EventBus.StopListeningEvent<WebViewBookmarkDataReadyEvent>(OnWebViewBookmarkDataReadyEvent);
            base.OnDisable();
        }

        private void OnWebViewBookmarkDataReadyEvent(WebViewBookmarkDataReadyEvent inEvent)
        {
            // The list is read back from the manager; the event's own fields are not used.
            panelView.ShowBookmartList(VRMeetingWebViewBookmarkManager.instance.GetBookmarks());
        }

        /// <summary> Closes the panel, as the panel button of the sync menu does. </summary>
        public void OnCloseBtnPressUp()
        {
            Debug.Log("[PDSPanelWebBrowserController][OnCloseBtnPressUp]");

            // This is the same open event the sync menu's panel button sends, followed by an
            // explicit close of the web browser panel.
            EventBus.TriggerEvent(new PDSOpenWebBrowserPanelEvent(Hand.RIGHT, gameObject));
            EventBus.TriggerEvent(new PDSClosePanelEvent(PDSClosePanelEvent.PanelType.WebBrowser));
        }
    }
}
