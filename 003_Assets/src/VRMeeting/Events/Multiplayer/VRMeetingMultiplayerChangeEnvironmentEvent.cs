/*
 * Event carrying a scene name string and the sender id; the name is stored as given, and null or
 * empty values are not rejected.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerChangeEnvironmentEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string sceneName;

        public VRMeetingMultiplayerChangeEnvironmentEvent(string senderPlayerId, string sceneName) : base(senderPlayerId) {
            this.sceneName = sceneName;
        }
    }
}
