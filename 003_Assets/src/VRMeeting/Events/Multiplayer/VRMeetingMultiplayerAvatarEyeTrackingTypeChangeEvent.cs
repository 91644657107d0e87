/*
 * Event pairing one VRAvatar.EyeTrackingType value with the sender id held by the base class; the
 * field is readonly and set once in the constructor.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerAvatarEyeTrackingTypeChangeEvent : VRMeetingMultiplayerBaseEvent {
        public readonly VRAvatar.EyeTrackingType eyeTrackingType;

        public VRMeetingMultiplayerAvatarEyeTrackingTypeChangeEvent(string senderPlayerId, VRAvatar.EyeTrackingType eyeTrackingType) : base(
            senderPlayerId) {
            this.eyeTrackingType = eyeTrackingType;
        }
    }
}
