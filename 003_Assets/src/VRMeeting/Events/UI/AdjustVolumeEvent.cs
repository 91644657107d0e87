/*
 * A marker type with no fields, so its type is the message.
 */
namespace VRMeeting.Events.UI {

    public class AdjustVolumeEvent {

        public AdjustVolumeEvent() {
        }
    }
}
