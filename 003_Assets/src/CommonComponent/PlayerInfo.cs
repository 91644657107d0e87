using System.Collections.Generic;

namespace CommonComponent
{
    /// <summary> A player of the network session, as its player properties carry it. </summary>
    public class PlayerInfo
    {
        /// <summary> The parts of the player info that can change (reported by ON_PLAYER_INFO_CHANGED). </summary>
        public enum DataType
        {
            /// <summary>
            /// Members are numbered from 0 in declaration order, so a new one belongs at the end.
            /// Inserting one shifts the value of every later member.
            /// </summary>
            PlayerId = 0,
            PlayerName,
            PlayerOrgId,
            Ranking,
            Wins,
            Loses,
            IsLocal,
            VRPlatform,
            CustomData,
            CommunityUserData,
            IsMute,
            Picture,
            OrderingOnLeaderboard,
            PlayerNetworkId,
            AvatarId,
            IsAccepted,
            IsRoomOwner,
            CaptionLanguage,
            IsCaptionOrMeetingAvailable,
            IsCaptionStarted,
        }

        /// <summary>
        /// Strings start empty here, but the full constructor assigns them as given, so they can be
        /// null after it.
        /// </summary>
        public string playerId = string.Empty;
        public string playerName = string.Empty;
        public string playerOrgId = string.Empty;
        public int ranking;
        public int wins;
        public int loses;
        public bool isLocal;
        /// <summary> The player's headset (VRHeadSetDevice as int). </summary>
        public int vrHeadSetDevice;
        public Dictionary<int, object> customData = new Dictionary<int, object>();
        public string communityUserData = string.Empty;
        public bool isMute;
        public byte[] picture;
        /// <summary>
        /// These three start at -1 and isAccepted starts true. The constructors overwrite all of
        /// them.
        /// </summary>
        public int orderingOnLeaderboard = -1;
        public int playerNetworkId = -1;
        public int avatarId = -1;
        public bool isAccepted = true;
        public bool isRoomOwner;
        public int captionLanguage;
        public bool isCaptionOrMeetingAvailable;
        public bool isCaptionStarted;

        public PlayerInfo()
        {
        }

        /// <summary>
        /// Same as the full constructor but without a custom data table, so the player gets a new
        /// empty one.
        /// </summary>
        public PlayerInfo(string playerId, string playerName, string playerOrgId, int ranking, int wins, int loses, bool isLocal, int vrHeadSetDevice,
            string communityUserData, bool isMute, byte[] picture, int orderingOnLeaderboard, int playerNetworkId, int avatarId,
            bool isAccepted, bool isRoomOwner, int captionLanguage, bool isCaptionOrMeetingAvailable, bool isCaptionStarted)
            : this(playerId, playerName, playerOrgId, ranking, wins, loses, isLocal, vrHeadSetDevice, null, communityUserData, isMute, picture,
                  orderingOnLeaderboard, playerNetworkId, avatarId, isAccepted, isRoomOwner, captionLanguage, isCaptionOrMeetingAvailable, isCaptionStarted)
        {
        }

        /// <summary>
        /// customData is kept by reference, not copied, so later changes by the caller show here. A
        /// null table becomes a new empty one.
        /// </summary>
        public PlayerInfo(string playerId, string playerName, string playerOrgId, int ranking, int wins, int loses, bool isLocal, int vrHeadSetDevice,
            Dictionary<int, object> customData, string communityUserData, bool isMute, byte[] picture, int orderingOnLeaderboard, int playerNetworkId,
            int avatarId, bool isAccepted, bool isRoomOwner, int captionLanguage, bool isCaptionOrMeetingAvailable, bool isCaptionStarted)
        {
            this.playerId = playerId;
            this.playerName = playerName;
            this.playerOrgId = playerOrgId;
            this.ranking = ranking;
            this.wins = wins;
            this.loses = loses;
            this.isLocal = isLocal;
            this.vrHeadSetDevice = vrHeadSetDevice;
            this.customData = customData ?? new Dictionary<int, object>();
            this.communityUserData = communityUserData;
            this.isMute = isMute;
            this.picture = picture;
            this.orderingOnLeaderboard = orderingOnLeaderboard;
            this.playerNetworkId = playerNetworkId;
            this.avatarId = avatarId;
            this.isAccepted = isAccepted;
            this.isRoomOwner = isRoomOwner;
            this.captionLanguage = captionLanguage;
            this.isCaptionOrMeetingAvailable = isCaptionOrMeetingAvailable;
            this.isCaptionStarted = isCaptionStarted;
        }

        /// <summary> Whether two custom data tables hold the same keys and values. </summary>
        public static bool IsCustomDataSame(Dictionary<int, object> a, Dictionary<int, object> b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // With a null side or different counts, the tables are equal only if both are null or
            // empty. For example, null and an empty table match, but null and {1: "a"} do not.
            if (a == null || b == null || a.Count != b.Count)
            {
                return (a == null || a.Count == 0) && (b == null || b.Count == 0);
            }
            // Counts are equal and keys are unique, so finding every key of a in b means both hold
            // the same keys.
            foreach (KeyValuePair<int, object> pair in a)
            {
                object other;
                if (!b.TryGetValue(pair.Key, out other))
                {
                    return false;
                }
                // Byte arrays are compared element by element. Any other value, other arrays
                // included, goes through Equals, which compares arrays by reference.
                if (pair.Value is byte[] bytesA && other is byte[] bytesB)
                {
                    if (bytesA.Length != bytesB.Length)
                    {
                        return false;
                    }
                    for (int i = 0; i < bytesA.Length; i++)
                    {
                        if (bytesA[i] != bytesB[i])
                        {
                            return false;
                        }
                    }
                }
                else if (!Equals(pair.Value, other))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
