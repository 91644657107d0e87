/*
 * Names a target user plus a table index and seat index, fixed at construction, and sends the
 * sender id to the base event.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    public class VRMeetingMultiplayerHostControlBeRequestLockToSpecificSeatEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string SlaveUserId;
        /// <summary>
        /// Both indices are stored unchecked, so negative values pass through.
        /// </summary>
        public readonly int TableIndex;
        public readonly int SeatIndex;

        public VRMeetingMultiplayerHostControlBeRequestLockToSpecificSeatEvent(string inSenderPlayerId, string inSlaveUserId, int inTableIndex,int inSeatIndex) : base(inSenderPlayerId)
        {
            SlaveUserId = inSlaveUserId;
            TableIndex = inTableIndex;
            SeatIndex = inSeatIndex;
        }
    }
}
