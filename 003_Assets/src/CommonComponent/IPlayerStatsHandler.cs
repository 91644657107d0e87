namespace CommonComponent
{
    /// <summary>
    /// Base of the platform player-stats wrappers used by the social manager: read and write the player's stats by id.
    /// The int results are the platform's result codes (1 is success).
    /// </summary>
    public abstract class IPlayerStatsHandler
    {
        public abstract void Init();

        /// <summary>
        /// The type of the out variable picks the int or float overload, so use the type the stat
        /// is stored as.
        /// </summary>
        public abstract int GetPlayerStats(string statID, out int result, string playerName = null);

        public abstract int GetPlayerStats(string statID, out float result, string playerName = null);

        public abstract int SetPlayerStats(string statID, int data, string playerName = null);

        public abstract int SetPlayerStats(string statID, float data, string playerName = null);
    }
}
