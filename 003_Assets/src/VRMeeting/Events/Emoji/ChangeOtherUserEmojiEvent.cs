/*
 * Carries a user id, an EmojiType and a Hand together, all readonly, so one event names the user,
 * the emoji and the hand.
 */
using CommonComponent;

using VRMeeting.Emoji;

namespace VRMeeting.Events.Emoji {

    public class ChangeOtherUserEmojiEvent {
        public readonly string userId;
        public readonly EmojiType emojiType;
        public readonly Hand handId;

        public ChangeOtherUserEmojiEvent(string userId, EmojiType emojiType, Hand handId) {
            this.userId = userId;
            this.emojiType = emojiType;
            this.handId = handId;
        }
    }
}
