/*
 * Marker event for losing the host assignment; it carries no data.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeUnAssignedHostEvent
    {
        public HostControlBeUnAssignedHostEvent()
        { }
    }
}
