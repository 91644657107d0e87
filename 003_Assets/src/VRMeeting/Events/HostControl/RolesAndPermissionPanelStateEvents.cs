/*
 * Declares two event types, one for the panel opening and one for it closing, each carrying a
 * RolesAndPermissionsPanelController in a readonly field.
 */
using VRMeeting.HostControl.UI;

namespace VRMeeting.Events.HostControl
{
    public class RolesAndPermissionPanelOpenedEvent
    {
        public readonly RolesAndPermissionsPanelController panelController;
        public RolesAndPermissionPanelOpenedEvent(RolesAndPermissionsPanelController panel) { panelController = panel; }
    }

    public class RolesAndPermissionPanelClosedEvent
    {
        public readonly RolesAndPermissionsPanelController panelController;
        public RolesAndPermissionPanelClosedEvent(RolesAndPermissionsPanelController panel) { panelController = panel; }
    }
}
