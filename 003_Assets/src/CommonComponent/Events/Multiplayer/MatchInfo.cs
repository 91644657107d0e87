namespace CommonComponent.Events.Multiplayer
{
    /// <summary> The match the player asked for: how to find or make the room, its name and size. </summary>
    public class MatchInfo
    {
        /// <summary>
        /// matchType picks how the room is found or made; the other fields are stored as given,
        /// with no checks.
        /// </summary>
        public MatchType matchType;
        public string matchName;
        public bool isPrivate;
        public int maxPlayerNum;
        public int minPlayerNum;

        public MatchInfo(MatchType matchType, string matchName, bool isPrivate, int maxPlayerNum, int minPlayerNum)
        {
            this.matchType = matchType;
            this.matchName = matchName;
            this.isPrivate = isPrivate;
            this.maxPlayerNum = maxPlayerNum;
            this.minPlayerNum = minPlayerNum;
        }
    }
}
