using System;
using VRMeeting.Emoji;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the spawning state and emoji type of both hands at once. A hand's emoji type is
    /// sent even while that hand is not spawning.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerUpdateEmojiStatusMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool isRightHandSpawning;
        public bool isLeftHandSpawning;
        public EmojiType rightHandEmojiType;
        public EmojiType leftHandEmojiType;

        public VRMeetingMultiplayerUpdateEmojiStatusMessage(string senderPlayerId, int serialNum, bool inIsRightHandSpawning, bool inIsLeftHandSpawning, EmojiType inRightHandEmojiType, EmojiType inLeftHandEmojiType) : base(senderPlayerId, serialNum)
        {
            this.isRightHandSpawning = inIsRightHandSpawning;
            this.isLeftHandSpawning = inIsLeftHandSpawning;
            this.rightHandEmojiType = inRightHandEmojiType;
            this.leftHandEmojiType = inLeftHandEmojiType;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("isRightHandSpawning: {0}, isLeftHandSpawning: {1}, rightHandEmojiType: {2}, leftHandEmojiType: {3}", isRightHandSpawning, isLeftHandSpawning, rightHandEmojiType, leftHandEmojiType);
        }
    }
}
