using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: a single emoji of emojiType at spawnLocationIndex. Unlike
    /// VRMeetingMultiplayerSpawnEmojiMessage, it has no on or off flag.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerSpawnEmojiOneShotMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeeting.Emoji.EmojiType emojiType;
        public int spawnLocationIndex;

        public VRMeetingMultiplayerSpawnEmojiOneShotMessage(string senderPlayerId, int serialNum, VRMeeting.Emoji.EmojiType inEmojiType, int inSpawnLocationIndex) : base(senderPlayerId, serialNum)
        {
            this.emojiType = inEmojiType;
            this.spawnLocationIndex = inSpawnLocationIndex;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("emojiType: {0}, spawnLocationIndex: {1}", emojiType, spawnLocationIndex);
        }
    }
}
