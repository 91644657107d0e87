/*
 * Event pairing a content window guid with an int page, stored unchecked, plus the sender id.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerPdfContentWindowChangePageEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly int page;
        
        public VRMeetingMultiplayerPdfContentWindowChangePageEvent(string senderPlayerId, string inGuid, int inPage) : base(senderPlayerId) {
            guid = inGuid;
            page = inPage;
        }
    }
}
