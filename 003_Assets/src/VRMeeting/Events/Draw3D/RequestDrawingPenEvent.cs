/*
 * Carries the sender's player id as a string that is readonly after construction.
 */
using Photon.Realtime;

namespace VRMeeting.Events.Draw3D {

    public class RequestDrawingPenEvent {
        public readonly string senderPlayerId;

        public RequestDrawingPenEvent(string senderPlayerId) {
            this.senderPlayerId = senderPlayerId;
        }
    }
}
