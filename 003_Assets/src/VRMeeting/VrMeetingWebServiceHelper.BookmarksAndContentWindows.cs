/*
 * Builds and sends the client's web requests for bookmarks, the login check, cloud storage access,
 * published content windows, file publish times and a user's remaining usage. Each request method
 * fills a WebRequestData with endpoint, HTTP method, JSON flag, body and callbacks, then passes it
 * to WebRequestManager.Instance either through ExecuteWebRequest or through ExecuteImmediately.
 * The current user's profile token is attached only when the whole VRMeetingDataManager chain down
 * to Profile is non-null. The cloud storage and remaining usage requests store the caller's
 * callback in a shared field and route the reply through a private handler, so a second call made
 * before the first reply replaces the earlier callback. The content window update and delete
 * requests wrap the caller's success callback so that, for file-backed content, a publish-time
 * record is added or removed before the caller sees the response.
 */
using System;
using UnityEngine;
using BRARIBEX.UnityPlugin.Vive;
using VRMeeting.Data;
using VRMeeting.Session;
using UnityEngine.SocialPlatforms;
using TriLibCore.Utils;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
        /// <summary>
        /// Sends the add-bookmark body as JSON POST to the login server URL and passes the reply
        /// string untouched to inCb, or the error to inErrorCb. This class does not parse the
        /// reply. The three bookmark methods below follow the same steps and differ only in
        /// endpoint constant and input type.
        /// </summary>
        public void AddBookMarkDataRequest(AddUserBookMarkInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Url = WebRequestManager.Instance.LoginServerUrl;
            webApi.m_Api = ADD_BOOK_MARK_DATA_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;
            // Each link is checked because the user or profile may not be loaded yet, for example
            // before login. In that case the request goes out with no m_AuthToken rather than
            // throwing a NullReferenceException. The same guard appears in every request method
            // here.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // The version is written onto inData just before it is attached as the body, so every
            // bookmark request carries the full client version whatever the caller put there.
            inData.version = Version.GetFullVersion();
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrorCb;

            // Uses the non-immediate path, the same one the methods with an immediate flag pick
            // when that flag is false.
            WebRequestManager.Instance.ExecuteWebRequest(webApi);
		}



        /// <summary>
        /// Same steps as AddBookMarkDataRequest, including the version stamp, but sent to the
        /// update-bookmark endpoint.
        /// </summary>
        public void UpdateBookMarkDataRequest(UpdateUserBookMarkInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Url = WebRequestManager.Instance.LoginServerUrl;
            webApi.m_Api = UPDATE_BOOK_MARK_DATA_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            inData.version = Version.GetFullVersion();
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(webApi);

        }
        
        /// <summary>
        /// Same steps as AddBookMarkDataRequest, including the version stamp, but sent to the
        /// remove-bookmark endpoint.
        /// </summary>
        public void RemoveBookMarkDataRequest(RemoveUserBookMarkInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Url = WebRequestManager.Instance.LoginServerUrl;
            webApi.m_Api = REMOVE_BOOK_MARK_DATA_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            inData.version = Version.GetFullVersion();
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(webApi);
        }

        /// <summary>
        /// Takes the retrieve-bookmark input type as its body, stamps the version, and posts it to
        /// the reset-default endpoint. Otherwise it matches the other bookmark methods.
        /// </summary>
        public void ResetDefaultBookMarkDataRequest(RetrieveUserBookMarkInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Url = WebRequestManager.Instance.LoginServerUrl;
            webApi.m_Api = RESET_DEFAULT_BOOK_MARK_DATA_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            inData.version = Version.GetFullVersion();
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(webApi);
        }

        /// <summary>
        /// GET with no body and m_UseJson off, so the auth token is the only thing that identifies
        /// the user. If the profile chain is null, the check goes out with no token at all. Unlike
        /// most methods here, it always uses ExecuteImmediately.
        /// </summary>
        public void CheckValidateLoginRequest(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Url = WebRequestManager.Instance.LoginServerUrl;
            webApi.m_Api = CHECK_VALIDATE_LOGIN_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Get;
            webApi.m_UseJson = false;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrCb;

            WebRequestManager.Instance.ExecuteImmediately(webApi);
        }

        /// <summary>
        /// Checks whether the user may use cloud storage and reports a single bool. The success
        /// reply is routed through OnCheckCloudStorageAccessComplete, which turns it into true or
        /// false for inCb. Failures go straight to inErrorCb, and inCb is not called for them. The
        /// inData parameter is not used, since the GET is sent with a null body. With immediately
        /// left false, the request goes through ExecuteWebRequest.
        /// </summary>
        public void CheckCloudStorageAccessRequest(
            RetrievePersonalInfoInputData inData
            , CheckCloudStorageAccessDelegate inCb
            , CallbackDefs.StringDelegate inErrorCb
            , bool immediately = false
            )
        {
            // The callback is saved in a shared field before the request is built, because
            // OnCheckCloudStorageAccessComplete has no other way to reach it. If two checks
            // overlap, the later delegate receives both results.
            checkCloudStorageAccessDelegate = inCb;
            WebRequestData webApi = new WebRequestData();
            // This request goes to the cloud storage status URL rather than the login server used
            // by the bookmark and login methods.
            webApi.m_Url = WebRequestManager.Instance.CloudStorageStatusUrl;
            webApi.m_Api = CHECK_CLOUD_STORAGE_ACCESS_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Get;
            webApi.m_UseJson = false;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = null;
            webApi.m_Cb = OnCheckCloudStorageAccessComplete;
            webApi.m_ErrorCb = inErrorCb;

            if (immediately)
            {
                WebRequestManager.Instance.ExecuteImmediately(webApi);
            }
            else
            {
                WebRequestManager.Instance.ExecuteWebRequest(webApi);
            }
        }

        /// <summary>
        /// Turns the raw reply into one bool for the saved delegate. Null or empty text gives
        /// false. The literal text null, or two double quotes, also gives false. A body that parses
        /// to a null object gives false. Otherwise the result is true only when statusCode equals
        /// CLOUD_STORAGE_ACCESS_GRANTED. For example, a reply of null (four characters) logs and
        /// reports false without parsing. Every branch checks the delegate for null first, so a
        /// missing callback is skipped silently.
        /// </summary>
        private void OnCheckCloudStorageAccessComplete(string inStr)
        {
            Debug.Log("[VrMeetingWebServiceHelper::OnCheckCloudStorageAccessComplete] str : " + inStr);
            if (!string.IsNullOrEmpty(inStr))
            {
                // These two strings are a JSON null and an empty JSON string. They are caught
                // before FromJson and treated as having no access.
                if (inStr == "null" || inStr == "\"\"")
                {
                    //no return string
                    Debug.Log("[VrMeetingWebServiceHelper::OnCheckCloudStorageAccessComplete] return string is null");
                    if (checkCloudStorageAccessDelegate != null)
                    {
                        checkCloudStorageAccessDelegate(false);
                    }
                    return;
                }
                CheckCloudStorageReturnData checkCloudStorageReturnData = JsonUtility.FromJson<CheckCloudStorageReturnData>(inStr);
                if (checkCloudStorageReturnData == null)
                {
                    Debug.LogError("[VrMeetingWebServiceHelper::OnCheckCloudStorageAccessComplete] Return invalid data");
                    if (checkCloudStorageAccessDelegate != null)
                    {
                        checkCloudStorageAccessDelegate(false);
                    }
                    return;
                }

                if (checkCloudStorageAccessDelegate != null)
                {
                    // Any other status value counts as not granted, so the delegate only ever sees
                    // true for the one granted code.
                    checkCloudStorageAccessDelegate(checkCloudStorageReturnData.statusCode == SO_RESPONSE_CODE_CloudStorageStatus.CLOUD_STORAGE_ACCESS_GRANTED);
                }
            }
            else
            {
                if (checkCloudStorageAccessDelegate != null)
                {
                    checkCloudStorageAccessDelegate(false);
                }
            }
        }

        /// <summary>
        /// Queued JSON POST for the published content windows. Unlike the bookmark methods, it sets
        /// no m_Url and does not stamp a version onto inData.
        /// </summary>
        public void GetContentWindowDataRequest(GetContentWindowsInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = GET_PUBLISHED_CONTENT_WINDOWS_DATA_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrCb;

            WebRequestManager.Instance.ExecuteWebRequest(webApi);
        }

        /// <summary>
        /// Same as GetContentWindowDataRequest, but it asks for a single window described by
        /// inData.
        /// </summary>
        public void GetSpecificContentWindowDataRequest(GetSpecificContentWindowInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = GET_SPECIFIC_PUBLISHED_CONTENT_WINDOW_DATA_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrCb;

            WebRequestManager.Instance.ExecuteWebRequest(webApi);
        }

        /// <summary>
        /// Posts a content window update. On success, when the content is a file type (pdf, pic,
        /// ppt, mov) and inData has no guid, it also records the file's publish time on the cloud
        /// storage URL before forwarding the reply. For example, a new pdf window whose genericData
        /// parses to name "report.pdf" triggers RecordUserFilePublishTimeRequest with that name and
        /// type "pdf". After that, inCb always gets the reply string. With isImmediately left
        /// false, the update is sent through ExecuteWebRequest.
        /// </summary>
        public void UpdateContentWindowDataRequest(UpdatePublishedContentWindowInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool isImmediately = false)
        {
            Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowDataRequest]");
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = UPDATE_PUBLISHED_CONTENT_WINDOWS_DATA_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            // The wrapper reads inData when the reply arrives, not when the request is built. Its
            // fields at that moment decide whether the bookkeeping runs.
            webApi.m_Cb = delegate (string inStr)
            {
                Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowDataRequest] content type : " + inData.contentType);
                // Matching is exact and lowercase here, while GetFilenameBasedOnGenericData
                // lowercases its input. A type such as "PDF" therefore skips the publish-time
                // record entirely.
                if (inData.contentType == "pdf" || inData.contentType == "pic" || inData.contentType == "ppt" || inData.contentType == "mov")
                {
                    // An empty or null guid is taken to mean the window is being published for the
                    // first time. Updates to windows that already have a guid only forward the
                    // reply.
                    if (string.IsNullOrEmpty(inData.guid))
                    {
                        Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowDataRequest] No GUID, should be new publish");
                        // The try covers the JSON parse and the chain
                        // SessionData.CurrentFileRoomData.token, which throws if any link is null.
                        // Any such exception is logged and caught, so inCb below still runs.
                        try
                        {
                            string fileName = GetFilenameBasedOnGenericData(inData.contentType, inData.genericData);
                            Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowDataRequest] file name : " + SyncStringUtils.GetHideString(fileName, 3));
                            // An empty name happens when the type is unknown or the generic data
                            // gives no name. In that case nothing is recorded.
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                RecordUserFilePublishTimeInputData recordUserFilePublishTimeInputData = new RecordUserFilePublishTimeInputData();
                                recordUserFilePublishTimeInputData.ownerId = inData.ownerId;
                                recordUserFilePublishTimeInputData.fileName = fileName;
                                recordUserFilePublishTimeInputData.fileType = inData.contentType;
                                recordUserFilePublishTimeInputData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                                // Null callbacks mean the outcome of the record request is not
                                // observed. The caller's inCb runs without waiting for it.
                                this.RecordUserFilePublishTimeRequest(recordUserFilePublishTimeInputData, null, null);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("[VrMeetingWebServiceHelper][UpdateContentWindowDataRequest] Exception : " + e.Message);
                        }
                    }
                }

                // Runs whether or not the publish-time record was sent or failed, so the caller
                // always sees the update's own reply.
                if (inCb != null)
                {
                    inCb(inStr);
                }
            };
            webApi.m_ErrorCb = inErrCb;

            if (!isImmediately)
            {
                WebRequestManager.Instance.ExecuteWebRequest(webApi);
            }
            else
            {
                WebRequestManager.Instance.ExecuteImmediately(webApi);
            }
        }

        /// <summary>
        /// Mirror of UpdateContentWindowDataRequest for deletion. On success it removes the file's
        /// publish-time record for pdf, pic, ppt and mov content, then forwards the reply. There is
        /// no guid check here, so every successful delete of those types attempts the removal. The
        /// default here is immediate (true), the opposite of the update method's default.
        /// </summary>
        public void DeleteContentWindowDataRequest(UpdatePublishedContentWindowInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool inImmediately = true)
        {
            Debug.Log("[VrMeetingWebServiceHelper][DeleteContentWindowDataRequest]");
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = DELETE_PUBLISHED_CONTENT_WINDOWS_DATA_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = delegate (string inStr)
            {
                Debug.Log("[VrMeetingWebServiceHelper][DeleteContentWindowDataRequest] content type : " + inData.contentType);
                // Same exact lowercase match as the update path. Other content types only forward
                // the reply.
                if (inData.contentType == "pdf" || inData.contentType == "pic" || inData.contentType == "ppt" || inData.contentType == "mov")
                {
                    try
                    {
                        // This runs inside the try because the JSON parse and the room token
                        // lookup below can throw. A thrown exception would otherwise skip the call
                        // to inCb.
                        string fileName = GetFilenameBasedOnGenericData(inData.contentType, inData.genericData);
                        Debug.Log("[VrMeetingWebServiceHelper][DeleteContentWindowDataRequest] file name : " + SyncStringUtils.GetHideString(fileName, 3));
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            RemoveUserFilePublishTimeInputData removeUserFilePublishTimeInputData = new RemoveUserFilePublishTimeInputData();
                            removeUserFilePublishTimeInputData.ownerId = inData.ownerId;
                            removeUserFilePublishTimeInputData.fileName = fileName;
                            removeUserFilePublishTimeInputData.fileType = inData.contentType;
                            removeUserFilePublishTimeInputData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                            // Fire-and-forget with null callbacks. It goes through
                            // ExecuteWebRequest inside RemoveUserFilePublishTimeRequest, even when
                            // the delete itself was sent immediately.
                            this.RemoveUserFilePublishTimeRequest(removeUserFilePublishTimeInputData, null, null);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[VrMeetingWebServiceHelper][UpdateContentWindowDataRequest] Exception : " + e.Message);
                    }
                }
                // Always reached after the optional removal, including after a caught exception.
                if (inCb != null)
                {
                    inCb(inStr);
                }
            };

            webApi.m_ErrorCb = inErrCb;

            if (inImmediately)
            {
                WebRequestManager.Instance.ExecuteImmediately(webApi);
            }
            else
            {
                WebRequestManager.Instance.ExecuteWebRequest(webApi);
            }
        }

        /// <summary>
        /// Plain JSON POST that changes a window's owner id. The callbacks pass straight through,
        /// and with isImmediately left false it uses ExecuteWebRequest.
        /// </summary>
        public void UpdateContentWindowOwnerIdRequest(UpdateContentWindowOwnerIdInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool isImmediately = false)
        {
            Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowOwnerIdRequest]");
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = UPDATE_PUBLISHED_CONTENT_WINDOW_OWNER_ID_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrCb;

            if (!isImmediately)
            {
                WebRequestManager.Instance.ExecuteWebRequest(webApi);
            }
            else
            {
                WebRequestManager.Instance.ExecuteImmediately(webApi);
            }
        }

        /// <summary>
        /// Posts a file publish-time record to the cloud storage status URL, not the login server,
        /// and always uses ExecuteWebRequest. Inside this class it is called only from the update
        /// wrapper above, with null callbacks.
        /// </summary>
        public void RecordUserFilePublishTimeRequest(RecordUserFilePublishTimeInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[VrMeetingWebServiceHelper][RecordUserFilePublishTimeRequest][Enter]");
            WebRequestData webApi = new WebRequestData();
            webApi.m_Url = WebRequestManager.Instance.CloudStorageStatusUrl;
            webApi.m_Api = RECORD_USER_FILE_PUBLISH_TIME_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrCb;

            string jsonResult = JsonUtility.ToJson(webApi.m_Data);

            WebRequestManager.Instance.ExecuteWebRequest(webApi);
            Debug.Log("[VrMeetingWebServiceHelper][RecordUserFilePublishTimeRequest][Leave]");
        }

        /// <summary>
        /// Counterpart of RecordUserFilePublishTimeRequest. It sends the removal to the same cloud
        /// storage URL and is always queued. The delete wrapper calls it with null callbacks.
        /// </summary>
        public void RemoveUserFilePublishTimeRequest(RemoveUserFilePublishTimeInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[VrMeetingWebServiceHelper][RemoveUserFilePublishTimeRequest][Enter]");
            WebRequestData webApi = new WebRequestData();
            webApi.m_Url = WebRequestManager.Instance.CloudStorageStatusUrl;
            webApi.m_Api = REMOVE_USER_FILE_PUBLISH_TIME_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrCb;

            WebRequestManager.Instance.ExecuteWebRequest(webApi);
            Debug.Log("[VrMeetingWebServiceHelper][RemoveUserFilePublishTimeRequest][Leave]");
        }

        /// <summary>
        /// Plain JSON POST to the force-update-is-publish endpoint. Callbacks pass straight
        /// through, and inIsImmediate picks between the two WebRequestManager paths, defaulting to
        /// ExecuteWebRequest.
        /// </summary>
        public void ForceUpdateIsPublishByRoomCreatorRequest(VRMeeting.Data.ForceUpdateIsPublishByRoomCreatorInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool inIsImmediate = false )
        {
            Debug.Log("[VrMeetingWebServiceHelper][ForceUpdateIsPublishByRoomCreatorRequest][Enter]");
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = FORCE_UPDATE_IS_PUBLISH_BY_ROOM_CREATOR;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrCb;

            if (inIsImmediate)
            {
                WebRequestManager.Instance.ExecuteImmediately(webApi);
            }
            else
            {
                WebRequestManager.Instance.ExecuteWebRequest(webApi);

            }
            Debug.Log("[VrMeetingWebServiceHelper][ForceUpdateIsPublishByRoomCreatorRequest][Leave]");
        }

        /// <summary>
        /// Same shape as ForceUpdateIsPublishByRoomCreatorRequest, aimed at the endpoint that
        /// renames the owner of the user's own content windows.
        /// </summary>
        public void UpdateSelfContentWindowOwnerNameRequest(VRMeeting.Data.UpdateSelfContentWindowOwnerNameInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool inIsImmediate = false )
        {
            Debug.Log("[VrMeetingWebServiceHelper][UpdateSelfContentWindowOwnerNameRequest][Enter]");
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = UPDATE_SELF_CONTENT_WINDOW_OWNER_NAME;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrCb;

            if (inIsImmediate)
            {
                WebRequestManager.Instance.ExecuteImmediately(webApi);
            }
            else
            {
                WebRequestManager.Instance.ExecuteWebRequest(webApi);

            }
            Debug.Log("[VrMeetingWebServiceHelper][UpdateSelfContentWindowOwnerNameRequest][Leave]");
        }

        /// <summary>
        /// Thin wrapper that adds enter and leave logs around PostRequest for the flat-state
        /// endpoint.
        /// </summary>
        public void UpdateContentWindowFlatRequest(UpdateContentWindowFlatInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool isImmediately = false)
        {
            Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowFlatRequest][Enter]");
            PostRequest(UPDATE_CONTENT_WINDOW_FLAT, inData, inCb, inErrCb, isImmediately);
            Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowFlatRequest][Leave]");
        }

        /// <summary>
        /// Thin wrapper that adds enter and leave logs around PostRequest for the locked-state
        /// endpoint.
        /// </summary>
        public void UpdateContentWindowLockedRequest(UpdateContentWindowLockedInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool isImmediately = false)
        {
            Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowLockedRequest][Enter]");
            PostRequest(UPDATE_CONTENT_WINDOW_LOCKED, inData, inCb, inErrCb, isImmediately);
            Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowLockedRequest][Leave]");
        }

        /// <summary>
        /// Thin wrapper that adds enter and leave logs around PostRequest for the lock-transform
        /// endpoint.
        /// </summary>
        public void UpdateContentWindowLockTransformRequest(UpdateContentWindowLockTransformInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool isImmediately = false)
        {
            Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowLockTransformRequest][Enter]");
            PostRequest(UPDATE_CONTENT_WINDOW_LOCK_TRANSFORM, inData, inCb, inErrCb, isImmediately);
            Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowLockTransformRequest][Leave]");
        }

        /// <summary>
        /// Thin wrapper around PostRequest for the display-group endpoint. It reuses the
        /// lock-transform log tags.
        /// </summary>
        public void UpdateContentWindowDisplayGroupRequest(UpdateContentWindowDisplayGroupInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool isImmediately = false)
        {
            Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowLockTransformRequest][Enter]");
            PostRequest(UPDATE_CONTENT_WINDOW_DISPLAY_GROUP, inData, inCb, inErrCb, isImmediately);
            Debug.Log("[VrMeetingWebServiceHelper][UpdateContentWindowLockTransformRequest][Leave]");
        }

        /// <summary>
        /// Shared builder for the simple content window POSTs. It sends a JSON body, attaches the
        /// token under the same null-chain rule, passes the callbacks through unchanged and sets no
        /// m_Url. Because inData is typed as object, any serializable input type can be sent.
        /// </summary>
        private void PostRequest(string inApi, object inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool isImmediately = false)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = inApi;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrCb;

            if (!isImmediately)
            {
                WebRequestManager.Instance.ExecuteWebRequest(webApi);
            }
            else
            {
                WebRequestManager.Instance.ExecuteImmediately(webApi);
            }
        }

        /// <summary>
        /// Pulls the file name out of a window's genericData JSON. For pic, pdf and ppt it reads
        /// GenericDataModel.name, and for mov it reads GenericMovDataModel.filename. For example,
        /// ("mov", {"filename":"clip.mp4"}) returns clip.mp4. An unknown type logs an error and
        /// returns the empty string. A null inFileType throws at ToLower, which the callers above
        /// catch.
        /// </summary>
        private string GetFilenameBasedOnGenericData(string inFileType, string inGenericData)
        {
            string fileName = string.Empty;
            GenericDataModel genericModel = null;
            GenericMovDataModel genericMovDataModel = null;
            // Lowercasing makes the match case-insensitive here, unlike the exact checks in the
            // update and delete wrappers.
            switch (inFileType.ToLower())
            {
                case "pic":
                case "pdf":
                case "ppt":
                    genericModel = JsonUtility.FromJson<GenericDataModel>(inGenericData);
                    break;
                case "mov":
                    genericMovDataModel = JsonUtility.FromJson<GenericMovDataModel>(inGenericData);
                    break;
                default:
                    Debug.LogError("[PublishedContentWindowController][GetFilenameBasedOnGenericData] Unknown type : " + inFileType);
                    break;
            }

            // Only one switch branch runs, so at most one of the two models is set and the two
            // assignments never compete.
            if (genericModel != null)
            {
                fileName = genericModel.name;
            }

            if (genericMovDataModel != null)
            {
                fileName = genericMovDataModel.filename;
            }

            return fileName;
        }

        #region Free user usage related

        /// <summary>
        /// Asks the login server for the free user's remaining usage with a bodiless GET, always
        /// sent through ExecuteWebRequest. inCb is not attached to the request. It is kept in the
        /// shared remainingUsageCb field, and the raw reply goes to
        /// GetUserRemainingUsageRequestStringCb instead, so a second call before the reply replaces
        /// the stored callback. Failures go directly to inErrorCb.
        /// </summary>
        public void GetUserRemainingUsageRequest(FreeUserRemainingUsageDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[VrMeetingWebServiceHelperForFreeUsage][GetUserRemainingUsageRequest][Enter]");
            remainingUsageCb = inCb;
            WebRequestData webApi = new WebRequestData();
            webApi.m_Url = WebRequestManager.Instance.LoginServerUrl;
            webApi.m_Api = GET_USER_REMAINING_USAGE_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Get;
            webApi.m_UseJson = false;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = null;
            webApi.m_Cb = GetUserRemainingUsageRequestStringCb;
            webApi.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(webApi);
            Debug.Log("[VrMeetingWebServiceHelperForFreeUsage][GetUserRemainingUsageRequest][Leave]");
        }

        #endregion Free user usage related
    }
}
