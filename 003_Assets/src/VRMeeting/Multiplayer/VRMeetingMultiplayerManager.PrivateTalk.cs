using CommonComponent;
using VRMeeting.Events.Multiplayer;
using VRMeeting.PrivateTalk;

namespace VRMeeting.Multiplayer
{
    // Private talk: invite a user, his answer, the voice group of the established talk and the talking status.
    // Each message goes to the other user of the talk only.
    public partial class VRMeetingMultiplayerManager
    {
        /// <summary>
        /// Every send stamps the local player as sender and takes a serial number from
        /// GetSendMessageSerialNum.
        /// </summary>
        public void SendPrivateTalkInviteMessage(string inTargetUserId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkInvite,
                new VRMeetingPrivateTalkInviteMessage(GetLocalPlayerId(), GetSendMessageSerialNum()), inTargetUserId);
        }

        /// <summary>
        /// inIsAllowed is the only answer data. The reply goes to whichever user the caller passes
        /// as target.
        /// </summary>
        public void SendPrivateTalkResponseMessage(string inTargetUserId, bool inIsAllowed)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkResponse,
                new VRMeetingPrivateTalkResponseMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inIsAllowed), inTargetUserId);
        }

        /// <summary>
        /// The voice group id is a byte, so only values from 0 to 255 can be sent.
        /// </summary>
        public void SendPrivateTalkEstablishMessage(string inTargetUserId, byte inVoiceGroupId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkEstablish,
                new VRMeetingPrivateTalkEstablishMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inVoiceGroupId), inTargetUserId);
        }

        public void SendPrivateTalkStatusMessage(string inTargetUserId, PrivateTalkStatus inTalkingStatus)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkStatus,
                new VRMeetingPrivateTalkStatusMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inTalkingStatus), inTargetUserId);
        }

        /// <summary>
        /// Only the four private talk ids are handled here. Any other id leaves handled as it was,
        /// so another dispatcher can still claim the message.
        /// </summary>
        partial void DispatchPrivateTalkMessage(MessageInfo message, ref bool handled)
        {
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkInvite:
                    {
                        VRMeetingPrivateTalkInviteMessage m = SerializationHelper<VRMeetingPrivateTalkInviteMessage>.DeserializeFromBytes(message.data);
                        // The event wraps the whole message, so listeners read the sender id and
                        // serial number from it.
                        if (m != null) EventBus.TriggerEvent(new VRMeetingPrivateTalkInviteEvent(m));
                        // A payload that fails to deserialize raises no event and leaves the
                        // message reported as unhandled.
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkResponse:
                    {
                        VRMeetingPrivateTalkResponseMessage m = SerializationHelper<VRMeetingPrivateTalkResponseMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingPrivateTalkResponseEvent(m));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkEstablish:
                    {
                        VRMeetingPrivateTalkEstablishMessage m = SerializationHelper<VRMeetingPrivateTalkEstablishMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingPrivateTalkEstablishEvent(m));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkStatus:
                    {
                        VRMeetingPrivateTalkStatusMessage m = SerializationHelper<VRMeetingPrivateTalkStatusMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingPrivateTalkStatusEvent(m));
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
