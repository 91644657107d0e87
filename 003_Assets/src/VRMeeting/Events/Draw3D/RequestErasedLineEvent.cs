/*
 * Holds only the sender's player id string, fixed at construction.
 */
using Photon.Realtime;

namespace VRMeeting.Events.Draw3D {

    public class RequestErasedLineEvent {
        public readonly string senderPlayerId;

        public RequestErasedLineEvent(string senderPlayerId) {
            this.senderPlayerId = senderPlayerId;
        }
    }
}
