/*
 * Event carrying nothing but the sender id, so only its type sets it apart from other events.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerAskToRefresh3DModelDataEvent : VRMeetingMultiplayerBaseEvent {
        public VRMeetingMultiplayerAskToRefresh3DModelDataEvent(string senderPlayerId) : base(senderPlayerId) {
        }
    }
}
