using CallbackDefs;
using VRMeeting.Data;

namespace VRMeeting
{
    // Web requests for the deep links of a VFB org's meeting rooms and the images shown on them.
    public class VrMeetingWebServiceHelperForVfbOrgDeepLink
    {
        /// <summary>
        /// Both paths are relative to the manager's serverUrl and are sent as JSON POSTs.
        /// </summary>
        private const string RETRIEVE_DEEP_LINK_WEB_API = "vfborgdeeplink/retrievedeeplink";
        private const string RETRIEVE_DEEP_LINK_IMAGE_URL_BY_S3_KEY_WEB_API = "vfborgdeeplink/retrievedeeplinkimageurlbys3key";

        public void RetrieveDeepLinkRequest(RetrieveDeepLinkInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_DEEP_LINK_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        /// <summary>
        /// Only asks for a url; fetching the image from it is a separate download by the caller.
        /// </summary>
        public void RetrieveDeepLinkImageUrlByS3KeyRequest(RetrieveDeepLinkImageUrlByS3KeyInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_DEEP_LINK_IMAGE_URL_BY_S3_KEY_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        /// <summary>
        /// Leaves m_Url empty for the manager to fill in. No AuthKey header is sent when no profile
        /// is signed in.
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
