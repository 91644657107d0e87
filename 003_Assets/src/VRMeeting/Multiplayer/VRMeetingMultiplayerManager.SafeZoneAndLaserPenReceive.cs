using CommonComponent;
using CommonComponent.Multiplayer;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.Multiplayer
{
    // Receiving side of the safe zone and laser pen messages.
    public partial class VRMeetingMultiplayerManager
    {
        /// <summary>
        /// A case sets handled only when the payload deserializes. Ids not listed here leave
        /// handled as it was, so another dispatcher can take them.
        /// </summary>
        partial void DispatchSafeZoneAndLaserPenMessage(MessageInfo message, ref bool handled)
        {
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSafeZone:
                    {
                        VRMeetingMultiplayerSafeZoneMessage m = SerializationHelper<VRMeetingMultiplayerSafeZoneMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerSafeZoneEvent(m.senderPlayerId, m.enableSafeZone, m.safeZoneRadius));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestSafeZone:
                    {
                        VRMeetingMultiplayerRequestSafeZoneMessage m = SerializationHelper<VRMeetingMultiplayerRequestSafeZoneMessage>.DeserializeFromBytes(message.data);
                        // An empty target id means the request is for every player. Otherwise only
                        // the named player raises the event. A request aimed at someone else still
                        // counts as handled.
                        if (m != null && (string.IsNullOrEmpty(m.targetUserId) || m.targetUserId == GetLocalPlayerId()))
                        {
                            EventBus.TriggerEvent(new VRMeetingMultiplayerRequestSafeZoneEvent(m.senderPlayerId));
                        }
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageTriggerLaserPen:
                    {
                        VRMeetingMultiplayerTriggerLaserPenMessage m = SerializationHelper<VRMeetingMultiplayerTriggerLaserPenMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerTriggerLaserPenEvent(m.senderPlayerId, m.isEmitting, m.handId));
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
