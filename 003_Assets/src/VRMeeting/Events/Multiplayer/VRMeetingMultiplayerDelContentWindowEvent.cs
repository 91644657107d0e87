/*
 * Event with a public readonly guid and a private timestamp read through DeleteTimeStamp; the
 * timestamp is the long passed in, stored without conversion.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer{
    public class VRMeetingMultiplayerDelContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        readonly long timeStamp;

        public long DeleteTimeStamp {
            get => timeStamp;
        }

        
        public VRMeetingMultiplayerDelContentWindowEvent(string senderPlayerId, string inGuid, long inTimeStamp) : base(senderPlayerId) {
            guid = inGuid;
            timeStamp = inTimeStamp;
        }
    }
}
