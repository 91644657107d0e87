/*
 * Carries one readonly Hand, given to the constructor.
 */
using CommonComponent;

namespace VRMeeting.Events.Emoji {
    public class DestroyEmojiOptionMenuEvent {
        public readonly Hand handId;

        public DestroyEmojiOptionMenuEvent(Hand handId) {
            this.handId = handId;
        }
    }
}
