/*
 * Holds a sync id string and an integer cursor type. Unlike the other events here, these fields
 * are public and writable after construction.
 */
namespace VRMeeting.Events.Multiplayer
{
    public class VRMeetingMultiplayerWebViewCursorTypeEvent : VRMeetingMultiplayerBaseEvent
    {
        public string syncId;
        public int type;

        public VRMeetingMultiplayerWebViewCursorTypeEvent(string senderPlayerId,string syncId, int type) : base(senderPlayerId)
        {
            this.syncId = syncId;
            this.type = type;
        }
    }
}
