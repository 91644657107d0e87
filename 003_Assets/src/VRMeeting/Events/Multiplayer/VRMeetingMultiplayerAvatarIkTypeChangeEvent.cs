/*
 * Event pairing a VRAvatar.IKType value with the sender id; this. is needed because the parameter
 * and field share a name.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerAvatarIkTypeChangeEvent : VRMeetingMultiplayerBaseEvent {
        public readonly VRAvatar.IKType ikType;

        public VRMeetingMultiplayerAvatarIkTypeChangeEvent(string senderPlayerId, VRAvatar.IKType ikType) : base(senderPlayerId) {
            this.ikType = ikType;
        }
    }
}
