using System;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.Draw3D;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Session;

namespace VRMeeting.Multiplayer
{
    // 3D drawing: the lines are kept by the meeting backend; each change is saved there first and then
    // sent to the other players. The line being drawn and the pen state are only sent.
    public partial class VRMeetingMultiplayerManager
    {
        /// <summary>
        /// Color is split into four floats in the message, and the receiver rebuilds it from the
        /// same four.
        /// </summary>
        public void SendDraw3DPenMessage(bool inIsPenOpened, Color inPenColor, bool inIsEraserOpened, Hand inActivedHand, string inTargetUserId = "")
        {
            VRMeetingMultiplayerDraw3DPenMessage message = new VRMeetingMultiplayerDraw3DPenMessage(GetLocalPlayerId(), GetSendMessageSerialNum());
            message.isPenOpened = inIsPenOpened;
            message.isEraserOpened = inIsEraserOpened;
            message.penColorR = inPenColor.r;
            message.penColorG = inPenColor.g;
            message.penColorB = inPenColor.b;
            message.penColorA = inPenColor.a;
            // The hand goes as its enum number and the receiver gets the int back, so both sides
            // need the same Hand order.
            message.activedHand = (int)inActivedHand;
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDraw3DPen, message, inTargetUserId);
        }

        /// <summary>
        /// inIsClear: clear all the lines of the room. inIsDrawingLineData: inData is the part of the line drawn so far,
        /// only sent to the others. Else inData is a whole line, saved with inLineId and then sent.
        /// Errors are given to inErrorCb as "Set:" + data or "Clear:" + error.
        /// </summary>
        public void SendDraw3DMessage(string inData, CallbackDefs.StringDelegate inErrorCb = null, bool inIsClear = false, bool inIsDrawingLineData = true, string inLineId = "")
        {
            // Clear wins over the other flags: when inIsClear is true, inData, inIsDrawingLineData
            // and inLineId are ignored.
            if (inIsClear)
            {
                ClearDraw3DData(inErrorCb);
                return;
            }

            // This is the default path, because inIsDrawingLineData defaults to true. A whole line
            // must pass false to be saved. Previews are never saved and go out with utcTime 0.
            if (inIsDrawingLineData)
            {
                SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDraw3DLineData, new VRMeetingMultiplayerDraw3DSetDataMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inData, 0));
                return;
            }

            // Without room data the line is neither saved nor sent; the error text hands the line
            // data back as "Set:" + inData.
            FileRoomData roomData = GetCurrentFileRoomData("SendDraw3DMessage");
            if (null == roomData)
            {
                if (null != inErrorCb) inErrorCb("Set:" + inData);
                return;
            }

            UpdateContentRoomDataWithLineId requestData = new UpdateContentRoomDataWithLineId();
            requestData.roomId = roomData.roomId;
            requestData.token = roomData.token;
            requestData.data = inData;
            requestData.lineId = inLineId;
            // The broadcast waits for the backend, so other players only see lines the backend
            // accepted, stamped with its utcTime.
            new VrMeetingWebServiceHelper().SetContentRoomDraw3DDataRequest(requestData,
                (RequestRoomDataEvent inResult) =>
                {
                    if (null == inResult || !inResult.success)
                    {
                        Debug.LogError("[VRMeetingMultiplayerManager][SendDraw3DMessage] Set failed, line: " + inLineId);
                        if (null != inErrorCb) inErrorCb("Set:" + inData);
                        return;
                    }
                    // The local event fires before the broadcast and carries the full backend
                    // result.
                    EventBus.TriggerEvent(new MySetCompletedEvent(inResult));
                    SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDraw3DSetData, new VRMeetingMultiplayerDraw3DSetDataMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inData, inResult.utcTime));
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][SendDraw3DMessage] Err : " + inErr);
                    // A transport error and a rejected save give the caller the same "Set:" + data
                    // text; inErr is only logged.
                    if (null != inErrorCb) inErrorCb("Set:" + inData);
                });
        }

        private void ClearDraw3DData(CallbackDefs.StringDelegate inErrorCb)
        {
            FileRoomData roomData = GetCurrentFileRoomData("ClearDraw3DData");
            if (null == roomData)
            {
                if (null != inErrorCb) inErrorCb("Clear:no room data");
                return;
            }

            UpdateContentRoomData requestData = new UpdateContentRoomData();
            requestData.roomId = roomData.roomId;
            requestData.token = roomData.token;
            requestData.data = "";
            new VrMeetingWebServiceHelper().ClearContentRoomDraw3DDataRequest(requestData,
                (RequestRoomDataEvent inResult) =>
                {
                    if (null == inResult || !inResult.success)
                    {
                        // A null result gives just "Clear:", with nothing after it.
                        if (null != inErrorCb) inErrorCb("Clear:" + (null == inResult ? "" : inResult.error));
                        return;
                    }
                    // As with a save, the local event and the broadcast happen only after the
                    // backend confirms.
                    EventBus.TriggerEvent(new MyClearCompletedEvent());
                    SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDraw3DClearData, new VRMeetingMultiplayerDraw3DClearDataMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][ClearDraw3DData] Err : " + inErr);
                    if (null != inErrorCb) inErrorCb("Clear:" + inErr);
                });
        }

        public void SendDraw3DDeleteMessage(string inLineId, CallbackDefs.StringDelegate inErrorCb)
        {
            FileRoomData roomData = GetCurrentFileRoomData("SendDraw3DDeleteMessage");
            if (null == roomData)
            {
                if (null != inErrorCb) inErrorCb("Delete:no room data");
                return;
            }

            UpdateContentRoomData requestData = new UpdateContentRoomData();
            requestData.roomId = roomData.roomId;
            requestData.token = roomData.token;
            // The line id goes in the data field, because UpdateContentRoomData has no lineId
            // field.
            requestData.data = inLineId;
            new VrMeetingWebServiceHelper().DeleteContentRoomDraw3DDataRequest(requestData,
                (RequestRoomDataEvent inResult) =>
                {
                    if (null == inResult || !inResult.success)
                    {
                        if (null != inErrorCb) inErrorCb("Delete:" + (null == inResult ? "" : inResult.error));
                        return;
                    }
                    EventBus.TriggerEvent(new MyDeleteCompletedEvent(inLineId));
                    SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDraw3DDeleteData, new VRMeetingMultiplayerDraw3DDeleteDataMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inLineId));
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][SendDraw3DDeleteMessage] Err : " + inErr);
                    if (null != inErrorCb) inErrorCb("Delete:" + inErr);
                });
        }

        /// <summary> Reads all the lines of the room and sends GetDraw3DStateResultEvent. </summary>
        public void GetDraw3DState()
        {
            FileRoomData roomData = GetCurrentFileRoomData("GetDraw3DState");
            if (null == roomData)
            {
                return;
            }

            // Loads all lines at once; a null result is dropped without any event.
            new VrMeetingWebServiceHelper().GetContentRoomDraw3DDataRequest(NewRetrieveContentRoomData(roomData),
                (RequestRoomDataEvent inResult) =>
                {
                    if (null != inResult)
                    {
                        EventBus.TriggerEvent(new GetDraw3DStateResultEvent(inResult));
                    }
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][GetDraw3DState] Err : " + inErr);
                    // Only transport errors raise Draw3DErrorEvent; a result with success false
                    // still goes out as GetDraw3DStateResultEvent.
                    EventBus.TriggerEvent(new Draw3DErrorEvent(inErr));
                });
        }

        /// <summary>
        /// Asks the other players to reload; the message carries only the sender and serial number.
        /// </summary>
        public void SendRequestToReloadDraw3DMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestReloadDraw3D, new VRMeetingMultiplayerRequestReloadDraw3DMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        /// <summary>
        /// Each case fires its event only when the bytes deserialize, and handled records whether
        /// they did.
        /// </summary>
        partial void DispatchDraw3DMessage(MessageInfo message, ref bool handled)
        {
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDraw3DPen:
                    {
                        VRMeetingMultiplayerDraw3DPenMessage m = SerializationHelper<VRMeetingMultiplayerDraw3DPenMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new OtherDrawingPenEvent(m.senderPlayerId, m.isPenOpened, new Color(m.penColorR, m.penColorG, m.penColorB, m.penColorA), m.isEraserOpened, m.activedHand));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDraw3DLineData:
                    {
                        VRMeetingMultiplayerDraw3DSetDataMessage m = SerializationHelper<VRMeetingMultiplayerDraw3DSetDataMessage>.DeserializeFromBytes(message.data);
                        // Stroke previews pass only the data on; the sender and utcTime are
                        // dropped.
                        if (m != null) EventBus.TriggerEvent(new DrawingLineDataEvent(m.inData));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDraw3DSetData:
                    {
                        VRMeetingMultiplayerDraw3DSetDataMessage m = SerializationHelper<VRMeetingMultiplayerDraw3DSetDataMessage>.DeserializeFromBytes(message.data);
                        // A saved line is wrapped as a successful RequestRoomDataEvent with the
                        // sender's backend utcTime and an empty error, so it reaches listeners in
                        // the same shape as a backend result.
                        if (m != null) EventBus.TriggerEvent(new GetDraw3DDataEvent(new RequestRoomDataEvent(true, m.inData, "", m.utcTime, 0)));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDraw3DDeleteData:
                    {
                        VRMeetingMultiplayerDraw3DDeleteDataMessage m = SerializationHelper<VRMeetingMultiplayerDraw3DDeleteDataMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new DeleteDraw3DDataEvent(m.lineId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDraw3DClearData:
                    {
                        VRMeetingMultiplayerDraw3DClearDataMessage m = SerializationHelper<VRMeetingMultiplayerDraw3DClearDataMessage>.DeserializeFromBytes(message.data);
                        // Clear carries nothing but its id, yet it is still deserialized, so bad
                        // bytes are reported as not handled.
                        if (m != null) EventBus.TriggerEvent(new ClearDraw3DDataEvent());
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestReloadDraw3D:
                    {
                        VRMeetingMultiplayerRequestReloadDraw3DMessage m = SerializationHelper<VRMeetingMultiplayerRequestReloadDraw3DMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new RequestReloadDraw3DEvent());
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
