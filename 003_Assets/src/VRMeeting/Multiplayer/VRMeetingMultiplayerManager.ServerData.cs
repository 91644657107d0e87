using UnityEngine;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Session;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Big screen and presenter state of the room, read from the meeting backend when the user joins
    /// (or rejoins) the room; the answers are sent on as events to the big screens and the web view.
    /// </summary>
    public partial class VRMeetingMultiplayerManager
    {
        /// <summary> Reads the presenters of the big screens (from the screen index on, all by default) and sends GetContentRoomPresenterDataScreensCompleteEvent. </summary>
        public void GetCurrentPresenterStateScreens(int inScreenIndex = 0)
        {
            // The error is already logged in GetCurrentFileRoomData, so this returns without
            // logging again.
            FileRoomData roomData = GetCurrentFileRoomData("GetCurrentPresenterStateScreens");
            if (null == roomData)
            {
                return;
            }

            // This read has its own request type because it carries the screen index. The other
            // reads share NewRetrieveContentRoomData.
            RetrieveContentRoomDataScreens requestData = new RetrieveContentRoomDataScreens();
            requestData.roomId = roomData.roomId;
            requestData.token = roomData.token;
            requestData.screenIndex = inScreenIndex;

            // The answer arrives later in the callback. Unlike the other reads, inData is passed
            // on even when it is null.
            new VrMeetingWebServiceHelper().GetContentRoomPresenterDataScreensRequest(requestData,
                (PresenterAndWebViewOwnerDatas inData) =>
                {
                    EventBus.TriggerEvent(new GetContentRoomPresenterDataScreensCompleteEvent(inData));
                },
                (string inErr) =>
                {
                    // A failure is only logged and no event is sent, so listeners keep whatever
                    // state they had.
                    Debug.LogError("[VRMeetingMultiplayerManager][GetCurrentPresenterStateScreens] Err : " + inErr);
                });
        }

        /// <summary> Reads the presenter and the web view owner of the big screen and sends SetBigScreenPresenterEvent. </summary>
        public void GetCurrentPresenterState()
        {
            FileRoomData roomData = GetCurrentFileRoomData("GetCurrentPresenterState");
            if (null == roomData)
            {
                return;
            }

            // A null answer raises no event.
            new VrMeetingWebServiceHelper().GetContentRoomPresenterDataRequest(NewRetrieveContentRoomData(roomData),
                (PresenterAndWebViewOwnerData inData) =>
                {
                    if (null != inData)
                    {
                        EventBus.TriggerEvent(new SetBigScreenPresenterEvent(inData));
                    }
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][GetCurrentPresenterState] Err : " + inErr);
                });
        }

        /// <summary> Reads the state of the big screen and sends SetBigScreenDataEvent. </summary>
        public void GetCurrentBigScreenData()
        {
            FileRoomData roomData = GetCurrentFileRoomData("GetCurrentBigScreenData");
            if (null == roomData)
            {
                return;
            }

            new VrMeetingWebServiceHelper().GetContentRoomBigScreenDataRequest(NewRetrieveContentRoomData(roomData),
                (BigScreenData inData) =>
                {
                    if (null != inData)
                    {
                        EventBus.TriggerEvent(new SetBigScreenDataEvent(inData));
                    }
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][GetCurrentBigScreenData] Err : " + inErr);
                });
        }

        /// <summary> Reads the state of the extra (web view) big screen and sends SetExtraBigScreenDataEvent. </summary>
        public void GetCurrentExtraBigScreenData()
        {
            FileRoomData roomData = GetCurrentFileRoomData("GetCurrentExtraBigScreenData");
            if (null == roomData)
            {
                return;
            }

            new VrMeetingWebServiceHelper().GetContentRoomExtraBigScreenDataRequest(NewRetrieveContentRoomData(roomData),
                (BigScreenData inData) =>
                {
                    if (null != inData)
                    {
                        EventBus.TriggerEvent(new SetExtraBigScreenDataEvent(inData));
                    }
                },
                (string inErr) =>
                {
                    Debug.LogError("[VRMeetingMultiplayerManager][GetCurrentExtraBigScreenData] Err : " + inErr);
                });
        }

        /// <summary>
        /// Each link of the chain is checked because the data manager, the session or the current
        /// room may not exist yet. The caller name goes into the log, and null is returned when any
        /// link is missing.
        /// </summary>
        private static FileRoomData GetCurrentFileRoomData(string inCaller)
        {
            if (null == VRMeetingDataManager.instance || null == VRMeetingDataManager.instance.SessionData ||
                null == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
            {
                Debug.LogError("[VRMeetingMultiplayerManager][" + inCaller + "] Not in a room, no room data");
                return null;
            }
            return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData;
        }

        /// <summary>
        /// Only the room id and token are copied into the request.
        /// </summary>
        private static RetrieveContentRoomData NewRetrieveContentRoomData(FileRoomData inRoomData)
        {
            RetrieveContentRoomData requestData = new RetrieveContentRoomData();
            requestData.roomId = inRoomData.roomId;
            requestData.token = inRoomData.token;
            return requestData;
        }
    }
}
