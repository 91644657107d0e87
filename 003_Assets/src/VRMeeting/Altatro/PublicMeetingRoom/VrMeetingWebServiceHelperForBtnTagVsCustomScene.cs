using CallbackDefs;

namespace VRMeeting.Altatro.PublicMeetingRoom
{
    // Web request for the map of button tags to the custom scenes that the buttons open.
    public class VrMeetingWebServiceHelperForBtnTagVsCustomScene
    {
        private const string GET_BTN_TAG_VS_CUSTOM_SCENE_MAP_DATA_WEB_API = "btntagvscustomscene/getbtntagvscustomscenemap";

        public void GetBtnTagVsCustomSceneMapDataRequest(StringDelegate inCb, StringDelegate inErrorCb)
        {
            // Posts with no body. inCb receives the map as the raw response string.
            SendRequest(GET_BTN_TAG_VS_CUSTOM_SCENE_MAP_DATA_WEB_API, WEB_REQUEST_METHOD.Post, null, inCb, inErrorCb);
        }

        private void SendRequest(string inApi, WEB_REQUEST_METHOD inMethod, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = inApi;
            webApi.m_Method = inMethod;
            webApi.m_UseJson = true;
            // The token is attached only when every link down to the profile exists. Otherwise the
            // request is sent without m_AuthToken.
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
