/*
 * Wraps a RequestRoomDataEvent in a readonly field and reads none of its contents.
 */
using VRMeeting.Events.RoomDataEvents;

namespace VRMeeting.Events.Draw3D {

    public class GetDraw3DDataEvent {
        public readonly RequestRoomDataEvent inData;

        public GetDraw3DDataEvent(RequestRoomDataEvent inData) {
            this.inData = inData;
        }
    }
}
