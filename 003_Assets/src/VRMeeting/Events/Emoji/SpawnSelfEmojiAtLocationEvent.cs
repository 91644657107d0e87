/*
 * Carries a spawn location index, a spawn flag and an EmojiType; the int index is stored
 * unchecked, so the receiver decides its valid range.
 */
using VRMeeting.Emoji;

namespace VRMeeting.Events.Emoji {

    public class SpawnSelfEmojiAtLocationEvent {
        public readonly int spawnLocationIndex;
        public readonly bool spawn;
        public readonly EmojiType emojiType;

        public SpawnSelfEmojiAtLocationEvent(int spawnLocationIndex, bool spawn, EmojiType emojiType) {
            this.spawnLocationIndex = spawnLocationIndex;
            this.spawn = spawn;
            this.emojiType = emojiType;
        }
    }
}
