using UnityEngine;
using CommonComponent;
using VRMeeting.Events.Whiteboard;

namespace VRMeeting.Multiplayer
{
    // Whiteboard sync: pen state, lines being drawn and finished, erased lines, clearing a board and the
    // line ids given by the server. Deleting a line and clearing a board also run on the local device
    // (the Local* methods do only that, when there is no connection).
    public partial class VRMeetingMultiplayerManager
    {
        /// <summary>
        /// The hand is sent as an int and the color as four float channels. The receiver rebuilds
        /// the Color from the same four values.
        /// </summary>
        public void SendWhiteboardPenMessage(bool inIsPenOpened, Color inPenColor, bool inIsEraserOpened, Hand inActivedHand)
        {
            VRMeetingMultiplayerDraw3DPenMessage message = new VRMeetingMultiplayerDraw3DPenMessage(GetLocalPlayerId(), GetSendMessageSerialNum());
            message.isPenOpened = inIsPenOpened;
            message.isEraserOpened = inIsEraserOpened;
            message.penColorR = inPenColor.r;
            message.penColorG = inPenColor.g;
            message.penColorB = inPenColor.b;
            message.penColorA = inPenColor.a;
            message.activedHand = (int)inActivedHand;
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardPen, message);
        }

        // The part of the line drawn so far.
        public void SendWhiteboarSyncLineDataMessage(string inLineData)
        {
            // Partial and finished lines share one message id and are told apart only by the last
            // flag: true here, false in SendWhiteboardAddLineMessage.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardLineData, new VRMeetingMultiplayerWhiteboardLineDataMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inLineData, true));
        }

        // The whole line, once it is finished.
        public void SendWhiteboardAddLineMessage(string inLineData)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardLineData, new VRMeetingMultiplayerWhiteboardLineDataMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inLineData, false));
        }

        public void SendWhiteboardDeleteLineMessage(long inBoardId, string inLineId)
        {
            // The local event fires before the send, so this device's board changes within the
            // same call instead of waiting on the network.
            LocalSendWhiteboardDeleteLineMessage(inBoardId, inLineId);
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardDeleteLine, new VRMeetingMultiplayerWhiteboardDeleteLineMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inBoardId, inLineId));
        }

        public void LocalSendWhiteboardDeleteLineMessage(long inBoardId, string inLineId)
        {
            EventBus.TriggerEvent(new WhiteboardSyncDeleteLineEvent(inBoardId, inLineId));
        }

        /// <summary>
        /// Same order as deleting: local event first, then the broadcast with the same board id and
        /// flags.
        /// </summary>
        public void SendWhiteboardClearCanvasRequestMessage(long inBoardId, bool inIsStart, bool inIsSucc)
        {
            LocalSendWhiteboardClearCanvasRequestMessage(inBoardId, inIsStart, inIsSucc);
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardClearCanvas, new VRMeetingMultiplayerWhiteboardClearCanvasMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inBoardId, inIsStart, inIsSucc));
        }

        public void LocalSendWhiteboardClearCanvasRequestMessage(long inBoardId, bool inIsStart, bool inIsSucc)
        {
            EventBus.TriggerEvent(new WhiteboardSyncClearCanvasEvent(inBoardId, inIsStart, inIsSucc));
        }

        /// <summary>
        /// Ids go as two parallel arrays. The receiver checks only that neither is null, so both
        /// must have the same length and index i in each must refer to the same line.
        /// </summary>
        public void SendWhiteboardAssignLineIdMessage(long[] inAssignedIds, string[] inLineIds)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardAssignLineId, new VRMeetingMultiplayerWhiteboardAssignLineIdMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAssignedIds, inLineIds));
        }

        /// <summary>
        /// As in the other dispatchers, handled is true only when the payload deserializes, and ids
        /// not listed here leave it untouched.
        /// </summary>
        partial void DispatchWhiteboardMessage(MessageInfo message, ref bool handled)
        {
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardPen:
                    {
                        VRMeetingMultiplayerDraw3DPenMessage m = SerializationHelper<VRMeetingMultiplayerDraw3DPenMessage>.DeserializeFromBytes(message.data);
                        // The Color is rebuilt from the four channels. activedHand stays an int
                        // here and is not cast back to Hand.
                        if (m != null) EventBus.TriggerEvent(new OtherWhiteboardPenEvent(m.senderPlayerId, m.isPenOpened, new Color(m.penColorR, m.penColorG, m.penColorB, m.penColorA), m.isEraserOpened, m.activedHand));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardLineData:
                    {
                        VRMeetingMultiplayerWhiteboardLineDataMessage m = SerializationHelper<VRMeetingMultiplayerWhiteboardLineDataMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new WhiteboardSyncLineDataEvent(m.lineData, m.isSyncData));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardDeleteLine:
                    {
                        VRMeetingMultiplayerWhiteboardDeleteLineMessage m = SerializationHelper<VRMeetingMultiplayerWhiteboardDeleteLineMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new WhiteboardSyncDeleteLineEvent(m.boardId, m.lineId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardClearCanvas:
                    {
                        VRMeetingMultiplayerWhiteboardClearCanvasMessage m = SerializationHelper<VRMeetingMultiplayerWhiteboardClearCanvasMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new WhiteboardSyncClearCanvasEvent(m.boardId, m.isStart, m.isSucc));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWhiteboardAssignLineId:
                    {
                        VRMeetingMultiplayerWhiteboardAssignLineIdMessage m = SerializationHelper<VRMeetingMultiplayerWhiteboardAssignLineIdMessage>.DeserializeFromBytes(message.data);
                        // A message with a null array raises no event but is still counted as
                        // handled.
                        if (m != null && m.assignedIds != null && m.lineIds != null) EventBus.TriggerEvent(new WhiteboardAssignLineIdEvent(m.assignedIds, m.lineIds));
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
