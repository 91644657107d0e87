/*
 * Carries an EmojiType and a Hand but no user id; both are readonly and set in the only
 * constructor.
 */
using CommonComponent;
using VRMeeting.Emoji;

namespace VRMeeting.Events.Emoji {

    public class ChangeSelfEmojiEvent {
        public readonly EmojiType emojiType;
        public readonly Hand handId;

        public ChangeSelfEmojiEvent(EmojiType emojiType, Hand handId) {
            this.emojiType = emojiType;
            this.handId = handId;
        }
    }
}
