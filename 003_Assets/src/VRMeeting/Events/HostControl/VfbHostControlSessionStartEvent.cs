/*
 * Declares a session-start event carrying a long id, a creator id and name, and a host code, plus
 * an event with no fields for the end of all sessions.
 */
namespace VRMeeting.Events.HostControl
{
    public class VfbHostControlSessionStartEvent
    {
        public readonly long id;
        public readonly string creatorId;
        public readonly string creatorName;
        public readonly string hostCode;

        public VfbHostControlSessionStartEvent(long id, string creatorId, string creatorName, string hostCode)
        {
            this.id = id;
            this.creatorId = creatorId;
            this.creatorName = creatorName;
            this.hostCode = hostCode;
        }
    }

    public class VfbHostControlAllSessionEndEvent
    {
        public VfbHostControlAllSessionEndEvent()
        {
        }
    }
}
