/*
 * Carries a seat lock flag together with the table index and seat index it applies to. Both
 * indexes are plain ints, stored exactly as passed.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLockToSpecificSeatEvent
    {
        public readonly bool isLock;
        public readonly int tableIndex;
        public readonly int seatIndex;

        public HostControlBeRequestedToLockToSpecificSeatEvent(bool inIsLock, int inTableIndex, int inSeatIndex)
        {
            this.isLock = inIsLock;
            this.tableIndex = inTableIndex;
            this.seatIndex = inSeatIndex;
        }
    }
}
