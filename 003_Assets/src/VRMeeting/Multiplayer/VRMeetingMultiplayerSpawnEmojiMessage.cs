using System;

namespace VRMeeting.Multiplayer
{
    [Serializable]
    public class VRMeetingMultiplayerSpawnEmojiMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// isSpawning turns spawning on or off, so the same message both starts and stops it.
        /// </summary>
        public bool isSpawning;
        public VRMeeting.Emoji.EmojiType emojiType;
        /// <summary>
        /// Index of the spawn location, passed on as given with no range check here.
        /// </summary>
        public int spawnLocationIndex;

        public VRMeetingMultiplayerSpawnEmojiMessage(string senderPlayerId, int serialNum, bool inIsSpawning, VRMeeting.Emoji.EmojiType inEmojiType, int inSpawnLocationIndex) : base(senderPlayerId, serialNum)
        {
            this.isSpawning = inIsSpawning;
            this.emojiType = inEmojiType;
            this.spawnLocationIndex = inSpawnLocationIndex;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("isSpawning: {0}, emojiType: {1}, spawnLocationIndex: {2}", isSpawning, emojiType, spawnLocationIndex);
        }
    }
}
