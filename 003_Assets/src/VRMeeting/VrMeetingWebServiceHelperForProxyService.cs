using CallbackDefs;
using VRMeeting.Data;

namespace VRMeeting
{
    // Web requests to the proxy service, e.g. the download url of the preview image of a custom scene or ugc scene.
    public class VrMeetingWebServiceHelperForProxyService
    {
        private const string GET_UGC_DATA_DOWNLOAD_URL_WEB_API = "proxyservice/getugcdatadownloadurl";

        /// <summary>
        /// The single id is wrapped in the input model. The callback gets the envelope's "data"
        /// field as JSON text.
        /// </summary>
        public void GetUgcDataDownloadUrl(string inSceneNameOrUgcId, StringDelegate inCb, StringDelegate inErrorCb)
        {
            GetUgcDataDownloadUrlInputData tempData = new GetUgcDataDownloadUrlInputData();
            tempData.sceneNameOrUgcId = inSceneNameOrUgcId;
            SendRequest(GET_UGC_DATA_DOWNLOAD_URL_WEB_API, WEB_REQUEST_METHOD.Post, tempData, inCb, inErrorCb);
        }

        /// <summary>
        /// m_Url stays empty, so this goes to the manager's serverUrl, not its ProxyUrl. No AuthKey
        /// header is sent without a signed-in profile.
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
