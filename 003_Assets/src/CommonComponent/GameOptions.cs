namespace CommonComponent
{
    /// <summary> A game (room) to create or join: its name, its creator, whether it is private and its size. </summary>
    public class GameOptions
    {
        public string gameName;
        public string creatorId;
        public string creatorName;
        public bool isPrivate;
        public int maxPlayers;
        public int gameType;

        /// <summary>
        /// Stores every value exactly as given; nothing here checks maxPlayers or gameType, so
        /// callers keep them in range.
        /// </summary>
        public GameOptions(string gameName, string creatorId, string creatorName, bool isPrivate, int maxPlayers, int gameType)
        {
            this.gameName = gameName;
            this.creatorId = creatorId;
            this.creatorName = creatorName;
            this.isPrivate = isPrivate;
            this.maxPlayers = maxPlayers;
            this.gameType = gameType;
        }
    }
}
