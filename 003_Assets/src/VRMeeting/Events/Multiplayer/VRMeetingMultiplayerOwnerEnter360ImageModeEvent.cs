/*
 * Event carrying a single guid string beside the sender id, stored as given.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerOwnerEnter360ImageModeEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;

        public VRMeetingMultiplayerOwnerEnter360ImageModeEvent(string senderPlayerId, string inGuid) : base(senderPlayerId) {
            guid = inGuid;
        }
    }
}
