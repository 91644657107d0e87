/*
 * Carries a Hand, an enable flag and an EmojiType, all readonly, and holds no user id, unlike the
 * other-user form.
 */
using CommonComponent;
using VRMeeting.Emoji;

namespace VRMeeting.Events.Emoji {

    public class EnableSelfEmojiControllerEvent {
        public readonly Hand handId;
        public readonly bool enable;
        public readonly EmojiType emojiType;

        public EnableSelfEmojiControllerEvent(Hand handId, bool enable, EmojiType emojiType) {
            this.handId = handId;
            this.enable = enable;
            this.emojiType = emojiType;
        }
    }
}
