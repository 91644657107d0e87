/*
 * Carries a user id, Hand, enable flag and EmojiType, all readonly; the constructor takes them in
 * that order, which differs from ChangeOtherUserEmojiEvent's order.
 */
using CommonComponent;

using VRMeeting.Emoji;

namespace VRMeeting.Events.Emoji {

    public class EnableOtherUserEmojiControllerEvent {
        public readonly string userId;
        public readonly Hand handId;
        public readonly bool enable;
        public readonly EmojiType emojiType;

        public EnableOtherUserEmojiControllerEvent(string userId, Hand handId, bool enable, EmojiType emojiType) {
            this.userId = userId;
            this.handId = handId;
            this.enable = enable;
            this.emojiType = emojiType;
        }
    }
}
