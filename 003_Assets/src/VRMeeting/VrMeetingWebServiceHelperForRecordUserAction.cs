using CallbackDefs;
using VRMeeting.Data;

namespace VRMeeting
{
    // Web requests that record actions of the signed in user on the server, e.g. agreeing to the terms of use.
    public class VrMeetingWebServiceHelperForRecordUserAction
    {
        private const string RECORD_AGREE_TERM_OF_USE_WEB_API = "recorduseraction/recordagreetermofuse";

        public void RecordAgreeTermOfUseRequest(StringDelegate inCb, StringDelegate inErrorCb)
        {
            // The request carries no data object, so the token is the only user-specific value it
            // sends.
            SendRequest(RECORD_AGREE_TERM_OF_USE_WEB_API, WEB_REQUEST_METHOD.Post, null, inCb, inErrorCb);
        }

        private void SendRequest(string inApi, WEB_REQUEST_METHOD inMethod, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            // This goes to LoginServerUrl instead of ServerUrl. The server location config may
            // replace that url at startup.
            webApi.m_Url = WebRequestManager.Instance.LoginServerUrl;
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
