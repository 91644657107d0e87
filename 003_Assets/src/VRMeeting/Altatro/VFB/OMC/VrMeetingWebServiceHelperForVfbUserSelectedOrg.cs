using CallbackDefs;
using VRMeeting.Data;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Web requests for the org and container that the user chose last.
    public class VrMeetingWebServiceHelperForVfbUserSelectedOrg
    {
        private const string RETRIEVE_USER_SELECTED_ORG_ID_AND_CONTAINER_WEB_API = "vfbuserselectedorg/retrieveuserselectedorgandcontainer";
        private const string SET_USER_SELECTED_ORG_AND_CONTAINER_WEB_API = "vfbuserselectedorg/setuserselectedorgandcontainer";

        public void RetrieveUserSelectedOrgIdAndContainerRequest(StringDelegate inCb, StringDelegate inErrorCb)
        {
            // Sends no body. The only thing identifying the user is the auth token.
            SendRequest(RETRIEVE_USER_SELECTED_ORG_ID_AND_CONTAINER_WEB_API, WEB_REQUEST_METHOD.Post, null, inCb, inErrorCb);
        }

        public void SetUserSelectedOrgAndContainerRequest(SetUserSelectedOrgAndContainerInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(SET_USER_SELECTED_ORG_AND_CONTAINER_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        private void SendRequest(string inApi, WEB_REQUEST_METHOD inMethod, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = inApi;
            webApi.m_Method = inMethod;
            webApi.m_UseJson = true;
            // Each link is checked, so a missing profile sends the request without a token instead
            // of throwing here.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // Null data means the request is sent without a body.
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrorCb;

            // Answers and errors come back only through inCb and inErrorCb, as strings.
            WebRequestManager.Instance.ExecuteWebRequest(webApi);
        }
    }
}
