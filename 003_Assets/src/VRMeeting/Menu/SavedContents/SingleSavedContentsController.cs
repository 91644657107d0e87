/*
 * Represents one saved-snapshot row, showing the snapshot's name and creation time and letting the
 * user load or delete it. Loading is a chain: it closes published windows and 3D models locally,
 * then asks the server to clear the room's content. Only once the clear succeeds does it load the
 * saved snapshot and tell other clients to reload each kind of content. Deleting calls the service
 * and, on success, has the parent controller refetch the list. SetData and SetParentUi must be
 * called first, because the button handlers read data and parentUi directly.
 */
using UnityEngine;
using TMPro;
using CommonComponent;
using VRMeeting.Multiplayer;
using VRMeeting.Contents.BigScreen;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.SavedContents;
using VRMeeting.Data.SavedContents;
using System;
using VRMeeting.Data;
using System.Diagnostics.Contracts;
using VRMeeting.ModelViewer;
using VRMeeting.Events.BigScreen;

namespace VRMeeting.Menu.SavedContents
{
    public class SingleSavedContentsController : MonoBehaviour
    {
        #region Ui
        [SerializeField]
        private TextMeshProUGUI nameText;
        [SerializeField]
        private TextMeshProUGUI snapshotTimeText;
        #endregion

        #region Data
        private SavedContentsUiController parentUi;
        private SingleSavedContentsModel data;

        public void SetData(SingleSavedContentsModel inData)
        {
            // A null model is rejected, and the previous data and labels are kept.
            if (inData == null)
            {
                Debug.LogError("[SingleSavedContentsController][SetData] inData is null");
                return;
            }
            data = inData;
            SetName(data.name);
            SetSnapshotTime(data.createTime);
        }

        public void SetParentUi(SavedContentsUiController inParentController)
        {
            if (null == inParentController)
            {
                Debug.LogError("[SingleSavedContentsController][SetParentUi] inParentController is null");
                return;
            }
            parentUi = inParentController;
        }

        public void SetName(string inName)
        {
            nameText.text = inName;
        }

        public void SetSnapshotTime(long inTimeStamp)
        {
            // The timestamp is in Unix seconds and is shown in the device's local time zone. For
            // example, 0 shows 1970-01-01 00:00:00 shifted by the local offset.
            DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(inTimeStamp);
            DateTime time = dateTimeOffset.ToLocalTime().DateTime;
            snapshotTimeText.text = time.ToString("yyyy-MM-dd HH:mm:ss");
        }
        #endregion

        #region
        /// <summary>
        /// This only starts the chain; the server-side load itself is requested from the clear
        /// callback.
        /// </summary>
        public void OnLoadBtnClick()
        {
            Debug.Log("[SingleSavedContentsController][OnLoadBtnClick][Enter]");

            //tell all published window close
            EventBus.TriggerEvent(new AskCloseAllPublishedWindowEvent()); 

            //tell all 3d model close
            EventBus.TriggerEvent(new AskCloseAll3DModelsEvent());

            //clear all data before load the model, avoid old data cover new data
            ClearAllContentsInMeetingRoom();

            Debug.Log("[SingleSavedContentsController][OnLoadBtnClick][Leave]");
        }

        public void OnDeleteBtnClick()
        {
            Debug.Log("[SingleSavedContentsController][OnDeleteBtnClick][Enter]");
            parentUi.View.ShowLoadinBlocker(true);
            DeleteSavedMeetingRoomContentInputData inData = new DeleteSavedMeetingRoomContentInputData();
            // The delete targets the id of the snapshot this row received in SetData.
            inData.id = data.id;
            Debug.Log("[SingleSavedContentsController][OnDeleteBtnClick] Try to delete id :" + inData.id);
            VrMeetingWebServiceHelperForSavedContents webServiceHelper = new VrMeetingWebServiceHelperForSavedContents();
            webServiceHelper.DeleteSavedMeetingRoomContentRequest(inData, OnDeleteSavedMeetingRoomContentComplete, OnDeleteSavedMeetingRoomContentFailed);
            Debug.Log("[SingleSavedContentsController][OnDeleteBtnClick][Leave]");
        }

