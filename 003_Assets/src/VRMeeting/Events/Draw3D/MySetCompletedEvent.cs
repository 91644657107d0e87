/*
 * Stores the given RequestRoomDataEvent in a public field that stays writable because it is not
 * marked readonly.
 */
using VRMeeting.Events.RoomDataEvents;

namespace VRMeeting.Events.Draw3D {

    public class MySetCompletedEvent {
        public RequestRoomDataEvent inData;

        public MySetCompletedEvent(RequestRoomDataEvent inData) {
            this.inData = inData;
        }
    }
}
