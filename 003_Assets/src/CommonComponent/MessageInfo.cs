namespace CommonComponent
{
    /// <summary> A network message: its id, its bytes and who it goes to. </summary>
    public class MessageInfo
    {
        /// <summary>
        /// Defaults to a broadcast to every player, so a MessageInfo built with the empty
        /// constructor reaches all players unless targets is changed.
        /// </summary>
        public NetworkTargets targets = NetworkTargets.ALL;
        public int messageId;
        public byte[] data;
        /// <summary> The player it goes to when targets is SPECIFIC_PLAYER. </summary>
        public string targetPlayerId = string.Empty;
        /// <summary>
        /// -1 means no network id. The MultiplayerManager send helpers always leave it at -1 and
        /// address a single player through targetPlayerId.
        /// </summary>
        public int targetPlayerNetworkId = -1;

        public MessageInfo()
        {
        }

        public MessageInfo(NetworkTargets targets, int messageId, byte[] data, string targetPlayerId, int targetPlayerNetworkId)
        {
            this.targets = targets;
            this.messageId = messageId;
            this.data = data;
            this.targetPlayerId = targetPlayerId;
            this.targetPlayerNetworkId = targetPlayerNetworkId;
        }
    }
}
