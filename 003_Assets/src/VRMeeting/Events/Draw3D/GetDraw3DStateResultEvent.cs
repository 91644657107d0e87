/*
 * Holds the RequestRoomDataEvent given to its constructor in a readonly field, and this class
 * never changes it.
 */
using VRMeeting.Events.RoomDataEvents;

namespace VRMeeting.Events.Draw3D {

    public class GetDraw3DStateResultEvent {
        public readonly RequestRoomDataEvent inData;

        public GetDraw3DStateResultEvent(RequestRoomDataEvent inData) {
            this.inData = inData;
        }
    }
}
