namespace VRMeeting.Events.FriendGraph
{
    // The address book has news (friend requests...) since updateTime (unix ms).
    public class FriendGraphAddressBookNewUpdate
    {
        /// <summary>
        /// long because unix milliseconds already pass int's 2,147,483,647 limit.
        /// </summary>
        public long updateTime;

        public FriendGraphAddressBookNewUpdate(long updateTime)
        {
            this.updateTime = updateTime;
        }
    }
}
