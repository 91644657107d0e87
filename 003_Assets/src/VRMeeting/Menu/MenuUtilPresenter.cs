using UnityEngine;
using VRMeeting.Session;

namespace VRMeeting.Menu
{
    public static partial class MenuUtil
    {
        /// <summary>
        /// Saves the local user as the owner of the shared web view of the room.
        /// </summary>
        public static void SaveMeAsWebViewPresenter(CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrorCb, bool inIsImmediately = false)
        {
            // The request needs a file room and the local user. Without them the error callback
            // gets "not in a room" and no request is sent.
            if (null == VRMeetingDataManager.instance || null == VRMeetingDataManager.instance.SessionData ||
                null == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData ||
                null == VRMeetingDataManager.instance.UsersData || null == VRMeetingDataManager.instance.UsersData.Me)
            {
                Debug.LogError("[MenuUtil][SaveMeAsWebViewPresenter] Not in a room");
                if (null != inErrorCb) inErrorCb("not in a room");
                return;
            }

            // The file room's ID and token, with the app version, go with the request. The owner
            // is the local profile's ID and name.
            UpdateContentRoomPresenterData requestData = new UpdateContentRoomPresenterData();
            requestData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            requestData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            requestData.version = Version.GetFullVersion();
            requestData.webViewOwnerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            requestData.webViewOwnerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            new VrMeetingWebServiceHelper().SetContentRoomWebOwnerDataRequest(requestData,
                (PresenterAndWebViewOwnerData inData) =>
                {
                    // On success only inCb is called, with no arguments.
                    if (null != inCb) inCb();
                },
                (string inErr) =>
                {
                    Debug.LogError("[MenuUtil][SaveMeAsWebViewPresenter] Err : " + inErr);
                    if (null != inErrorCb) inErrorCb(inErr);
                }, inIsImmediately);
        }
    }
}
