/*
 * Builds and sends the slide-sharing and content-room web requests for the meeting client. Every
 * public method fills a fresh WebRequestData with an API constant, the POST method, a JSON flag,
 * the payload and callbacks. Where the current user's profile can be reached, it also attaches
 * that profile's token. The request then goes to the WebRequestManager singleton through
 * ExecuteWebRequest, ExecuteImmediately or DownloadFile. The content-room methods first store the
 * caller's callback in a per-endpoint field of the class, then point m_Cb at a private handler
 * that parses the response with JsonUtility into a RequestRoomDataEvent before calling that stored
 * callback.
 */
using System;
using UnityEngine;
using System.Net.Http;
using UnityEngine.Networking;
using CommonComponent;
using SimpleJSON;
using VRMeeting.Session;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Data;

namespace VRMeeting
{
#region part_pptshare
	public partial class VrMeetingWebServiceHelper
	{
        /// <summary>
        /// Posts an HLS slide-control model and hands the manager's raw response string to inCb, or
        /// the error text to inErrorCb. It always goes through the queued ExecuteWebRequest path;
        /// there is no immediate option here.
        /// </summary>
        public void ShowPptHlsPage(HLSSlidesControlModel inData, CallbackDefs.StringDelegate inCb ,CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData requestData = new WebRequestData();
            requestData.m_Api = OP_PPT_SHOW_PAGE_INDEX_HLS_WEB_API;
            requestData.m_Method = WEB_REQUEST_METHOD.Post;
            requestData.m_UseJson = true;
            // Each link of the chain is null-checked so that a missing data manager, user list,
            // own user or profile does not throw. In that case the request is still sent, with
            // m_AuthToken left at its default value. Every method below repeats this same guard.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            requestData.m_Data = inData;
            requestData.m_Cb = inCb;
            requestData.m_ErrorCb = inErrorCb;
            // Returns as soon as the request is handed off. The result reaches the caller only
            // through the callbacks, so nothing after this call should expect the response to be
            // ready.
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }

        /// <summary>
        /// Same flow as ShowPptHlsPage, but with the screens endpoint and the
        /// HLSSlidesControlModelScreens payload. Keep the two in step when changing request fields.
        /// </summary>
        public void ShowPptHlsPageScreens(HLSSlidesControlModelScreens inData, CallbackDefs.StringDelegate inCb ,CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData requestData = new WebRequestData();
            requestData.m_Api = OP_PPT_SHOW_PAGE_INDEX_HLS_SCREENS_WEB_API;
            requestData.m_Method = WEB_REQUEST_METHOD.Post;
            requestData.m_UseJson = true;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            requestData.m_Data = inData;
            requestData.m_Cb = inCb;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }

        /// <summary>
        /// Unshares an HLS file. The immediately flag picks between the manager's two dispatch
        /// methods, and callbacks and payload are identical in both cases.
        /// </summary>
        public void ClosePptHls(FileNameTokenUid inData,bool immediately ,CallbackDefs.StringDelegate inCb ,CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData requestData = new WebRequestData();
            requestData.m_Api = UNSHARE_PPT_FILE_HLS_WEB_API;
            requestData.m_Method = WEB_REQUEST_METHOD.Post;
            requestData.m_UseJson = true;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            requestData.m_Data = inData;
            requestData.m_Cb = inCb;
            requestData.m_ErrorCb = inErrorCb;
            // true sends through ExecuteImmediately; false, through the normal ExecuteWebRequest
            // path used by most methods in this class.
            if (immediately)
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
            }
            else
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

        }
        /// <summary>
        /// Screens twin of ClosePptHls: same flag handling and callbacks, with the
        /// FileNameTokenUidScreens payload and the screens unshare endpoint.
        /// </summary>
        public void ClosePptHlsScreens(FileNameTokenUidScreens inData,bool immediately ,CallbackDefs.StringDelegate inCb ,CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData requestData = new WebRequestData();
            requestData.m_Api = UNSHARE_PPT_FILE_HLS_SCREENS_WEB_API;
            requestData.m_Method = WEB_REQUEST_METHOD.Post;
            requestData.m_UseJson = true;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            requestData.m_Data = inData;
            requestData.m_Cb = inCb;
            requestData.m_ErrorCb = inErrorCb;
            if (immediately)
                ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
            else
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);

        }
