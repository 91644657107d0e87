/*
 * A type with an empty constructor and no fields.
 */
namespace VRMeeting.Events.UI {
    public class DuplicateHotSpotImgEvent {
        public DuplicateHotSpotImgEvent() {

        }
    }
}
