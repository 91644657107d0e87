/*
 * An empty type, so its delivery alone carries the meaning.
 */
namespace VRMeeting.Events.Emoji {
    public class CreateEmojiEvent {
        public CreateEmojiEvent() {
        }
    }
}
