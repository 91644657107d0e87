using CallbackDefs;
using VRMeeting.Data;

namespace VRMeeting
{
    // Web request that turns the permanent state of a meeting room (contents kept after everyone leaves) on or off.
    public class VrMeetingWebServiceHelperForPermanent
    {
        private const string SET_PERMANENT_WEB_API = "permanent/setpermanent";

        /// <summary>
        /// Sent through the manager's ordered queue, so it waits behind earlier requests.
        /// </summary>
        public void SetPermanentRequest(SetPermanentInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(SET_PERMANENT_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        /// <summary>
        /// m_Url stays empty, so the request goes to the manager's serverUrl as it stands when
        /// queued. The token is attached only when a signed-in profile exists.
        /// </summary>
        private void SendRequest(string inApi, WEB_REQUEST_METHOD inMethod, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = inApi;
            webApi.m_Method = inMethod;
            webApi.m_UseJson = true;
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
