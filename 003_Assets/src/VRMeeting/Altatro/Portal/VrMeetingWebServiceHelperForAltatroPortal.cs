using CallbackDefs;

namespace VRMeeting.Altatro.Portal
{
    // Web requests for the deeplink settings of the portal posters.
    public class VrMeetingWebServiceHelperForAltatroPortal
    {
        private const string GET_DEEPLINK_SETTINGS_WEB_API = "altatroportal/getdeeplinksettings";

        public void GetDeeplinkSettingsRequest(StringDelegate inCb, StringDelegate inErrorCb)
        {
            // Posts with no body. inCb receives the response as a string, and inErrorCb receives
            // the error text.
            SendRequest(GET_DEEPLINK_SETTINGS_WEB_API, WEB_REQUEST_METHOD.Post, null, inCb, inErrorCb);
        }

        private void SendRequest(string inApi, WEB_REQUEST_METHOD inMethod, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = inApi;
            webApi.m_Method = inMethod;
            webApi.m_UseJson = true;
            // The token is attached only when every link down to the profile exists. Otherwise the
            // request goes out with m_AuthToken unset.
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
