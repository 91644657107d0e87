/*
 * Carries one readonly isMute flag holding the mute state requested through host control.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToMuteEvent
    {
        public readonly bool isMute;

        public HostControlBeRequestedToMuteEvent(bool inIsMute)
        {
            this.isMute = inIsMute;
        }
    }
}
