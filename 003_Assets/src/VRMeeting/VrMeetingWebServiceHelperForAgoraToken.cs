using CommonComponent;
using VRMeeting.Data;

namespace VRMeeting
{
    // Web requests for the Agora app id and the access tokens of the RTC channels and of the RTM client.
    public class VrMeetingWebServiceHelperForAgoraToken
    {
        private const string GET_APP_ID_WEB_API = "agora/getappid";
        private const string GET_ACCESS_TOKEN_WEB_API = "agora/getaccesstoken";
        private const string GET_RTM_ACCESS_TOKEN_WEB_API = "agora/getrtmaccesstoken";

        // GetAppIdRequest : answers AppIdData
        public void GetAppIdRequest(AgoraRequestAppIdInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SendRequest(GET_APP_ID_WEB_API, inData, inCb, inErrCb);
        }

        // GetAccessTokenRequest : token of an RTC channel for an uid, answers AccessTokenData
        public void GetAccessTokenRequest(AgoraRequestAccessTokenInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SendRequest(GET_ACCESS_TOKEN_WEB_API, inData, inCb, inErrCb);
        }

        // GetRTMAccessTokenRequest : token of the RTM client of an uid, answers AccessTokenData
        public void GetRTMAccessTokenRequest(AgoraRTMRequestAccessTokenInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SendRequest(GET_RTM_ACCESS_TOKEN_WEB_API, inData, inCb, inErrCb);
        }

        /// <summary>
        /// The access token input types are passed here too, so they convert to this type. Each one
        /// gets the client version written into the caller's own object; null input is sent without
        /// it.
        /// </summary>
        private void SendRequest(string inApi, AgoraRequestAppIdInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            if (null != inData)
            {
                inData.version = Version.GetFullVersion();
            }

            WebRequestData data = new WebRequestData();
            // These requests name the login server url explicitly; the other helpers in this file
            // set no url.
            data.m_Url = ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            data.m_Api = inApi;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            data.m_UseJson = true;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = inData;
            data.m_Cb = inCb;
            data.m_ErrorCb = inErrCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }
    }
}
