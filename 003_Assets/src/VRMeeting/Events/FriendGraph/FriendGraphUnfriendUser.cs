namespace VRMeeting.Events.FriendGraph
{
    // The current user removed a friend (account id).
    public class FriendGraphUnfriendUser
    {
        /// <summary>
        /// This is an account id, not an iri like most friend graph events carry.
        /// </summary>
        public string userAccount;

        public FriendGraphUnfriendUser(string userAccount)
        {
            this.userAccount = userAccount;
        }
    }
}