#endregion 


#region part_2d_pptshare
			/// <summary>
			/// Opens a file through the manager's DownloadFile path. The payload is posted as JSON,
			/// the result is written to p_data.filepath, and the outcome is reported through the
			/// download-complete delegate as well as the string callbacks. inTimeout defaults to 20
			/// and is copied as given into m_TimeOut.
			/// </summary>
			public void OpenPptFileWithTokenRequest(FileNameTokenUid p_data, WebRequestDownloadComplete p_downloadFileCb, CallbackDefs.StringDelegate p_cb, CallbackDefs.StringDelegate p_errorCb, int inTimeout = 20) {
					// The null guard only protects the version stamp. p_data.filepath is read
					// without a check further down, so callers must pass a non-null p_data.
					if(p_data != null) {
							// Overwrites any version the caller set, so the server always receives
							// the client's full version string for this request.
							p_data.version = Version.GetFullVersion();
					}
					WebRequestData requestData = new WebRequestData();
					// Only this method and OpPptPageIndexWithUidRequest set m_Url explicitly,
					// copying the manager's ServerUrl. The other requests here leave m_Url unset.
					requestData.m_Url = ManagerComponent<WebRequestManager>.Instance.ServerUrl;
					requestData.m_Api = OPEN_PPT_FILE_WEB_API;
					requestData.m_Method = WEB_REQUEST_METHOD.Post;
					requestData.m_UseJson = true;
					if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null 
						&& VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
						requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
					requestData.m_Data = p_data;
					// The target path comes from the payload itself, so the same filepath value is
					// both sent to the server and used as the local download destination.
					requestData.m_DownloadFilePath = p_data.filepath;
					requestData.m_Cb = p_cb;
					// The DownloadFile requests use m_WebRequestDownloadComplete. The
					// ExecuteWebRequest requests below use m_DownloadFileCb instead, so set the
					// field that matches the dispatch method.
					requestData.m_WebRequestDownloadComplete = p_downloadFileCb;
					requestData.m_ErrorCb = p_errorCb;
					requestData.m_TimeOut = inTimeout;
					ManagerComponent<WebRequestManager>.Instance.DownloadFile(requestData);
			}

			/// <summary>
			/// RTSP variant of opening a file. It is dispatched with ExecuteWebRequest rather than
			/// DownloadFile, sets no URL or timeout, and clears m_DownloadFileCb, so only the
			/// string callbacks report the outcome. p_data must be non-null because its filepath is
			/// read.
			/// </summary>
			public void OpenPptFileWithTokenRtspRequest(FileNameTokenUid p_data, CallbackDefs.StringDelegate p_cb ,CallbackDefs.StringDelegate p_errorCb) {
				WebRequestData requestData = new WebRequestData();
				requestData.m_Api = OPEN_PPT_FILE_RTSP_WEB_API;
				requestData.m_Method = WEB_REQUEST_METHOD.Post;
				requestData.m_UseJson = true;
				if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null 
					&& VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
					requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
				requestData.m_Data = p_data;
				// filepath is copied into m_DownloadFilePath even though no download delegate is
				// attached. inData must be non-null for this line.
				requestData.m_DownloadFilePath = p_data.filepath;
				requestData.m_Cb = p_cb;
				requestData.m_ErrorCb = p_errorCb;
				// Explicitly null, so no texture-style download callback is attached to this plain
				// request.
				requestData.m_DownloadFileCb = null;
				ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
			}
            /// <summary>
            /// Closes the RTSP share with the same field layout as OpenPptFileWithTokenRtspRequest:
            /// the download path comes from inData.filepath, no download delegate is attached, and
            /// the request is dispatched through ExecuteWebRequest.
            /// </summary>
            public void ClosepptFileWithTokenRtspRequest(FileNameTokenUid inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
            {
                WebRequestData requestData = new WebRequestData();
                requestData.m_Api = CLOSE_PPT_FILE_RTSP_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                requestData.m_DownloadFilePath = inData.filepath;
                requestData.m_Cb = inCb;
                requestData.m_ErrorCb = inErrorCb;
                requestData.m_DownloadFileCb = null;
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            /// <summary>
            /// Downloads a page by index using the same DownloadFile shape as
            /// OpenPptFileWithTokenRequest. It stamps the client version, sets the explicit server
            /// URL, uses inData.filepath as the destination and sets the timeout, which defaults to
            /// 20. The null guard covers only the version stamp, so inData must be non-null.
            /// </summary>
            public void OpPptPageIndexWithUidRequest(FileNameTokenUid inData, WebRequestDownloadComplete inDownloadFileCb, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb, int inTimeout = 20)
            {
                if (inData != null)
                {
                    inData.version = Version.GetFullVersion();
                }
                WebRequestData requestData = new WebRequestData();
                requestData.m_Url = ManagerComponent<WebRequestManager>.Instance.ServerUrl;
                requestData.m_Api = OP_PPT_FILE_PAGE_INDEX_WITH_UID_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                // Dereferences inData without the guard above; a null inData throws here before
                // anything is sent.
                requestData.m_DownloadFilePath = inData.filepath;
                requestData.m_Cb = inCb;
                requestData.m_ErrorCb = inErrorCb;
                requestData.m_WebRequestDownloadComplete = inDownloadFileCb;
                requestData.m_TimeOut = inTimeout;
                ManagerComponent<WebRequestManager>.Instance.DownloadFile(requestData);
            }

            /// <summary>
            /// Requests a page by index through ExecuteWebRequest. The result is passed to a
            /// DownloadTextureDelegate through m_DownloadFileCb, alongside the string callbacks, so
            /// the page arrives as a texture rather than as a file written by DownloadFile.
            /// </summary>
            public void OpPptPageIndexRequest(SlidesControlModel p_data, CallbackDefs.DownloadTextureDelegate p_downloadFileCb, CallbackDefs.StringDelegate p_cb , CallbackDefs.StringDelegate p_errorCb) {
				WebRequestData requestData = new WebRequestData();
				requestData.m_Api = OP_PPT_FILE_PAGE_INDEX_WEB_API;
				requestData.m_Method = WEB_REQUEST_METHOD.Post;
				requestData.m_UseJson = true;
				if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null 
					&& VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
					requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
				requestData.m_Data = p_data;
				// p_data must be non-null; its filepath becomes the request's download path.
				requestData.m_DownloadFilePath = p_data.filepath;
				requestData.m_Cb = p_cb;
				requestData.m_ErrorCb = p_errorCb;
				// This texture callback is the only way the page image reaches the caller on this
				// path; p_cb gets the string result.
				requestData.m_DownloadFileCb = p_downloadFileCb;
				ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
			}

			/// <summary>
			/// Asks for a file's page count. The request sets no download fields, so the count
			/// comes back only as the response string to p_cb, and the caller must parse it.
			/// </summary>
			public void GetPptTotalPagesNumRequest(FileAndTokenData p_data, CallbackDefs.StringDelegate p_cb, CallbackDefs.StringDelegate p_errorCb) {
                WebRequestData requestData = new WebRequestData();
				requestData.m_Api = OP_PPT_FILE_TOTAL_PAGE_WEB_API;
				requestData.m_Method = WEB_REQUEST_METHOD.Post;
				requestData.m_UseJson = true;
				if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null 
					&& VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
					requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
				requestData.m_Data = p_data;
				requestData.m_Cb = p_cb;
				requestData.m_ErrorCb = p_errorCb;
				ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            /// <summary>
            /// Shows a slide index on the RTSP stream by posting the SlidesControlModel. There is
            /// no download handling, and the outcome is reported only through the string callbacks.
            /// </summary>
            public void ShowPptPageIndexRtsp(SlidesControlModel p_data, CallbackDefs.StringDelegate p_cb, CallbackDefs.StringDelegate p_errorCb)
            {
                WebRequestData requestData = new WebRequestData();

                requestData.m_Api = OP_PPT_SHOW_PAGE_INDEX_RTSP_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;

                requestData.m_Data = p_data;
                requestData.m_Cb = p_cb;
                requestData.m_ErrorCb = p_errorCb;
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }
#endregion

#region part_content_room_data
            /// <summary>
            /// Reads the room's content data. The response goes through
            /// OnGetContentRoomDataComplete, which parses it and then calls inCb. Errors skip the
            /// handler and go straight to inErrorCb.
            /// </summary>
            public void GetContentRoomDataRequest(RetrieveContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
            {
                // Stored before dispatch so the completion handler can find it. The field holds
                // one callback, so a second call before the first response replaces it, and both
                // responses are then delivered to the newer inCb.
                getRoomDataRequestCb = inCb;
                WebRequestData requestData = new WebRequestData();
                requestData.m_Api = GET_CONTENT_ROOM_DATA_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                // m_Cb is the private handler, not inCb, so the caller receives a parsed
                // RequestRoomDataEvent instead of the raw string.
                requestData.m_Cb = OnGetContentRoomDataComplete;
                requestData.m_ErrorCb = inErrorCb;
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            /// <summary>
            /// Parses the whole body into RequestRoomDataEvent. If no callback is stored, the
            /// parsed result is simply dropped.
            /// </summary>
            private void OnGetContentRoomDataComplete(string p_str)
            {
                var result = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
                if (getRoomDataRequestCb != null)
                    getRoomDataRequestCb(result);
            }

            /// <summary>
            /// Writes room content data. isImmediately defaults to false, which uses the queued
            /// path, and the parsed response is routed back through OnSetContentRoomDataComplete to
            /// inCb.
            /// </summary>
            public void SetContentRoomDataRequest(UpdateContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
            {
                // Single slot for this endpoint; overlapping calls share it, and the latest
                // caller's callback receives every response that follows.
                setRoomDataRequestCb = inCb;
                WebRequestData requestData = new WebRequestData();
                requestData.m_Api = SET_CONTENT_ROOM_DATA_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                requestData.m_Cb = OnSetContentRoomDataComplete;
                requestData.m_ErrorCb = inErrorCb;
                if (isImmediately)
                    ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
                else
                    ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            /// <summary>
            /// Parses the set response in the same way as the get handler and forwards it through
            /// setRoomDataRequestCb.
            /// </summary>
            private void OnSetContentRoomDataComplete(string p_str)
            {
                var result = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
                if (setRoomDataRequestCb != null)
                    setRoomDataRequestCb(result);
            }

            /// <summary>
            /// Screens variant of the content-room write. It takes an UpdateContentRoomDataScreens
            /// payload and routes completion to OnSetContentRoomDataScreensComplete, with the same
            /// isImmediately choice between dispatch methods.
            /// </summary>
            public void SetContentRoomDataScreensRequest(UpdateContentRoomDataScreens inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
            {
                setRoomDataRequestScreensCb = inCb;
                WebRequestData requestData = new WebRequestData();
                requestData.m_Api = SET_CONTENT_ROOM_DATA_SCREENS_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                requestData.m_Cb = OnSetContentRoomDataScreensComplete;
                requestData.m_ErrorCb = inErrorCb;
                if (isImmediately)
                    ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
                else
                    ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            private void OnSetContentRoomDataScreensComplete(string inStr)
            {
            }

            /// <summary>
            /// Reads the room's model data on its own endpoint, using its own callback slot,
            /// getRoomModelDataRequestCb, and its own completion handler. This keeps it separate
            /// from the plain room-data read.
            /// </summary>
            public void GetContentRoomModelDataRequest(RetrieveContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
            {
                // Separate from getRoomDataRequestCb, so a model read and a plain data read can be
                // in flight together without overwriting each other's callback.
                getRoomModelDataRequestCb = inCb;
                WebRequestData requestData = new WebRequestData();
                requestData.m_Api = GET_CONTENT_ROOM_MODEL_DATA_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                requestData.m_Cb = OnGetContentRoomModelDataComplete;
                requestData.m_ErrorCb = inErrorCb;
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            /// <summary>
            /// Same parse-and-forward pattern as the other handlers: JsonUtility into
            /// RequestRoomDataEvent, then the stored model-read callback if there is one.
            /// </summary>
            private void OnGetContentRoomModelDataComplete(string p_str)
            {
                var result = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
                if (getRoomModelDataRequestCb != null)
                    getRoomModelDataRequestCb(result);
            }

            /// <summary>
            /// Writes model data using the same UpdateContentRoomData payload type as
            /// SetContentRoomDataRequest, but to the model endpoint and into the
            /// setRoomModelDataRequestCb slot.
            /// </summary>
            public void SetContentRoomModelDataRequest(UpdateContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
            {
                setRoomModelDataRequestCb = inCb;
                WebRequestData requestData = new WebRequestData();
                requestData.m_Api = SET_CONTENT_ROOM_MODEL_DATA_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                requestData.m_Cb = OnSetContentRoomModelDataComplete;
                requestData.m_ErrorCb = inErrorCb;
                if (isImmediately)
                    ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
                else
                    ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            /// <summary>
            /// Forwards the parsed model-write response to the callback stored by the most recent
            /// SetContentRoomModelDataRequest call.
            /// </summary>
            private void OnSetContentRoomModelDataComplete(string p_str)
            {
                var result = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
                if (setRoomModelDataRequestCb != null)
                    setRoomModelDataRequestCb(result);
            }

            /// <summary>
            /// Reads picture data for the room, with its own callback slot,
            /// getRoomPicDataRequestCb, and the handler OnGetContentRoomPicDataComplete.
            /// </summary>
            public void GetContentRoomPicDataRequest(RetrieveContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
            {
                getRoomPicDataRequestCb = inCb;
                WebRequestData requestData = new WebRequestData();
                requestData.m_Api = GET_CONTENT_ROOM_PIC_DATA_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                requestData.m_Cb = OnGetContentRoomPicDataComplete;
                requestData.m_ErrorCb = inErrorCb;
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            /// <summary>
            /// Unlike the screens variant below, this handler does no empty or "null" checks before
            /// parsing, so every body goes straight to JsonUtility.
            /// </summary>
            private void OnGetContentRoomPicDataComplete(string p_str)
            {
                var result = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
                if (getRoomPicDataRequestCb != null)
                    getRoomPicDataRequestCb(result);
            }

            /// <summary>
            /// Screens variant of the picture read. It takes a RetrieveContentRoomDataScreens
            /// payload, and its handler treats empty and null-like bodies specially before parsing.
            /// </summary>
            public void GetContentRoomPicDataScreensRequest(RetrieveContentRoomDataScreens inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
            {
                // Stored in its own slot, so it does not collide with the plain picture read's
                // callback.
                getRoomPicDataScreensRequestCb = inCb;
                WebRequestData requestData = new WebRequestData();
                requestData.m_Api = GET_CONTENT_ROOM_PIC_DATA_SCREENS_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                requestData.m_Cb = OnGetContentRoomPicDataScreensComplete;
                requestData.m_ErrorCb = inErrorCb;
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            /// <summary>
            /// Handles three cases in order. An empty or null string returns without calling the
            /// callback at all. A literal JSON null or empty JSON string logs an error and calls
            /// back with null. Anything else is parsed, and the result is passed on even if parsing
            /// yields null.
            /// </summary>
            private void OnGetContentRoomPicDataScreensComplete(string inStr)
            {
                // The caller is never notified in this case; code that waits on inCb must not rely
                // on it firing for an empty body.
                if (string.IsNullOrEmpty(inStr))
                    return;

                // The two bodies compared are the four-character text null and the two-character
                // text of a pair of double quotes. For example, a response of null skips parsing
                // and gives getRoomPicDataScreensRequestCb a null argument.
                if (inStr == "null" || inStr == "\"\"")
                {
                    Debug.LogError("[VrMeetingWebServiceHelper::OnGetContentRoomPicDataScreensComplete] current pic data is null");
                    if (getRoomPicDataScreensRequestCb != null)
                        getRoomPicDataScreensRequestCb(null);
                }
                else
                {
                    // A non-empty body that is neither special string is parsed normally. The
                    // error log below fires only if FromJson returns null, and the callback still
                    // receives that null.
                    var result = JsonUtility.FromJson<RequestRoomDataEvent>(inStr);
                    if (result == null)
                        Debug.LogError("[VrMeetingWebServiceHelper::OnGetContentRoomPicDataScreensComplete] current pic data is null");
                    if (getRoomPicDataScreensRequestCb != null)
                        getRoomPicDataScreensRequestCb(result);
                }
            }

            /// <summary>
            /// Writes picture data with the shared UpdateContentRoomData payload, storing inCb in
            /// setRoomPicDataRequestCb. isImmediately selects ExecuteImmediately over the default
            /// queued send.
            /// </summary>
            public void SetContentRoomPicDataRequest(UpdateContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
            {
                setRoomPicDataRequestCb = inCb;
                WebRequestData requestData = new WebRequestData();
                requestData.m_Api = SET_CONTENT_ROOM_PIC_DATA_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                requestData.m_Cb = OnSetContentRoomPicDataComplete;
                requestData.m_ErrorCb = inErrorCb;
                if (isImmediately)
                    ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
                else
                    ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            /// <summary>
            /// Parses the picture-write response and hands it to the callback saved by the most
            /// recent SetContentRoomPicDataRequest.
            /// </summary>
            private void OnSetContentRoomPicDataComplete(string p_str)
            {
                var result = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
                if (setRoomPicDataRequestCb != null)
                    setRoomPicDataRequestCb(result);
            }

            /// <summary>
            /// Screens variant of the picture write, using the UpdateContentRoomDataScreens payload
            /// and the slot setRoomPicDataScreensRequestCb. It is routed through
            /// OnSetContentRoomPicDataScreensComplete.
            /// </summary>
            public void SetContentRoomPicDataScreensRequest(UpdateContentRoomDataScreens inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
            {
                setRoomPicDataScreensRequestCb = inCb;
                WebRequestData requestData = new WebRequestData();
                requestData.m_Api = SET_CONTENT_ROOM_PIC_DATA_SCREENS_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                requestData.m_Cb = OnSetContentRoomPicDataScreensComplete;
                requestData.m_ErrorCb = inErrorCb;
                if (isImmediately)
                    ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
                else
                    ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            /// <summary>
            /// Parses directly with no empty-body checks, unlike the screens picture read, so its
            /// input handling differs from OnGetContentRoomPicDataScreensComplete.
            /// </summary>
            private void OnSetContentRoomPicDataScreensComplete(string p_str)
            {
                var result = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
                if (setRoomPicDataScreensRequestCb != null)
                    setRoomPicDataScreensRequestCb(result);
            }

            /// <summary>
            /// Reads movie data for the room. The callback is kept in getRoomMovieDataRequestCb,
            /// and the result is delivered as a parsed RequestRoomDataEvent through
            /// OnGetContentRoomMovieDataComplete.
            /// </summary>
            public void GetContentRoomMovieDataRequest(RetrieveContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
            {
                getRoomMovieDataRequestCb = inCb;
                WebRequestData requestData = new WebRequestData();
                requestData.m_Api = GET_CONTENT_ROOM_MOVIE_DATA_WEB_API;
                requestData.m_Method = WEB_REQUEST_METHOD.Post;
                requestData.m_UseJson = true;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                    requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                requestData.m_Data = inData;
                requestData.m_Cb = OnGetContentRoomMovieDataComplete;
                requestData.m_ErrorCb = inErrorCb;
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }

            /// <summary>
            /// Same parse-and-forward step as the other room-data handlers. Only the callback slot
            /// read here differs.
            /// </summary>
            private void OnGetContentRoomMovieDataComplete(string p_str)
            {
                var result = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
                if (getRoomMovieDataRequestCb != null)
                    getRoomMovieDataRequestCb(result);
            }
#endregion
	}
}
