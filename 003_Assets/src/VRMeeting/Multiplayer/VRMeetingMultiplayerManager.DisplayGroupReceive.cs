using CommonComponent;
using CommonComponent.Multiplayer;
using VRMeeting.PlacedObjects;

namespace VRMeeting.Multiplayer
{
    // Receiving side of the display group messages of the placed objects.
    public partial class VRMeetingMultiplayerManager
    {
        /// <summary>
        /// Each case copies only the sender, the target id and the group into the event; the rest
        /// of the message is dropped.
        /// </summary>
        partial void DispatchDisplayGroupMessage(MessageInfo message, ref bool handled)
        {
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeRoomDisplayGroupEvent:
                    {
                        VRMeetingMultiplayerChangeRoomDisplayGroupMessage m = SerializationHelper<VRMeetingMultiplayerChangeRoomDisplayGroupMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerChangeRoomDisplayGroupEvent(m.senderPlayerId, m.displayGroup));
                        // handled follows the deserialization result, so bad bytes are reported as
                        // not handled.
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeWindowDisplayGroupEvent:
                    {
                        VRMeetingMultiplayerChangeWindowDisplayGroupMessage m = SerializationHelper<VRMeetingMultiplayerChangeWindowDisplayGroupMessage>.DeserializeFromBytes(message.data);
                        // Windows are addressed by windowGuid and 3D models by modelId; both ids
                        // are passed through unchecked.
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerChangeWindowDisplayGroupEvent(m.senderPlayerId, m.windowGuid, m.displayGroup));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChange3DModelDisplayGroupEvent:
                    {
                        VRMeetingMultiplayerChange3DModelDisplayGroupMessage m = SerializationHelper<VRMeetingMultiplayerChange3DModelDisplayGroupMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerChange3DModelDisplayGroupEvent(m.senderPlayerId, m.modelId, m.displayGroup));
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
