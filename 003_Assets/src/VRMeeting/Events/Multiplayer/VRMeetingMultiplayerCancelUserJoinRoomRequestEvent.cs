/*
 * Event carrying a user id beside the sender id; the two are separate fields, so the user named
 * need not be the sender.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer{
    public class VRMeetingMultiplayerCancelUserJoinRoomRequestEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string userId;
        
        public VRMeetingMultiplayerCancelUserJoinRoomRequestEvent(string senderPlayerId, string userId) : base(senderPlayerId){
            this.userId = userId;
        }
    }
}
