/*
 * Builds and sends the meeting client's HTTP calls through the shared WebRequestManager: joining
 * and leaving file rooms, setting custom scenes, updating display groups, listing, uploading,
 * downloading and deleting files, and PPT HLS conversion. Each public method fills a new
 * WebRequestData with a base URL, an API constant, POST or GET, a JSON-or-form flag, the payload
 * and the callbacks, then hands it to the manager. It also attaches the current user's profile
 * token whenever the whole UsersData.Me.Profile chain exists. Join, custom-scene, file-list and
 * upload calls store the caller's callback in a class field and send the raw response through a
 * private handler, which can reshape it first. The other calls pass callbacks straight to the
 * manager, except leaving, which passes none. Each stored callback lives in one field, so a newer
 * call of the same kind replaces the older callback before its response arrives.
 */
using System;
using UnityEngine;
using CommonComponent;
using VRMeeting.Data;
using VRMeeting.Session;
using VRMeeting.Events.UI;
using FileOpUiEvents = VRMeeting.Events.UI.FileOpUiEvents;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
        /// <summary>
        /// Callback type for both join requests. It receives the parsed join response after
        /// OnJoinFileRoomComplete has normalized every storage address.
        /// </summary>
        public delegate void JoinFileRoomRequestCb(VRMeeting.Events.UI.FileStorageMainUiEvents.JoinFileRoomBtnClickEvent data);

        /// <summary>
        /// Posts the room entry data as JSON to the login server's join API. The manager calls
        /// OnJoinFileRoomComplete with the raw response, so p_cb is kept in m_joinFileRoomRequestCb
        /// instead of going with the request. The error callback goes to the manager as is and
        /// never touches that field.
        /// </summary>
        public void JoinFileRoomRequest(
            EnterContentRoomData p_data,
            JoinFileRoomRequestCb p_cb,
            CallbackDefs.StringDelegate p_errorCb
            )
        {
            Debug.Log("[Enter][JoinFileRoomRequest] time : " + Time.realtimeSinceStartup);
            // Stored before the request is issued, so it is in place when OnJoinFileRoomComplete
            // runs. A second join call made before the first response replaces it, and both
            // responses then reach the newer callback.
            m_joinFileRoomRequestCb = p_cb;

            WebRequestData data;
            data = new WebRequestData();
            // Room joins go to the login server, not to the session address used by the file-list
            // and upload calls.
            data.m_Url = ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            data.m_Api = JOIN_FILEROOM_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            data.m_UseJson = true;
            // The token is attached only when the data manager, its users data, the current user
            // and that user's profile are all present. Otherwise the request goes out with
            // m_AuthToken left at its default. Every method below repeats this guard.
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = p_data;
            // Points the manager at the private handler rather than at p_cb, so addresses are
            // normalized before the caller sees them.
            data.m_Cb = OnJoinFileRoomComplete;
            data.m_ErrorCb = p_errorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);

            Debug.Log("[Leave][JoinFileRoomRequest] time : " + Time.realtimeSinceStartup);
        }

        /// <summary>
        /// Same flow as JoinFileRoomRequest; only the token-based payload type and the API constant
        /// differ. Both methods share OnJoinFileRoomComplete and m_joinFileRoomRequestCb, so
        /// starting one while the other is pending also replaces the stored callback.
        /// </summary>
        public void JoinFileRoomByTokenRequest(
            EnterContentRoomByTokenData p_data,
            JoinFileRoomRequestCb p_cb,
            CallbackDefs.StringDelegate p_errorCb
        )
        {
            Debug.Log("[Enter][JoinFileRoomByTokenRequest] time : " + Time.realtimeSinceStartup);
            m_joinFileRoomRequestCb = p_cb;

            WebRequestData data;
            data = new WebRequestData();
            data.m_Url = ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            data.m_Api = JOIN_FILEROOM_BY_TOKEN_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            data.m_UseJson = true;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = p_data;
            data.m_Cb = OnJoinFileRoomComplete;
            data.m_ErrorCb = p_errorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);

            Debug.Log("[Leave][JoinFileRoomByTokenRequest] time : " + Time.realtimeSinceStartup);
        }

        /// <summary>
        /// Parses the raw JSON into the join event. It then makes the top-level areaAddress and
        /// every areaList address end in a slash followed by the storage prefix, so later code can
        /// append paths to them directly. The prefix check is a case-insensitive substring test, so
        /// an address already holding the prefix anywhere only gets the slash fix.
        /// </summary>
        private void OnJoinFileRoomComplete(string p_str)
        {
            Debug.Log("[Enter][OnJoinFileRoomComplete] time : " + Time.realtimeSinceStartup);
            FileStorageMainUiEvents.JoinFileRoomBtnClickEvent joinRoomResult = JsonUtility.FromJson<FileStorageMainUiEvents.JoinFileRoomBtnClickEvent>(p_str);

            if (!joinRoomResult.areaAddress.EndsWith("/"))
            {
                joinRoomResult.areaAddress += '/';
            }

            // The slash is added first so the prefix joins as its own path segment. ToLower on
            // both sides makes "Store/" and "store/" count as the same.
            if (!joinRoomResult.areaAddress.ToLower().Contains(ManagerComponent<WebRequestManager>.Instance.MeetingStoragePrefix.ToLower()))
            {
                joinRoomResult.areaAddress += ManagerComponent<WebRequestManager>.Instance.MeetingStoragePrefix;
            }

            // Each listed area gets the same two-step normalization as the top-level address,
            // written in place into the parsed array.
            for (int i = 0; i < joinRoomResult.areaList.Length; i++)
            {
                if (!joinRoomResult.areaList[i].address.EndsWith("/"))
                {
                    joinRoomResult.areaList[i].address += '/';
                }

                if (!joinRoomResult.areaList[i].address.ToLower().Contains(ManagerComponent<WebRequestManager>.Instance.MeetingStoragePrefix.ToLower()))
                {
                    joinRoomResult.areaList[i].address += ManagerComponent<WebRequestManager>.Instance.MeetingStoragePrefix;
                }
            }

            // The event is delivered only if a callback is stored; with none, the normalized
            // result is discarded.
            if (this.m_joinFileRoomRequestCb != null)
            {
                this.m_joinFileRoomRequestCb(joinRoomResult);
            }
            Debug.Log("[Leave][OnJoinFileRoomComplete] time : " + Time.realtimeSinceStartup);
        }
        
        /// <summary>
        /// Posts the room-leave data as JSON to the login server's leave API and returns at once,
        /// with no result path back to the caller.
        /// </summary>
        public void LeaveFileRoomRequest(LeaveContentRoomData inData)
        {
            Debug.Log("[Enter][LeaveFileRoomRequest]");
            WebRequestData data;
            data = new WebRequestData();
            data.m_Url = ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            data.m_Api = LEAVE_FILEROOM_WEB_API;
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

            // With null callbacks, the response and any error are dropped, so callers get no
            // confirmation that the room was left.
            data.m_Cb       = null;
            data.m_ErrorCb  = null;

            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);

            Debug.Log("[Leave][LeaveFileRoomRequest]");
        }

        /// <summary>
        /// Posts custom scene data to the login server. The success callback goes into
        /// setCustomSceneRequestCb, and the manager is pointed at OnSetCustomSceneComplete, which
        /// passes the raw response on unchanged.
        /// </summary>
        public void SetCustomSceneRequest(
            CustomSceneData inData,
            CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrorCb
            )
        {
            Debug.Log("[Enter][SetCustomSceneRequest]");
            // Stored so OnSetCustomSceneComplete can find it; the error callback bypasses this
            // field.
            this.setCustomSceneRequestCb = inCb;

            WebRequestData data;
            data = new WebRequestData();
            data.m_Url = ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            data.m_Api = SET_CUSTOM_SCENE_WEB_API;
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
            data.m_Cb = OnSetCustomSceneComplete;
            data.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);

            Debug.Log("[Leave][SetCustomSceneRequest]");
        }

        /// <summary>
        /// Public, unlike the other completion handlers here, but it only relays inData to the
        /// stored callback. Calling it directly delivers whatever string is passed to the most
        /// recently registered scene callback.
        /// </summary>
        public void OnSetCustomSceneComplete(string inData)
        {
            Debug.Log("[Enter][OnSetCustomSceneComplete]");

            if (this.setCustomSceneRequestCb != null)
            {
                this.setCustomSceneRequestCb(inData);
            }

            Debug.Log("[Leave][OnSetCustomSceneComplete]");
        }

        /// <summary>
        /// Unlike the join and scene calls, both callbacks go to the manager directly. No field is
        /// written, so overlapping calls each keep their own callback.
        /// </summary>
        public void UpdateDisplayGroupOfMeetingRoomRequest(
            UpdateDisplayGroupOfMeetingRoomData inData,
            CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrorCb
            )
        {
            Debug.Log("[UpdateDisplayGroupOfMeetingRoomRequest][Enter]");
            WebRequestData data;
            data = new WebRequestData();
            data.m_Url = ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            data.m_Api = UPDATE_DISPLAY_GROUP_OF_MEETING_ROOM_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            data.m_UseJson = true; ;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = inData;
            data.m_Cb = inCb;
            data.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
            Debug.Log("[UpdateDisplayGroupOfMeetingRoomRequest][Leave]");
        }

        /// <summary>
        /// Callback type for file listing. Its argument is null when the response JSON could not be
        /// parsed, so receivers must check for that.
        /// </summary>
        public delegate void GetFileListRequestCb(FileOpUiEvents.ShowFileListEvent fileList);

        /// <summary>
        /// File listing goes to the session address from GetUsAddress rather than to the login
        /// server. It uses the same stored-callback pattern as joining: OnGetFileListComplete
        /// parses first, then calls m_getFileListRequestCb.
        /// </summary>
        public void GetFileListRequest(
            FileAndTokenData p_data,
            GetFileListRequestCb p_cb,
            CallbackDefs.StringDelegate p_errorCb
            )
        {
            this.m_getFileListRequestCb = p_cb;

            WebRequestData data;
            data = new WebRequestData();
            data.m_Url = VRMeetingDataManager.instance.SessionData.GetUsAddress();
            data.m_Api = GET_FILE_LIST_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            data.m_UseJson = true;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = p_data;
            data.m_Cb = OnGetFileListComplete;
            data.m_ErrorCb = p_errorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }

        private void OnGetFileListComplete(string p_str)
        {
            Debug.Log("[VrMeetingWebServiceHelper][OnGetFileListComplete]");

            // Starts as null so that a parse failure still leaves a defined value to hand on.
            FileOpUiEvents.ShowFileListEvent fileListResult = null;

            // A JsonUtility exception is caught and logged with the raw response instead of
            // propagating. The stored callback still runs and receives null, so this failure
            // surfaces through the success callback, not through p_errorCb.
            try
            {
                fileListResult = JsonUtility.FromJson<FileOpUiEvents.ShowFileListEvent>(p_str);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][OnGetFileListComplete] Parse get file list return JSON string failed, raw : " + p_str + ", exception : " + ex.Message);
            }

            if (this.m_getFileListRequestCb != null)
            {
                this.m_getFileListRequestCb(fileListResult);
            }
        }

        /// <summary>
        /// Builds a multipart form rather than JSON. It holds the token, the folder, the file bytes
        /// under "filetoupload" with the name from GetFileName, and the client version, and is
        /// posted to the upload API at the session address. The response goes through
        /// OnUploadFileWithTokenComplete to the stored upload callback.
        /// </summary>
        public void UploadFileWithTokenRequest(
            FileAndTokenData p_data,
            CallbackDefs.StringDelegate p_cb,
            CallbackDefs.StringDelegate p_errorCb
            )
        {
            this.m_uploadFileWithTokenRequestCb = p_cb;
            WWWForm formData = new WWWForm();
            formData.AddField("token", p_data.token);

            // A null folder becomes an empty string, so the folder field is always present in the
            // form.
            if (string.IsNullOrEmpty(p_data.uploadFolder))
            {
                formData.AddField("folder", "");
            }
            else
            {
                formData.AddField("folder", p_data.uploadFolder);
            }
            WWW www = new WWW("file:///" + p_data.filepath);
            formData.AddBinaryData("filetoupload", www.bytes, p_data.GetFileName(), "application/octet-stream");
            // The version is sent as a form field here, whereas the JSON download calls write it
            // into their payload's version property.
            formData.AddField("version", Version.GetFullVersion());
                
            Debug.Log("[UploadFileWithTokenRequest] Try to upload file : " + p_data.GetFileName() + ", size : " + www.bytes.Length);

            WebRequestData data;
            data = new WebRequestData();
            data.m_Url = VRMeetingDataManager.instance.SessionData.GetUsAddress();
            data.m_Api = UPLOAD_FILE_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = formData;
            // False tells the manager that m_Data is a WWWForm, not an object to serialize to
            // JSON.
            data.m_UseJson = false;
            data.m_Cb = OnUploadFileWithTokenComplete;
            data.m_ErrorCb = p_errorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }

        /// <summary>
        /// Shared by both upload methods: it forwards the raw response to
        /// m_uploadFileWithTokenRequestCb. A file upload and a raw-data upload running together
        /// therefore both report to whichever callback was stored last.
        /// </summary>
        private void OnUploadFileWithTokenComplete(string p_str)
        {
            if (this.m_uploadFileWithTokenRequestCb != null)
            {
                this.m_uploadFileWithTokenRequestCb(p_str);
            }
        }

        /// <summary>
        /// Uploads an in-memory byte array instead of a file on disk, and adds an underFolder
        /// field. It sends through the manager's UploadFile rather than ExecuteWebRequest, to the
        /// same upload API and completion handler as UploadFileWithTokenRequest.
        /// </summary>
        public void UploadRawDataWithTokenRequest(
            RawDataAndTokenData p_data,
            CallbackDefs.StringDelegate p_cb,
            CallbackDefs.StringDelegate p_errorCb
            )
        {
            this.m_uploadFileWithTokenRequestCb = p_cb;

            WWWForm formData = new WWWForm();
            formData.AddField("token", p_data.token);

            if (string.IsNullOrEmpty(p_data.folder))
            {
                formData.AddField("folder", "");
            }
            else
            {
                formData.AddField("folder", p_data.folder);
            }

            // Like folder, underFolder is always sent, as an empty string when unset.
            if (string.IsNullOrEmpty(p_data.underFolder))
            {
                formData.AddField("underFolder", "");
            }
            else
            {
                formData.AddField("underFolder", p_data.underFolder);
            }
            
            // The filename is URL-escaped before it becomes the part's filename, so a name with
            // spaces is sent percent-encoded. The file-path upload above sends GetFileName without
            // escaping.
            formData.AddBinaryData("filetoupload", p_data.data, WWW.EscapeURL(p_data.filename), "application/octet-stream");
            formData.AddField("version", Version.GetFullVersion());

            Debug.Log("[UploadRawDataWithTokenRequest] Try to upload, folder : " + p_data.folder + ", under folder : " + p_data.underFolder + ", filename : " + p_data.filename);
            
            WebRequestData data;
            data = new WebRequestData();
            data.m_Url = VRMeetingDataManager.instance.SessionData.GetUsAddress();
            data.m_Api = UPLOAD_FILE_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            else
            {
                Debug.LogWarning("[UploadRawDataWithTokenRequest] can't get AuthToken ");
            }

            data.m_Data = formData;
            data.m_UseJson = false;
            data.m_Cb = OnUploadFileWithTokenComplete;
            data.m_ErrorCb = p_errorCb;
            ManagerComponent<WebRequestManager>.Instance.UploadFile(data);
        }

        /// <summary>
        /// Stops a download started by DownloadFromUrl or DownloadFileWithTokenRequestEx, using the
        /// coroutine that method returned.
        /// </summary>
        public void CancelDownloadImmediately(Coroutine inDownloadCoroutine)
        {
            ManagerComponent<WebRequestManager>.Instance.CancelDownloadFileCoroutine(inDownloadCoroutine);
        }

        /// <summary>
        /// GETs an arbitrary URL through DownloadFileImmediately and returns its coroutine so the
        /// caller can cancel it. The save path is inLandingData.landingPath, or empty without
        /// landing data, and a non-empty inPath overrides both. saveToFile, the timeout and the
        /// progress callback pass straight into the request.
        /// </summary>
        public Coroutine DownloadFromUrl(string inUrl, FileOpUiEvents.DownloadFileBtnClickEvent inLandingData, CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDownloadCb, CallbackDefs.StringDelegate inErrorCb, int inTimeout = 60, bool saveToFile = false, Action<float> inProgressCb = null, string inPath = "")
        {
            WebRequestData data;
            data = new WebRequestData();
            data.m_Url = inUrl;
            data.m_Method = WEB_REQUEST_METHOD.Get;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_UseJson = false;
            if (inLandingData != null)
            {
                data.m_DownloadFilePath = inLandingData.landingPath;
            }
            else
            {
                data.m_DownloadFilePath = string.Empty;
            }
            data.m_Cb = inCb;
            data.m_ErrorCb = inErrorCb;
            data.m_WebRequestDownloadComplete = inDownloadCb;
            data.m_TimeOut = inTimeout;
            data.m_ProgressCb = inProgressCb;
            // Example: landingPath "a/b.png" with inPath "" keeps "a/b.png"; with inPath "c/d.png"
            // the path becomes "c/d.png", even though landing data was given.
            if (!string.IsNullOrEmpty(inPath))
            {
                data.m_DownloadFilePath = inPath;
            }
            // Only the URL's length is logged, not the URL itself.
            Debug.Log("[VrMeetingWebServiceHelper][DownloadFromUrl] Download from URL, length : " + data.m_Url.Length);
            return ManagerComponent<WebRequestManager>.Instance.DownloadFileImmediately(data, saveToFile);
        }

        /// <summary>
        /// Texture variant: the result arrives through inTextureCb instead of a string callback,
        /// the timeout is fixed at 30 and saveToFile is always false. inPath is used as given, even
        /// when empty.
        /// </summary>
        public Coroutine DownloadFromUrl(string inUrl, WebRequestDownloadTextureComplete inTextureCb, CallbackDefs.StringDelegate inErrCb,string inPath)
        {
            WebRequestData data;
            data = new WebRequestData();
            data.m_Url = inUrl;
            data.m_Method = WEB_REQUEST_METHOD.Get;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_UseJson = false;
            data.m_DownloadFilePath = inPath;
            data.m_Cb = null;
            data.m_ErrorCb = inErrCb;
            data.m_WebRequestDownloadTextureComplete = inTextureCb;
            data.m_TimeOut = 30;
            Debug.Log("[VrMeetingWebServiceHelper][DownloadFromUrl] Download from URL, length : " + data.m_Url.Length);
            return ManagerComponent<WebRequestManager>.Instance.DownloadFileImmediately(data,false);
        }

        /// <summary>
        /// Posts the token-carrying file request as JSON via ExecuteWebRequest. p_landingCb becomes
        /// the request's m_DownloadFileCb. No coroutine is returned, so this download cannot be
        /// passed to CancelDownloadImmediately.
        /// </summary>
        public void DownloadFileWithTokenRequest(
            FileAndTokenData p_data,
            FileOpUiEvents.DownloadFileBtnClickEvent p_landingData,
            CallbackDefs.StringDelegate p_cb,
            CallbackDefs.DownloadTextureDelegate p_landingCb,
            CallbackDefs.StringDelegate p_errorCb
            )
        {
            WebRequestData data;
            data = new WebRequestData();
            data.m_Api = DOWNLOAD_FILE_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            data.m_UseJson = true;            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = p_data;
            // Without landing data the path is an empty string, not null.
            if (p_landingData != null)
            {
                data.m_DownloadFilePath = p_landingData.landingPath;
            }
            else
            {
                data.m_DownloadFilePath = string.Empty;
            }
            data.m_Cb = p_cb;
            data.m_ErrorCb = p_errorCb;
            data.m_DownloadFileCb = p_landingCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }

        /// <summary>
        /// Coroutine-based download of a stored file. It POSTs JSON with the download API to the
        /// manager's ServerUrl and returns the coroutine from DownloadFileImmediately, so
        /// CancelDownloadImmediately can stop it.
        /// </summary>
        public Coroutine DownloadFileWithTokenRequestEx(
            FileAndTokenData inData,
            FileOpUiEvents.DownloadFileBtnClickEvent inLandingData,
            CallbackDefs.StringDelegate inCb,
            WebRequestDownloadComplete inDownloadCb,
            CallbackDefs.StringDelegate inErrorCb,
            int inTimeout = 20,
            bool saveToFile = false,
            Action<float> inProgressCb = null)
        {
            // Writes the client version into the caller's own inData object before it is
            // serialized, so that instance is changed. A null inData skips this step and is sent
            // as it is.
            if (inData != null)
            {
                inData.version = Version.GetFullVersion();
            }

            WebRequestData data;
            data = new WebRequestData();
            data.m_Url = ManagerComponent<WebRequestManager>.Instance.ServerUrl;
            data.m_Api = DOWNLOAD_FILE_WEB_API;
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
            if (inLandingData != null)
            {
                data.m_DownloadFilePath = inLandingData.landingPath;
            }
            else
            {
                data.m_DownloadFilePath = string.Empty;
            }
            data.m_Cb = inCb;
            data.m_ErrorCb = inErrorCb;
            data.m_WebRequestDownloadComplete = inDownloadCb;
            data.m_TimeOut = inTimeout;
            data.m_ProgressCb = inProgressCb;
            Debug.Log("[DownloadFileWithTokenRequestEx] api : " + data.m_Api);
            return ManagerComponent<WebRequestManager>.Instance.DownloadFileImmediately(data, saveToFile);
        }

        /// <summary>
        /// Same request shape as DownloadFileWithTokenRequestEx, aimed at the logo API, but with no
        /// landing path or progress callback. It goes through the manager's DownloadFile, so no
        /// coroutine is returned.
        /// </summary>
        public void DownloadLogoImageFileRequestEx(
            DownloadLogoFileInputData inData,
            CallbackDefs.StringDelegate inCb,
            WebRequestDownloadComplete inDownloadCb,
            CallbackDefs.StringDelegate inErrorCb,
            int inTimeout = 20)
        {
            if (inData != null)
            {
                inData.version = Version.GetFullVersion();
            }

            WebRequestData data;
            data = new WebRequestData();
            data.m_Url = ManagerComponent<WebRequestManager>.Instance.ServerUrl;
            data.m_Api = DOWNLOAD_LOGO_IMAGE_FILE_WEB_API;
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
            data.m_ErrorCb = inErrorCb;
            data.m_WebRequestDownloadComplete = inDownloadCb;
            data.m_TimeOut = inTimeout;
            ManagerComponent<WebRequestManager>.Instance.DownloadFile(data);
        }

        /// <summary>
        /// Posts the delete request as JSON with m_IgnoreVersion set, the only request in this file
        /// that sets that flag. Both callbacks pass straight to the manager.
        /// </summary>
        public void DeleteFile(DeleteFileInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[VrMeetingWebServiceHelper][DeleteFile]");
            WebRequestData data;
            data = new WebRequestData();
            data.m_Api = DELETE_FILE_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            data.m_UseJson = true;
            data.m_IgnoreVersion = true;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = inData;
            data.m_Cb = inCb;
            data.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }

        /// <summary>
        /// Starts PPT HLS handling for one file. It posts the file, token and uid data as JSON and
        /// relays the raw response and any error to the caller's callbacks without parsing.
        /// </summary>
        public void OpenPptHlsRequest(
            FileNameTokenUid inData,
            CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrorCb
        )
        {
            WebRequestData data;
            data = new WebRequestData();
            data.m_Api = OPEN_PPT_FILE_HLS_WEB_API;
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
            data.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }

        /// <summary>
        /// Screens variant of OpenPptHlsRequest; only the payload type and the API constant differ.
        /// </summary>
        public void OpenPptHlsScreensRequest(
            FileNameTokenUidScreens inData,
            CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrorCb
        )
        {
            WebRequestData data;
            data = new WebRequestData();
            data.m_Api = OPEN_PPT_FILE_HLS_SCREENS_WEB_API;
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
            data.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }

        /// <summary>
        /// Fetches HLS data for a PPT file, using the same payload type as OpenPptHlsRequest but a
        /// different API. The response string reaches inCb unparsed.
        /// </summary>
        public void GetPptHlsData(
            FileNameTokenUid inData,
            CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrorCb
        )
        {
            WebRequestData data;
            data = new WebRequestData();
            data.m_Api = GET_PPT_FILE_HLS_DATA_WEB_API;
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
            data.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }

        /// <summary>
        /// Queries PPT HLS status by content room rather than by file, using
        /// RetrieveContentRoomData as the payload.
        /// </summary>
        public void GetPptHlsStatus(
            RetrieveContentRoomData inData,
            CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrorCb
        )
        {
            WebRequestData data;
            data = new WebRequestData();
            data.m_Api = GET_CONTENT_ROOM_PPT_HLS_WEB_API;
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
            data.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }

        /// <summary>
        /// Screens variant of GetPptHlsStatus, with its own payload type and API constant. Both
        /// callbacks pass straight through to the manager.
        /// </summary>
        public void GetPptHlsStatusScreens(
            RetrieveContentRoomDataScreens inData,
            CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrorCb
        )
        {
            WebRequestData data;
            data = new WebRequestData();
            data.m_Api = GET_CONTENT_ROOM_PPT_HLS_SCREENS_WEB_API;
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
            data.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }
    }
}
