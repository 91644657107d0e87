using System;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Data;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Session;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// The shared 3D models of the room: read from the meeting backend (each one played with VRMeetingMultiplayerPlay3DModelEvent),
    /// their transform, lock, rotation and owners written back, and the publish/close messages to the other players.
    /// The last read state of each model is kept, the writes start from it.
    /// </summary>
    public partial class VRMeetingMultiplayerManager
    {
        // Model update sent to the backend: the room data plus the model id and its co-owners.
        [Serializable]
        private class UpdateContentRoomModelData : UpdateContentRoomData
        {
            public long id;
            public string coOwnerIds;
        }

        /// <summary>
        /// This holds the last known state of each model, by id. Writes start from a copy and
        /// replace the entry only once the backend accepts. A failed write therefore leaves the
        /// previous state in place.
        /// </summary>
        private readonly Dictionary<long, VRMeeting3DModelState> modelStates = new Dictionary<long, VRMeeting3DModelState>();

        /// <summary>
        /// Reads the models of the room. inCb gets the raw answer; without it every model is played.
        /// Sends Get3DModelDataStartEvent and Get3DModelDataEndEvent around the request.
        /// </summary>
        public void GetCurrent3DModelState(string inCaller, CallbackDefs.StringDelegate inCb = null)
        {
            // Without room data the method returns before Get3DModelDataStartEvent, so neither the
            // start nor the end event is raised.
            FileRoomData roomData = GetCurrentFileRoomData("GetCurrent3DModelState" + inCaller);
            if (null == roomData)
            {
                return;
            }

            EventBus.TriggerEvent(new Get3DModelDataStartEvent());
            new VrMeetingWebServiceHelper().GetContentRoomMultipleModelDataRequest(NewRetrieveContentRoomData(roomData),
                (string inStr) =>
                {
                    ModelsInRoom models = new ModelsInRoom(inStr);
                    // The states are kept before the callback runs, so inCb already sees them.
                    KeepModelStates(models);
                    if (null != inCb)
                    {
                        inCb(inStr);
                    }
                    else if (null != models.urdList)
                    {
                        // urdList and modelStateList are read by the same index. A null state is
                        // skipped inside TriggerPlay3DModelEvent.
                        for (int i = 0; i < models.urdList.Count; ++i)
                        {
                            ModelRootData urd = models.urdList[i];
                            TriggerPlay3DModelEvent(models.modelStateList[i], urd.id, urd.coOwnerIds, urd.isPublishedByRoomCreator, urd.displayGroup);
                        }
                    }
                    // The end event follows the start event on both success and error.
                    EventBus.TriggerEvent(new Get3DModelDataEndEvent());
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][GetCurrent3DModelState]" + inCaller + " Err : " + inErr);
                    EventBus.TriggerEvent(new Get3DModelDataEndEvent());
                });
        }

        private void KeepModelStates(ModelsInRoom inModels)
        {
            // If either list is missing, the previous states stay as they were. Otherwise all of
            // them are replaced.
            if (null == inModels.urdList || null == inModels.modelStateList)
            {
                return;
            }
            modelStates.Clear();
            // Only pairs present in both lists are kept, and null entries are skipped.
            for (int i = 0; i < inModels.urdList.Count && i < inModels.modelStateList.Count; ++i)
            {
                if (null != inModels.urdList[i])
                {
                    modelStates[inModels.urdList[i].id] = inModels.modelStateList[i];
                }
            }
        }

        public void TriggerPlay3DModelEvent(VRMeeting3DModelState inState, long inId, string inCoOwnerIds, bool inIsPublishedByRoomCreator, string inDisplayGroup)
        {
            if (null == inState)
            {
                return;
            }
            // The state is recorded so later writes for this id start from it.
            modelStates[inId] = inState;

            // Without blob info, areaKeys and urls stay null and cdnUrl stays empty.
            string[] areaKeys = null;
            string[] urls = null;
            string cdnUrl = string.Empty;
            if (null != inState.AssetBundleBlobInfo)
            {
                if (null != inState.AssetBundleBlobInfo.blobServiceURL)
                {
                    // areaKeys and urls keep the indices of blobServiceURL. A null entry leaves
                    // null at its index, so the two arrays stay aligned.
                    int count = inState.AssetBundleBlobInfo.blobServiceURL.Length;
                    areaKeys = new string[count];
                    urls = new string[count];
                    for (int i = 0; i < count; ++i)
                    {
                        if (null == inState.AssetBundleBlobInfo.blobServiceURL[i]) continue;
                        areaKeys[i] = inState.AssetBundleBlobInfo.blobServiceURL[i].location;
                        urls[i] = inState.AssetBundleBlobInfo.blobServiceURL[i].url;
                    }
                }
                cdnUrl = inState.AssetBundleBlobInfo.cdnServiceURL;
            }

            EventBus.TriggerEvent(new VRMeetingMultiplayerPlay3DModelEvent(inState.OwnerId, inState.FileName, inState.AssetBundleFileFolder,
                inState.ObjectIdInBundle, inState.IsOriginalModel, inState.AssetBundleBlobInfo, inState.IsTransformChanged,
                inState.Position, inState.Rotation, inState.Scale, areaKeys, urls, cdnUrl, inCoOwnerIds,
                inIsPublishedByRoomCreator, inState.IsLocked, inState.IsAutoRotating, inState.CreateTimeStamp, inState.OwnerName,
                inState.LastWriteTimeStamp, inId, inState.S3Key, inState.FileSize, inDisplayGroup));
        }

        /// <summary> Tells the players (targets) that a new model was published. </summary>
        public void SendPlay3DModelMessage(NetworkTargets inTargets)
        {
            VRMeetingMultiplayerPlayNew3DModelMessage message = new VRMeetingMultiplayerPlayNew3DModelMessage(GetLocalPlayerId(), GetSendMessageSerialNum());
            // The sender does not get its own message, so for ALL the local event is raised here.
            // The message itself is sent whatever inTargets is.
            if (inTargets == NetworkTargets.ALL)
            {
                EventBus.TriggerEvent(new VRMeetingMultiplayerPlayNew3DModelEvent(message.senderPlayerId));
            }
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePlay3DModel, message);
        }

        public void Update3DModelTransform(long inId, Vector3 inPosition, Quaternion inRotation, Vector3 inScale, string inCoOwnerIds,
            long inLastWriteTimeStamp, bool inIsLocked, bool inIsAutoRotating, long inCreateTimeStamp, string inOwnerName, long inFileSize,
            CallbackDefs.StringDelegate inCb = null, CallbackDefs.StringDelegate inErrCb = null)
        {
            Update3DModelState(inId, null, inPosition, inRotation, inScale, inCoOwnerIds, inLastWriteTimeStamp, inIsLocked, inIsAutoRotating, inOwnerName, inCb, inErrCb);
        }

        /// <summary> Writes the control owner and the co-owners of the model with its current transform. </summary>
        public void UpdateCoOwnerDataToServer(long inId, string inOwnerId, string inCoOwnerIds, Vector3 inPosition, Quaternion inRotation, Vector3 inScale,
            long inLastWriteTimeStamp, bool inIsLocked, bool inIsAutoRotating, long inCreateTimeStamp, string inOwnerName, long inFileSize,
            CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Update3DModelState(inId, inOwnerId, inPosition, inRotation, inScale, inCoOwnerIds, inLastWriteTimeStamp, inIsLocked, inIsAutoRotating, inOwnerName, inCb, inErrCb);
        }

        private void Update3DModelState(long inId, string inOwnerId, Vector3 inPosition, Quaternion inRotation, Vector3 inScale, string inCoOwnerIds,
            long inLastWriteTimeStamp, bool inIsLocked, bool inIsAutoRotating, string inOwnerName,
            CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            FileRoomData roomData = GetCurrentFileRoomData("Update3DModelState");
            VRMeeting3DModelState knownState;
            // An unknown id fails through inErrCb, and no request is sent.
            if (null == roomData || !modelStates.TryGetValue(inId, out knownState) || null == knownState)
            {
                Debug.LogError("[VRMeetingMultiplayerManager][Update3DModelState] Unknown model or no room, id : " + inId);
                if (null != inErrCb) inErrCb("unknown model " + inId);
                return;
            }

            VRMeeting3DModelState newState = new VRMeeting3DModelState();
            // This is a copy made through JSON, so the kept state stays unchanged until the
            // backend answers.
            newState.FromJson(knownState.ToJsonString());
            newState.IsTransformChanged = true;
            // A null or empty owner id keeps the current owner. Transform writes pass null for it.
            if (!string.IsNullOrEmpty(inOwnerId))
            {
                newState.OwnerId = inOwnerId;
            }
            newState.Position = inPosition;
            newState.Rotation = inRotation;
            newState.Scale = inScale;
            newState.LastWriteTimeStamp = inLastWriteTimeStamp;
            newState.IsLocked = inIsLocked;
            newState.IsAutoRotating = inIsAutoRotating;
            newState.OwnerName = inOwnerName;

            UpdateContentRoomModelData requestData = NewUpdateContentRoomModelData(roomData, inId, inCoOwnerIds, newState);
            new VrMeetingWebServiceHelper().UpdateContentRoomMultipleModelDataRequest(requestData,
                (string inStr) =>
                {
                    modelStates[inId] = newState;
                    if (null != inCb) inCb(inStr);
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][Update3DModelState] id : " + inId + ", Err : " + inErr);
                    if (null != inErrCb) inErrCb(inErr);
                });
        }

        /// <summary> Makes the local user the owner of the model (the room creator taking back the models published for the room). </summary>
        public void Update3DModelOwnerId(long inId, string inCoOwnerIds, long inLastWriteTimeStamp, bool inIsLocked, bool inIsAutoRotating, long inCreateTimeStamp, string inOwnerName)
        {
            FileRoomData roomData = GetCurrentFileRoomData("Update3DModelOwnerId");
            if (null == roomData)
            {
                return;
            }

            // Unlike Update3DModelState, an unknown id is still written here, starting from a
            // blank state.
            VRMeeting3DModelState newState = new VRMeeting3DModelState();
            VRMeeting3DModelState knownState;
            if (modelStates.TryGetValue(inId, out knownState) && null != knownState)
            {
                newState.FromJson(knownState.ToJsonString());
            }
            newState.OwnerId = GetLocalPlayerId();
            newState.OwnerName = inOwnerName;
            newState.LastWriteTimeStamp = inLastWriteTimeStamp;
            newState.IsLocked = inIsLocked;
            newState.IsAutoRotating = inIsAutoRotating;

            new VrMeetingWebServiceHelper().UpdateContentRoomMultipleModelOwnerRequest(NewUpdateContentRoomModelData(roomData, inId, inCoOwnerIds, newState),
                (string inStr) =>
                {
                    modelStates[inId] = newState;
                    Debug.Log("[VRMeetingMultiplayerManager][Update3DModelOwnerId] Done, id : " + inId);
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][Update3DModelOwnerId] id : " + inId + ", Err : " + inErr);
                });
        }

        /// <summary> Removes a model whose owner is gone, for everyone. </summary>
        public void ForceRemove3DModel(long inId)
        {
            FileRoomData roomData = GetCurrentFileRoomData("ForceRemove3DModel");
            if (null == roomData)
            {
                return;
            }

            UpdateOrRemoveContentRoomModelInput requestData = new UpdateOrRemoveContentRoomModelInput();
            requestData.roomId = roomData.roomId;
            requestData.token = roomData.token;
            requestData.id = inId;
            new VrMeetingWebServiceHelper().ForceRemoveContentRoomMultipleModelDataRequest(requestData,
                (string inStr) =>
                {
                    // The local state and event are handled first, because the sender does not get
                    // its own message. clearAll false means only this id is removed.
                    modelStates.Remove(inId);
                    VRMeetingMultiplayerClose3DModelMessage message = new VRMeetingMultiplayerClose3DModelMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), false, inId);
                    EventBus.TriggerEvent(new VRMeetingMultiplayerClose3DModelEvent(message.senderPlayerId, false, inId));
                    SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClose3DModel, message);
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][ForceRemove3DModel] id : " + inId + ", Err : " + inErr);
                });
        }

        private static UpdateContentRoomModelData NewUpdateContentRoomModelData(FileRoomData inRoomData, long inId, string inCoOwnerIds, VRMeeting3DModelState inState)
        {
            UpdateContentRoomModelData requestData = new UpdateContentRoomModelData();
            requestData.roomId = inRoomData.roomId;
            requestData.token = inRoomData.token;
            requestData.id = inId;
            requestData.coOwnerIds = inCoOwnerIds;
            // The whole state is sent as JSON, not only the changed fields.
            requestData.data = inState.ToJsonString();
            return requestData;
        }

        partial void DispatchModel3DMessage(MessageInfo message, ref bool handled)
        {
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePlay3DModel:
                    {
                        VRMeetingMultiplayerPlayNew3DModelMessage m = SerializationHelper<VRMeetingMultiplayerPlayNew3DModelMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerPlayNew3DModelEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClose3DModel:
                    {
                        VRMeetingMultiplayerClose3DModelMessage m = SerializationHelper<VRMeetingMultiplayerClose3DModelMessage>.DeserializeFromBytes(message.data);
                        if (m != null)
                        {
                            // clearAll drops every kept state; otherwise only the given id is
                            // dropped.
                            if (m.clearAll) modelStates.Clear(); else modelStates.Remove(m.id);
                            EventBus.TriggerEvent(new VRMeetingMultiplayerClose3DModelEvent(m.senderPlayerId, m.clearAll, m.id));
                        }
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
