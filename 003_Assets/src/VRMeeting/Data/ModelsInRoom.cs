/*
 * Parses a room-data response string into stored 3D model records and a matching list of model
 * states. The JSON is read as a RequestRoomDataEvent, and its data string is parsed again to reach
 * the models array. Each entry becomes a ModelRootData, and each record's data string goes to
 * VRMeeting3DModelState.FromJson, so both lists keep the same order.
 */
using System.Collections.Generic;
using UnityEngine;
using VRAvatar;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using VRMeeting.UI.Content3DModel;
namespace VRMeeting.Data
{
    public class ModelsInRoom
    {
        public List<ModelRootData> urdList;
        public List<VRMeeting3DModelState> modelStateList;

        public ModelsInRoom(string inStr)
        {
            RequestRoomDataEvent requestRoomDataEvent = JsonUtility.FromJson<RequestRoomDataEvent>(inStr);

            JSONObject j = new JSONObject(requestRoomDataEvent.data);

            JSONObject j1 = j.GetField("models");

            // On a failed response the constructor returns early and both lists stay null, so
            // callers have to check them before use.
            if (requestRoomDataEvent.success == false)
            {
                Debug.LogError("[ModelsInRoom] RequestRoomDataEvent.success" + requestRoomDataEvent.success);
                return;
            }


            urdList = new List<ModelRootData>();

            foreach (JSONObject jo in j1.list)
            {
                ModelRootData urd = JsonUtility.FromJson<ModelRootData>(jo.ToString());
                urdList.Add(urd);
            }

            modelStateList = new List<VRMeeting3DModelState>();

            foreach (ModelRootData urd in this.urdList)
            {

                VRMeeting3DModelState vrMeeting3DModelState = new VRMeeting3DModelState();
                vrMeeting3DModelState.FromJson(urd.data);
                modelStateList.Add(vrMeeting3DModelState);

            }
        }

    }
}
