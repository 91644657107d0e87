namespace CommonComponent
{
    /// <summary>
    /// How to look for a room by ranking (ELO): the kind of room (FastMatch: the ranking range widens by SearchGap
    /// on each of SearchTimes tries; AccurateMatch: one try, then a room is created), the game type and the
    /// player's ranking. MatchMakingOptions 0 creates a room when no room is found.
    /// </summary>
    public class SearchOptions
    {
        /// <summary>
        /// These are instance fields, not constants, so compare MatchMakingOptions against the
        /// values of an instance.
        /// </summary>
        public readonly int FastMatch = 1;
        public readonly int AccurateMatch = 2;

        public int MatchMakingOptions;
        public int GameType;
        public int RoomType;
        public int MinPlayers;
        public int Ranking;
        public int SearchGap;
        public int SearchTimes;

        /// <summary>
        /// Values are stored as given; nothing checks them against FastMatch or AccurateMatch.
        /// </summary>
        public SearchOptions(int matchMakingOptions, int gameType, int roomType, int minPlayers, int ranking, int searchGap, int searchTimes)
        {
            MatchMakingOptions = matchMakingOptions;
            GameType = gameType;
            RoomType = roomType;
            MinPlayers = minPlayers;
            Ranking = ranking;
            SearchGap = searchGap;
            SearchTimes = searchTimes;
        }
    }
}
