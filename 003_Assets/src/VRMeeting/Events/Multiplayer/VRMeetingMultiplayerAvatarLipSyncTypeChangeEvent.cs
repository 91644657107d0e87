/*
 * Event pairing a VRAvatar.LipSyncType value with the sender id from the base class; the readonly
 * field is fixed at construction.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerAvatarLipSyncTypeChangeEvent : VRMeetingMultiplayerBaseEvent {
        public readonly VRAvatar.LipSyncType lipSyncType;

        public VRMeetingMultiplayerAvatarLipSyncTypeChangeEvent(string senderPlayerId, VRAvatar.LipSyncType lipSyncType) : base(
            senderPlayerId) {
            this.lipSyncType = lipSyncType;
        }
    }
}
