/*
 * Event carrying one allowPermissionRequest flag, taken from the inAllow parameter, with the
 * sender id from the base class.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent : VRMeetingMultiplayerBaseEvent {
        public readonly bool allowPermissionRequest;

        public VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent(string senderPlayerId, bool inAllow) : base(senderPlayerId) {
            allowPermissionRequest = inAllow;
        }
    }
}
