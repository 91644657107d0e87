/*
 * Holds a RequestRoomDataEvent in a public field that is not readonly, so receivers can reassign
 * it after construction.
 */
using VRMeeting.Events.RoomDataEvents;

namespace VRMeeting.Events.Draw3D {

    public class MyRedoCompletedEvent {
        public RequestRoomDataEvent inData;

        public MyRedoCompletedEvent(RequestRoomDataEvent inData) {
            this.inData = inData;
        }
    }
}
