/*
 * A type with no fields, so its arrival alone is the request.
 */
namespace VRMeeting.Events.Draw3D {

    public class RequestReloadDraw3DEvent {

        public RequestReloadDraw3DEvent() {
        }
    }
}
