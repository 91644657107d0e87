/*
 * Drives the saved-contents panel. When created, it asks the web service for the current room's
 * saved snapshots and hands the parsed list to the view. It can also save a new snapshot of the
 * room and then refresh the list. Each request shows the view's loading blocker first and hides it
 * in both its success and failure callbacks. The room token is read from the session's current
 * file room each time a request is built.
 */
using UnityEngine;
using System;
using CommonComponent;
using VRMeeting.Data;
using VRMeeting.Events.SavedContents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PublishedContent;
using VRMeeting.Contents.PublishedContents;
using VRMeeting.Events.BigScreen;
using VRMeeting.Events.Contents3D;
using VRMeeting.Multiplayer;
using VRMeeting.Network;
using VRMeeting.Data.SavedContents;

using VRMeeting.Session;

namespace VRMeeting.Menu.SavedContents
{
    public class SavedContentsUiController : MonoBehaviour
    {
        #region Ui
        [SerializeField]
        private SavedContentsUiView view;
        public SavedContentsUiView View { get { return view; } }
        #endregion

        #region Unity
        private void Awake()
        {
            Debug.Log("[SavedContentsUiController][Awake][Enter]");
            // The list is requested as soon as the panel exists, so no later call is needed to
            // fill it.
            GetSavedContentsData();
            Debug.Log("[SavedContentsUiController][Awake][Leave]");
        }
        #endregion

        #region
        /// <summary>
        /// Public so that row items can trigger a reload after a delete. Each call creates its own
        /// helper and request object.
        /// </summary>
        public void GetSavedContentsData()
        {
            Debug.Log("[SavedContentsUiController][GetSavedContentsData][Enter]");
            view.ShowLoadinBlocker(true);
            RetrieveSavedMeetingRoomContentListInputData inData = new RetrieveSavedMeetingRoomContentListInputData();
            inData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            VrMeetingWebServiceHelperForSavedContents webServiceHelper = new VrMeetingWebServiceHelperForSavedContents();
            webServiceHelper.RetrieveSavedMeetingRoomContentListRequest(inData, OnRetrieveSavedMeetingRoomContentListComplete, OnRetrieveSavedMeetingRoomContentListFailed);
            Debug.Log("[SavedContentsUiController][GetSavedContentsData][Leave]");
        }

        private void OnRetrieveSavedMeetingRoomContentListComplete(string inStr)
        {
            Debug.Log("[SavedContentsUiController][OnRetrieveSavedMeetingRoomContentListComplete][Enter]");
            SingleSavedContentsModels savedContentsModels = null;
            // A parse exception is logged and leaves the model null. That falls through to the
            // error branch below instead of throwing out of the callback.
            try
            {
                savedContentsModels = JsonUtility.FromJson<SingleSavedContentsModels>(inStr);
            }
            catch (Exception e)
            {
                Debug.LogError("[SavedContentsUiController][OnRetrieveSavedMeetingRoomContentListComplete] JsonUtility error : " + e + ", raw data : " + inStr);
            }

            // When parsing fails, the view is not touched, so rows from the previous load stay on
            // screen.
            if (savedContentsModels != null)
            {
                view.GenerateSavedContents(savedContentsModels);
            }
            else
            {
                Debug.LogError("[SavedContentsUiController][OnRetrieveSavedMeetingRoomContentListComplete] tempDatas is null");
            }
            // The blocker is hidden on both branches, whatever the parse result.
            view.ShowLoadinBlocker(false);
        }

        private void OnRetrieveSavedMeetingRoomContentListFailed(string inErr)
        {
            Debug.LogError("[SavedContentsUiController][OnRetrieveSavedMeetingRoomContentListFailed] inErr : " + inErr);
            view.ShowLoadinBlocker(false);
        }

        public void OnCloseBtnClick()
        {
            Debug.Log("[SavedContentsUiController][OnCloseBtnClick][Enter]");
            // The close event is raised before Destroy. Unity only destroys the object at the end
            // of the frame, so listeners still see the panel while handling it.
            EventBus.TriggerEvent(new InformViewerCloseSavedContentsPanelEvent());
            Destroy(gameObject);
            Debug.Log("[SavedContentsUiController][OnCloseBtnClick][Leave]");
        }

        public void OnSaveCurContentsBtnClick()
        {
            Debug.Log("[SavedContentsUiController][OnSaveCurContentsBtnClick][Enter]");
            CreateSavedMeetingRoomContentsInputData inData = new CreateSavedMeetingRoomContentsInputData();
            inData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // The snapshot name comes from the organization meeting that matches the room token.
            // For example, a meeting named "Weekly Sync" gives "Snapshot of Weekly Sync".
            OrgMeetingAndTypeModel orgMeetingModel = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(inData.roomToken);
            if (orgMeetingModel != null)
            {
                inData.name = "Snapshot of " + orgMeetingModel.name;
            }
            else
            {
                inData.name = "Snapshot of unknown space";
            }
            view.ShowLoadinBlocker(true);
            VrMeetingWebServiceHelperForSavedContents webServiceHelper = new VrMeetingWebServiceHelperForSavedContents();
            webServiceHelper.CreateSavedMeetingRoomContentsRequest(inData, OnCreateSavedMeetingRoomContentsComplete, OnCreateSavedMeetingRoomContentsFailed);
            Debug.Log("[SavedContentsUiController][OnSaveCurContentsBtnClick][Leave]");
        }

        private void OnCreateSavedMeetingRoomContentsComplete(string inStr)
        {
            Debug.Log("[SavedContentsUiController][OnCreateSavedMeetingRoomContentsComplete]");
            view.ShowLoadinBlocker(false);
            // Reloading makes the new snapshot appear in the list.
            GetSavedContentsData();
        }

        private void OnCreateSavedMeetingRoomContentsFailed(string inErr)
        {
            Debug.LogError("[SavedContentsUiController][OnCreateSavedMeetingRoomContentsFailed] Err : " + inErr);
            view.ShowLoadinBlocker(false);
            // The list is reloaded even after a failed save. This shows the blocker again until
            // that fetch finishes.
            GetSavedContentsData();
        }

        #endregion
    }
}
