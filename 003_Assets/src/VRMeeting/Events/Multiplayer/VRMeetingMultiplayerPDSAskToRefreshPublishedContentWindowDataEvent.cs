/*
 * Event with no data beyond the sender id; only its type sets it apart.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer{
    public class VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent : VRMeetingMultiplayerBaseEvent {
        public VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent(string senderPlayerId) : base(senderPlayerId){}
    }
}
