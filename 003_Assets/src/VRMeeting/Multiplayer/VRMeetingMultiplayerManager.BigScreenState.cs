using UnityEngine;
using CommonComponent;
using VRMeeting.Data;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Events.UI;
using VRMeeting.Session;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Writes the presenter, the web view owner and the state of the big screens to the meeting backend,
    /// and reads the shared presentation (HLS) of the room.
    /// </summary>
    public partial class VRMeetingMultiplayerManager
    {
        /// <summary> Saves the presenter of the big screen (empty ids: nobody presents). </summary>
        public void SaveCurrentPresenterState(string inPresenterId, string inPresenterName, bool inIsImmediately, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            FileRoomData roomData = GetCurrentFileRoomData("SaveCurrentPresenterState");
            if (null == roomData)
            {
                // No request is made without room data; the error callback gets "no room data" and
                // the success callback never runs.
                if (null != inErrorCb) inErrorCb("no room data");
                return;
            }

            UpdateContentRoomPresenterData requestData = new UpdateContentRoomPresenterData();
            // Room id and token are read from the current room data on each call.
            requestData.roomId = roomData.roomId;
            requestData.token = roomData.token;
            requestData.version = Version.GetFullVersion();
            requestData.presenterId = inPresenterId;
            requestData.presenterName = inPresenterName;
            // inIsImmediately is passed on to the helper; the success callback ignores the
            // returned owner data.
            new VrMeetingWebServiceHelper().SetContentRoomPresenterDataRequest(requestData,
                (PresenterAndWebViewOwnerData inData) =>
                {
                    if (null != inCb) inCb();
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][SaveCurrentPresenterState] Err : " + inErr);
                    if (null != inErrorCb) inErrorCb(inErr);
                }, inIsImmediately);
        }

        /// <summary> Clears the owner of the shared web view. </summary>
        public void CleanCurrentWebViewPresenterState(bool inIsImmediately)
        {
            FileRoomData roomData = GetCurrentFileRoomData("CleanCurrentWebViewPresenterState");
            if (null == roomData)
            {
                // Fails silently without room data, because there is no callback to report to.
                return;
            }

            UpdateContentRoomPresenterData requestData = new UpdateContentRoomPresenterData();
            requestData.roomId = roomData.roomId;
            requestData.token = roomData.token;
            requestData.version = Version.GetFullVersion();
            // An empty owner id and name clear the web view owner; the presenter fields are not
            // set in this request.
            requestData.webViewOwnerId = string.Empty;
            requestData.webViewOwnerName = string.Empty;
            // Fire and forget: the result is only logged.
            new VrMeetingWebServiceHelper().SetContentRoomWebOwnerDataRequest(requestData,
                (PresenterAndWebViewOwnerData inData) =>
                {
                    Debug.Log("[VRMeetingMultiplayerManager][CleanCurrentWebViewPresenterState] Done");
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][CleanCurrentWebViewPresenterState] Err : " + inErr);
                }, inIsImmediately);
        }

        /// <summary> Saves the status of the big screen, set by inUserId. </summary>
        public void SaveBigScreenData(int inStatus, string inUserId, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[VRMeetingMultiplayerManager][SaveBigScreenData] status: " + inStatus + ", user: " + inUserId);
            FileRoomData roomData = GetCurrentFileRoomData("SaveBigScreenData");
            if (null == roomData)
            {
                if (null != inErrorCb) inErrorCb("no room data");
                return;
            }

            // Same request shape as the extra screen; only the helper method differs.
            new VrMeetingWebServiceHelper().SetContentRoomBigScreenDataRequest(NewUpdateContentRoomBigScreenData(roomData, inStatus),
                (BigScreenData inData) =>
                {
                    if (null != inCb) inCb();
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][SaveBigScreenData] Err : " + inErr);
                    if (null != inErrorCb) inErrorCb(inErr);
                });
        }

        /// <summary> Saves the status of the extra (web view) big screen, set by inUserId. </summary>
        public void SaveExtraBigScreenData(int inStatus, string inUserId, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[VRMeetingMultiplayerManager][SaveExtraBigScreenData] status: " + inStatus + ", user: " + inUserId);
            FileRoomData roomData = GetCurrentFileRoomData("SaveExtraBigScreenData");
            if (null == roomData)
            {
                if (null != inErrorCb) inErrorCb("no room data");
                return;
            }

            new VrMeetingWebServiceHelper().SetContentRoomExtraBigScreenDataRequest(NewUpdateContentRoomBigScreenData(roomData, inStatus),
                (BigScreenData inData) =>
                {
                    if (null != inCb) inCb();
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][SaveExtraBigScreenData] Err : " + inErr);
                    if (null != inErrorCb) inErrorCb(inErr);
                });
        }

        /// <summary>
        /// Shared by both big screen writes; the status is stored as given with no range check.
        /// </summary>
        private static UpdateContentRoomBigScreenData NewUpdateContentRoomBigScreenData(FileRoomData inRoomData, int inStatus)
        {
            UpdateContentRoomBigScreenData requestData = new UpdateContentRoomBigScreenData();
            requestData.roomId = inRoomData.roomId;
            requestData.token = inRoomData.token;
            requestData.version = Version.GetFullVersion();
            requestData.status = inStatus;
            return requestData;
        }

        /// <summary> Reads the shared presentation of the room and sends PlayPptHlsEvent (a client can't play the HLS stream by itself). </summary>
        public void GetCurrentPresentationStateHls()
        {
            FileRoomData roomData = GetCurrentFileRoomData("GetCurrentPresentationStateHls");
            if (null == roomData)
            {
                return;
            }

            new VrMeetingWebServiceHelper().GetContentRoomDataRequest(NewRetrieveContentRoomData(roomData),
                (RequestRoomDataEvent inResult) =>
                {
                    // A failed call, a missing result or empty data all mean there is no
                    // presentation, and no event is fired.
                    if (null == inResult || !inResult.success || string.IsNullOrEmpty(inResult.data))
                    {
                        Debug.Log("[VRMeetingMultiplayerManager][GetCurrentPresentationStateHls] No presentation");
                        return;
                    }
                    // Malformed JSON makes JsonUtility throw inside this callback; only a non-null
                    // result fires PlayPptHlsEvent.
                    PptHlsData pptHlsData = JsonUtility.FromJson<PptHlsData>(inResult.data);
                    if (null != pptHlsData)
                    {
                        EventBus.TriggerEvent(new PlayPptHlsEvent(pptHlsData));
                    }
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][GetCurrentPresentationStateHls] Err : " + inErr);
                });
        }
    }
}
