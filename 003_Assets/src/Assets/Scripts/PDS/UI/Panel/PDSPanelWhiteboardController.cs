using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// The whiteboard panel of the sync menu, from which whiteboard windows are opened.
    /// </summary>
    public class PDSPanelWhiteboardController : PDSPanelBaseController
    {
        /// <summary> Closes the panel, as the panel button of the sync menu does. </summary>
        public void OnCloseBtnPressUp()
        {
            Debug.Log("[PDSPanelWhiteboardController][OnCloseBtnPressUp]");

            EventBus.TriggerEvent(new PDSOpenWhiteboardPanelEvent(Hand.RIGHT, gameObject));
            EventBus.TriggerEvent(new PDSClosePanelEvent(PDSClosePanelEvent.PanelType.Whiteboard));
        }
    }
}