        private void OnDeleteSavedMeetingRoomContentComplete(string inStr)
        {
            Debug.Log("[SingleSavedContentsController][OnDeleteSavedMeetingRoomContentComplete][Enter]");
            parentUi.View.ShowLoadinBlocker(false);
            // Refetching rebuilds the whole list, which destroys and recreates this row.
            parentUi.GetSavedContentsData();
            Debug.Log("[SingleSavedContentsController][OnDeleteSavedMeetingRoomContentComplete][Leave]");
        }

        private void OnDeleteSavedMeetingRoomContentFailed(string inErr)
        {
            Debug.LogError("[SingleSavedContentsController][OnDeleteSavedMeetingRoomContentFailed] inErr : " + inErr);
            // On failure the list is not refreshed, so this row stays.
            parentUi.View.ShowLoadinBlocker(false);
        }

        private void ClearAllContentsInMeetingRoom()
        {
            // Uses the general web helper rather than the saved-contents one. The room is
            // identified by both id and token from the session data.
            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            VRMeeting.Session.RetrieveContentRoomData inData = new VRMeeting.Session.RetrieveContentRoomData();
            inData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            inData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            webServiceHelper.ClearContentRoomDataRequest(inData, OnClearContentRoomDataComplete, OnClearContentRoomDataFailed);
        }

        private void OnClearContentRoomDataComplete(VRMeeting.Events.RoomDataEvents.RequestRoomDataEvent inEvent)
        {
            Debug.Log("[SingleSavedContentsController][OnClearContentRoomDataComplete]");
            // Building the load request here means the server has finished clearing the room
            // before the snapshot is restored.
            LoadSavedMeetingRoomContentInputData loadSavedMeetingRoomContentInputData = new LoadSavedMeetingRoomContentInputData();
            loadSavedMeetingRoomContentInputData.id = data.id;
            Debug.Log("[SingleSavedContentsController][OnClearContentRoomDataComplete] Try to load id : " + loadSavedMeetingRoomContentInputData.id);
            VrMeetingWebServiceHelperForSavedContents webServiceHelper = new VrMeetingWebServiceHelperForSavedContents();
            webServiceHelper.LoadSavedMeetingRoomContentRequest(loadSavedMeetingRoomContentInputData, OnLoadSavedMeetingRoomContentComplete, OnLoadSavedMeetingRoomContentFailed);
        }

        private void OnClearContentRoomDataFailed(string inErr)
        {
            // A failed clear ends the chain: nothing is loaded and no clients are asked to
            // refresh.
            Debug.LogError("[SingleSavedContentsController][OnClearContentRoomDataFaile] inErr : " + inErr);
        }

        private void OnLoadSavedMeetingRoomContentComplete(string inStr)
        {
            Debug.Log("[SingleSavedContentsController][OnLoadSavedMeetingRoomContentComplete][Enter]");

            //to all client to check the data in big screen
            VRMeetingMultiplayerManager.instance.SendPDSAskToRefreshPublishedContentWindowDataMessage();
            // Besides the network message, the same refresh event is raised locally, tagged with
            // this user's id.
            EventBus.TriggerEvent(new VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent(VRMeetingDataManager.instance.UsersData.Me.Profile.Id));

            // Big screen, annotation and 3D drawing reloads are sent only as messages, with no
            // matching local event here.
            VRMeetingMultiplayerManager.instance.SendRequestReloadBigScreenDataMessage();
            
            //to all client to check the data in 3d model 
            VRMeetingMultiplayerManager.instance.SendAskToRefresh3DModelDataMessage();
            EventBus.TriggerEvent(new VRMeetingMultiplayerAskToRefresh3DModelDataEvent(VRMeetingDataManager.instance.UsersData.Me.Profile.Id));

            VRMeetingMultiplayerManager.instance.SendRequestReloadAnnotationMessage();

            VRMeetingMultiplayerManager.instance.SendRequestToReloadDraw3DMessage();

            // The blocker is hidden only after all refresh messages have been sent.
            parentUi.View.ShowLoadinBlocker(false);
            Debug.Log("[SingleSavedContentsController][OnLoadSavedMeetingRoomContentComplete][Leave]");
        }

        private void OnLoadSavedMeetingRoomContentFailed(string inErr)
        {
            Debug.LogError("[SingleSavedContentsController][OnLoadSavedMeetingRoomContentFailed] inErr : " + inErr);
            parentUi.View.ShowLoadinBlocker(false);
        }
        #endregion
    }
}
