/*
 * Sends content-room requests to a web service through the shared WebRequestManager. The requests
 * cover movie data (plain and HLS, single and per-screen), notes, 3D drawing, movie files and
 * presenter data. Most public methods follow one path: store the caller's callback in a field of
 * this partial class, build a JSON POST WebRequestData for a fixed API constant, attach the
 * current user's profile token when the whole data-manager chain exists, and hand the request off.
 * A matching private handler then parses the response string with JsonUtility and forwards the
 * result to the stored callback. Error callbacks go straight into the request and are never stored
 * here.
 */
using CommonComponent;
using VRMeeting.Data;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Session;
using UnityEngine;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
        /// <summary>
        /// Posts updated movie data for a content room. When isImmediately is true the request goes
        /// to the manager's ExecuteImmediately; otherwise it goes to ExecuteWebRequest, which every
        /// request without this flag uses.
        /// </summary>
        public void SetContentRoomMovieDataRequest(UpdateContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
        {
            // The caller's callback is kept in a field because the request's own success callback
            // is the private handler below. If a second call is made before the first response
            // arrives, the field is replaced, so both responses reach the newer callback.
            setRoomMovieDataRequestCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = SET_CONTENT_ROOM_MOVIE_DATA_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };
            //set token
            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                // Each link from the data manager singleton down to Profile is checked first. When
                // any link is null, the request is still sent, just without m_AuthToken being
                // assigned here.
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // inData becomes the JSON body as passed, since m_UseJson is set; it is not checked
            // for null here.
            requestData.m_Data = inData;
            // On failure only inErrorCb runs, and the stored setRoomMovieDataRequestCb is not
            // called for that request.
            requestData.m_Cb = OnSetContentRoomMovieDataComplete;
            requestData.m_ErrorCb = inErrorCb;
            if (isImmediately)
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
            }
            else
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }
        }
        private void OnSetContentRoomMovieDataComplete(string p_str)
        {
            // The whole response body is parsed as one RequestRoomDataEvent; any field absent from
            // the JSON keeps its default value.
            var ev = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
            // The null check lets a caller pass no callback and still send the update.
            if (setRoomMovieDataRequestCb != null)
                setRoomMovieDataRequestCb(ev);
        }

        /// <summary>
        /// Per-screen variant of the movie-data update, built the same way but with its own API
        /// constant, handler and callback field.
        /// </summary>
        public void SetContentRoomMovieDataScreensRequest(UpdateContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
        {
            // Kept apart from setRoomMovieDataRequestCb so that a single-room update and a
            // per-screen update in flight at the same time do not replace each other's callback.
            setRoomMovieDataRequestScreensCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = SET_CONTENT_ROOM_MOVIE_DATA_SCREENS_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };
            //set token
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                // Same token rule as every request here: assigned only when the whole chain down
                // to Profile exists.
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            requestData.m_Data = inData;
            requestData.m_Cb = OnSetContentRoomMovieDataScreensComplete;
            requestData.m_ErrorCb = inErrorCb;
            if (isImmediately)
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
            }
            else
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }
        }
        private void OnSetContentRoomMovieDataScreensComplete(string inStr)
        {
        }

        /// <summary>
        /// Fetches stored HLS movie data for a room. It has no isImmediately option and always goes
        /// through ExecuteWebRequest.
        /// </summary>
        public void GetContentRoomMovieHlsDataRequest(RetrieveContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            // Replaced by each call, so overlapping fetches all report to the last callback given.
            getRoomMovieHlsDataRequestCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = GET_CONTENT_ROOM_MOVIE_HLS_DATA_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };

            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            requestData.m_Data = inData;
            // The handler parses the reply and forwards it to getRoomMovieHlsDataRequestCb.
            requestData.m_Cb = OnGetContentRoomMovieHlsDataComplete;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }
        private void OnGetContentRoomMovieHlsDataComplete(string p_str)
        {
            // Parsed without any check of the body, unlike the per-screen handler further down.
            var ev = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
            if (getRoomMovieHlsDataRequestCb != null)
                getRoomMovieHlsDataRequestCb(ev);
        }

        /// <summary>
        /// Per-screen HLS fetch. It takes RetrieveContentRoomDataScreens instead of
        /// RetrieveContentRoomData, and its handler checks the body before parsing.
        /// </summary>
        public void GetContentRoomMovieHlsDataScreensRequest(RetrieveContentRoomDataScreens inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            getRoomMovieHlsDataRequestScreensCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = GET_CONTENT_ROOM_MOVIE_HLS_DATA_SCREENS_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };

            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            requestData.m_Data = inData;
            requestData.m_Cb = OnGetContentRoomMovieHlsDataScreensComplete;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }
        /// <summary>
        /// The body leads to one of three outcomes. A null or empty string returns without calling
        /// the callback at all. The literal JSON text null, or a pair of double quotes, logs an
        /// error and passes null to the callback. Anything else is parsed and passed on.
        /// </summary>
        private void OnGetContentRoomMovieHlsDataScreensComplete(string inStr)
        {
            if (!string.IsNullOrEmpty(inStr))
            {
                // These two texts are caught before parsing, so the callback gets a plain null
                // instead of whatever JsonUtility would build from them.
                if (inStr == "null" || inStr == "\"\"")
                {
                    Debug.LogError("[VrMeetingWebServiceHelper::OnGetContentRoomMovieHlsDataScreensComplete] current mov data is null");
                    if (getRoomMovieHlsDataRequestScreensCb != null)
                        getRoomMovieHlsDataRequestScreensCb(null);

                    // Returning here keeps the callback from being called a second time by the
                    // parse path below.
                    return;
                }

                var ev = JsonUtility.FromJson<RequestRoomDataEvent>(inStr);
                // A null parse result is only logged. The callback below still runs and receives
                // it, so callers must handle null from both branches.
                if (ev == null)
                {
                    Debug.LogError("[VrMeetingWebServiceHelper::OnGetContentRoomMovieHlsDataScreensComplete] current mov data is null");
                }

                if (getRoomMovieHlsDataRequestScreensCb != null)
                    getRoomMovieHlsDataRequestScreensCb(ev);
            }
        }
        /// <summary>
        /// HLS form of the single-room movie update, with its own API constant, handler and
        /// callback field and the same isImmediately choice.
        /// </summary>
        public void SetContentRoomMovieHlsDataRequest(UpdateContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
        {
            // Overwritten on each call, like the other stored callbacks.
            setRoomMovieHlsDataRequestCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = SET_CONTENT_ROOM_MOVIE_HLS_DATA_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };
            //set token
            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            requestData.m_Data = inData;
            // Success goes to the handler, which parses and forwards to
            // setRoomMovieHlsDataRequestCb.
            requestData.m_Cb = OnSetContentRoomMovieHlsDataComplete;
            requestData.m_ErrorCb = inErrorCb;
            if (isImmediately)
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
            }
            else
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }
        }
        private void OnSetContentRoomMovieHlsDataComplete(string p_str)
        {
            // Parsed as the same RequestRoomDataEvent type that the movie and note handlers use.
            var ev = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
            if (setRoomMovieHlsDataRequestCb != null)
                setRoomMovieHlsDataRequestCb(ev);
        }
        /// <summary>
        /// Per-screen HLS update taking UpdateContentRoomDataScreens. Its handler logs the raw
        /// reply and forwards the parsed event.
        /// </summary>
        public void SetContentRoomMovieHlsDataScreensRequest(UpdateContentRoomDataScreens inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
        {
            // Separate field from setRoomMovieHlsDataRequestCb, so single and per-screen HLS
            // updates keep their own callbacks.
            setRoomMovieHlsDataRequestScreensCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = SET_CONTENT_ROOM_MOVIE_HLS_DATA_SCREENS_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };
            //set token
            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            requestData.m_Data = inData;
            requestData.m_Cb = OnSetContentRoomMovieHlsDataScreensComplete;
            requestData.m_ErrorCb = inErrorCb;
            if (isImmediately)
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
            }
            else
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }
        }
        private void OnSetContentRoomMovieHlsDataScreensComplete(string inStr)
        {
            // The raw response is logged before parsing, so the body shows in the log even if
            // parsing throws.
            Debug.Log($"[OnSetContentRoomMovieHlsDataScreensComplete] inStr:{inStr}");
            var ev = JsonUtility.FromJson<RequestRoomDataEvent>(inStr);
            if (setRoomMovieHlsDataRequestScreensCb != null)
                setRoomMovieHlsDataRequestScreensCb(ev);
        }

        /// <summary>
        /// Fetches note data for a room. It is always queued through ExecuteWebRequest and has no
        /// immediate option.
        /// </summary>
        public void GetContentRoomNoteDataRequest(RetrieveContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            getRoomNoteDataRequestCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = GET_CONTENT_ROOM_NOTE_DATA_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };

            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            requestData.m_Data = inData;
            requestData.m_Cb = OnGetContentRoomNoteDataComplete;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }
        private void OnGetContentRoomNoteDataComplete(string p_str)
        {
            // The full response body is written to the log on every successful fetch.
            Debug.Log($"[OnGetContentRoomNoteDataComplete] data : {p_str}");
            var ev = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
            if (getRoomNoteDataRequestCb != null)
                getRoomNoteDataRequestCb(ev);
        }

        /// <summary>
        /// Note update. Unlike the movie updates, it has no isImmediately parameter and always uses
        /// ExecuteWebRequest.
        /// </summary>
        public void SetContentRoomNoteDataRequest(UpdateContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            setRoomNoteDataRequestCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = SET_CONTENT_ROOM_NOTE_DATA_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };
            //set token
            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            requestData.m_Data = inData;
            requestData.m_Cb = OnSetContentRoomNoteDataComplete;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }
        private void OnSetContentRoomNoteDataComplete(string p_str)
        {
            // The reply is parsed and forwarded the same way as for the other room-data updates.
            var ev = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
            if (setRoomNoteDataRequestCb != null)
                setRoomNoteDataRequestCb(ev);
        }

        /// <summary>
        /// Asks the server to open a movie file. No callback field is involved: p_cb and p_errorCb
        /// go into the request directly and receive the raw response strings. Because of this,
        /// overlapping calls cannot overwrite each other's callbacks.
        /// </summary>
        public void OpenMovieFileRequest(FileNameTokenUid p_data, CallbackDefs.StringDelegate p_cb, CallbackDefs.StringDelegate p_errorCb)
        {
            var requestData = new WebRequestData
            {
                m_Api = OPEN_MOVIE_FILE_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };
            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            requestData.m_Data = p_data;
            // The download path is read from p_data.filepath. A null p_data therefore throws a
            // NullReferenceException here, before anything is sent.
            requestData.m_DownloadFilePath = p_data.filepath;
            requestData.m_Cb = p_cb;
            requestData.m_ErrorCb = p_errorCb;
            // Explicitly left null, so no download-file callback is attached. Completion is
            // reported only through m_Cb and m_ErrorCb.
            requestData.m_DownloadFileCb = null;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }

        /// <summary>
        /// Same steps as OpenMovieFileRequest, aimed at the HLS open-file API instead.
        /// </summary>
        public void OpenHlsMovieFileRequest(FileNameTokenUid p_data , CallbackDefs.StringDelegate p_cb, CallbackDefs.StringDelegate p_errorCb)
        {
            var requestData = new WebRequestData
            {
                m_Api = OPEN_HLS_MOVIE_FILE_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };
            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            requestData.m_Data = p_data;
            // As in the plain movie case, p_data must be non-null because its filepath is read
            // here.
            requestData.m_DownloadFilePath = p_data.filepath;
            requestData.m_Cb = p_cb;
            requestData.m_ErrorCb = p_errorCb;
            requestData.m_DownloadFileCb = null;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }

        /// <summary>
        /// Fetches 3D drawing data for a room. It sets m_IgnoreVersion to true, as the other Draw3D
        /// requests do; the movie and note requests leave it unassigned.
        /// </summary>
        public void GetContentRoomDraw3DDataRequest(RetrieveContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            // Overwritten on every call, so only the latest caller of this method is notified.
            getRoomDraw3DDataRequestCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = GET_CONTENT_ROOM_DRAW_3D_DATA_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };

            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // Set true before handing off; the flag is read by WebRequestManager, not in this
            // file.
            requestData.m_IgnoreVersion = true;
            requestData.m_Data = inData;
            requestData.m_Cb = OnGetContentRoomDraw3DDataComplete;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }
        private void OnGetContentRoomDraw3DDataComplete(string p_str)
        {
            // Drawing data comes back in the same RequestRoomDataEvent shape as movie and note
            // data.
            var ev = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
            if (getRoomDraw3DDataRequestCb != null)
                getRoomDraw3DDataRequestCb(ev);
        }

        /// <summary>
        /// Draw3D update; it is the only method here that takes UpdateContentRoomDataWithLineId as
        /// its body.
        /// </summary>
        public void SetContentRoomDraw3DDataRequest(UpdateContentRoomDataWithLineId inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            setRoomDraw3DDataRequestCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = SET_CONTENT_ROOM_DRAW_3D_DATA_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };
            //set token
            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // Set true, matching the fetch, clear and delete Draw3D requests.
            requestData.m_IgnoreVersion = true;
            requestData.m_Data = inData;
            requestData.m_Cb = OnSetContentRoomDraw3DDataComplete;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }
        private void OnSetContentRoomDraw3DDataComplete(string p_str)
        {
            var ev = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
            if (setRoomDraw3DDataRequestCb != null)
                setRoomDraw3DDataRequestCb(ev);
        }

        /// <summary>
        /// Clear request for 3D drawing data. It posts UpdateContentRoomData with m_IgnoreVersion
        /// true and its own API constant, handler and callback field.
        /// </summary>
        public void ClearContentRoomDraw3DDataRequest(UpdateContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            // Separate from deleteRoomDraw3DDataRequestCb, so a clear and a delete in flight
            // together report to their own callbacks.
            clearRoomDraw3DDataRequestCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = CLEAR_CONTENT_ROOM_DRAW_3D_DATA_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };
            //set token
            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // Set true, as for every Draw3D request here.
            requestData.m_IgnoreVersion = true;
            requestData.m_Data = inData;
            requestData.m_Cb = OnClearContentRoomDraw3DDataComplete;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }
        private void OnClearContentRoomDraw3DDataComplete(string p_str)
        {
            // The parsed reply goes only to clearRoomDraw3DDataRequestCb.
            var ev = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
            if (clearRoomDraw3DDataRequestCb != null)
                clearRoomDraw3DDataRequestCb(ev);
        }


        /// <summary>
        /// Delete request for 3D drawing data, built exactly like the clear request except for the
        /// API constant, handler and callback field.
        /// </summary>
        public void DeleteContentRoomDraw3DDataRequest(UpdateContentRoomData inData, AccessRoomDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            deleteRoomDraw3DDataRequestCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = DELETE_CONTENT_ROOM_DRAW_3D_DATA_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };
            //set token
            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // Set true, as for every Draw3D request here.
            requestData.m_IgnoreVersion = true;
            requestData.m_Data = inData;
            requestData.m_Cb = OnDeleteContentRoomDraw3DDataComplete;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }
        private void OnDeleteContentRoomDraw3DDataComplete(string p_str)
        {
            // The parsed reply goes only to deleteRoomDraw3DDataRequestCb.
            var ev = JsonUtility.FromJson<RequestRoomDataEvent>(p_str);
            if (deleteRoomDraw3DDataRequestCb != null)
                deleteRoomDraw3DDataRequestCb(ev);
        }

        #region Presenter
        /// <summary>
        /// Fetches the presenter for one room. The reply is parsed as PresenterAndWebViewOwnerData
        /// and delivered through AccessRoomPrenseterDataRequestCb, not as a room-data event.
        /// </summary>
        public void GetContentRoomPresenterDataRequest(RetrieveContentRoomData inData, AccessRoomPrenseterDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[GetContentRoomPresenterDataRequest]");
            getContentRoomPresenterDataCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = GET_CONTENT_ROOM_PRESENTER_DATA_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };

            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // The presenter requests assign false here explicitly, where the Draw3D requests
            // assign true.
            requestData.m_IgnoreVersion = false;
            requestData.m_Data = inData;
            requestData.m_Cb = OnGetContentRoomPrenseterDataComplete;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }
        private void OnGetContentRoomPrenseterDataComplete(string inStr)
        {
            // The body must be a JSON object, because JsonUtility maps it onto one
            // PresenterAndWebViewOwnerData.
            var ev = JsonUtility.FromJson<PresenterAndWebViewOwnerData>(inStr);
            if (getContentRoomPresenterDataCb != null)
                getContentRoomPresenterDataCb(ev);
        }


        /// <summary>
        /// Fetches presenter data for several screens in one request. The reply is expected to be a
        /// top-level JSON array, and the handler wraps it before parsing.
        /// </summary>
        public void GetContentRoomPresenterDataScreensRequest(RetrieveContentRoomDataScreens inData, AccessRoomPrenseterDatasRequestCb inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[GetContentRoomPresenterDataScreensRequest]");
            // Uses the plural callback type and field, separate from the single-room presenter
            // fetch.
            getContentRoomPresenterDatasScreensCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = GET_CONTENT_ROOM_PRESENTER_DATA_SCREENS_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };

            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            requestData.m_IgnoreVersion = false;
            requestData.m_Data = inData;
            requestData.m_Cb = OnGetContentRoomPrenseterDataScreensComplete;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }
        private void OnGetContentRoomPrenseterDataScreensComplete(string inStr)
        {
            // JsonUtility cannot parse a top-level array, so the body is wrapped into an object
            // first, for example [{...},{...}] becomes {"screens":[{...},{...}]}. The array then
            // lands in the screens member of PresenterAndWebViewOwnerDatas. A reply that is not an
            // array would produce invalid or mismatched JSON here.
            var ev = JsonUtility.FromJson<PresenterAndWebViewOwnerDatas>("{\"screens\":" + inStr + "}");
            if (getContentRoomPresenterDatasScreensCb != null)
                getContentRoomPresenterDatasScreensCb(ev);
        }

        /// <summary>
        /// Posts a new presenter for a room. It reads inData.presenterId for the log first, so a
        /// null inData throws before the callback is stored or any request is built.
        /// </summary>
        public void SetContentRoomPresenterDataRequest(UpdateContentRoomPresenterData inData, AccessRoomPrenseterDataRequestCb inCb, CallbackDefs.StringDelegate inErrorCb, bool isImmediately = false)
        {
            Debug.Log($"[SetContentRoomPresenterDataRequest] Set presenter id : {inData.presenterId}");

            // Shared with every call of this method; a later call replaces the callback before an
            // earlier reply arrives.
            setContentRoomPresenterDataCb = inCb;

            var requestData = new WebRequestData
            {
                m_Api = SET_CONTENT_ROOM_PRESENTER_DATA_WEB_API,
                m_Method = WEB_REQUEST_METHOD.Post,
                m_UseJson = true
            };
            //set token
            if (null != VRMeetingDataManager.instance
                && null != VRMeetingDataManager.instance.UsersData
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                requestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // Assigned false, matching the presenter fetch requests.
            requestData.m_IgnoreVersion = false;
            requestData.m_Data = inData;
            requestData.m_Cb = OnSetContentRoomPrenseterDataComplete;
            requestData.m_ErrorCb = inErrorCb;
            // Lets a caller bypass the normal queue path, as the movie updates can.
            if (isImmediately)
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(requestData);
            }
            else
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
            }
        }

        private void OnSetContentRoomPrenseterDataComplete(string inStr)
        {
            Debug.Log("[OnSetContentRoomPrenseterDataComplete]");
            // The update's reply is parsed into the same single PresenterAndWebViewOwnerData type
            // as the fetch, so both callbacks share one delegate type.
            var ev = JsonUtility.FromJson<PresenterAndWebViewOwnerData>(inStr);
            if (setContentRoomPresenterDataCb != null)
                setContentRoomPresenterDataCb(ev);
        }
        #endregion
    }
}
