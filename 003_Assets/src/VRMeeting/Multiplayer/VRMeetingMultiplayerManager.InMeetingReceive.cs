using UnityEngine;
using CommonComponent;
using CommonComponent.Multiplayer;
using VRMeeting.Events.Clock;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Events.TableEvents;

namespace VRMeeting.Multiplayer
{
    // Receiving side of the in-meeting messages: host control kicks, clock cards, the shared table and the laser pen color.
    public partial class VRMeetingMultiplayerManager
    {
        /// <summary>
        /// Each case sets handled only from whether the bytes deserialized. Ids not listed here
        /// leave handled as it was.
        /// </summary>
        partial void DispatchInMeetingMessage(MessageInfo message, ref bool handled)
        {
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlRemoveAllGuests:
                    {
                        // There is no id check here, so every guest who gets this message leaves
                        // the room.
                        VRMeetingMultiplayerHostControlKickAllGuestsMessage m = SerializationHelper<VRMeetingMultiplayerHostControlKickAllGuestsMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestKickAllGuestsEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlKickSingleGuest:
                    {
                        // Players whose id does not match ignore the message. Only the named guest
                        // raises the leave event.
                        VRMeetingMultiplayerHostControlKickSingleGuestMessage m = SerializationHelper<VRMeetingMultiplayerHostControlKickSingleGuestMessage>.DeserializeFromBytes(message.data);
                        // the removed guest leaves the room the same way as when all guests are removed
                        if (m != null && m.SlaveUserId == GetLocalPlayerId()) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestKickAllGuestsEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClockCardRequest:
                    {
                        VRMeetingMultiplayerClockCardRequestMessage m = SerializationHelper<VRMeetingMultiplayerClockCardRequestMessage>.DeserializeFromBytes(message.data);
                        // The request is answered only if this player has sent a clock card since
                        // its last removal.
                        if (m != null) RespondClockCardRequest(m.senderPlayerId);
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClockCardRespond:
                    {
                        VRMeetingMultiplayerClockCardRespondMessage m = SerializationHelper<VRMeetingMultiplayerClockCardRespondMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new RespondClockCardEvent(m.senderPlayerId, m.showTimeInfo, m.countryName, m.utcOffset));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWorldMapClockCardRespond:
                    {
                        VRMeetingMultiplayerWorldMapClockCardRespondMessage m = SerializationHelper<VRMeetingMultiplayerWorldMapClockCardRespondMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new RespondWorldMapClockCardEvent(m.senderPlayerId, m.showTimeInfo, m.countryName, m.utcOffset, m.longitude, m.latitude));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClockCardRemove:
                    {
                        VRMeetingMultiplayerClockCardRemoveMessage m = SerializationHelper<VRMeetingMultiplayerClockCardRemoveMessage>.DeserializeFromBytes(message.data);
                        // The card removed is always the sender's.
                        if (m != null) EventBus.TriggerEvent(new RemoveClockCardEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageShareTable:
                    {
                        VRMeetingMultiplayerShareTableMessage m = SerializationHelper<VRMeetingMultiplayerShareTableMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new RemoteShareTableEvent(m.tableShape, m.tableSize, m.ownerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageCloseTable:
                    {
                        VRMeetingMultiplayerCloseTableMessage m = SerializationHelper<VRMeetingMultiplayerCloseTableMessage>.DeserializeFromBytes(message.data);
                        // The table is closed under the sender's id.
                        if (m != null) EventBus.TriggerEvent(new RemoteCloseTableEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageOccupySeat:
                    {
                        VRMeetingMultiplayerOccupySeatMessage m = SerializationHelper<VRMeetingMultiplayerOccupySeatMessage>.DeserializeFromBytes(message.data);
                        // An empty user id stands for the sender, so a player can take a seat for
                        // itself without naming its id.
                        if (m != null) EventBus.TriggerEvent(new RemoteOccupySeatEvent(string.IsNullOrEmpty(m.userId) ? m.senderPlayerId : m.userId, m.seatIndex));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageReleaseSeat:
                    {
                        VRMeetingMultiplayerReleaseSeatMessage m = SerializationHelper<VRMeetingMultiplayerReleaseSeatMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new RemoteReleaseSeatEvent(string.IsNullOrEmpty(m.userId) ? m.senderPlayerId : m.userId, m.seatIndex));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeLaserPenColor:
                    {
                        VRMeetingMultiplayerChangeLaserPenColorMessage m = SerializationHelper<VRMeetingMultiplayerChangeLaserPenColorMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerChangeLaserPenColorEvent(m.senderPlayerId, m.colorIndex));
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
