using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// The desktop viewer panel: lists the monitors, remote desktop devices and screens that can be shown
    /// in a virtual desktop window (its lists are the PDSDesktopViewer* controllers under it).
    /// </summary>
    public class PDSPanelVirtualDesktopController : PDSPanelBaseController
    {
        /// <summary> Closes the panel, as the panel button of the sync menu does. </summary>
        public void OnCloseBtnPressUp()
        {
            Debug.Log("[PDSPanelVirtualDesktopController][OnCloseBtnPressUp]");

            // The open event is raised first, as the sync menu's panel button does, and then the
            // close event for the desktop viewer.
            EventBus.TriggerEvent(new PDSOpenVirtualDesktopPanelEvent(Hand.RIGHT, gameObject));
            EventBus.TriggerEvent(new PDSClosePanelEvent(PDSClosePanelEvent.PanelType.DesktopViewer));
        }
    }
}
