/*
 * Event carrying a single content window guid beside the sender id held by the base class.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerUnderRequestingControlContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        
        public VRMeetingMultiplayerUnderRequestingControlContentWindowEvent(string senderPlayerId, string inGuid) : base(
            senderPlayerId) {
            guid = inGuid;
        }
    }
}
