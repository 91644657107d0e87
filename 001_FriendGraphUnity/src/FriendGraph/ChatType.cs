namespace FriendGraph
{
    // Values of IChatBase.Type.
    public static class ChatType
    {
        /// <summary>
        /// These exact strings are what the Type field is compared with.
        /// </summary>
        public const string Private_Chat = "PRIVATE_CHAT";
        public const string Group_Chat = "GROUP_CHAT";
        public const string Session_Chat = "SESSION_CHAT";
    }
}
