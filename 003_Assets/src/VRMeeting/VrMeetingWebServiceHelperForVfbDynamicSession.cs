using CallbackDefs;
using VRMeeting.Data;
using VRMeeting.Altatro.DynamicSession;

namespace VRMeeting
{
    // Web requests for the dynamic (scheduled) sessions of VFB spaces and the users allowed to join them.
    public class VrMeetingWebServiceHelperForVfbDynamicSession
    {
        /// <summary>
        /// All paths are relative to the manager's serverUrl, and all go as JSON POSTs through its
        /// ordered queue. A remove issued after an add therefore reaches the server after it.
        /// </summary>
        private const string ADD_DYNAMIC_SESSION_WEB_API = "vfbdynamicsession/adddynamicsession";
        private const string CHECK_IF_ADD_DYNAMIC_SESSION_WEB_API = "vfbdynamicsession/checkifadddynamicsession";
        private const string UPDATE_DYNAMIC_SESSION_WEB_API = "vfbdynamicsession/updatedynamicsession";
        private const string REMOVE_DYNAMIC_SESSION_WEB_API = "vfbdynamicsession/removedynamicsession";
        private const string RETRIEVE_DYNAMIC_SESSION_BY_ID_WEB_API = "vfbdynamicsession/retrievedynamicsessionbyid";
        private const string RETRIEVE_DYNAMIC_SESSION_TIME_PERIOD_WEB_API = "vfbdynamicsession/retrievedynamicsessiontimeperiod";
        /// <summary>
        /// SendRequest still attaches a token to this call whenever a profile is signed in.
        /// </summary>
        private const string RETRIEVE_DYNAMIC_SESSION_TIME_PERIOD_WITHOUT_TOKEN_WEB_API = "vfbdynamicsession/retrievedynamicsessiontimeperiodwithouttoken";
        private const string REGISTER_USER_VALIDATION_OF_DYNAMIC_SESSION_WEB_API = "vfbdynamicsession/registeruservalidation";
        private const string UN_REGISTER_USER_VALIDATION_OF_DYNAMIC_SESSION_WEB_API = "vfbdynamicsession/unregisteruservalidation";
        private const string RETRIEVE_VALIDATE_USER_OF_DYNAMIC_SESSION_WEB_API = "vfbdynamicsession/retrievevalidateuser";
        private const string RETRIEVE_USER_VALIDATION_OF_DYNAMIC_SESSION_WEB_API = "vfbdynamicsession/retrieveuservalidationstatus";
        private const string CHECK_USER_VALIDATION_OF_CURRENT_DYNAMIC_SPACE_WEB_API = "vfbdynamicsession/checkuservalidationofcurrentsession";
        private const string VALIDATE_SESSION_ID_AND_CODE_WEB_API = "vfbdynamicsession/validatesessionidandcode";

        /// <summary>
        /// The add call takes the multi-day model, while the check call below takes
        /// AddDynamicSessionInputData, so one payload cannot serve both.
        /// </summary>
        public void AddDynamicSessionRequest(DynamicSessionDataWithMultiDay inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(ADD_DYNAMIC_SESSION_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void CheckIfAddDynamicSessionRequest(AddDynamicSessionInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(CHECK_IF_ADD_DYNAMIC_SESSION_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void UpdateDynamicSessionRequest(UpdateDynamicSessionInputModel inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(UPDATE_DYNAMIC_SESSION_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void RemoveDynamicSessionRequest(RemoveDynamicSessionInputModel inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(REMOVE_DYNAMIC_SESSION_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void RetrieveDynamicSessionByIdRequest(RetrieveDynamicSessionByIdInputModel inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_DYNAMIC_SESSION_BY_ID_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void RetrieveDynamicSessionTimePeriodRequest(RetrieveDynamicSessionTimePreiodInputModel inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_DYNAMIC_SESSION_TIME_PERIOD_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void RetrieveDynamicSessionTimePeriodWithoutTokenRequest(RetrieveDynamicSessionTimePreiodWithouTokenInputModel inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_DYNAMIC_SESSION_TIME_PERIOD_WITHOUT_TOKEN_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        /// <summary>
        /// Register and unregister are separate calls. Sent back to back, they reach the server in
        /// that order through the queue.
        /// </summary>
        public void RegisterUserValidationOfDynamicSessionRequest(RegisterUserValidationToDynamicSessionInputModel inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(REGISTER_USER_VALIDATION_OF_DYNAMIC_SESSION_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void UnRegisterUserValidationOfDynamicSessionRequest(UnRegisterUserValidationToDynamicSessionInputModel inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(UN_REGISTER_USER_VALIDATION_OF_DYNAMIC_SESSION_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void RetrieveValidateUserOfDynamicSessionRequest(RetrieveValidateUserOfDynamicSessionInputModel inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_VALIDATE_USER_OF_DYNAMIC_SESSION_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void RetrieveUserValidationOfDynamicSessionRequest(RetrieveUserValidationStatusInputModel inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_USER_VALIDATION_OF_DYNAMIC_SESSION_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void CheckUserValidationOfCurrentDynamicSpaceRequest(CheckUserValidationOfCurrentDynamicSessionInputModel inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(CHECK_USER_VALIDATION_OF_CURRENT_DYNAMIC_SPACE_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        public void ValidateSessionIdAndCodeRequest(ValidateSessionIdAndCodeInputModel inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(VALIDATE_SESSION_ID_AND_CODE_WEB_API, WEB_REQUEST_METHOD.Post, inData, inCb, inErrorCb);
        }

        /// <summary>
        /// The url is left to the manager, and the token is read when the call is made, so a
        /// sign-in change affects only later calls. Server errors arrive at inErrorCb as a
        /// localisation key when the message is known, otherwise as the message itself.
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
