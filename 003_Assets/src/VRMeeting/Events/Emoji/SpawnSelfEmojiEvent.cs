/*
 * Carries a Hand, a spawn flag and an EmojiType, all readonly, and identifies the spot by Hand
 * instead of by a location index.
 */
using CommonComponent;
using VRMeeting.Emoji;

namespace VRMeeting.Events.Emoji {

    public class SpawnSelfEmojiEvent {
        public readonly Hand handId;
        public readonly bool spawn;
        public readonly EmojiType emojiType;

        public SpawnSelfEmojiEvent(Hand handId, bool spawn, EmojiType emojiType) {
            this.handId = handId;
            this.spawn = spawn;
            this.emojiType = emojiType;
        }
    }
}
