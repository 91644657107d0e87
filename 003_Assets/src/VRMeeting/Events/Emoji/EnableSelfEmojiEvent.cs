/*
 * Pairs a Hand with an enable flag and carries no emoji type; both fields are readonly.
 */
using CommonComponent;

namespace VRMeeting.Events.Emoji {

    public class EnableSelfEmojiEvent {
        public readonly Hand handId;
        public readonly bool enable;

        public EnableSelfEmojiEvent(Hand handId, bool enable) {
            this.handId = handId;
            this.enable = enable;
        }
    }
}
