/*
 * Drives the room-model web endpoints from on-screen buttons. Start builds two model states for
 * the current user. The Add buttons post their JSON, and the add callbacks store the id returned
 * in the reply into model_duck_Id or model_bluefocus_Id. The Remove and Update buttons later send
 * those ids back. Get lists the room's models and force-removes any entry that has an id but no
 * data. Every request carries the room id and token of the session's current file room, and
 * failures only log.
 */
using UnityEngine;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using CommonComponent;
using VRMeeting.Session;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A script to test the RESTful API for persistent 3D model
    /// This is only for development testing only.
    /// </summary>
    public class TestNew3DModelWebAPI : MonoBehaviour
    {
        
        /// <summary>
        /// These stay 0 until the matching add reply carries data. Remove and Update send whatever
        /// value they hold.
        /// </summary>
        private long model_duck_Id;
        private long model_bluefocus_Id;
        /// <summary>
        /// Built in Start and serialized with ToJsonString as the request payload.
        /// </summary>
        private VRMeeting3DModelState modelState_duck;
        private VRMeeting3DModelState modelState_bluefocus;
        
        
        /// <summary>
        /// Set in the Inspector for the "Force Remove models" button; 0 makes that button do
        /// nothing.
        /// </summary>
        [SerializeField] private long idToRemove;
        
        void Start()
        {
            // Reads the current user's profile id, so user data must be loaded before Start runs
            // or this throws.
            modelState_duck = new VRMeeting3DModelState(
                                                         VRMeetingDataManager.instance.UsersData.Me.Profile.Id, "duck.zip", string.Empty,
                "duck.zip", true, null, new Vector3(1f, 2f, 3f),
                                                         long.MaxValue, false, false, 135, "New3DModelWebAPITester_duck", "", 0);
            modelState_bluefocus = new VRMeeting3DModelState(
                VRMeetingDataManager.instance.UsersData.Me.Profile.Id, "bluefocus_windows.ab", string.Empty,
                "bluefocus.zip", false, null, new Vector3(0f, 1f, 0f),
                long.MaxValue, false, false,0, "New3DModelWebAPITester_bluefocus", "", 0);
        }

        void Update()
        {
            
        }

        /// <summary>
        /// Shared success handler for remove, update and force-remove; it only logs the raw reply.
        /// </summary>
        void OnSuccess(string inData)
        {
            Debug.Log("[OnSuccess] inData=" + inData);

        }
        void OnError(string inData)
        {
            Debug.Log("[OnError] inData=" + inData);
        }
        void OnGetModelsSuccess(string inData)
        {
            Debug.Log("[OnGetModelsSuccess] inData=" + inData);
            // The reply is unwrapped in two steps. The outer JSON becomes a RequestRoomDataEvent,
            // whose data string is parsed again to reach the "models" list.
            RequestRoomDataEvent requestRoomResult = JsonUtility.FromJson<RequestRoomDataEvent>(inData);
            JSONObject j = new JSONObject(requestRoomResult.data);
            foreach (var item in j.GetField("models").list)
            {
                UpdateOrRemoveContentRoomModelInput data = JsonUtility.FromJson<UpdateOrRemoveContentRoomModelInput>(item.ToString());
                // Entries with id 0 are skipped. Any other entry whose data is null or empty gets
                // its own force-remove request.
                if (data.id !=0 && string.IsNullOrEmpty(data.data))
                {
                    Debug.Log("Force Remove null data, id=" + data.id);
                    ForceRemoveModel(data.id);
                }
            }
            
        }
        void OnAddModelDuckSuccess(string inData)
        {
            Debug.Log("[OnAddModelDuckSuccess] inData=" + inData);
            RequestRoomDataEvent requestRoomResult = JsonUtility.FromJson<RequestRoomDataEvent>(inData);
            JSONObject j = new JSONObject(requestRoomResult.data);
            // Only the first entry of "models" is read. The id is stored only when that entry has
            // data, so a reply without data leaves the previous id in place.
            UpdateOrRemoveContentRoomModelInput item = JsonUtility.FromJson<UpdateOrRemoveContentRoomModelInput>(j.GetField("models").list[0].ToString());
            if (!string.IsNullOrEmpty(item.data))
            {
                new VRMeeting3DModelState().FromJson(item.data);
                model_duck_Id = item.id;
                Debug.Log("model_duck_Id=" + model_duck_Id);
                
            }
        }
        void OnAddModelBlueFocusSuccess(string inData)
        {
            Debug.Log("[OnAddModelBlueFocusSuccess] inData=" + inData);
            RequestRoomDataEvent requestRoomResult = JsonUtility.FromJson<RequestRoomDataEvent>(inData);
            JSONObject j = new JSONObject(requestRoomResult.data);
            // Same unwrapping as the duck handler, storing into model_bluefocus_Id.
            UpdateOrRemoveContentRoomModelInput item = JsonUtility.FromJson<UpdateOrRemoveContentRoomModelInput>(j.GetField("models").list[0].ToString());
            if (!string.IsNullOrEmpty(item.data))
            {
                new VRMeeting3DModelState().FromJson(item.data);
                model_bluefocus_Id = item.id;
                Debug.Log("model_bluefocus_Id=" + model_bluefocus_Id);
            }
        }

        void OnGUI()
        {
            // The buttons are 200 wide and 50 high at x = 10, stacked 60 pixels apart. They sit at
            // y = 10, 70, 130, 190, 250, 310 and 370.
            int x = 200;
            int y = 10;

            if (GUI.Button(new Rect(10, y, x, 50), "Get"))
            {
                // A new helper is made per click. The reply goes to OnGetModelsSuccess, which may
                // issue further force-remove requests.
                VrMeetingWebServiceHelper webh = new VrMeetingWebServiceHelper();
                RetrieveContentRoomData data = new RetrieveContentRoomData();
                data.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                webh.GetContentRoomMultipleModelDataRequest(data, OnGetModelsSuccess, OnError);
            }
            
            
            y += 60;
            if (GUI.Button(new Rect(10, y, x, 50), "Add Model Duck"))
            {
                VrMeetingWebServiceHelper webh = new VrMeetingWebServiceHelper();
                UpdateContentRoomData data = new UpdateContentRoomData();
                data.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                data.data = modelState_duck.ToJsonString();
                // On success, OnAddModelDuckSuccess records the id that the Remove and Update
                // buttons use.
                webh.AddContentRoomMultipleModelDataRequest(data, OnAddModelDuckSuccess, OnError);
            }
            
            y += 60;
            if (GUI.Button(new Rect(10, y, x, 50), "Add Model BlueFocus"))
            {
                VrMeetingWebServiceHelper webh = new VrMeetingWebServiceHelper();
                UpdateContentRoomData data = new UpdateContentRoomData();
                data.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                data.data = modelState_bluefocus.ToJsonString();
                webh.AddContentRoomMultipleModelDataRequest(data, OnAddModelBlueFocusSuccess, OnError);
            }
            
            y += 60;
            if (GUI.Button(new Rect(10, y, x, 50), "Remove Model Duck"))
            {
                VrMeetingWebServiceHelper webh = new VrMeetingWebServiceHelper();
                UpdateOrRemoveContentRoomModelInput data = new UpdateOrRemoveContentRoomModelInput();
                data.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                // If no add has succeeded yet, id 0 is sent.
                data.id = model_duck_Id;
                data.data = modelState_duck.ToJsonString();
                webh.RemoveContentRoomMultipleModelDataRequest(data, OnSuccess, OnError);
            }
            
            y += 60;
            if (GUI.Button(new Rect(10, y, x, 50), "Remove Model BlueFocus"))
            {
                VrMeetingWebServiceHelper webh = new VrMeetingWebServiceHelper();
                UpdateOrRemoveContentRoomModelInput data = new UpdateOrRemoveContentRoomModelInput();
                data.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                data.id = model_bluefocus_Id;
                data.data = modelState_bluefocus.ToJsonString();
                webh.RemoveContentRoomMultipleModelDataRequest(data, OnSuccess, OnError);
            }
            y += 60;
            if (GUI.Button(new Rect(10, y, x, 50), "Force Remove models"))
            {
                // Uses the Inspector value directly, bypassing the empty-data check that Get
                // applies.
                if (idToRemove != 0)
                {
                    ForceRemoveModel(idToRemove);
                }
            }
            
            y += 60;
            if (GUI.Button(new Rect(10, y, x, 50), "Update Model Duck"))
            {
                // Builds a new state from the duck's owner, folder, object id and original-model
                // flag plus fixed values. It is sent under model_duck_Id, so the update targets
                // the added duck record.
                VRMeeting3DModelState newModelState = new VRMeeting3DModelState(
                    modelState_duck.OwnerId, "HHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHH", modelState_duck.AssetBundleFileFolder,
                    modelState_duck.ObjectIdInBundle, modelState_duck.IsOriginalModel, true, new Vector3(5f, 10f, 15f), Quaternion.identity, Vector3.one * 0.5f, null,
                    long.MaxValue, false, false, 246, "New3DModelWebAPITester_updatemodelduck", 0);
                VrMeetingWebServiceHelper webh = new VrMeetingWebServiceHelper();
                UpdateOrRemoveContentRoomModelInput data = new UpdateOrRemoveContentRoomModelInput();
                data.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                data.id = model_duck_Id;
                data.data = newModelState.ToJsonString();
                webh.UpdateContentRoomMultipleModelDataRequest(data, OnSuccess, OnError);
            }        
        }

        /// <summary>
        /// Unlike the remove buttons, this sends only the room id, token and model id, with no
        /// model data.
        /// </summary>
        void ForceRemoveModel(long id)
        {
            VrMeetingWebServiceHelper webh = new VrMeetingWebServiceHelper();
            UpdateOrRemoveContentRoomModelInput data = new UpdateOrRemoveContentRoomModelInput();
            data.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.id = id;
            webh.ForceRemoveContentRoomMultipleModelDataRequest(data, OnSuccess, OnError);
        }
    }
}
