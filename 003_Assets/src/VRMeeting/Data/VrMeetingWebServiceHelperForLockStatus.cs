using CallbackDefs;
using VRMeeting.Data;

namespace VRMeeting.Data
{
    // Web request for the lock status (locked by the host or not) of a meeting room.
    public class VrMeetingWebServiceHelperForLockStatus
    {
        private const string RETRIEVE_MEETING_ROOM_LOCK_STATUS_WEB_API = "lockstatus/retrievemeetingroomlockstatus";

        public void RetrieveMeetingRoomLockStatusRequest(RetrieveMeetingRoomLockStatusInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_MEETING_ROOM_LOCK_STATUS_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        /// <summary>
        /// Every request from this helper is sent as json and carries the token when one exists.
        /// </summary>
        private void SendRequest(string inApi, WEB_REQUEST_METHOD inMethod, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = inApi;
            webApi.m_Method = inMethod;
            webApi.m_UseJson = true;
            // Each link is checked, so a request made before a profile exists is still sent, just
            // without an auth token.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(webApi);
        }
    }
}
