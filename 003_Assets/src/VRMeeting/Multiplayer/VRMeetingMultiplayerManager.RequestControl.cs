using CommonComponent;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.Multiplayer
{
    // Asking the owner of a content window or a 3D model for the control of it. A request, its withdrawal and
    // its cancel go to the owner; the owner's answer goes to the requester. An empty target sends to everyone.
    public partial class VRMeetingMultiplayerManager
    {
        #region Content window
        /// <summary>
        /// The requester id goes in the payload next to the local sender id, so the owner's event
        /// gets both values.
        /// </summary>
        public void SendPDSRequestControlContentWindowMessage(string inGuid, string inOwnerId, string inRequesterId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSRequestControlContentWindow, new VRMeetingMultiplayerPDSRequestControlContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inRequesterId), inOwnerId);
        }

        /// <summary>
        /// Unrequest and cancel carry the same fields and both go to the owner. They differ only in
        /// message id and in the event they raise on the other side.
        /// </summary>
        public void SendPDSUnrequestControlContentWindowMessage(string inGuid, string inOwnerId, string inRequesterId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSUnRequestControlContentWindow, new VRMeetingMultiplayerPDSUnRequestControlContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inRequesterId), inOwnerId);
        }

        public void SendPDSCancelRequestControlContentWindowMessage(string inGuid, string inOwnerId, string inRequesterId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSCancelRequestControlContentWindow, new VRMeetingMultiplayerPDSCancelRequestControlContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inRequesterId), inOwnerId);
        }

        public void SendPDSAcceptRequestControlContentWindowMessage(string inGuid, string inOwnerId, string inRequesterId)
        {
            // The answer is addressed to inRequesterId, not to the owner. On receipt,
            // senderPlayerId tells the requester who answered.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSAcceptRequestControlContentWindow, new VRMeetingMultiplayerPDSAcceptRequestControlContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inRequesterId), inRequesterId);
        }

        public void SendPDSRejectRequestControlContentWindowMessage(string inGuid, string inOwnerId, string inRequesterId, string inReason)
        {
            // The reason text goes to the requester and comes out unchanged in the reject event.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSRejectRequestControlContentWindow, new VRMeetingMultiplayerPDSRejectRequestControlContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inRequesterId, inReason), inRequesterId);
        }

        // Tells the requester that the owner is already answering another request.
        public void SendPDSUnderRequestingControlContentWindowMessage(string inGuid, string inTargetId)
        {
            // The payload holds only the guid. The event on the other side carries just the sender
            // and the guid, with no requester id.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSUnderRequestingControlContentWindow, new VRMeetingMultiplayerPDSUnderRequestingControlContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid), inTargetId);
        }
        #endregion

        #region 3D model
        /// <summary>
        /// 3D models are keyed by a long model id instead of a guid. The request goes to the owner,
        /// like the content window request.
        /// </summary>
        public void Send3DModelRequestControlContentWindowMessage(long inModelId, string inOwnerId, string inRequesterId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelRequestControl, new VRMeetingMultiplayer3DModelRequestControlMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inModelId, inRequesterId), inOwnerId);
        }

        public void Send3DModelUnrequestControlMessage(long inModelId, string inOwnerId, string inRequesterId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelUnRequestControl, new VRMeetingMultiplayer3DModelUnRequestControlMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inModelId, inRequesterId), inOwnerId);
        }

        /// <summary>
        /// As with the content window, the accept goes to the requester and carries the model id
        /// and requester id.
        /// </summary>
        public void Send3DModelAcceptRequestControlMessage(long inModelId, string inOwnerId, string inRequesterId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelAcceptRequestControl, new VRMeetingMultiplayer3dModelAcceptRequestControlMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inModelId, inRequesterId), inRequesterId);
        }
        #endregion

        /// <summary>
        /// Handles only the content window and 3D model control ids. Other ids leave handled
        /// untouched for the other dispatchers. Every event gets the sender id apart from the
        /// requester id, and the requester id is read from the payload.
        /// </summary>
        partial void DispatchRequestControlMessage(MessageInfo message, ref bool handled)
        {
            // The raw id is cast to the enum. An id that matches no case falls out of the switch,
            // and no event is raised.
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSRequestControlContentWindow:
                    {
                        VRMeetingMultiplayerPDSRequestControlContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerPDSRequestControlContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerRequestControlContentWindowEvent(m.senderPlayerId, m.guid, m.requesterId));
                        // A payload that fails to deserialize raises no event and leaves the
                        // message marked unhandled. The same holds for every case below.
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSUnRequestControlContentWindow:
                    {
                        VRMeetingMultiplayerPDSUnRequestControlContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerPDSUnRequestControlContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerUnRequestControlContentWindowEvent(m.senderPlayerId, m.guid, m.requesterId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSCancelRequestControlContentWindow:
                    {
                        VRMeetingMultiplayerPDSCancelRequestControlContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerPDSCancelRequestControlContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerCancelRequestControlContentWindowEvent(m.senderPlayerId, m.guid, m.requesterId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSAcceptRequestControlContentWindow:
                    {
                        VRMeetingMultiplayerPDSAcceptRequestControlContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerPDSAcceptRequestControlContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerAcceptRequestControlContentWindowEvent(m.senderPlayerId, m.guid, m.requesterId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSRejectRequestControlContentWindow:
                    {
                        VRMeetingMultiplayerPDSRejectRequestControlContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerPDSRejectRequestControlContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerRejectRequestControlContentWindowEvent(m.senderPlayerId, m.guid, m.requesterId, m.reason));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSUnderRequestingControlContentWindow:
                    {
                        VRMeetingMultiplayerPDSUnderRequestingControlContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerPDSUnderRequestingControlContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerUnderRequestingControlContentWindowEvent(m.senderPlayerId, m.guid));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelRequestControl:
                    {
                        VRMeetingMultiplayer3DModelRequestControlMessage m = SerializationHelper<VRMeetingMultiplayer3DModelRequestControlMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerRequestControl3DModelEvent(m.senderPlayerId, m.modelId, m.requesterId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelUnRequestControl:
                    {
                        VRMeetingMultiplayer3DModelUnRequestControlMessage m = SerializationHelper<VRMeetingMultiplayer3DModelUnRequestControlMessage>.DeserializeFromBytes(message.data);
                        // This message stores the requester as unRequesterId, unlike the other
                        // request messages that use requesterId.
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerUnRequestControl3DModelEvent(m.senderPlayerId, m.modelId, m.unRequesterId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelRejectRequestControl:
                    {
                        VRMeetingMultiplayer3DModelRejectRequestControlMessage m = SerializationHelper<VRMeetingMultiplayer3DModelRejectRequestControlMessage>.DeserializeFromBytes(message.data);
                        // The 3D model reject carries the same reason field as the content window
                        // reject, keyed by modelId.
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerRejectRequestControl3DModelEvent(m.senderPlayerId, m.modelId, m.requesterId, m.reason));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageUnderRequestingControl3DModel:
                    {
                        VRMeetingMultiplayerUnderRequestingControl3DModelMessage m = SerializationHelper<VRMeetingMultiplayerUnderRequestingControl3DModelMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerUnderRequestingControl3DModelEvent(m.senderPlayerId, m.modelId));
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
