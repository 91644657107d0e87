using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// The web browser panel of the sync menu: bookmarks and playlists that open web page windows.
    /// </summary>
    public class PDSPanelWebBrowserController : PDSPanelBaseController
    {
        /// <summary> Closes the panel, as the panel button of the sync menu does. </summary>
        public void OnCloseBtnPressUp()
        {
            Debug.Log("[PDSPanelWebBrowserController][OnCloseBtnPressUp]");

            EventBus.TriggerEvent(new PDSOpenWebBrowserPanelEvent(Hand.RIGHT, gameObject));
            EventBus.TriggerEvent(new PDSClosePanelEvent(PDSClosePanelEvent.PanelType.WebBrowser));
        }
    }
}
