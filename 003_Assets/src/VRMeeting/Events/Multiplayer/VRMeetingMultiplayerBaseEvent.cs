/*
 * Root of these events. It holds the sender's player id, which every subclass must pass through
 * this only constructor and cannot change afterwards.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerBaseEvent {
        public readonly string senderPlayerId;

        public VRMeetingMultiplayerBaseEvent(string senderPlayerId) {
            this.senderPlayerId = senderPlayerId;
        }
    }
}
