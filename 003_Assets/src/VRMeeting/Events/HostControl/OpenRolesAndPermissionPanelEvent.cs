/*
 * No fields, so its type is the entire message.
 */
namespace VRMeeting.Events.HostControl
{
    public class OpenRolesAndPermissionPanelEvent
    {
        public OpenRolesAndPermissionPanelEvent() { }
    }
}
