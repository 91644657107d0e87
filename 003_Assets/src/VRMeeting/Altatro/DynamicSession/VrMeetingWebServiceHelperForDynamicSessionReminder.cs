using CallbackDefs;
using VRMeeting.Data;

namespace VRMeeting.Altatro.DynamicSession
{
    // Web requests for the self user's dynamic session reminders.
    public class VrMeetingWebServiceHelperForDynamicSessionReminder
    {
        private const string RETRIEVE_MY_REMINDERS_WEB_API = "vfbdynamicsessionreminder/retrievemyreminders";
        private const string REMOVE_MY_REMINDER_WEB_API = "vfbdynamicsessionreminder/removemyreminder";
        private const string RESET_MY_REMINDER_UPDATE_TIME_WEB_API = "vfbdynamicsessionreminder/resetmyreminderupdatetime";

        /// <summary>
        /// All three calls post JSON through SendRequest. Success and failure come back only
        /// through the two callbacks.
        /// </summary>
        public void RetrieveMyRemindersRequest(StringDelegate inCb, StringDelegate inErrorCb)
        {
            // Sends no body, since the data is null.
            SendRequest(RETRIEVE_MY_REMINDERS_WEB_API, WEB_REQUEST_METHOD.Post, null, inCb, inErrorCb);
        }

        public void RemoveMyReminderRequest(RemoveMyReminderRequestInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(REMOVE_MY_REMINDER_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        /// <summary>
        /// Reuses the remove request's input type as its body.
        /// </summary>
        public void ResetMyReminderUpdateTimeRequest(RemoveMyReminderRequestInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RESET_MY_REMINDER_UPDATE_TIME_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        private void SendRequest(string inApi, WEB_REQUEST_METHOD inMethod, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = inApi;
            webApi.m_Method = inMethod;
            webApi.m_UseJson = true;
            // If any link in this chain is missing, no auth token is set and the request is still
            // sent.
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
