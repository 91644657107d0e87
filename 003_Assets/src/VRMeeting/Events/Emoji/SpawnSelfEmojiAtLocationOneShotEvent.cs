/*
 * Carries a location index and an EmojiType but no spawn flag, unlike the form that is not
 * one-shot.
 */
using VRMeeting.Emoji;

namespace VRMeeting.Events.Emoji {

    public class SpawnSelfEmojiAtLocationOneShotEvent {
        public readonly int spawnLocationIndex;
        public readonly EmojiType emojiType;

        public SpawnSelfEmojiAtLocationOneShotEvent(int spawnLocationIndex, EmojiType emojiType) {
            this.spawnLocationIndex = spawnLocationIndex;
            this.emojiType = emojiType;
        }
    }
}
