using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.TableEvents;
using VRMeeting.Session;
using VRMeeting.Table;
using Random = UnityEngine.Random;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
         #region task 283 Translate new gen avatar image 
        /// <summary>
        /// Posts inData to the avatar data server and fetches the resized snapshot as a file.
        /// inDownloadCb is registered as the download-complete handler, inCb and inErrorCb take
        /// string results, and inTimeout (default 20) is passed to WebRequestManager unchanged.
        /// </summary>
        public void DownloadNewGenAvatarSnapshotTextureRequest(NewGenSnapshotResizeDataWithId inData, CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDownloadCb, CallbackDefs.StringDelegate inErrorCb, int inTimeout = 20)
        {
            WebRequestData newWebData = new WebRequestData();

            // The avatar requests set m_Url explicitly to AccessAvatarDataUrl. Requests that leave
            // m_Url unset, such as the content room and note calls, rely on whatever default
            // WebRequestManager applies.
            newWebData.m_Url = WebRequestManager.Instance.AccessAvatarDataUrl;
            newWebData.m_Api = DOWNLOAD_AVATAR_SNAPSHOT_TEXTURE_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Post;
            newWebData.m_UseJson = true;

            // The token is copied only when every link from instance through Profile is non-null.
            // Otherwise m_AuthToken keeps the value a new WebRequestData starts with, and the
            // request is still sent.
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            newWebData.m_Data = inData;
            newWebData.m_Cb = inCb;
            newWebData.m_ErrorCb = inErrorCb;
            newWebData.m_WebRequestDownloadComplete = inDownloadCb;
            newWebData.m_TimeOut = inTimeout;

            // Dispatches as a file download so that the download-complete handler set above is
            // invoked for the response.
            WebRequestManager.Instance.DownloadFile(newWebData);
        }
         /// <summary>
         /// Same flow as the snapshot download, but it sends an avatar id payload to the head
         /// snapshot API and uses the same default timeout.
         /// </summary>
         public void DownloadNewGenAvatarHeadSnapshotTextureRequest(NewGenAvatarIdData inData, CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDownloadCb, CallbackDefs.StringDelegate inErrorCb, int inTimeout = 20)
        {
            WebRequestData newWebData = new WebRequestData();

            newWebData.m_Url = WebRequestManager.Instance.AccessAvatarDataUrl;
            newWebData.m_Api = DOWNLOAD_AVATAR_HEAD_SNAPSHOT_TEXTURE_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Post;
            newWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            newWebData.m_Data = inData;
            newWebData.m_Cb = inCb;
            newWebData.m_ErrorCb = inErrorCb;
            newWebData.m_WebRequestDownloadComplete = inDownloadCb;
            newWebData.m_TimeOut = inTimeout;

            WebRequestManager.Instance.DownloadFile(newWebData);
        }
        /// <summary>
        /// Requests the account's avatar list. No timeout or download handler is set, and the JSON
        /// response string is handed to inCb as is.
        /// </summary>
        public void GetCurrentAvatarListRequest(NewGenAvatarAccountData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData newWebData = new WebRequestData();

            newWebData.m_Url = WebRequestManager.Instance.AccessAvatarDataUrl;
            newWebData.m_Api = GET_NEW_GEN_AVATAR_LIST_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Post;
            newWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            newWebData.m_Data = inData;
            newWebData.m_Cb = inCb;
            newWebData.m_ErrorCb = inErrorCb;

            // Uses ExecuteImmediately, the same dispatch path the share-status methods select when
            // immediatelyRequest is true.
            WebRequestManager.Instance.ExecuteImmediately(newWebData);
        }
           #endregion

        #region task 259 Get PDF Content from Server

        /// <summary>
        /// Stores inCb in getContentRoomPdfCb and lets OnGetContentRoomPdfComplete turn the
        /// response into a PdfFileData. inErrorCb is passed straight to the manager, so failures
        /// never reach the stored delegate.
        /// </summary>
        public void GetContentRoomPdfDataRequest(RetrieveContentRoomData inData, GetContentRoomPdfCb inCb,
            CallbackDefs.StringDelegate inErrorCb)
        {
            getContentRoomPdfCb = inCb;

            WebRequestData newWebData = new WebRequestData();

            // m_Url is left unset here, as in the other content room, note and table requests.
            newWebData.m_Api = GET_PDF_DATA_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Post;
            newWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            newWebData.m_Data = inData;
            newWebData.m_Cb = OnGetContentRoomPdfComplete;
            newWebData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(newWebData);
        }

        /// <summary>
        /// Parses the content room PDF response with three outcomes. An empty or null string calls
        /// nothing, so the caller gets no callback. The literal text null, or a serialized empty
        /// JSON string, calls the stored delegate with null to mean no PDF data. Any other text is
        /// parsed with JsonUtility and passed on.
        /// </summary>
        private void OnGetContentRoomPdfComplete(string inStr)
        {
            Debug.Log($"[VrMeetingWebServiceHelper::OnGetContentRoomPdfComplete] str : {inStr}");
            if (!string.IsNullOrEmpty(inStr))
            {
                // The verbatim literal here is two double-quote characters, that is, a serialized
                // empty string, and it is treated the same as JSON null.
                if (inStr == "null" || inStr == @"""""")
                {
                    Debug.Log($"[VrMeetingWebServiceHelper::OnGetContentRoomPdfComplete] current pdf data is null");
                    if (getContentRoomPdfCb != null)
                    {
                        getContentRoomPdfCb(null);
                    }
                }
                else
                {
                    // JsonUtility matches the serialized fields of PdfFileData by name, so keys in
                    // the body must match those field names exactly to be filled.
                    PdfFileData pdfData = JsonUtility.FromJson<PdfFileData>(inStr);
                    if (pdfData == null)
                    {
                        Debug.LogError($"[VrMeetingWebServiceHelper::OnGetContentRoomPdfComplete] current pdf data is null");
                    }
                    // The delegate is called even when parsing gave null, so receivers must accept
                    // a null PdfFileData from both branches.
                    if (getContentRoomPdfCb != null)
                    {
                        getContentRoomPdfCb(pdfData);
                    }
                }
            }
        }
        #endregion
        #region  task 281 content room download image with index
        /// <summary>
        /// Same stored-delegate pattern as GetContentRoomPdfDataRequest, but it targets the
        /// per-screen API, and its result is a PdfFileDataForAllScreens covering the screens in the
        /// response.
        /// </summary>
        public void GetContentRoomPdfDataScreensRequest(RetrieveContentRoomDataScreens inData, GetContentRoomPdfWithScreenIndexCb inCb,
            CallbackDefs.StringDelegate inErrorCb)
        {

            // This is a separate field from getContentRoomPdfCb, so a single-PDF request and a
            // per-screen request can be pending together without replacing each other's delegate.
            getContentRoomPdfScreensCb = inCb;

            WebRequestData newWebData = new WebRequestData();

            newWebData.m_Api = GET_PDF_DATA_SCREENS_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Post;
            newWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            newWebData.m_Data = inData;
            newWebData.m_Cb = OnGetContentRoomPdfScreensComplete;
            newWebData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(newWebData);
        }

        /// <summary>
        /// Handles the per-screen response with the same three outcomes as
        /// OnGetContentRoomPdfComplete: empty input calls nothing, null or an empty JSON string
        /// yields null, and any other text is parsed.
        /// </summary>
        private void OnGetContentRoomPdfScreensComplete(string inStr)
        {
            Debug.Log($"[VrMeetingWebServiceHelper::OnGetContentRoomPdfScreensComplete]");
            if (!string.IsNullOrEmpty(inStr))
            {
                if (inStr == "null" || inStr == @"""""")
                {
                    Debug.Log($"[VrMeetingWebServiceHelper::OnGetContentRoomPdfScreensComplete] current pdf data is null");
                    if (getContentRoomPdfScreensCb != null)
                    {
                        getContentRoomPdfScreensCb(null);
                    }
                }
                else
                {
                    // The raw body is wrapped as the value of a single screens key before
                    // Newtonsoft deserializes it, so a top-level array binds to whichever member
                    // of PdfFileDataForAllScreens matches screens. For example, a body
                    // [{...},{...}] becomes {"screens":[{...},{...}]}, giving two entries.
                    PdfFileDataForAllScreens pdfData = Newtonsoft.Json.JsonConvert.DeserializeObject<PdfFileDataForAllScreens>($"{{\"screens\":{inStr}}}");
                    if (pdfData == null)
                    {
                        Debug.LogError(
                            $"[VrMeetingWebServiceHelper::OnGetContentRoomPdfScreensComplete] current pdf data is null");
                    }
                    // As in the single-PDF handler, a null parse result is still forwarded after
                    // the error log.
                    if (getContentRoomPdfScreensCb != null)
                    {
                        getContentRoomPdfScreensCb(pdfData);
                    }
                }
            }
        }
        #endregion
        #region task 257 content room change pdf index
        /// <summary>
        /// Targets ServerUrl explicitly and returns the chosen page as a download handled by
        /// inDownloadFileCb, while inCb and inErrorCb receive string results.
        /// </summary>
        public void OpenPdfPageIndexRequest(FilePdfInputData inData, WebRequestDownloadComplete inDownloadFileCb, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData newWebData = new WebRequestData();
            newWebData.m_Url = WebRequestManager.Instance.ServerUrl;
            newWebData.m_Api = SHOW_PDF_PAGE_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Post;
            newWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            newWebData.m_Data = inData;
            newWebData.m_Cb = inCb;
            newWebData.m_ErrorCb = inErrorCb;
            newWebData.m_WebRequestDownloadComplete = inDownloadFileCb;

            WebRequestManager.Instance.DownloadFileImmediately(newWebData, false);

        }
         #endregion
        #region task 257 content room change pdf index
        /// <summary>
        /// Asks for the page count of a PDF. The count comes back to inCb as the raw response
        /// string, so the caller does any number parsing.
        /// </summary>
        public void GetPdfTotalPagesRequest(FileAndTokenData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData newWebData = new WebRequestData();

            newWebData.m_Api = GET_PDF_TOTAL_PAGES_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Post;
            newWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            newWebData.m_Data = inData;
            newWebData.m_Cb = inCb;
            newWebData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(newWebData);
        }
         #endregion
        #region task 260 start sharing pdf w/ page index
        /// <summary>
        /// Publishes the sharing state for a PDF page. immediatelyRequest picks the dispatch path:
        /// true goes through ExecuteImmediately and false through ExecuteWebRequest. Both paths use
        /// the same payload, token and callbacks.
        /// </summary>
        public void SetPdfShareStatusRequest(FilePdfInputData inData, bool immediatelyRequest, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log($"[VrMeetingWebServiceHelper::SetPdfShareStatusRequest]");
            WebRequestData newWebData = new WebRequestData();

            newWebData.m_Api = SET_SHARE_PDF_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Post;
            newWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            newWebData.m_Data = inData;

            newWebData.m_Cb = inCb;
            newWebData.m_ErrorCb = inErrorCb;

            if (immediatelyRequest)
                WebRequestManager.Instance.ExecuteImmediately(newWebData);
            else
                WebRequestManager.Instance.ExecuteWebRequest(newWebData);
        }
        
        /// <summary>
        /// Per-screen variant of SetPdfShareStatusRequest. It makes the same dispatch choice and
        /// sends FilePdfInputDataScreens to the screens API.
        /// </summary>
        public void SetPdfShareStatusScreensRequest(FilePdfInputDataScreens inData, bool immediatelyRequest, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log($"[VrMeetingWebServiceHelper::SetPdfShareStatusRequest]");
            WebRequestData newWebData = new WebRequestData();

            newWebData.m_Api = SET_SHARE_PDF_SCREENS_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Post;
            newWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            newWebData.m_Data = inData;

            newWebData.m_Cb = inCb;
            newWebData.m_ErrorCb = inErrorCb;

            if (immediatelyRequest)
                WebRequestManager.Instance.ExecuteImmediately(newWebData);
            else
                WebRequestManager.Instance.ExecuteWebRequest(newWebData);
        }
        #endregion

        #region PersonalData

        /// <summary>
        /// Writes personal profile data to the login server, with inData serialized as the JSON
        /// body.
        /// </summary>
        public void SetPersonalDataRequest(SetPersonalInfoData inData, CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log($"[SetPersonalDataRequest]");

            WebRequestData newWebData = new WebRequestData();
            
            // The personal data requests set m_Url to LoginServerUrl instead of leaving it unset
            // like the content room and table calls.
            newWebData.m_Url = WebRequestManager.Instance.LoginServerUrl;
            newWebData.m_Api = SET_PERSONAL_DATA_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Post;
            newWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            // A missing token is only logged. The request is still sent with that null or empty
            // token.
            if (string.IsNullOrEmpty(newWebData.m_AuthToken))
            {
                Debug.LogError($"[SetPersonalDataRequest] m_AuthToken is null or empty");
            }

            newWebData.m_Data = inData;
            newWebData.m_Cb = inCb;
            newWebData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(newWebData);
        }
        
        /// <summary>
        /// Reads personal data as a GET with m_UseJson false and m_Data set to null. The result
        /// string goes straight to inCb for the caller to parse.
        /// </summary>
        public void GetPersonalDataRequest(RetrievePersonalInfoInputData inData, CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData newWebData = new WebRequestData();

            newWebData.m_Url = WebRequestManager.Instance.LoginServerUrl;
            newWebData.m_Api = GET_PERSONAL_DATA_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Get;
            newWebData.m_UseJson = false;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            newWebData.m_Data = null;
            newWebData.m_Cb = inCb;
            newWebData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(newWebData);
        }


        /// <summary>
        /// Same write as SetPersonalDataRequest, but to the church-specific API and without the
        /// empty-token log.
        /// </summary>
        public void SetPersonalDataInChurchRequest(SetPersonalInfoData inData, CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData newWebData = new WebRequestData();

            newWebData.m_Url = WebRequestManager.Instance.LoginServerUrl;
            newWebData.m_Api = SET_PERSONAL_DATA_IN_CHURCH_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Post;
            newWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            newWebData.m_Data = inData;
            newWebData.m_Cb = inCb;
            newWebData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(newWebData);
        }

        /// <summary>
        /// Church-specific counterpart of GetPersonalDataRequest, also sent as a GET with a null
        /// payload.
        /// </summary>
        public void GetPersonalDataInChurchRequest(RetrievePersonalInfoInputData inData, CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData newWebData = new WebRequestData();

            newWebData.m_Url = WebRequestManager.Instance.LoginServerUrl;
            newWebData.m_Api = GET_PERSONAL_DATA_IN_CHURCH_WEB_API;
            newWebData.m_Method = WEB_REQUEST_METHOD.Get;
            newWebData.m_UseJson = false;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            newWebData.m_Data = null;
            newWebData.m_Cb = inCb;
            newWebData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(newWebData);
        }

        #endregion


        #region PersonalNote

        //Switch User Note Configs
    public void GetPersonalNoteDataRequest(GetPersonalNoteContentModel inData, CallbackDefs.StringDelegate inCb,
        CallbackDefs.StringDelegate inErrorCb)
    {

        // The note requests post their models as JSON and pass inCb and inErrorCb through
        // untouched, so callers parse note content from the raw response themselves.
        WebRequestData newWebData = new WebRequestData();

        newWebData.m_Api = GET_PERSONAL_NOTE_DATA_WEB_API;
        newWebData.m_Method = WEB_REQUEST_METHOD.Post;
        newWebData.m_UseJson = true;

        if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
            null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
        {
            newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
        }
        newWebData.m_Data = inData;
        newWebData.m_Cb = inCb;
        newWebData.m_ErrorCb = inErrorCb;

        WebRequestManager.Instance.ExecuteWebRequest(newWebData);
    }

    /// <summary>
    /// Appends content to the user's note. The server's response string is returned through inCb
    /// without parsing.
    /// </summary>
    public void AppendPersonalNoteContentRequest(AppendPersonalNoteContentModel inData, CallbackDefs.StringDelegate inCb,
        CallbackDefs.StringDelegate inErrorCb)
    {

        WebRequestData newWebData = new WebRequestData();

        newWebData.m_Api = APPEND_PERSONAL_NOTE_CONTENT_WEB_API;
        newWebData.m_Method = WEB_REQUEST_METHOD.Post;
        newWebData.m_UseJson = true;

        if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
            null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
        {
            newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
        }
        newWebData.m_Data = inData;
        newWebData.m_Cb = inCb;
        newWebData.m_ErrorCb = inErrorCb;
        

        WebRequestManager.Instance.ExecuteWebRequest(newWebData);
    }

    /// <summary>
    /// Clears the note's contents using the same request shape as the other note calls.
    /// </summary>
    public void ClearPersonlNoteContentsRequest(ClearPersonalNoteContentModel inData, CallbackDefs.StringDelegate inCb,
        CallbackDefs.StringDelegate inErrorCb)
    {

        WebRequestData newWebData = new WebRequestData();

        newWebData.m_Api = CLEAR_PERSONAL_NOTE_CONTENTS_WEB_API;
        newWebData.m_Method = WEB_REQUEST_METHOD.Post;
        newWebData.m_UseJson = true;

        if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
            null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
        {
            newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
        }
        newWebData.m_Data = inData;
        newWebData.m_Cb = inCb;
        newWebData.m_ErrorCb = inErrorCb;

        WebRequestManager.Instance.ExecuteWebRequest(newWebData);
    }

    /// <summary>
    /// Creates a new note by posting a ClearPersonalNoteContentModel, so the payload fields are the
    /// ones that model defines.
    /// </summary>
    public void CreateNewNoteRequest(ClearPersonalNoteContentModel inData, CallbackDefs.StringDelegate inCb,
        CallbackDefs.StringDelegate inErrorCb)
    {

        WebRequestData newWebData = new WebRequestData();

        newWebData.m_Api = CREATE_NEW_PERSONAL_NOTE_WEB_API;
        newWebData.m_Method = WEB_REQUEST_METHOD.Post;
        newWebData.m_UseJson = true;

        if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
            null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
        {
            newWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
        }
        newWebData.m_Data = inData;
        newWebData.m_Cb = inCb;
        newWebData.m_ErrorCb = inErrorCb;

        WebRequestManager.Instance.ExecuteWebRequest(newWebData);
    }


    #endregion
         #region task 183 Table Manager
        /// <summary>
        /// Stores inCb in getTablesDataCb and routes both success and failure through private
        /// handlers. The caller therefore gets a table array or null plus a
        /// TableSharingControlCode, never a raw string.
        /// </summary>
        public void GetTablesDataRequest(GetMeetingTablesInputModel inData, TableRequestCallbackDef.GetTablesDataCallback inCb)
        {
            getTablesDataCb = inCb;
            WebRequestData tempNewWebData = new WebRequestData();

            tempNewWebData.m_Api = GET_TABLES_DATA_WEB_API;
            tempNewWebData.m_Method = WEB_REQUEST_METHOD.Post;
            tempNewWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                tempNewWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            tempNewWebData.m_Data = inData;
            tempNewWebData.m_Cb = OnGetTablesDataComplete;
            tempNewWebData.m_ErrorCb = OnGetTablesDataError;

            WebRequestManager.Instance.ExecuteWebRequest(tempNewWebData);

        }

        /// <summary>
        /// Converts the table list response into TableData objects. Empty input and the literal
        /// null report TableDataNotFound with null. Otherwise each non-null table becomes one
        /// TableData, and if none remain the result is again null with TableDataNotFound. Example:
        /// three tables with the second one null yield an array of two, reported as Normal.
        /// </summary>
        private void OnGetTablesDataComplete(string inStr)
        {
            if (string.IsNullOrEmpty(inStr)||inStr == "null")
            {
                Debug.LogError("[VrMeetingWebServiceHelper][OnGetTablesDataComplete] Got null or empty table data");
                
                if (getTablesDataCb != null)
                {
                    getTablesDataCb(null, VRMeeting.Table.TableRequestCallbackDef.TableSharingControlCode.TableDataNotFound);
                }
            }
            else
            {
                // If Newtonsoft returns null, the loop is skipped and the empty-list branch below
                // reports TableDataNotFound.
                var tempModel = Newtonsoft.Json.JsonConvert.DeserializeObject<MeetingAllTablesModel>(inStr);
                List<VRMeeting.Table.TableData> tables = new List<VRMeeting.Table.TableData>();
                if (tempModel != null)
                {
                    for (int i = 0; i < tempModel.Tables.Length; ++i)
                    {
                        // Null entries are skipped rather than producing a TableData, so the
                        // output array can be shorter than Tables.
                        if (tempModel.Tables[i] != null )
                        {
                            // The seats are sorted in place before copying, so the order of the
                            // resulting seat list follows SeatIndexComparer rather than the order
                            // the server sent. Each Seat receives only occupiedUserId, taken from
                            // the model seat's UserGuid.
                            Array.Sort(tempModel.Tables[i].Seats, new SeatIndexComparer());
                            List<VRMeeting.Table.Seat> tableSeats = new List<VRMeeting.Table.Seat>(); 
                            for (int j = 0; j < tempModel.Tables[i].Seats.Length; ++j)
                            {
                                VRMeeting.Table.Seat tempSeat = new VRMeeting.Table.Seat();

                                tempSeat.occupiedUserId = tempModel.Tables[i].Seats[j].UserGuid;
                                
                                tableSeats.Add(tempSeat);
                            }

                            // Shape and Size arrive as numbers and are cast to the enums by value.
                            // C# accepts an undefined number in such a cast without error, so an
                            // unknown code becomes an enum value with no named member. The table's
                            // UserGuid and the sorted seat list complete the TableData.
                            VRMeeting.Table.TableData tempData =
                                new VRMeeting.Table.TableData((VRMeeting.Table.TableShape) tempModel.Tables[i].Shape,
                                    (VRMeeting.Table.TableSize) tempModel.Tables[i].Size,
                                    tempModel.Tables[i].UserGuid,tableSeats);

                            tables.Add(tempData);
                        }
                    }

                }

                // An empty list is treated the same as a missing response, so the callback never
                // receives an empty array.
                if (tables.Count > 0)
                {
                    if (getTablesDataCb != null)
                    {
                        getTablesDataCb(tables.ToArray(), VRMeeting.Table.TableRequestCallbackDef.TableSharingControlCode.Normal);
                    }
                }
                else
                {
                    if (getTablesDataCb != null)
                    {
                        getTablesDataCb(null, VRMeeting.Table.TableRequestCallbackDef.TableSharingControlCode.TableDataNotFound);
                    }
                    return; 
                }
            }
        }
        /// <summary>
        /// Maps a failed table fetch to a control code. Error text containing timeout in any letter
        /// case gives NetworkTimeOut, and everything else gives TableDataNotFound.
        /// </summary>
        private void OnGetTablesDataError(string inError)
        {
            if (getTablesDataCb != null)
            {
                // Lowercasing first makes the test case-insensitive. For example, Request timeout
                // becomes request timeout and matches.
                if (inError.ToLower().Contains("timeout"))
                {
                    getTablesDataCb(null,
                        VRMeeting.Table.TableRequestCallbackDef.TableSharingControlCode.NetworkTimeOut);
                }
                else
                {
                    getTablesDataCb(null, VRMeeting.Table.TableRequestCallbackDef.TableSharingControlCode.TableDataNotFound);
                }
            }
        }
        /// <summary>
        /// Stores inCb in tableShareCb and registers handlers that both call it and raise an
        /// EventBus event, so listeners that hold no callback still learn the outcome.
        /// </summary>
        public void ShareTableRequest(ShareMeetingTableInputModel inData, TableRequestCallbackDef.TableShareCallback inCb)
        {
            tableShareCb = inCb;

            WebRequestData tempNewWebData = new WebRequestData();

            tempNewWebData.m_Api = SHARE_TABLE_WEB_API;
            tempNewWebData.m_Method = WEB_REQUEST_METHOD.Post;
            tempNewWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                tempNewWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            tempNewWebData.m_Data = inData;
            tempNewWebData.m_Cb = OnShareTableComplete;
            tempNewWebData.m_ErrorCb = OnShareTableError;

            WebRequestManager.Instance.ExecuteWebRequest(tempNewWebData);

        }

        /// <summary>
        /// Any successful response counts as a share. The body is not read, the callback gets true
        /// with Normal, and then RequestShareTableSucceedEvent is raised whether or not a callback
        /// was stored.
        /// </summary>
        private void OnShareTableComplete(string inStr)
        {
            if (tableShareCb != null)
            {
                tableShareCb(true, VRMeeting.Table.TableRequestCallbackDef.TableSharingControlCode.Normal);
            }
            
            EventBus.TriggerEvent(new RequestShareTableSucceedEvent());
        }

        /// <summary>
        /// Matches the error text exactly and case-sensitively, unlike OnGetTablesDataError's
        /// contains-timeout test. Only the two strings below get specific codes. Any other text,
        /// including a timeout message with different casing, stays Others.
        /// </summary>
        private void OnShareTableError(string inStr)
        {
            TableRequestCallbackDef.TableSharingControlCode tempErrorCode =
                TableRequestCallbackDef.TableSharingControlCode.Others;
            switch (inStr)
            {
                case "ERROR_MEETING_TABLE_SHARE_TABLE_ALREADY_OCCUPIED_BY_OTHERS":
                    tempErrorCode = TableRequestCallbackDef.TableSharingControlCode.TableIsAlreadyShared;
                    break;
                case "Request timeout":
                    tempErrorCode = TableRequestCallbackDef.TableSharingControlCode.NetworkTimeOut;
                    break;
            }
            // The callback runs before the failure event, and both carry the same code.
            if (tableShareCb != null)
            {
                tableShareCb(false, tempErrorCode);
            }
            EventBus.TriggerEvent(new RequestShareTableFailEvent(tempErrorCode));
        }
        /// <summary>
        /// Closes a shared table using the same input model as ShareTableRequest, keeping the
        /// delegate in closeTableCb for the completion handler.
        /// </summary>
        public void CloseTableRequest(ShareMeetingTableInputModel inData, TableRequestCallbackDef.TableCloseCallback inCb)
        {
            closeTableCb = inCb;

            WebRequestData tempNewWebData = new WebRequestData();

            tempNewWebData.m_Api = CLOSE_TABLE_WEB_API;
            tempNewWebData.m_Method = WEB_REQUEST_METHOD.Post;
            tempNewWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                tempNewWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            tempNewWebData.m_Data = inData;
            tempNewWebData.m_Cb = OnCloseTableComplete;
            tempNewWebData.m_ErrorCb = OnCloseTableError;

            WebRequestManager.Instance.ExecuteWebRequest(tempNewWebData);
        }

        /// <summary>
        /// As with share success, the body is ignored and success is reported as true with Normal,
        /// but no EventBus event is raised here.
        /// </summary>
        private void OnCloseTableComplete(string inStr)
        {
            if (closeTableCb != null)
            {
                closeTableCb(true, VRMeeting.Table.TableRequestCallbackDef.TableSharingControlCode.Normal);
            }
        }
        #endregion


    }


}
