/*
 * No fields, so sending the type itself is the whole message.
 */
namespace VRMeeting.Events.Draw3D {

    public class MyClearCompletedEvent {

        public MyClearCompletedEvent() {
        }
    }
}
