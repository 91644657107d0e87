/*
 * Wraps the VR meeting's web API calls for content-room presenter and web-view owner data,
 * clearing room content, server and client versions, private special rooms, upload quota, and
 * avatar data and textures. Each request method fills a WebRequestData with an endpoint constant,
 * HTTP method, JSON flag, an optional auth token from the current user's profile, a payload and
 * callbacks, then hands it to the WebRequestManager singleton. Most methods park the caller's
 * callback in a per-operation field and register a private handler that parses the response string
 * with JsonUtility and forwards the result through that field. Because each field holds one
 * callback, a second request of the same kind sent before the first answers replaces the stored
 * callback, and both responses then reach the newer caller. The three texture downloads instead
 * pass the caller's delegates straight into the request, so they share no state with other calls.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Data;
using VRMeeting.Session;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Member;
using BRARIBEX.UnityPlugin.Vive;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
        /// <summary>
        /// Posts screen-presenter data for a content room. The caller's callback is kept in
        /// setContentRoomPresenterDataScreensCb and reached later through
        /// OnSetContentRoomPrenseterDataScreensComplete. Failures go directly to inErrorCb, which
        /// is placed on the request unwrapped. isImmediately picks which manager entry point runs
        /// the request: ExecuteImmediately when true, ExecuteWebRequest when false (the default).
        /// </summary>
        public void SetContentRoomPresenterDataScreensRequest(UpdateContentRoomPresenterDataScreens inData, AccessRoomPrenseterDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
        {
            Debug.Log("[SetContentRoomPresenterDataScreensRequest] Set presenter id : " + inData.presenterId);
            // Stored before the request is handed over, because the handler reads this field
            // rather than a captured copy; calling this method again before a response arrives
            // overwrites it.
            setContentRoomPresenterDataScreensCb = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Api = SET_CONTENT_ROOM_PRESENTER_DATA_SCREENS_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            // Every link of the chain is checked; if the data manager, UsersData, Me or Profile is
            // missing, m_AuthToken is simply left unset and the request is still sent without it.
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            // Set to false explicitly here, while the version and upload-size queries set it to
            // true and the clear requests leave it at the WebRequestData default.
            webRequestData.m_IgnoreVersion = false;

            webRequestData.m_Data = inData;
            // The private handler, not inCb, is the success callback, so the raw response string
            // is turned into a PresenterAndWebViewOwnerData before the caller sees it.
            webRequestData.m_Cb = OnSetContentRoomPrenseterDataScreensComplete;
            webRequestData.m_ErrorCb = inErrorCb;

            if (isImmediately)
            {
                WebRequestManager.Instance.ExecuteImmediately(webRequestData);
            }
            else
            {
                WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
            }
        }

        /// <summary>
        /// Parses the response into PresenterAndWebViewOwnerData. JsonUtility.FromJson throws on
        /// malformed JSON; the catch logs the raw string with the message and leaves returnData
        /// null, so the stored callback is still invoked, with null.
        /// </summary>
        private void OnSetContentRoomPrenseterDataScreensComplete(string inStr)
        {
            PresenterAndWebViewOwnerData returnData = null;

            try
            { 
                returnData = JsonUtility.FromJson<PresenterAndWebViewOwnerData>(inStr);
            }
            catch(System.Exception ex)
            {
                Debug.LogError("[OnSetContentRoomPrenseterDataScreensComplete] inStr :" + inStr + ", exception : " + ex.Message);
            }

            // The callback is not cleared after use, so it stays in place until the next call of
            // the request method replaces it.
            if(null != setContentRoomPresenterDataScreensCb)
            {
                setContentRoomPresenterDataScreensCb.Invoke(returnData);
            }
        }

        /// <summary>
        /// Posts presenter id and web-view owner id together in one UpdateContentRoomPresenterData.
        /// Built the same way as the screens request above, but the callback lands in
        /// setContentRoomPresenterAndWebOwnerDataCb and the response goes to
        /// OnSetContentRoomPresenterAndWebOwnerDataRequest.
        /// </summary>
        public void SetContentRoomPresenterAndWebOwnerDataRequest(UpdateContentRoomPresenterData inData, AccessRoomPrenseterDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
        {
            Debug.Log("[SetContentRoomPresenterAndWebOwnerDataRequest] Set presenter id : " + inData.presenterId + ", web owner id : " + inData.webViewOwnerId);
            setContentRoomPresenterAndWebOwnerDataCb = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Api = SET_CONTENT_ROOM_PRESENTER_AND_WEBOWNER_DATA_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_IgnoreVersion = false;

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = OnSetContentRoomPresenterAndWebOwnerDataRequest;
            webRequestData.m_ErrorCb = inErrorCb;

            if (isImmediately)
            {
                WebRequestManager.Instance.ExecuteImmediately(webRequestData);
            }
            else
            {
                WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
            }
        }

        /// <summary>
        /// Logs the raw response, parses it into PresenterAndWebViewOwnerData and passes it to
        /// setContentRoomPresenterAndWebOwnerDataCb when one is set; the field keeps its value
        /// afterwards.
        /// </summary>
        private void OnSetContentRoomPresenterAndWebOwnerDataRequest(string inStr)
        {
            Debug.Log("[OnSetContentRoomPresenterAndWebOwnerDataRequest]" + inStr);
            PresenterAndWebViewOwnerData returnData = JsonUtility.FromJson<PresenterAndWebViewOwnerData>(inStr);

            if (null != setContentRoomPresenterAndWebOwnerDataCb)
            {
                setContentRoomPresenterAndWebOwnerDataCb.Invoke(returnData);
            }
        }

        /// <summary>
        /// Screens counterpart of the presenter-and-owner request: same payload type, its own
        /// endpoint, and its callback stored in setContentRoomPresenterAndWebOwnerDataScreensCb.
        /// </summary>
        public void SetContentRoomPresenterAndWebOwnerDataScreensRequest(UpdateContentRoomPresenterData inData, AccessRoomPrenseterDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
        {
            Debug.Log("[SetContentRoomPresenterAndWebOwnerDataScreensRequest] Set presenter id : " + inData.presenterId + ", web owner id : " + inData.webViewOwnerId);
            setContentRoomPresenterAndWebOwnerDataScreensCb = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Api = SET_CONTENT_ROOM_PRESENTER_AND_WEBOWNER_DATA_SCREENS_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_IgnoreVersion = false;

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = OnSetContentRoomPresenterAndWebOwnerDataScreensRequest;
            webRequestData.m_ErrorCb = inErrorCb;

            if (isImmediately)
            {
                WebRequestManager.Instance.ExecuteImmediately(webRequestData);
            }
            else
            {
                WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
            }
        }

        /// <summary>
        /// Only writes the raw response string to the log.
        /// </summary>
        private void OnSetContentRoomPresenterAndWebOwnerDataScreensRequest(string inStr)
        {
            Debug.Log("[OnSetContentRoomPresenterAndWebOwnerDataScreensRequest]" + inStr);
        }

        /// <summary>
        /// Posts web-view owner id and name, carried in UpdateContentRoomPresenterData. The
        /// callback goes into setContentRoomWebOwnerDataCb and the response is parsed by
        /// OnSetContentRoomWebOwnerDataRequest.
        /// </summary>
        public void SetContentRoomWebOwnerDataRequest(UpdateContentRoomPresenterData inData, AccessRoomPrenseterDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
        {
            Debug.Log("[SetContentRoomPresenterAndWebOwnerDataRequest] Set web owner id : " + inData.webViewOwnerId + " name : " + inData.webViewOwnerName);
            setContentRoomWebOwnerDataCb = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Api = SET_CONTENT_ROOM_WEBOWNER_DATA_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_IgnoreVersion = false;

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = OnSetContentRoomWebOwnerDataRequest;
            webRequestData.m_ErrorCb = inErrorCb;

            if (isImmediately)
            {
                WebRequestManager.Instance.ExecuteImmediately(webRequestData);
            }
            else
            {
                WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
            }
        }

        /// <summary>
        /// Same parse-and-forward pattern as the presenter-and-owner handler: log, parse into
        /// PresenterAndWebViewOwnerData, call setContentRoomWebOwnerDataCb if set.
        /// </summary>
        private void OnSetContentRoomWebOwnerDataRequest(string inStr)
        {
            Debug.Log("[OnSetContentRoomWebOwnerDataRequest]" + inStr);
            PresenterAndWebViewOwnerData returnData = JsonUtility.FromJson<PresenterAndWebViewOwnerData>(inStr);

            if (null != setContentRoomWebOwnerDataCb)
            {
                setContentRoomWebOwnerDataCb.Invoke(returnData);
            }
        }

        /// <summary>
        /// Screens counterpart of the web-owner request, with its callback held in
        /// setContentRoomWebOwnerDataScreensCb.
        /// </summary>
        public void SetContentRoomWebOwnerDataScreensRequest(UpdateContentRoomPresenterData inData, AccessRoomPrenseterDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
        {
            Debug.Log("[SetContentRoomWebOwnerDataScreensRequest] Set web owner id : " + inData.webViewOwnerId + " name : " + inData.webViewOwnerName);
            setContentRoomWebOwnerDataScreensCb = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Api = SET_CONTENT_ROOM_WEBOWNER_DATA_SCREENS_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_IgnoreVersion = false;

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = OnSetContentRoomWebOwnerDataScreensRequest;
            webRequestData.m_ErrorCb = inErrorCb;

            if (isImmediately)
            {
                WebRequestManager.Instance.ExecuteImmediately(webRequestData);
            }
            else
            {
                WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
            }
        }

        /// <summary>
        /// Only writes the raw response string to the log.
        /// </summary>
        private void OnSetContentRoomWebOwnerDataScreensRequest(string inStr)
        {
            Debug.Log("[OnSetContentRoomWebOwnerDataScreensRequest]" + inStr);
        }

        /// <summary>
        /// Posts a RetrieveContentRoomData to the clear-all endpoint. It has no isImmediately
        /// option and always goes through ExecuteWebRequest; m_IgnoreVersion is not touched here.
        /// </summary>
        public void ClearContentRoomDataRequest(RetrieveContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            clearAllRoomDataRequestCb = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Api = CLEAR_ALL_CONTENT_DATA_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = OnClearAllContentRoomDataComplete;
            webRequestData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
        }

        // Called when webrequest clear data from room is completed.
        private void OnClearAllContentRoomDataComplete(string p_str)
        {
            // Parsed as RequestRoomDataEvent, the same type the specific-clear handler produces,
            // so an AccessRoomDataRequestCb can serve both kinds of clear.
            RequestRoomDataEvent returnData = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);

            if (null != clearAllRoomDataRequestCb)
            {
                clearAllRoomDataRequestCb.Invoke(returnData);
            }
        }

        /// <summary>
        /// Posts a ClearSpecificContentRoomData to its own endpoint. It shares
        /// clearSpeficiRoomDataRequestCb and OnClearSpecificContentRoomDataComplete with the
        /// screen-index variant below.
        /// </summary>
        public void ClearSpecificContentRoomDataRequest(ClearSpecificContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            clearSpeficiRoomDataRequestCb = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Api = CLEAR_SPECIFIC_CONTENT_DATA_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = OnClearSpecificContentRoomDataComplete;
            webRequestData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
        }

        public void ClearSpecificContentRoomDataWithScreenIndexRequest(ClearSpecificContentRoomDataWithScreenIndex inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            // Writes the same field as ClearSpecificContentRoomDataRequest, so with one of each
            // pending, both responses go to whichever callback was stored last.
            clearSpeficiRoomDataRequestCb = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Api = CLEAR_SPECIFIC_CONTENT_DATA_WITH_SCREEN_INDEX_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = OnClearSpecificContentRoomDataComplete;
            webRequestData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
        }

        // Called when webrequest clear specific data from room is completed.
        private void OnClearSpecificContentRoomDataComplete(string inStr)
        {
            // One handler for both specific-clear endpoints: the response becomes a
            // RequestRoomDataEvent and goes to the shared field's current callback.
            RequestRoomDataEvent returnData = JsonUtility.FromJson<RequestRoomDataEvent>(inStr);

            if (null != clearSpeficiRoomDataRequestCb)
            {
                clearSpeficiRoomDataRequestCb.Invoke(returnData);
            }
        }

        /// <summary>
        /// GET with no body and JSON off. OnGetServerVersionComplete hands the response string to
        /// getServerVersionCb unparsed, leaving interpretation to the caller.
        /// </summary>
        public void GetServerVersion(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            getServerVersionCb = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Api = GET_SERVER_VERSION_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Get;
            webRequestData.m_UseJson = false;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_Data = null;
            webRequestData.m_Cb = OnGetServerVersionComplete;
            webRequestData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
        }

        private void OnGetServerVersionComplete(string inStr)
        {
            if (null != getServerVersionCb)
            {
                getServerVersionCb.Invoke(inStr);
            }
        }

        /// <summary>
        /// Same shape as GetServerVersion, but against the endpoint that returns server and latest
        /// client versions, with the callback held in getVersionsCb.
        /// </summary>
        public void GetServerAndLatestClientVersions(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            getVersionsCb = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Api = GET_SERVER_AND_LATEST_CLIENT_VERSIONS_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Get;
            webRequestData.m_UseJson = false;
            // GetServerVersion leaves this flag at false, while this request is handed to the
            // manager with it set to true.
            webRequestData.m_IgnoreVersion = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_Data = null;
            webRequestData.m_Cb = OnGetServerAndLatestClientVersionsComplete;
            webRequestData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
        }

        private void OnGetServerAndLatestClientVersionsComplete(string inStr)
        {
            if (null != getVersionsCb)
            {
                getVersionsCb.Invoke(inStr);
            }
        }

        /// <summary>
        /// Posts RetrieveSpecialRoomsInputData and stores the callback in
        /// m_retrievePrivateSpecialRoomsCb; the Enter and Leave logs bracket the hand-off to the
        /// manager, not the response.
        /// </summary>
        public void RetrievePrivateSpecialRoomsRequest(RetrieveSpecialRoomsInputData inData,
            RetrievePrivateSpecialRoomsCb inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[VrMeetingWebServiceHelper][RetrievePrivateSpecialRoomsRequest][Enter]");

            m_retrievePrivateSpecialRoomsCb = inCb;

            WebRequestData webRequestData = new WebRequestData();
            // Overrides the base URL with LoginServerUrl; the content-room, clear and version
            // requests above never set m_Url and so go to whatever WebRequestData defaults to.
            webRequestData.m_Url = WebRequestManager.Instance.LoginServerUrl;
            webRequestData.m_Api = RETRIEVE_PRIVATE_SPECIAL_ROOMS_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance 
                && null != VRMeetingDataManager.instance.UsersData
                && null != VRMeetingDataManager.instance.UsersData.Me
                && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = OnRetrievePrivateSpecialRoomsComplete;
            webRequestData.m_ErrorCb = inErrCb;

            WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
            Debug.Log("[VrMeetingWebServiceHelper][RetrievePrivateSpecialRoomsRequest][Leave]");
        }

        /// <summary>
        /// Turns the response into SpecialRoomDatas. Unlike most handlers here, it clears its
        /// callback after a successful delivery and hands over null when the response is null or
        /// empty.
        /// </summary>
        private void OnRetrievePrivateSpecialRoomsComplete(string inStr)
        {
            Debug.Log("[VrMeetingWebServiceHelper][OnRetrievePrivateSpecialRoomsComplete] data : " + inStr);

            if (!string.IsNullOrEmpty(inStr))
            {
                // JsonUtility cannot read a top-level JSON array, so the response is wrapped as
                // the rooms field of an object. Example: a response of [{..},{..}] becomes
                // {"rooms":[{..},{..}]} and parses into a SpecialRoomDatas whose rooms field holds
                // the two entries.
                SpecialRoomDatas data = JsonUtility.FromJson<SpecialRoomDatas>("{\"rooms\":" + inStr + "}");
        
                if(null != m_retrievePrivateSpecialRoomsCb)
                {
                    m_retrievePrivateSpecialRoomsCb.Invoke(data);
                    // Clearing the field and returning keeps the null call below from running, so
                    // a successful response reaches the callback once, with the parsed data.
                    m_retrievePrivateSpecialRoomsCb = null;
                    return;
                }
            }

            // Reached when the response is null or empty, or when no callback was set; in the
            // first case the callback receives null and, unlike the success path, stays stored.
            if (null != m_retrievePrivateSpecialRoomsCb)
            {
                m_retrievePrivateSpecialRoomsCb.Invoke(null);
            }
        }


        /// <summary>
        /// GETs the user's uploaded size and size limit from LoginServerUrl through the v2
        /// endpoint, with no body and m_IgnoreVersion true. The callback in getUploadedSizeCb is
        /// consumed by OnGetUploadedSizeComplete.
        /// </summary>
        public void GetUploadedSize(GetUploadedSizeDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[VrMeetingWebServiceHelper][GetUploadedSize]");

            getUploadedSizeCb = inCb;

            var webRequestData = new WebRequestData();
            webRequestData.m_Url = WebRequestManager.Instance.LoginServerUrl;
            webRequestData.m_Api = GET_UPLOADED_SIZE_V2_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Get;
            webRequestData.m_UseJson = false;
            webRequestData.m_IgnoreVersion = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_Data = null;
            webRequestData.m_Cb = OnGetUploadedSizeComplete;
            webRequestData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteWebRequest(webRequestData);
        }

        private void OnGetUploadedSizeComplete(string inStr)
        {
            Debug.Log("[VrMeetingWebServiceHelper][OnGetUploadedSizeComplete][Enter]");

            // Malformed JSON makes FromJson throw here, which this method does not catch; only a
            // null result reaches the fallback below.
            var returnData = JsonUtility.FromJson<GetUploadedSizeResponseData>(inStr);

            // A null parse result is replaced with a fallback so the caller still gets numbers.
            // SizeLimit 524288000 is 500 × 1024 × 1024, the 500M named in the log, and
            // UploadedSize 0 means the whole limit reads as free.
            if(null == returnData)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][OnGetUploadedSizeComplete] Parse GetUploadedSizeResponseData failed, give a default min limit 500M, raw string : " + inStr);
                returnData = new GetUploadedSizeResponseData();
                returnData.SizeLimit = 524288000;
                returnData.UploadedSize = 0;
            }
            
            if(null != getUploadedSizeCb)
            {
                Debug.Log("[VrMeetingWebServiceHelper][OnGetUploadedSizeComplete] Used size : " + returnData.UploadedSize.ToString() + ", limit size : " + returnData.SizeLimit.ToString());

                getUploadedSizeCb.Invoke(returnData);
                // Cleared after one use; a response that arrives without a fresh GetUploadedSize
                // call takes the else branch and only logs an error.
                getUploadedSizeCb = null;
            }
            else
            {
                Debug.LogError("[VrMeetingWebServiceHelper][OnGetUploadedSizeComplete] getUploadedSizeCb is null");
            }

            Debug.Log("[VrMeetingWebServiceHelper][OnGetUploadedSizeComplete][Leave]");
        }

        /// <summary>
        /// Fetches avatar data from AccessAvatarDataUrl with a GET and runs it through
        /// ExecuteImmediately rather than ExecuteWebRequest. The delegate is stored in
        /// GetAvatarDataByTellemexDelegate, separate from the by-key field, so the two lookups
        /// don't replace each other's delegate.
        /// </summary>
        public void GetUserAvatarDataRequest(RetrieveUserAvatarInputData inData, AvatarDataAndKeyDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            GetAvatarDataByTellemexDelegate = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Url = WebRequestManager.Instance.AccessAvatarDataUrl;
            webRequestData.m_Api = GET_AVATAR_DATA_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Get;
            webRequestData.m_UseJson = false;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            // No body is attached to this GET request.
            webRequestData.m_Data = null;
            webRequestData.m_Cb = GetAvatarDataByTellemexStringCb;
            webRequestData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteImmediately(webRequestData);
        }

        /// <summary>
        /// Checks the response before use: an empty string, or one that JsonUtility turns into
        /// null, is logged and the method returns. Neither the stored delegate nor the error
        /// callback runs in those cases, so the caller hears nothing. A valid response is split
        /// into avatarData and avatarKey for the two-argument delegate.
        /// </summary>
        private void GetAvatarDataByTellemexStringCb(string inStr)
        {
            if (string.IsNullOrEmpty(inStr))
            {
                Debug.LogError("[VrMeetingWebServiceHelper][GetAvatarDataByTellemexStringCb] Return string is null or empty");
                return;
            }

            ReturnedAvatarData avatarInfo = JsonUtility.FromJson<ReturnedAvatarData>(inStr);

            if (null == avatarInfo)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][GetAvatarDataByTellemexStringCb] Return string is not valid format, str : " + inStr);
                return;
            }

            // The delegate is left in place after the call, so a later response reuses it until
            // the next request replaces it.
            if (null != GetAvatarDataByTellemexDelegate)
            {
                GetAvatarDataByTellemexDelegate(avatarInfo.avatarData, avatarInfo.avatarKey);             
            }
        }

        /// <summary>
        /// Downloads the avatar face texture by posting inData as JSON to AccessAvatarDataUrl
        /// through DownloadFile. inCb, inDownloadCb and inErrorCb are attached directly and no
        /// field is written, so several downloads can run without sharing callbacks. inTimeout, 20
        /// unless given, is copied to m_TimeOut.
        /// </summary>
        public void DownloadAvatarFaceTextureRequest(DownloadAvatarTextureInputData inData, CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDownloadCb, CallbackDefs.StringDelegate inErrorCb, int inTimeout = 20)
        {
            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Url = WebRequestManager.Instance.AccessAvatarDataUrl;
            webRequestData.m_Api = DOWNLOAD_AVATAR_FACE_TEXTURE;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = inCb;
            webRequestData.m_ErrorCb = inErrorCb;
            webRequestData.m_WebRequestDownloadComplete = inDownloadCb;

            webRequestData.m_TimeOut = inTimeout;

            WebRequestManager.Instance.DownloadFile(webRequestData);
        }

        /// <summary>
        /// Same as the face-texture download but against the snapshot endpoint, with the same
        /// pass-through callbacks and default timeout of 20.
        /// </summary>
        public void DownloadAvatarSnapshotTextureRequest(DownloadAvatarTextureInputData inData, CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDownloadCb, CallbackDefs.StringDelegate inErrorCb , int inTimeout = 20)
        {
            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Url = WebRequestManager.Instance.AccessAvatarDataUrl;
            webRequestData.m_Api = DOWNLOAD_AVATAR_SNAPSHOT_TEXTURE;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = inCb;
            webRequestData.m_ErrorCb = inErrorCb;
            webRequestData.m_WebRequestDownloadComplete = inDownloadCb;

            webRequestData.m_TimeOut = inTimeout;

            WebRequestManager.Instance.DownloadFile(webRequestData);
        }

        /// <summary>
        /// Snapshot download that identifies the avatar with a DownloadAvatarTextureByKeyInputData
        /// instead of DownloadAvatarTextureInputData; otherwise built like the other two downloads.
        /// </summary>
        public void DownloadAvatarSnapshotTextureByKeyRequest(DownloadAvatarTextureByKeyInputData inData, CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDownloadCb, CallbackDefs.StringDelegate inErrorCb, int inTimeout = 20)
        {
            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Url = WebRequestManager.Instance.AccessAvatarDataUrl;
            webRequestData.m_Api = DOWNLOAD_AVATAR_SNAPSHOT_TEXTURE_BY_KEY;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = inCb;
            webRequestData.m_ErrorCb = inErrorCb;
            webRequestData.m_WebRequestDownloadComplete = inDownloadCb;

            webRequestData.m_TimeOut = inTimeout;

            WebRequestManager.Instance.DownloadFile(webRequestData);
        }

        /// <summary>
        /// Posts a RetrieveUserAvatarByKeyInputData as JSON to AccessAvatarDataUrl and runs it
        /// through ExecuteImmediately. The caller's delegate goes into GetAvatarDataByKeyDelegate
        /// and the response is routed to GetAvatarDataByKeyStringCb.
        /// </summary>
        public void GetUserAvatarDataByKeyRequest(RetrieveUserAvatarByKeyInputData inData, AvatarDataAndKeyDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            GetAvatarDataByKeyDelegate = inCb;

            WebRequestData webRequestData = new WebRequestData();
            webRequestData.m_Url = WebRequestManager.Instance.AccessAvatarDataUrl;
            webRequestData.m_Api = GET_AVATAR_DATA_BY_KEY_WEB_API;
            webRequestData.m_Method = WEB_REQUEST_METHOD.Post;
            webRequestData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                webRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }

            webRequestData.m_Data = inData;
            webRequestData.m_Cb = GetAvatarDataByKeyStringCb;
            webRequestData.m_ErrorCb = inErrorCb;

            WebRequestManager.Instance.ExecuteImmediately(webRequestData);
        }
    }  
}
