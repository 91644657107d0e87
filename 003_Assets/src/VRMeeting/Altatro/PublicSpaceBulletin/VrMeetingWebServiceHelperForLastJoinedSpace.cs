using CallbackDefs;
using VRMeeting.Data;

namespace VRMeeting.Altatro.PublicSpaceBulletin
{
    // Web requests for the space that the user joined last.
    public class VrMeetingWebServiceHelperForLastJoinedSpace
    {
        private const string RETRIEVE_LAST_JOINED_SPACE_DATA_WEB_API = "lastjoinedspace/retrievelastjoinedspace";
        private const string SET_LAST_JOINED_SPACE_DATA_WEB_API = "lastjoinedspace/setlastjoinedspace";
        private const string REMOVE_LAST_JOINED_SPACE_DATA_WEB_API = "lastjoinedspace/removelastjoinedspace";
        private const string REMOVE_SELF_LAST_JOINED_SPACE_DATA_WEB_API = "lastjoinedspace/removeselflastjoinedspace";

        public void RetrieveLastJoinedSpaceData(StringDelegate inCb, StringDelegate inErrorCb)
        {
            // No body data is passed, so the server has to tell which user is asking from the
            // token alone.
            SendRequest(RETRIEVE_LAST_JOINED_SPACE_DATA_WEB_API, WEB_REQUEST_METHOD.Post, null, inCb, inErrorCb);
        }

        public void SetLastJoinedSpaceData(SetLastJoinedSpaceRequestInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(SET_LAST_JOINED_SPACE_DATA_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void RemoveLastJoinedSpaceData(RemoveLastJoinedSpaceRequestInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(REMOVE_LAST_JOINED_SPACE_DATA_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        /// <summary>
        /// Same input type as RemoveLastJoinedSpaceData, but it posts to a different endpoint.
        /// </summary>
        public void RemoveSelfLastJoinedSpaceData(RemoveLastJoinedSpaceRequestInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(REMOVE_SELF_LAST_JOINED_SPACE_DATA_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        /// <summary>
        /// All four endpoints share this path, so each is sent as JSON through the same request
        /// manager.
        /// </summary>
        private void SendRequest(string inApi, WEB_REQUEST_METHOD inMethod, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = inApi;
            webApi.m_Method = inMethod;
            webApi.m_UseJson = true;
            // Each link is checked because the token is attached only when the data manager, user
            // data, current user and profile all exist; otherwise m_AuthToken keeps its default
            // and the request still goes out.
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
