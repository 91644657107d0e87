/*
 * Event pairing a content window guid with an int page, stored unchecked, plus the sender id.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerPptContentWindowChangePageEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly int page;
        
        public VRMeetingMultiplayerPptContentWindowChangePageEvent(string senderPlayerId, string inGuid, int inPage) : base(senderPlayerId) {
            guid = inGuid;
            page = inPage;
        }
    }
}
