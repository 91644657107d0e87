using CallbackDefs;
using VRMeeting.Data;

namespace VRMeeting.Altatro
{
    // Web requests for public spaces: listing, liked and visited spaces.
    public class VrMeetingWebServiceHelperForPublicSpace
    {
        private const string RETRIEVE_PUBLIC_SPACE_BY_TIME_WEB_API = "publicspace/retrievepublicspacebytime";
        private const string RETRIEVE_PUBLIC_SPACE_BY_TOKEN_WEB_API = "publicspace/retrievepublicspacebytoken";
        private const string ADD_USER_LIKED_PUBLIC_SPACE_WEB_API = "publicspace/adduserlikedpublicspace";
        private const string REMOVE_USER_LIKED_PUBLIC_SPACE_WEB_API = "publicspace/removeuserlikedpublicspace";
        private const string RETRIEVE_USER_LIKED_PUBLIC_SPACE_WEB_API = "publicspace/retrieveuserlikedpublicspace";
        private const string ADD_USER_VISITED_PUBLIC_SPACE_WEB_API = "publicspace/adduservisitedpublicspace";

        /// <summary>
        /// Every endpoint in this class is a JSON POST. The reply or the error text reaches the
        /// caller only through inCb or inErrorCb.
        /// </summary>
        public void RetrievePublicSpaceByTimeRequest(RetrievePublicSpaceByTimeInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_PUBLIC_SPACE_BY_TIME_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void RetrievePublicSpaceByTokenRequest(RetrievePublicSpaceByTokenInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_PUBLIC_SPACE_BY_TOKEN_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void AddUserLikedPublicSpaceRequest(AddUserLikedPublicSpaceInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(ADD_USER_LIKED_PUBLIC_SPACE_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void RemoveUserLikedPublicSpaceRequest(RemoveUserLikedPublicSpaceInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(REMOVE_USER_LIKED_PUBLIC_SPACE_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void RetrieveUserLikedPublicSpaceRequest(StringDelegate inCb, StringDelegate inErrorCb)
        {
            // This request has no input data. Apart from the endpoint, the only thing it carries
            // is the auth token set in SendRequest.
            SendRequest(RETRIEVE_USER_LIKED_PUBLIC_SPACE_WEB_API, WEB_REQUEST_METHOD.Post, null, inCb, inErrorCb);
        }

        public void AddUserVisitedPublicSpaceRequest(AddUserVisitedPublicSpaceInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(ADD_USER_VISITED_PUBLIC_SPACE_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        /// <summary>
        /// All endpoints here share this, so JSON encoding and the auth token are set the same way
        /// for each.
        /// </summary>
        private void SendRequest(string inApi, WEB_REQUEST_METHOD inMethod, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = inApi;
            webApi.m_Method = inMethod;
            webApi.m_UseJson = true;
            // Any link in this chain may be null. The request is still sent then, without an auth
            // token, rather than throwing.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrorCb;

            // Nothing is returned here; callers must wait for one of the two delegates.
            WebRequestManager.Instance.ExecuteWebRequest(webApi);
        }
    }
}
