/*
 * Event pairing a VRAvatar.AvatarPoseState value with the sender id held by the base class; the
 * field is readonly and set once here.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerAvatarPoseStateChangeEvent : VRMeetingMultiplayerBaseEvent {
        public readonly VRAvatar.AvatarPoseState avatarPoseState;
        public VRMeetingMultiplayerAvatarPoseStateChangeEvent(string senderPlayerId, VRAvatar.AvatarPoseState avatarPoseState) : base(
            senderPlayerId) {
            this.avatarPoseState = avatarPoseState;
        }
    }
}
