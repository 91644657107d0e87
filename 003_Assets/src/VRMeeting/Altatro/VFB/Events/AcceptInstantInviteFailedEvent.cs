namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when an instant invite to a friend's space can't be accepted.
    public class AcceptInstantInviteFailedEvent
    {
        public enum Reason
        {
            FriendHomeFull
        }

        public readonly Reason reason;
        public readonly string targetRoomOwnerName;

        /// <summary>
        /// Both values are stored as given. A null owner name is not checked.
        /// </summary>
        public AcceptInstantInviteFailedEvent(Reason inReason, string inTargetRoomOwnerName)
        {
            reason = inReason;
            targetRoomOwnerName = inTargetRoomOwnerName;
        }
    }
}
