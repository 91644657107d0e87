using CallbackDefs;
using VRMeeting.Data;

namespace VRMeeting.Menu.SavedContents
{
    // Web requests for the saved contents (snapshots) of a meeting room: list, create, delete and load.
    public class VrMeetingWebServiceHelperForSavedContents
    {
        /// <summary>
        /// Paths of the saved-contents endpoints, one for each request below.
        /// </summary>
        private const string RETRIEVE_SAVED_MEETING_ROOM_CONTENT_LIST_WEB_API = "savedcontents/retrievesavedmeetingroomcontentlist";
        private const string CREATE_SAVED_MEETING_ROOM_CONTENTS_WEB_API = "savedcontents/createsavedmeetingroomcontents";
        private const string DELETE_SAVED_MEETING_ROOM_CONTENT_WEB_API = "savedcontents/deletesavedmeetingroomcontent";
        private const string LOAD_SAVED_MEETING_ROOM_CONTENT_WEB_API = "savedcontents/loadsavedmeetingroomcontent";

        /// <summary>
        /// All four requests are JSON POSTs made through SendRequest, and the callbacks are passed
        /// on unchanged.
        /// </summary>
        public void RetrieveSavedMeetingRoomContentListRequest(RetrieveSavedMeetingRoomContentListInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_SAVED_MEETING_ROOM_CONTENT_LIST_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void CreateSavedMeetingRoomContentsRequest(CreateSavedMeetingRoomContentsInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(CREATE_SAVED_MEETING_ROOM_CONTENTS_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void DeleteSavedMeetingRoomContentRequest(DeleteSavedMeetingRoomContentInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(DELETE_SAVED_MEETING_ROOM_CONTENT_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void LoadSavedMeetingRoomContentRequest(LoadSavedMeetingRoomContentInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(LOAD_SAVED_MEETING_ROOM_CONTENT_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        /// <summary>
        /// Builds one request and hands it to WebRequestManager. m_UseJson marks inData to be sent
        /// as JSON.
        /// </summary>
        private void SendRequest(string inApi, WEB_REQUEST_METHOD inMethod, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = inApi;
            webApi.m_Method = inMethod;
            webApi.m_UseJson = true;
            // Each link is checked so that a missing manager, user or profile never stops the
            // request. In that case it is sent with m_AuthToken left unset.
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
