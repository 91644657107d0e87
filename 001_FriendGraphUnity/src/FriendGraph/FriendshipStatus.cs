namespace FriendGraph
{
    // Values of IFriendshipStatus.Status: the relation of a user to the current user.
    public static class FriendshipStatus
    {
        /// <summary>
        /// Compared as exact strings, so the case must match the Status values.
        /// </summary>
        public const string None = "NONE";
        public const string Friend = "FRIEND";
        public const string Favorite = "FAVORITE";
        public const string SendRequest = "SEND_REQUEST";
        public const string ReceiveRequest = "RECEIVE_REQUEST";
    }
}
