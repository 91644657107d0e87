using System;
using UnityEngine;
using CommonComponent;
using VRMeeting.Session;
using VRMeeting.PDS.Tool.Annotation;

namespace VRMeeting
{
    // Web requests for the annotations (sticky notes) of a meeting room.
    public class VrMeetingWebServiceHelperForAnnotation
    {
        private const string GET_ANNOTATION_DATA_WEB_API = "annotation/getannotationdata";
        private const string UPDATE_ANNOTATION_DATA_WEB_API = "annotation/updateannotationdata";
        private const string DELETE_ANNOTATION_DATA_WEB_API = "annotation/deleteannotationdata";
        private const string DELETE_ANNOTATION_DATAS_WEB_API = "annotation/deleteannotationdatas";
        private const string SET_ANNOTATION_EDITING_USER_WEB_API = "annotation/setannotationeditinguser";
        private const string FORCE_CLEAR_ANNOTATION_EDITING_USER_WEB_API = "annotation/forceclearannotationeditinguser";
        private const string UPLOAD_AS_TXT_FILE_WEB_API = "annotation/uploadastxtfile";
        private const string GET_PRIVATE_ANNOTATION_TXT_WEB_API = "annotation/getprivateannotationtxt";

        // GetAnnotationDataRequest : all annotations of the room
        public void GetAnnotationDataRequest(RetrieveContentRoomData inData, Action<AnnotationsData> inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SendRequest(GET_ANNOTATION_DATA_WEB_API, inData, ParseCb(inCb, inErrCb), inErrCb);
        }

        // UpdateAnnotationDataRequest : creates the annotation when it has no guid yet, updates it otherwise
        public void UpdateAnnotationDataRequest(SingleAnnotationData inData, Action<SingleAnnotationData> inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SendRequest(UPDATE_ANNOTATION_DATA_WEB_API, inData, ParseCb(inCb, inErrCb), inErrCb);
        }

        // DeleteAnnotationDataRequest
        public void DeleteAnnotationDataRequest(SingleAnnotationData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // The answer goes back as the raw string, without parsing.
            SendRequest(DELETE_ANNOTATION_DATA_WEB_API, inData, inCb, inErrCb);
        }

        // DeleteAnnotationDatasRequest
        public void DeleteAnnotationDatasRequest(DeleteAnnotationDatasInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SendRequest(DELETE_ANNOTATION_DATAS_WEB_API, inData, inCb, inErrCb);
        }

        // SetAnnotationEditingUserRequest
        public void SetAnnotationEditingUserRequest(SetAnnotationEditingUserIdInputData inData, Action<SingleAnnotationData> inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SendRequest(SET_ANNOTATION_EDITING_USER_WEB_API, inData, ParseCb(inCb, inErrCb), inErrCb);
        }

        // ForceClearAnnotationEditingUserRequest : clears the editor of an annotation whose editor went offline
        public void ForceClearAnnotationEditingUserRequest(SetAnnotationEditingUserIdInputData inData, Action<SingleAnnotationData> inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SendRequest(FORCE_CLEAR_ANNOTATION_EDITING_USER_WEB_API, inData, ParseCb(inCb, inErrCb), inErrCb);
        }

        // UploadAsTxtFileRequest
        public void UploadAsTxtFileRequest(UploadAsTxtFileInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SendRequest(UPLOAD_AS_TXT_FILE_WEB_API, inData, inCb, inErrCb);
        }

        // GetPrivateAnnotationTxtRequest : returns the raw json of AnnotationTxtData
        public void GetPrivateAnnotationTxtRequest(GetAnnotationTxtInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SendRequest(GET_PRIVATE_ANNOTATION_TXT_WEB_API, inData, inCb, inErrCb);
        }

        /// <summary>
        /// Wraps a typed callback: the answer is parsed with JsonUtility into T. Only a non-null
        /// result reaches inCb; otherwise inErrCb gets the type name and the raw answer.
        /// </summary>
        private CallbackDefs.StringDelegate ParseCb<T>(Action<T> inCb, CallbackDefs.StringDelegate inErrCb) where T : class
        {
            return (string inStr) =>
            {
                T tempData = null;
                try
                {
                    // Parse exceptions are caught and logged here, so a malformed answer becomes
                    // an error callback instead of escaping from the success path.
                    tempData = JsonUtility.FromJson<T>(inStr);
                }
                catch (Exception e)
                {
                    Debug.LogError("[VrMeetingWebServiceHelperForAnnotation] Unable to parse return string, raw str : " + inStr + ", e : " + e.Message);
                }

                // Covers both a caught exception and a parse that produced no object.
                if (null == tempData)
                {
                    if (null != inErrCb)
                    {
                        inErrCb("Unable to parse " + typeof(T).Name + " : " + inStr);
                    }
                    return;
                }

                if (null != inCb)
                {
                    inCb(tempData);
                }
            };
        }

        /// <summary>
        /// No url is set, unlike the Agora helper, and no version is added to the data. The token
        /// is set only when the profile chain exists.
        /// </summary>
        private void SendRequest(string inApi, object inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            WebRequestData data = new WebRequestData();
            data.m_Api = inApi;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            data.m_UseJson = true;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = inData;
            data.m_Cb = inCb;
            data.m_ErrorCb = inErrCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }
    }
}
