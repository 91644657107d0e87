using UnityEngine;
using CommonComponent;
using VRMeeting.AvatarCollider;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Meeting.Event;

namespace VRMeeting.Multiplayer
{
    // Messages between the avatars of the room: handshakes and the calibrated head heights.
    public partial class VRMeetingMultiplayerManager
    {
        #region Handshake
        // Goes to the touched player only: my collider started or ended touching his hand.
        public void SendAvatarHandshakeMessage(VRMeetingAvatarHandshakeController.HandshakeMatchData inMatchData, TouchState inTouchState)
        {
            // Without a touched user there is nobody to address, so nothing is sent; null match
            // data is only logged.
            if (null == inMatchData || string.IsNullOrEmpty(inMatchData.touchUserId))
            {
                Debug.LogWarning("[VRMeetingMultiplayerManager][SendAvatarHandshakeMessage] No touched user");
                return;
            }
            // The sender's isMaster flag and collider type go with the message unchanged.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHandshake,
                new VRMeetingAvatarHandshakeMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inMatchData.colliderType, inMatchData.touchUserId, inTouchState, inMatchData.isMaster),
                inMatchData.touchUserId);
        }

        // Goes to every other player, so that the third players show the two hands joined (or apart).
        public void SendAvatarSyncHandshakeMessage(string inMasterUserId, string inSlaveUserId, AvatarColliderType inColliderType, TouchState inTouchState)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSyncHandshake,
                new VRMeetingAvatarSyncHandshakeMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inColliderType, inMasterUserId, inSlaveUserId, inTouchState));
        }
        #endregion

        #region Standing height
        /// <summary>
        /// Both heights go in one message, so receivers never pair a new standing height with an
        /// old sitting height.
        /// </summary>
        public void SendStandingHeightUpdateMessage(float inStandingHeight, float inSittingHeight)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStandingHeightUpdate,
                new VRMeetingMultiplayerStandingHeightUpdateMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inStandingHeight, inSittingHeight));
        }
        #endregion

        /// <summary>
        /// Called for incoming messages; ids not listed here leave handled as it was.
        /// </summary>
        partial void DispatchAvatarMessage(MessageInfo message, ref bool handled)
        {
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHandshake:
                    {
                        VRMeetingAvatarHandshakeMessage m = SerializationHelper<VRMeetingAvatarHandshakeMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHandshakeEvent(m));
                        // A message that fails to deserialize fires no event and is reported as
                        // not handled.
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSyncHandshake:
                    {
                        VRMeetingAvatarSyncHandshakeMessage m = SerializationHelper<VRMeetingAvatarSyncHandshakeMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerSyncHandshakeEvent(m));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStandingHeightUpdate:
                    {
                        VRMeetingMultiplayerStandingHeightUpdateMessage m = SerializationHelper<VRMeetingMultiplayerStandingHeightUpdateMessage>.DeserializeFromBytes(message.data);
                        // Only the sender id and the two heights reach listeners, not the whole
                        // message.
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerStandingHeightChangedEvent(m.senderPlayerId, m.standingHeight, m.sittingHeight));
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
