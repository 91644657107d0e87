/*
 * Sends the app's HTTP calls to its backend and returns each result to the caller through the
 * callbacks carried on a WebRequestData. There are five separate paths: a FIFO queue drained one
 * request at a time by a coroutine with retries, an immediate send that handles its result in the
 * async operation's completion handler, an async form upload, a HEAD query for content length, and
 * two download flavours (a second queue with its own retry counter, and parallel downloads whose
 * coroutines are kept in a list so they can be cancelled). All paths share serviceMode, which
 * gates sending, and the IsUnAuthorized latch, which lets the multiple-login event fire only once.
 * They also share lastResumeTime, which holds back generic error events for one second after the
 * app resumes. Awake first overwrites the default base URLs from a streaming-assets config, then
 * builds the table that turns server error text into localization keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;
using CommonComponent;
using VRMeeting.Events.WebRequest;
using System.Threading.Tasks;

namespace VRMeeting
{
    /// <summary>
    /// Relies on Unity coroutines and lifecycle messages (Awake, OnDestroy, OnApplicationPause), so
    /// it runs as a component on a GameObject; every callback it invokes runs on Unity's main
    /// thread.
    /// </summary>
    public class WebRequestManager : ManagerComponent<WebRequestManager>
    {
        /// <summary>
        /// Gates outgoing requests. OnlineMode lets everything through. ConnectingMode lets
        /// ExecuteWebRequest and ExecuteImmediately send only APIs matched by
        /// needToExecuteWhenConnectingModeApis. OfflineMode rejects them outright. UploadFile,
        /// DownloadFile and DownloadFileImmediately check only for OfflineMode, so they still send
        /// while connecting.
        /// </summary>
        public enum Mode
        {
            OnlineMode = 0,
            ConnectingMode,
            OfflineMode,
            Max
        }
        /// <summary>
        /// Starts as OnlineMode, the enum's zero value, so requests are sent until something
        /// assigns another mode.
        /// </summary>
        private Mode serviceMode;
        public Mode ServiceMode
        {
            get
            {
                return serviceMode;
            }
            set
            {
                // Logs every transition, including assigning the mode it already has, which helps
                // trace who switched the app offline.
                Debug.Log("[WebRequestManager] set serviceMode from : " + serviceMode.ToString() + " to : " + value.ToString());
                serviceMode = value;
            }
        }

        /// <summary>
        /// Latch for HTTP 401 handling: the first 401 on any path raises
        /// WebRequestMultipleDeviceLoginErrorEvent and sets this true, so later 401s only reach
        /// their error callbacks. Nothing in this class sets it back to false; only the public
        /// setter can clear it.
        /// </summary>
        private bool isUnAuthorized;
        public bool IsUnAuthorized
        {
            get
            {
                return isUnAuthorized;
            }
            set
            {
                Debug.Log("[WebRequestManager] set isUnAuthorized from : " + isUnAuthorized.ToString() + " to : " + value.ToString());
                isUnAuthorized = value;
            }
        }

        /// <summary>
        /// The stored version is written into any ClientVersionData payload just before it is
        /// serialized. Until this is called, those payloads carry an empty string.
        /// </summary>
        public void SetAppVer(string inVerStr)
        {
            appVer = inVerStr;
        }

        /// <summary>
        /// Default service base URLs. LoadServerLocationConfigFile replaces all six when the config
        /// names an active location with a matching entry; otherwise these values stay in force.
        /// </summary>
        private string loginServerUrl = "https://meeting-service.example/api/meetingareaselector/v1/";
        private string accessAvatarDataUrl = "https://meeting-service.example/api/meetingareaselector/v1/";
        private string cloudStorageStatusUrl = "https://meeting-service.example/api/meetingareaselector/v1/";
        private string meetingareaselectorUrl = "https://meeting-service.example/";
        private string customSceneUrl = "https://meeting-service.example/api/customscene/v1/";
        private string proxyUrl = "https://meeting-service.example/api/vrmeetingproxy/v1/";
        /// <summary>
        /// Name of the active location taken from the config file; it stays empty when the file is
        /// missing, empty, unparsable, ignored by the force flag, or has no active entry.
        /// </summary>
        private string serverLocationConfigActive = "";
        /// <summary>
        /// Read through VRMeetingDataManager.LoadStreamingAssetsTextConfig, so the file has to ship
        /// in the app's streaming assets to override the defaults.
        /// </summary>
        const string SERVER_LOCATION_CONFIG = "ServerLocationConfig.txt";
        public string LoginServerUrl
        {
            get { return loginServerUrl; }
        }
        public string AccessAvatarDataUrl
        {
            get { return accessAvatarDataUrl; }
        }

        public string CloudStorageStatusUrl
        {
            get { return cloudStorageStatusUrl; }
        }

        public string MeetingAreaSelectorUrl
        {
            get { return meetingareaselectorUrl; }
        }
        public string CustomSceneUrl
        {
            get { return customSceneUrl; }
        }
        public string ProxyUrl
        {
            get { return proxyUrl; }
        }
        public string ServerLocationConfigActive
        {
            get { return serverLocationConfigActive; }
        }
        /// <summary>
        /// Header names and values added to outgoing requests. AuthKey is sent only when the
        /// request carries a token, User-Agent is always overwritten with an empty value, and
        /// Content-Type is JSON only for JSON bodies. The enctype header is set on every queued and
        /// immediate request, including GETs and JSON posts.
        /// </summary>
        const string HEADER_AUTHKEY_KEY = "AuthKey";
        const string HEADER_CONTENT_TYPE_KEY = "Content-Type";
        const string HEADER_CONTENT_TYPE_VALUE = "application/json;charset=utf-8";
        const string HEADER_ENC_TYPE_KEY = "enctype";
        const string HEADER_ENC_TYPE_VALUE = "multipart/form-data";
        const string HEADER_DEVICE_SN_KEY = "X-VSYNC-DEVICE-ID";
        const string HEADER_APP_TYPE_KEY = "X-Vsync-App-Type";
        const string HEADER_APP_TYPE_VALUE = "Viverse_Business";
        const string HEADER_USER_AGENT_KEY = "User-Agent";

        /// <summary>
        /// Pending requests for ExecutingWebRequestCoroutine, taken from index 0. A retry copy is
        /// inserted back at index 0, so a failing request is retried before anything queued behind
        /// it.
        /// </summary>
        private List<WebRequestData> m_queueData = new List<WebRequestData>();

        /// <summary>
        /// True while the queue coroutine is draining. ExecuteWebRequest starts a new coroutine
        /// only when this is false, which keeps queued requests strictly one at a time.
        /// </summary>
        private bool m_isExecuting = false;
        /// <summary>
        /// SelectLoginServerUrl only ever stores the production or staging entry, so LocalServer is
        /// seen only before that method is first called.
        /// </summary>
        public enum LoginServerLocation
        {
            LocalServer = 0,
            AwsDevServer,
            AwsStgServer,
            AwsPrdServer,
            Max
        }

        private LoginServerLocation loginServerLocation = LoginServerLocation.LocalServer;

        public LoginServerLocation LoginServerDefinition
        {
            get
            {
                return loginServerLocation;
            }
        }

        /// <summary>
        /// Base URL used whenever a request arrives with an empty m_Url. It stays null until
        /// ServerUrl or ResetServerUrl assigns it, and in that case string concatenation yields the
        /// bare API path as the address.
        /// </summary>
        private string serverUrl;
        public string ServerUrl
        {
            get { return serverUrl; }
            set { serverUrl = value; }
        }

        /// <summary>
        /// Only exposed through the property; no request built here adds this path segment on its
        /// own, so callers put it into m_Api or m_Url themselves.
        /// </summary>
        private string meetingStoragePrefix = "api/meetingroomstorage/v1/";
        public string MeetingStoragePrefix
        {
            get
            {
                return meetingStoragePrefix;
            }
        }
        /// <summary>
        /// Download-queue counterpart of m_isExecuting: DownloadFile starts DownloadFileCoroutine
        /// only while this is false.
        /// </summary>
        private bool isDownloadExecuting = false;
        /// <summary>
        /// Kept so that ExecuteWebRequest and StopAndClearAllRequest can stop the queue coroutine
        /// by handle.
        /// </summary>
        private Coroutine m_executingWebRequestCoroutine;
        /// <summary>
        /// Default timeout in seconds for queued and immediate requests whose m_TimeOut is zero or
        /// negative; the download paths do not use it.
        /// </summary>
        private const float timeout = 15f;

        private string appVer = string.Empty;
        #region retry error callback mechanism
        /// <summary>
        /// Counts consecutive downloads from DownloadFileImmediatelyCoroutine that have given up.
        /// Successes on the queued, immediate and upload paths reset it to zero, as does an
        /// exhausted queued request that raises its events.
        /// </summary>
        private int contErrorCounter = 0;
        /// <summary>
        /// With 3, for example, three immediate downloads that give up in a row raise one event on
        /// the third and set the counter back to 0.
        /// </summary>
        private const int maxContError = 3;

        /// <summary>
        /// Retry count for the request at the head of the queue. It is shared by the whole queue
        /// rather than stored per request, which works because a retry copy runs next. It returns
        /// to zero after a retried non-exclusive request succeeds or when the retries run out.
        /// </summary>
        private int httpErrorRetryCounter = 0;
        /// <summary>
        /// Overwritten from m_Retry each time a request is dequeued, retry copies included; any
        /// value of zero or less becomes 10.
        /// </summary>
        private int httpErrorRetryMaxNum = 10;
        /// <summary>
        /// Real-time pause in seconds before a queued retry runs, so it is not shortened by a
        /// timeScale of zero.
        /// </summary>
        private float httpErrorRetryDelayPeriod = 0.5f;

        /// <summary>
        /// Time of the last resume from pause. A failure that finishes within
        /// lastResumeAllowGapTime of it gets its callbacks but raises no generic error event. For
        /// example, a resume at 100.0 followed by a failure at 100.6 gives a gap of 0.6, which is
        /// not above 1, so no event is raised.
        /// </summary>
        private float lastResumeTime;
        private const float lastResumeAllowGapTime = 1f;

        /// <summary>
        /// Maps exact server error strings to localization keys for GetErrorMsgL10nKey; it is
        /// filled in Awake.
        /// </summary>
        private Dictionary<string, string> errorMsgVsL10nKeyTable = new Dictionary<string, string>();
        // some api should ignore error msg (show generic web request error msg)
        private string[] exculsiveErrorMsgApis = new string[] {"health/checkspeed", "contentroom/syncdraw3ddata"};
        // some api should be executed when the app is in connecting mode
        private string[] needToExecuteWhenConnectingModeApis = new string[] { "multiplelogincheck/checkvalidlogin" };
        #endregion retry error callback mechanism

        /// <summary>
        /// Runs the config load before the table is built, so base URLs may already be replaced by
        /// the time the first request can be made.
        /// </summary>
        private void Awake()
        {
            LoadServerLocationConfigFile();
            GenerateErrMsgVsL10nKeyTable();
        }

        /// <summary>
        /// Queued entry point. Offline mode, or connecting mode for an API not on the allow list,
        /// calls the error callback at once on the caller's stack, passing the mode's name (for
        /// example "ConnectingMode"), and nothing is enqueued. Otherwise the request is appended
        /// and the queue coroutine is started if it is idle.
        /// </summary>
        public void ExecuteWebRequest(WebRequestData p_data)
        {
            if (Mode.OfflineMode == serviceMode)
            {
                Debug.LogError("[WebRequestManager][ExecuteWebRequest] Offline mode, do not execute any web request");
                if (p_data.m_ErrorCb != null)
                {
                    p_data.m_ErrorCb.Invoke(serviceMode.ToString());
                }
                return;
            }
            if(Mode.ConnectingMode == serviceMode)
            {
                if(IsNeedToExecuteWhenConnectingModeApis(p_data.m_Api) == false)
                {
                    Debug.LogError("[WebRequestManager][ExecuteWebRequest] Connecting mode, do not execute any web request");
                    if (p_data.m_ErrorCb != null)
                    {
                        p_data.m_ErrorCb.Invoke(serviceMode.ToString());
                    }
                    return;
                }
            }

            // Writes the default base into the caller's own WebRequestData, so the object keeps
            // that URL if the caller reuses it.
            if (string.IsNullOrEmpty(p_data.m_Url))
            {
                p_data.m_Url = serverUrl;
            }

            // If the coroutine is already running, appending is enough: its loop re-checks Count
            // after every request and will reach this one.
            m_queueData.Add(p_data);
            if (!m_isExecuting)
            {
                // Drops any leftover handle before a fresh drain starts, so the field always
                // refers to the coroutine that is actually running.
                if (m_executingWebRequestCoroutine != null)
                {
                    StopCoroutine(m_executingWebRequestCoroutine);
                    m_executingWebRequestCoroutine = null;
                }

                m_executingWebRequestCoroutine = StartCoroutine(ExecutingWebRequestCoroutine());
            }
        }

        /// <summary>
        /// Same mode gating as ExecuteWebRequest, but the rejection is logged as information rather
        /// than as an error. Accepted requests bypass the queue and get no retry, so several can be
        /// in flight at once and their callbacks can come back in any order.
        /// </summary>
        public void ExecuteImmediately(WebRequestData p_data)
        {
            if (Mode.OfflineMode == serviceMode)
            {
                Debug.Log("[WebRequestManager][ExecuteImmediately] Offline mode, do not execute any web request");
                if (p_data.m_ErrorCb != null)
                {
                    p_data.m_ErrorCb.Invoke(serviceMode.ToString());
                }
                return;
            }
            if (Mode.ConnectingMode == serviceMode)
            {
                if (IsNeedToExecuteWhenConnectingModeApis(p_data.m_Api) == false)
                {
                    Debug.Log("[WebRequestManager][ExecuteImmediately] Connecting mode, do not execute any web request");
                    if (p_data.m_ErrorCb != null)
                    {
                        p_data.m_ErrorCb.Invoke(serviceMode.ToString());
                    }
                    return;
                }
            }

            ExecuteAsyncWebRequest(p_data);
        }

        /// <summary>
        /// Builds and sends one request without waiting. The response is handled in the completion
        /// handler, which Unity runs on the main thread when the operation finishes. Success with
        /// an envelope error, transport failure and 401 each lead to the error callback, plus
        /// events where noted; this path never retries.
        /// </summary>
        private void ExecuteAsyncWebRequest(WebRequestData p_data)
        {
            if (string.IsNullOrEmpty(p_data.m_Url))
            {
                p_data.m_Url = serverUrl;
            }

            UnityWebRequest tempWebRequest = null;

            // GET uses UnityWebRequest.Get. A JSON POST is built as a PUT carrying the raw UTF-8
            // body and then has its verb changed to POST, so the body goes out as JSON rather than
            // form-encoded. A form POST passes m_Data as a WWWForm, which is null when m_Data is
            // any other type. Any other method logs an error and falls back to GET.
            switch (p_data.m_Method)
            {
                case WEB_REQUEST_METHOD.Get:
                    tempWebRequest = UnityWebRequest.Get(p_data.m_Url + p_data.m_Api);
                    break;
                case WEB_REQUEST_METHOD.Post:
                    if (p_data.m_UseJson)
                    {
                        // The version is stamped in before GetJsonStr serializes the payload; on
                        // this path that happens only for JSON POSTs, while the queue stamps it
                        // for every method.
                        if(p_data.m_Data is ClientVersionData)
                        {
                            ClientVersionData tempClientVerData = p_data.m_Data as ClientVersionData;
                            if(tempClientVerData != null)
                            {
                                tempClientVerData.version = appVer;
                            }
                        }

                        string tempJsonStr = p_data.GetJsonStr();
                        var encoding = new System.Text.UTF8Encoding();
                        byte[] tempJsonBytes = encoding.GetBytes(tempJsonStr);

                        // Put sets up the upload body with the bytes; after the verb is changed to
                        // POST a fresh UploadHandlerRaw is attached with the same bytes.
                        tempWebRequest = UnityWebRequest.Put(p_data.m_Url + p_data.m_Api, tempJsonBytes);
                        tempWebRequest.method = "POST";
                        tempWebRequest.uploadHandler = new UploadHandlerRaw(tempJsonBytes);
                    }
                    else
                    {
                        WWWForm tempForm = p_data.m_Data as WWWForm;
                        tempWebRequest = UnityWebRequest.Post(p_data.m_Url + p_data.m_Api, tempForm);
                    }
                    // Both POST variants get a buffer so the response text and bytes can be read
                    // in the completion handler; a request made by UnityWebRequest.Get already has
                    // one.
                    tempWebRequest.downloadHandler = new DownloadHandlerBuffer();
                    break;
                default:
                    Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] Unknown method : " + p_data.m_Method.ToString());
                    tempWebRequest = UnityWebRequest.Get(p_data.m_Url + p_data.m_Api);
                    break;
            }
            tempWebRequest.SetRequestHeader(HEADER_ENC_TYPE_KEY, HEADER_ENC_TYPE_VALUE);

            if(!string.IsNullOrEmpty(p_data.m_AuthToken))
            {
                tempWebRequest.SetRequestHeader(HEADER_AUTHKEY_KEY, p_data.m_AuthToken);
            }
            // Always sent as an empty value, replacing whatever user agent the platform would
            // supply.
            tempWebRequest.SetRequestHeader(HEADER_USER_AGENT_KEY, "");
            // The device id header is skipped when BusinessProfileUtils.devId is null or empty.
            if (!string.IsNullOrEmpty(BusinessProfileUtils.devId))
            {
                tempWebRequest.SetRequestHeader(HEADER_DEVICE_SN_KEY, BusinessProfileUtils.devId);
            }
            tempWebRequest.SetRequestHeader(HEADER_APP_TYPE_KEY, HEADER_APP_TYPE_VALUE);

            if (p_data.m_UseJson)
            {
                tempWebRequest.SetRequestHeader(HEADER_CONTENT_TYPE_KEY, HEADER_CONTENT_TYPE_VALUE);
            }

            // Writes the default back into the caller's data, so 0 or -5 becomes 15 seconds and
            // stays 15 if the object is sent again.
            if (p_data.m_TimeOut <= 0)
            {
                p_data.m_TimeOut = (int) timeout;
            }
            // Holds the send time here; the completion handler turns it into elapsed seconds. With
            // m_withResponseTime set, the success callback gets that number, a pipe, then the
            // payload, for example "0.42|{...}".
            float tempTimer = Time.realtimeSinceStartup;
            tempWebRequest.timeout = p_data.m_TimeOut;
            Debug.Log("[WebRequestManager][ExecuteAsyncWebRequest] Start send request, time : " + Time.realtimeSinceStartup.ToString());
            tempWebRequest.SendWebRequest().completed += (tempAsyncObj) =>
            {
                Debug.Log("[WebRequestManager][ExecuteAsyncWebRequest] Send request complete, time : " + Time.realtimeSinceStartup.ToString());
                tempTimer = Time.realtimeSinceStartup - tempTimer;
                // On success the response envelope is only looked at when a success callback
                // exists. A request with only m_ErrorCb therefore never has its envelope checked
                // for an error field.
                if (tempWebRequest.result == UnityWebRequest.Result.Success)
                {
                    if (p_data.m_Cb != null)
                    {
                        // With m_IgnoreVersion false the body is treated as an envelope with
                        // "data" and "error" fields, and only the data part reaches the callback.
                        // With it true, the whole body text is passed on unchanged.
                        if (!p_data.m_IgnoreVersion)
                        {
                            //handle this request returned from server
                            var jsonObj = new JSONObject(tempWebRequest.downloadHandler.text);
                            if (jsonObj == null)
                            {
                                Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] Server return null or invalid data");
                                if (p_data.m_ErrorCb != null)
                                {
                                    try
                                    {
                                        Debug.Log("[WebRequestManager][ExecuteAsyncWebRequest] Try to execute error callback for request : " + p_data.m_Api);
                                        p_data.m_ErrorCb.Invoke("Server return null or invalid data : " + tempWebRequest.downloadHandler.text);
                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] Execute error callback for request : " + p_data.m_Api + ", exception : " + ex.Message);
                                    }
                                }

                                tempWebRequest.Dispose();

                                if (tempWebRequest.uploadHandler != null)
                                {
                                    tempWebRequest.uploadHandler.Dispose();
                                }

                                if (tempWebRequest.downloadHandler != null)
                                {
                                    tempWebRequest.downloadHandler.Dispose();
                                }

                                tempWebRequest = null;

                                return;
                            }
                            string temp_data = string.Empty;
                            string temp_error = string.Empty;

                            // The callback gets the data field's ToString form, not the full body;
                            // a missing data field yields an empty string.
                            if (jsonObj.HasField("data"))
                            {
                                temp_data = jsonObj.GetField("data").ToString();
                            }

                            if (jsonObj.HasField("error"))
                            {
                                // Quotes are stripped so the text can match the table keys:
                                // {"error":"Invalid token"} becomes Invalid token, which maps to
                                // STRING_Web_Request_Error_Invalid_Token. A JSON null turns into
                                // the text null, which the next check treats as no error.
                                temp_error = jsonObj.GetField("error").ToString().Replace("\"", "");
                                if (!string.IsNullOrEmpty(temp_error) && "null" != temp_error)
                                {
                                    Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] Server returns handled error");
                                    if (p_data.m_ErrorCb != null)
                                    {
                                        try
                                        {
                                            Debug.Log("[WebRequestManager][ExecuteAsyncWebRequest] Try to execute error callback for request : " + p_data.m_Api);
                                            string tempErrorMsg = GetErrorMsgL10nKey(temp_error);
                                            p_data.m_ErrorCb.Invoke(tempErrorMsg);
                                        }
                                        catch (Exception ex)
                                        {
                                            Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] Execute error callback for request : " + p_data.m_Api + ", exception : " + ex.Message);
                                        }
                                    }

                                    // After the error callback the request is disposed and the
                                    // variable is set to null. That null is what stops the success
                                    // callback and the download-file callback further down from
                                    // running for the same response.
                                    tempWebRequest.Dispose();

                                    if (tempWebRequest.uploadHandler != null)
                                    {
                                        tempWebRequest.uploadHandler.Dispose();
                                    }

                                    if (tempWebRequest.downloadHandler != null)
                                    {
                                        tempWebRequest.downloadHandler.Dispose();
                                    }

                                    tempWebRequest = null;
                                }
                            }

                            // Reset whenever a response was received and parsed, even when its
                            // error field was set.
                            contErrorCounter = 0;
                            if (p_data.m_Cb != null && tempWebRequest != null)
                            {
                                try
                                {
                                    Debug.Log("[WebRequestManager][ExecuteAsyncWebRequest] Try to execute callback for request : " + p_data.m_Api);
                                    if (p_data.m_withResponseTime)
                                        p_data.m_Cb.Invoke(tempTimer.ToString() + "|" + temp_data);
                                    else
                                        p_data.m_Cb.Invoke(temp_data);
                                }
                                catch (Exception ex)
                                {
                                    Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] Execute callback for request : " + p_data.m_Api + ", exception : " + ex.Message);
                                }
                            }
                        }
                        else if (tempWebRequest != null)
                        {
                            //should ignore version checks, when returns ok to the caller
                            contErrorCounter = 0;
                            try
                            {
                                Debug.Log("[WebRequestManager][ExecuteAsyncWebRequest] Try to execute callback for request : " + p_data.m_Api);
                                if (p_data.m_withResponseTime)
                                    p_data.m_Cb.Invoke(tempTimer.ToString() + "|" + tempWebRequest.downloadHandler.text);
                                else
                                    p_data.m_Cb.Invoke(tempWebRequest.downloadHandler.text);
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] Execute callback for request : " + p_data.m_Api + ", exception : " + ex.Message);
                            }
                        }
                    }
                    // Gets the raw response bytes and the caller's path. It runs whether or not
                    // m_Cb is set, but not after an envelope error has cleared the request.
                    if (p_data.m_DownloadFileCb != null && tempWebRequest != null)
                    {
                        p_data.m_DownloadFileCb.Invoke(tempWebRequest.downloadHandler.data, p_data.m_DownloadFilePath);
                    }
                }
                else
                {
                    // A failure falls into one of three cases. A timeout raises the no-popup
                    // timeout event, a 401 trips the IsUnAuthorized latch, and anything else
                    // raises the generic error events unless the API is exclusive or the failure
                    // came within a second of a resume. Each case then passes the transport error
                    // text to m_ErrorCb.
                    Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] URI : " + tempWebRequest.url + ", request error : " + tempWebRequest.error);
                    // Compares the transport error text, lower-cased, against the exact text of a
                    // timed-out request; any other wording falls through to the later branches.
                    if (tempWebRequest.error.ToLower() == "request timeout")
                    {
                        EventBus.TriggerEvent(new WebRequestTimeoutErrorWithoutPopupEvent(p_data.m_Api));
                        if (p_data.m_ErrorCb != null)
                        {
                            try
                            {
                                Debug.Log("[WebRequestManager][ExecuteAsyncWebRequest] Try to execute error callback for request : " + p_data.m_Api);
                                p_data.m_ErrorCb.Invoke(tempWebRequest.error);
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] Execute error callback for request : " + p_data.m_Api + ", exception : " + ex.Message);
                            }
                        }
                    }
                    else if (tempWebRequest.error.Contains("401"))
                    {
                        if (!IsUnAuthorized)
                        {
                            EventBus.TriggerEvent(new WebRequestMultipleDeviceLoginErrorEvent());
                            IsUnAuthorized = true;
                        }
                        {
                            if (p_data.m_ErrorCb != null)
                            {
                                try
                                {
                                    Debug.Log("[WebRequestManager][ExecuteAsyncWebRequest] Try to execute error callback for request : " + p_data.m_Api);
                                    p_data.m_ErrorCb.Invoke(tempWebRequest.error);
                                }
                                catch (Exception ex)
                                {
                                    Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] Execute error callback for request : " + p_data.m_Api + ", exception : " + ex.Message);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The generic popup events are held back for APIs on the exclusive list,
                        // such as the speed check, and for failures that arrive within
                        // lastResumeAllowGapTime of a resume.
                        if (!this.IsErrorMsgExculsiveApi(p_data.m_Api) && (Time.realtimeSinceStartup - this.lastResumeTime > lastResumeAllowGapTime))
                        {
                            Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] Request failed, API : " + p_data.m_Api);
                            EventBus.TriggerEvent(new WebRequestGenericErrorEvent(p_data.m_Api));
                            // Raised only on this immediate path; the queue raises
                            // WebRequestEncounterErrorEvent instead once its retries are used up.
                            EventBus.TriggerEvent(new ImmediateWebRequestEncounterErrorEvent());
                        }

                        if (p_data.m_ErrorCb != null)
                        {
                            try
                            {
                                Debug.Log("[WebRequestManager][ExecuteAsyncWebRequest] Try to execute error callback for request : " + p_data.m_Api);
                                p_data.m_ErrorCb.Invoke(tempWebRequest.error);
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError("[WebRequestManager][ExecuteAsyncWebRequest] Execute error callback for request : " + p_data.m_Api + ", exception : " + ex.Message);
                            }
                        }
                    }

                    // The request is disposed first and its handlers afterwards; a failed
                    // immediate request is cleaned up in every failure case.
                    tempWebRequest.Dispose();

                    if (tempWebRequest.uploadHandler != null)
                    {
                        tempWebRequest.uploadHandler.Dispose();
                    }

                    if (tempWebRequest.downloadHandler != null)
                    {
                        tempWebRequest.downloadHandler.Dispose();
                    }

                    tempWebRequest = null;
                }
            };
        }

        /// <summary>
        /// Drains m_queueData one request at a time, waiting on each send. Timeouts and 401s fail
        /// at once. Other failures put a copy back at the head and wait httpErrorRetryDelayPeriod
        /// before trying again, until httpErrorRetryCounter reaches the limit. A success runs the
        /// same envelope handling as the immediate path and reports a recovery when retries had
        /// happened.
        /// </summary>
        private IEnumerator ExecutingWebRequestCoroutine()
        {
            m_isExecuting = true;
            // Count is re-checked after every request, so entries added while a send is pending,
            // and retry copies, are processed by this same run.
            while (m_queueData != null && m_queueData.Count > 0)
            {
                WebRequestData tempData = m_queueData[0];
                m_queueData.RemoveAt(0);
                // Example: m_Retry 2 sets the limit to 2. If the copy keeps that value, the first
                // and second failures queue a retry, and the third failure reaches the give-up
                // branch, so there are three attempts in all. An m_Retry of 0 gives the default of
                // 10.
                httpErrorRetryMaxNum = tempData.m_Retry;
                if (httpErrorRetryMaxNum <= 0)
                {
                    httpErrorRetryMaxNum = 10;
                }

                // The version is stamped for every method, not only JSON posts, before GetJsonStr
                // can run below.
                if (tempData.m_Data is ClientVersionData)
                {
                    ClientVersionData tempClientVerData = tempData.m_Data as ClientVersionData;
                    if (tempClientVerData != null)
                    {
                        tempClientVerData.version = appVer;
                    }
                }

                UnityWebRequest tempWebRequest;

                switch (tempData.m_Method)
                {
                    case WEB_REQUEST_METHOD.Get:
                        tempWebRequest = UnityWebRequest.Get(tempData.m_Url + tempData.m_Api);
                        break;
                    case WEB_REQUEST_METHOD.Post:
                        if (tempData.m_UseJson)
                        {
                            string tempJsonStr = tempData.GetJsonStr();
                            var encoding = new System.Text.UTF8Encoding();
                            byte[] tempJsonBytes = encoding.GetBytes(tempJsonStr);

                            tempWebRequest = UnityWebRequest.Put(tempData.m_Url + tempData.m_Api, tempJsonBytes);
                            tempWebRequest.method = "POST";
                            tempWebRequest.uploadHandler = new UploadHandlerRaw(tempJsonBytes);
                        }
                        else
                        {
                            WWWForm tempForm = tempData.m_Data as WWWForm;
                            tempWebRequest = UnityWebRequest.Post(tempData.m_Url + tempData.m_Api, tempForm);
                        }
                        tempWebRequest.downloadHandler = new DownloadHandlerBuffer();
                        break;
                    default:
                        Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Unknown method : " + tempData.m_Method.ToString());
                        tempWebRequest = UnityWebRequest.Get(tempData.m_Url + tempData.m_Api);
                        break;
                }

                tempWebRequest.SetRequestHeader(HEADER_ENC_TYPE_KEY, HEADER_ENC_TYPE_VALUE);

                if (!string.IsNullOrEmpty(tempData.m_AuthToken))
                {
                    tempWebRequest.SetRequestHeader(HEADER_AUTHKEY_KEY, tempData.m_AuthToken);
                }
                tempWebRequest.SetRequestHeader(HEADER_USER_AGENT_KEY, "");
                if (!string.IsNullOrEmpty(BusinessProfileUtils.devId))
                {
                    tempWebRequest.SetRequestHeader(HEADER_DEVICE_SN_KEY, BusinessProfileUtils.devId);
                }
                tempWebRequest.SetRequestHeader(HEADER_APP_TYPE_KEY, HEADER_APP_TYPE_VALUE);

                if (tempData.m_UseJson)
                {
                    tempWebRequest.SetRequestHeader(HEADER_CONTENT_TYPE_KEY, HEADER_CONTENT_TYPE_VALUE);
                }

                if (tempData.m_TimeOut <= 0)
                {
                    tempData.m_TimeOut = (int) timeout;
                }

                float tempTimer = Time.realtimeSinceStartup;
                tempWebRequest.timeout = tempData.m_TimeOut;
                // The coroutine pauses here until the transfer ends, and nothing else in the queue
                // is sent during that time.
                yield return tempWebRequest.SendWebRequest();
                // Elapsed seconds for the response-time prefix; the queue's wait before the
                // request was sent is not included.
                tempTimer = Time.realtimeSinceStartup - tempTimer;

                if (tempWebRequest.result == UnityWebRequest.Result.Success)
                {
                    if (tempData.m_Cb != null)
                    {
                        if (!tempData.m_IgnoreVersion)
                        {
                            //handle this request returned from server
                            var jsonObj = new JSONObject(tempWebRequest.downloadHandler.text);
                            if (jsonObj == null)
                            {
                                Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Server return null or invalid data");
                                if (tempData.m_ErrorCb != null)
                                {
                                    try
                                    {
                                        Debug.Log("[WebRequestManager][ExecutingWebRequestCoroutine] Try to execute error callback for request : " + tempData.m_Api);
                                        tempData.m_ErrorCb.Invoke("Server return null or invalid data : " + tempWebRequest.downloadHandler.text);
                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Execute error callback for request : " + tempData.m_Api + ", exception : " + ex.Message);
                                    }
                                }

                                tempWebRequest.Dispose();

                                if (tempWebRequest.uploadHandler != null)
                                {
                                    tempWebRequest.uploadHandler.Dispose();
                                }

                                if (tempWebRequest.downloadHandler != null)
                                {
                                    tempWebRequest.downloadHandler.Dispose();
                                }

                                tempWebRequest = null;

                                continue;
                            }
                            string tempDataStr = string.Empty;
                            string tempErrorMsg = string.Empty;

                            if (jsonObj.HasField("data"))
                            {
                                tempDataStr = jsonObj.GetField("data").ToString();
                            }

                            if (jsonObj.HasField("error"))
                            {
                                tempErrorMsg = jsonObj.GetField("error").ToString().Replace("\"", "");
                                if(!string.IsNullOrEmpty(tempErrorMsg) && "null" != tempErrorMsg)
                                {
                                    Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Server returns handled error");
                                    if (tempData.m_ErrorCb != null)
                                    {
                                        try
                                        {
                                            Debug.Log("[WebRequestManager][ExecutingWebRequestCoroutine] Try to execute error callback for request : " + tempData.m_Api);
                                            string tempErrorMsgTranslated = GetErrorMsgL10nKey(tempErrorMsg);
                                            tempData.m_ErrorCb.Invoke(tempErrorMsgTranslated);
                                        }
                                        catch (Exception ex)
                                        {
                                            Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Execute error callback for request : " + tempData.m_Api + ", exception : " + ex.Message);
                                        }
                                    }

                                    tempWebRequest.Dispose();

                                    if (tempWebRequest.uploadHandler != null)
                                    {
                                        tempWebRequest.uploadHandler.Dispose();
                                    }

                                    if (tempWebRequest.downloadHandler != null)
                                    {
                                        tempWebRequest.downloadHandler.Dispose();
                                    }

                                    tempWebRequest = null;
                                }
                            }

                            // As on the immediate path, the success callback is skipped when an
                            // envelope error has already disposed the request.
                            contErrorCounter = 0;
                            if (tempData.m_Cb != null && tempWebRequest != null)
                            {
                                try
                                {
                                    Debug.Log("[WebRequestManager][ExecutingWebRequestCoroutine] Try to execute callback for request : " + tempData.m_Api);
                                    if (tempData.m_withResponseTime)
                                        tempData.m_Cb.Invoke(tempTimer.ToString() + "|" + tempDataStr);
                                    else
                                        tempData.m_Cb.Invoke(tempDataStr);
                                }
                                catch (Exception ex)
                                {
                                    Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Execute callback for request : " + tempData.m_Api + ", exception : " + ex.Message);
                                }
                            }
                        }
                        else if (tempWebRequest != null)
                        {
                            //should ignore version checks, when returns ok to the caller
                            contErrorCounter = 0;
                            try
                            {
                                Debug.Log("[WebRequestManager][ExecutingWebRequestCoroutine] Try to execute callback for request : " + tempData.m_Api);
                                if (tempData.m_withResponseTime)
                                    tempData.m_Cb.Invoke(tempTimer.ToString() + "|" + tempWebRequest.downloadHandler.text);
                                else
                                    tempData.m_Cb.Invoke(tempWebRequest.downloadHandler.text);
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Execute callback for request : " + tempData.m_Api + ", exception : " + ex.Message);
                            }
                        }
                    }

                    if (tempData.m_DownloadFileCb != null && tempWebRequest != null)
                    {
                        tempData.m_DownloadFileCb.Invoke(tempWebRequest.downloadHandler.data, tempData.m_DownloadFilePath);
                    }

                    // A success after retries resets the shared counter and, except for exclusive
                    // APIs, raises a recovery event that can clear whatever the retry events
                    // showed.
                    if(!this.IsErrorMsgExculsiveApi(tempData.m_Api) && httpErrorRetryCounter > 0)
                    {
                        Debug.Log("[WebRequestManager][ExecutingWebRequestCoroutine] Retry successfully.");
                        httpErrorRetryCounter = 0;
                        EventBus.TriggerEvent(new WebRequestExecuteRetrySuccessEvent(tempData.m_Api));
                    }
                }
                else
                {
                    Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] URI : " + tempWebRequest.url + ", request error : " + tempWebRequest.error);
                    // Timeouts are reported straight away and never retried on this path.
                    if (tempWebRequest.error.ToLower() == "request timeout")
                    {
                        EventBus.TriggerEvent(new WebRequestTimeoutErrorWithoutPopupEvent(tempData.m_Api));
                        if (tempData.m_ErrorCb != null)
                        {
                            try
                            {
                                Debug.Log("[WebRequestManager][ExecutingWebRequestCoroutine] Try to execute error callback for request : " + tempData.m_Api);
                                tempData.m_ErrorCb.Invoke(tempWebRequest.error);
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Execute error callback for request : " + tempData.m_Api + ", exception : " + ex.Message);
                            }
                        }
                    }
                    else if (tempWebRequest.error.Contains("401"))
                    {
                        // 401 responses are not retried either; the latch keeps the multiple-login
                        // event to one occurrence.
                        if (!IsUnAuthorized)
                        {
                            EventBus.TriggerEvent(new WebRequestMultipleDeviceLoginErrorEvent());
                            IsUnAuthorized = true;
                        }
                        if (tempData.m_ErrorCb != null)
                        {
                            {
                                try
                                {
                                    Debug.Log("[WebRequestManager][ExecutingWebRequestCoroutine] Try to execute error callback for request : " + tempData.m_Api);
                                    tempData.m_ErrorCb.Invoke(tempWebRequest.error);
                                }
                                catch (Exception ex)
                                {
                                    Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Execute error callback for request : " + tempData.m_Api + ", exception : " + ex.Message);
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] httpErrorRetryCounter : " + httpErrorRetryCounter.ToString() + ", httpErrorRetryMaxNum : " + httpErrorRetryMaxNum.ToString());
                        // Only failures that are neither timeouts nor 401s reach this retry test.
                        if (this.httpErrorRetryCounter < this.httpErrorRetryMaxNum)
                        {
                            // retry web request
                            WebRequestData retryData = new WebRequestData(tempData);
                            // The copy goes in at index 0 so it runs next. The failed attempt's
                            // error callback is not called while a retry is pending; the caller
                            // hears only m_RetryCb, invoked with an empty string.
                            m_queueData.Insert(0, retryData);
                            httpErrorRetryCounter++;
                            Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Retry web API : " + tempData.m_Url + " " + retryData.m_Api);


                            if (!IsErrorMsgExculsiveApi(tempData.m_Api))
                            {
                                EventBus.TriggerEvent(new WebRequestExecuteRetryEvent(httpErrorRetryCounter, retryData.m_Api));
                            }

                            if (tempData.m_RetryCb != null)
                            {
                                Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Invoke retry callback");
                                tempData.m_RetryCb.Invoke("");
                            }
                            // A real-time wait, so a paused timeScale still lets the retry go
                            // ahead; other queued requests wait behind it.
                            yield return new WaitForSecondsRealtime(httpErrorRetryDelayPeriod);
                        }
                        else
                        {
                            Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Retried too many times");
                            // Once retries run out, the generic error event and
                            // WebRequestEncounterErrorEvent(false) are raised unless the API is
                            // exclusive or the failure followed a resume too closely. The
                            // transport error text then goes to m_ErrorCb and the shared counter
                            // returns to zero for the next request.
                            if (!this.IsErrorMsgExculsiveApi(tempData.m_Api) && (Time.realtimeSinceStartup - this.lastResumeTime > lastResumeAllowGapTime))
                            {
                                Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Request failed, API : " + tempData.m_Api);
                                this.contErrorCounter = 0;
                                EventBus.TriggerEvent(new WebRequestGenericErrorEvent(tempData.m_Api));
                                EventBus.TriggerEvent(new WebRequestEncounterErrorEvent(false));
                            }

                            if (tempData.m_ErrorCb != null)
                            {
                                try
                                {
                                    Debug.Log("[WebRequestManager][ExecutingWebRequestCoroutine] Try to execute error callback for request : " + tempData.m_Api);
                                    tempData.m_ErrorCb.Invoke(tempWebRequest.error);
                                }
                                catch (Exception ex)
                                {
                                    Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Execute error callback for request : " + tempData.m_Api + ", exception : " + ex.Message);
                                }
                            }

                            this.httpErrorRetryCounter = 0;
                        }
                    }

                    // Failed requests are disposed here; a retry uses its own new request built
                    // from the copied data.
                    tempWebRequest.Dispose();

                    if (tempWebRequest.uploadHandler != null)
                    {
                        tempWebRequest.uploadHandler.Dispose();
                    }

                    if (tempWebRequest.downloadHandler != null)
                    {
                        tempWebRequest.downloadHandler.Dispose();
                    }

                    tempWebRequest = null;
                }
            }
            // Reached only when the queue empties. If the coroutine is stopped from outside,
            // StopAndClearAllRequest clears this flag itself.
            m_isExecuting = false;
        }

        public string GetBaseUrl()
        {
            return serverUrl;
        }

        /// <summary>
        /// Sends p_errorMsg to the request's error callback, catching and logging any exception it
        /// throws, and hands off to CommonErrorCallback when there is no callback.
        /// </summary>
        private void ErrorHandling(WebRequestData p_data, string p_errorMsg = "")
        {
            if(p_data.m_ErrorCb != null)
            {
                try
                {
                    Debug.Log("[WebRequestManager][ErrorHandling] Try to execute error callback for request : " + p_data.m_Api);
                    p_data.m_ErrorCb.Invoke(p_errorMsg);
                }
                catch(Exception ex)
                {
                    Debug.LogError("[WebRequestManager][ErrorHandling] Execute error callback for request : " + p_data.m_Api + ", exception : " + ex.Message);
                }
            }
            else
            {
                CommonErrorCallback(p_errorMsg);
            }
        }

        private void CommonErrorCallback(string p_errorMsg = "")
        {
        }

        /// <summary>
        /// Stops the queue coroutine and drops every pending queued request without calling its
        /// callbacks, then clears the flag so the next ExecuteWebRequest starts a fresh drain. It
        /// does not affect immediate requests, uploads, the download queue or immediate downloads.
        /// </summary>
        public void StopAndClearAllRequest()
        {
            Debug.Log("[WebRequestManager][StopAndClearAllRequest]");
            if (m_executingWebRequestCoroutine != null)
            {
                StopCoroutine(m_executingWebRequestCoroutine);
                m_executingWebRequestCoroutine = null;
            }
            m_queueData.Clear();

            m_isExecuting = false;
        }

        /// <summary>
        /// Points the default base at the login server URL that is current now, including one
        /// replaced by the location config.
        /// </summary>
        public void ResetServerUrl()
        {
            serverUrl = loginServerUrl;
        }

        /// <summary>
        /// Stores the production entry when VRMeeting.Version.IsProduction is true and the staging
        /// entry otherwise. No URL field is changed here.
        /// </summary>
        public void SelectLoginServerUrl(LoginServerLocation inLocation)
        {
            if (VRMeeting.Version.IsProduction)
            {
                loginServerLocation = LoginServerLocation.AwsPrdServer;
            }
            else
            {
                loginServerLocation = LoginServerLocation.AwsStgServer;
            }
        }

        public LoginServerLocation GetCurrentSelectedLoginServerLocation()
        {
            return loginServerLocation;
        }
        
        #region upload file

        /// <summary>
        /// Checks only for OfflineMode, so uploads still go out in ConnectingMode. Offline callers
        /// get the literal "Offline mode" text rather than the mode name. The upload itself runs as
        /// fire-and-forget async work.
        /// </summary>
        public void UploadFile(WebRequestData inData)
        {
            if (Mode.OfflineMode == ServiceMode)
            {
                Debug.LogError("[WebRequestManager][UploadFile] Offline mode, do not execute any web request");
                if (inData.m_ErrorCb != null)
                {
                    inData.m_ErrorCb.Invoke("Offline mode");
                }
                return;
            }

            UploadFileAsync(inData);
        }

        /// <summary>
        /// Always adds a buffer for the response. A null form means no body; otherwise the form
        /// bytes are gathered in a Task.Run and attached only if they are not empty. The form's own
        /// headers are copied last, which carries over the multipart Content-Type and boundary that
        /// a hand-built UnityWebRequest would otherwise lack.
        /// </summary>
        private async Task SetupPost(UnityWebRequest request, WWWForm formData)
        {
            request.downloadHandler = new DownloadHandlerBuffer();

            if (formData == null)
            {
                return;
            }

            var bytes = await Task.Run(() => formData.data);
            if (bytes.Length == 0) bytes = null;
            if (bytes != null)
                request.uploadHandler = new UploadHandlerRaw(bytes);

            foreach (var kv in formData.headers)
                request.SetRequestHeader(kv.Key, kv.Value);
        }

        /// <summary>
        /// Builds a plain POST, adds the form body, then the caller's headers, which can overwrite
        /// ones taken from the form. It then checks isDone in a loop, awaiting Task.Yield between
        /// checks so the caller's thread is never blocked. UploadFileAsync always passes a header
        /// dictionary.
        /// </summary>
        private async Task<UnityWebRequest> PostAsync(string uri, WWWForm formData, Dictionary<string, string> headers = null)
        {
            var request = new UnityWebRequest(uri, "POST");

            await SetupPost(request, formData);

            foreach (var kv in headers)
                request.SetRequestHeader(kv.Key, kv.Value);

            var requestOperation = request.SendWebRequest();
            while (!requestOperation.isDone)
            {
                await Task.Yield();
            };

            return request;
        }

        /// <summary>
        /// Upload path with no retry and no timeout setting. A protocol or connection error goes to
        /// m_ErrorCb, together with the 401 latch or, for any other error,
        /// WebRequestEncounterErrorEvent(false). A body whose error field is set also goes to
        /// m_ErrorCb. Everything else resets contErrorCounter and gives m_Cb the body text, or an
        /// empty string when there is none.
        /// </summary>
        private async void UploadFileAsync(WebRequestData inData)
        {
            if (string.IsNullOrEmpty(inData.m_Url))
            {
                inData.m_Url = serverUrl;
            }

            WWWForm tempForm = null;

            tempForm = inData.m_Data as WWWForm;
            var HttpRequestHeaders = new Dictionary<string, string>();
            // Unlike the other paths, every header is added unconditionally, so an empty token or
            // device id is still sent under its header name.
            HttpRequestHeaders.Add(HEADER_AUTHKEY_KEY, inData.m_AuthToken);
            HttpRequestHeaders.Add(HEADER_USER_AGENT_KEY, "");
            HttpRequestHeaders.Add(HEADER_DEVICE_SN_KEY, BusinessProfileUtils.devId);
            HttpRequestHeaders.Add(HEADER_APP_TYPE_KEY, HEADER_APP_TYPE_VALUE);
            
            
            var tempWebRequest = await PostAsync(inData.m_Url + inData.m_Api, tempForm, HttpRequestHeaders);

            string returnError = "";
            bool tempProcessErr = false;
            if (tempWebRequest.result == UnityWebRequest.Result.ProtocolError || tempWebRequest.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError("[UploadFileCoroutine] Err: " + tempWebRequest.error);
                tempProcessErr = true;
                returnError = tempWebRequest.error;

                if (tempWebRequest.error.Contains("401"))
                {
                    Debug.LogError("[WebRequestManager][UploadFileCoroutine] Request failed, error return : " + tempWebRequest.error + ", API : " + inData.m_Api);
                    if (!IsUnAuthorized)
                    {
                        EventBus.TriggerEvent(new WebRequestMultipleDeviceLoginErrorEvent());
                        IsUnAuthorized = true;
                    }
                }
                else
                    EventBus.TriggerEvent(new WebRequestEncounterErrorEvent(false));

            }
            else if (tempWebRequest.downloadHandler != null && !string.IsNullOrEmpty(tempWebRequest.downloadHandler.text))
            {
                Debug.Log("[UploadFileCoroutine] Upload complete! Return : " + tempWebRequest.downloadHandler.text);

                var jsonObj = new JSONObject(tempWebRequest.downloadHandler.text);
                // The error text keeps its JSON quotes and is not passed through
                // GetErrorMsgL10nKey, so upload callers see the server's text, quotes included. A
                // JSON null gives the text null and counts as no error.
                if (jsonObj != null && jsonObj.HasField("error"))
                {
                    returnError = jsonObj.GetField("error").ToString();
                    if (!string.IsNullOrEmpty(returnError) && returnError != "null")
                    {
                        tempProcessErr = true;
                    }
                }
            }

            if (tempProcessErr)
            {
                if (inData.m_ErrorCb != null)
                {
                    try
                    {
                        Debug.Log("[WebRequestManager][UploadFileCoroutine] Try to execute error callback for request : " + inData.m_Api);
                        inData.m_ErrorCb.Invoke(returnError);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("[WebRequestManager][UploadFileCoroutine] Execute error callback for request : " + inData.m_Api + ", exception : " + ex.Message);
                    }
                }
            }
            else
            {
                contErrorCounter = 0;

                if (inData.m_Cb != null)
                {
                    try
                    {
                        Debug.Log("[WebRequestManager][UploadFileCoroutine] Try to execute callback for request : " + inData.m_Api);
                        if(tempWebRequest.downloadHandler != null && !string.IsNullOrEmpty(tempWebRequest.downloadHandler.text))
                            inData.m_Cb.Invoke(tempWebRequest.downloadHandler.text);
                        else
                            inData.m_Cb.Invoke("");
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("[WebRequestManager][UploadFileCoroutine] Try to execute callback for request : " + inData.m_Api + ", exception : " + ex.Message);
                    }
                }
            }
        }

        #endregion upload file
        #region get content length

        /// <summary>
        /// Wraps a bare URL in a new WebRequestData. Neither overload checks serviceMode or adds
        /// any auth header.
        /// </summary>
        public void GetContentLength(string inUrl, Action<long> inCb)
        {
            WebRequestData tempData = new WebRequestData();
            tempData.m_Url = inUrl;
            GetContentLength(tempData, inCb);
        }

        public void GetContentLength(WebRequestData inData, Action<long> inCb)
        {
            StartCoroutine(this.GetContentLengthCoroutine(inData, inCb));
        }

        /// <summary>
        /// Sends a HEAD request and reports the Content-Length header. The result is -1 for an
        /// empty URL or a protocol or connection error, and 0 when the header is missing or not a
        /// number, because TryParse leaves its out value at 0. For example, Content-Length 2048
        /// reports 2048.
        /// </summary>
        private IEnumerator GetContentLengthCoroutine(WebRequestData inData, Action<long> inCb)
        {
            if (string.IsNullOrEmpty(inData.m_Url))
            {
                Debug.LogError("[WebRequestManager][GetContentLengthCoroutine] The URL is null or empty");
                if (inCb != null)
                {
                    inCb.Invoke(-1);
                }
                yield break;
            }

            var tempRequest = UnityWebRequest.Head(inData.m_Url);
            yield return tempRequest.SendWebRequest();

            string temp_lengthStr = tempRequest.GetResponseHeader("Content-Length");

            if (tempRequest.result == UnityWebRequest.Result.ProtocolError || tempRequest.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError("[WebRequestManager][GetContentLengthCoroutine] err: " + tempRequest.error);
                if (inCb != null)
                {
                    inCb.Invoke(-1);
                }
            }
            else if (inCb != null)
            {
                long tempLength = 0;
                long.TryParse(temp_lengthStr, out tempLength);
                inCb.Invoke(tempLength);
            }

            tempRequest.Dispose();

            if (tempRequest.uploadHandler != null)
            {
                tempRequest.uploadHandler.Dispose();
            }

            if (tempRequest.downloadHandler != null)
            {
                tempRequest.downloadHandler.Dispose();
            }
        }
        #endregion get content length

        #region DownloadFile

        /// <summary>
        /// State of the download queue, kept apart from the request queue so the two can run side
        /// by side.
        /// </summary>
        private List<WebRequestData> downloadFileQueueData = new List<WebRequestData>();
        private Coroutine downloadFileCoroutine;
        /// <summary>
        /// Shared retry count for the request at the head of the download queue; it returns to 0
        /// after any non-transport outcome or once retries run out.
        /// </summary>
        private int downloadRetryCounter = 0;
        private int downloadRetryMax = 3;
        private const int downloadTimeout = 20; // 20 seconds

        /// <summary>
        /// Appends to the download queue and starts its coroutine when idle. Unlike
        /// ExecuteWebRequest, an empty m_Url is not replaced with serverUrl here.
        /// </summary>
        public void DownloadFile(WebRequestData inData)
        {
            if (Mode.OfflineMode == ServiceMode)
            {
                Debug.LogError("[WebRequestManager][DownloadFile] Offline mode, do not execute any web request");
                if (inData.m_ErrorCb != null)
                {
                    inData.m_ErrorCb.Invoke("Offline mode");
                }
                return;
            }

            this.downloadFileQueueData.Add(inData);

            if (!this.isDownloadExecuting)
            {
                if (downloadFileCoroutine != null)
                {
                    StopCoroutine(downloadFileCoroutine);
                    downloadFileCoroutine = null;
                }

                downloadFileCoroutine = StartCoroutine(this.DownloadFileCoroutine());
            }
        }

        /// <summary>
        /// Downloads queued files one at a time. Protocol or connection errors and non-200 status
        /// codes are retried at once, with no delay, up to downloadRetryMax times. A 200 response
        /// is still checked for an error field before the success callbacks run.
        /// </summary>
        private IEnumerator DownloadFileCoroutine()
        {
            this.isDownloadExecuting = true;
            while (this.downloadFileQueueData != null && this.downloadFileQueueData.Count > 0)
            {
                WebRequestData tempData = this.downloadFileQueueData[0];
                this.downloadFileQueueData.RemoveAt(0);
                // A negative m_Retry becomes 3, but 0 is kept, meaning a single attempt and no
                // retry. This differs from the request queue, which turns 0 into 10.
                this.downloadRetryMax = tempData.m_Retry;
                if (this.downloadRetryMax < 0)
                {
                    this.downloadRetryMax = 3;
                }

                bool tempRequestErrorOccurred = false;
                string temp_jsonStr = string.Empty;
                byte[] temp_jsonBytes = null;

                UnityWebRequest tempRequest;
                // Any method other than Post is sent as GET.
                if (tempData.m_Method == WEB_REQUEST_METHOD.Post)
                {
                    tempRequest = new UnityWebRequest(tempData.m_Url + tempData.m_Api, "POST");
                }
                else
                {
                    tempRequest = new UnityWebRequest(tempData.m_Url + tempData.m_Api, "GET");
                }

                if (tempData.m_UseJson && tempData.m_Method == WEB_REQUEST_METHOD.Post)
                {
                    temp_jsonStr = tempData.GetJsonStr();
                    var encoding = new System.Text.UTF8Encoding();
                    temp_jsonBytes = encoding.GetBytes(temp_jsonStr);

                    tempRequest.SetRequestHeader(HEADER_CONTENT_TYPE_KEY, HEADER_CONTENT_TYPE_VALUE);
                    tempRequest.SetRequestHeader(HEADER_USER_AGENT_KEY, "");
                    tempRequest.SetRequestHeader(HEADER_DEVICE_SN_KEY, BusinessProfileUtils.devId);
                    tempRequest.SetRequestHeader(HEADER_APP_TYPE_KEY, HEADER_APP_TYPE_VALUE);
                }
                if (!string.IsNullOrEmpty(tempData.m_AuthToken))
                {
                    tempRequest.SetRequestHeader(HEADER_AUTHKEY_KEY, tempData.m_AuthToken);
                }
                tempRequest.SetRequestHeader(HEADER_USER_AGENT_KEY, "");
                if (!string.IsNullOrEmpty(BusinessProfileUtils.devId))
                {
                    tempRequest.SetRequestHeader(HEADER_DEVICE_SN_KEY, BusinessProfileUtils.devId);
                }
                tempRequest.SetRequestHeader(HEADER_APP_TYPE_KEY, HEADER_APP_TYPE_VALUE);

                // A body is attached only for JSON POSTs; every other download goes out without an
                // upload handler.
                if (!string.IsNullOrEmpty(temp_jsonStr))
                {
                    tempRequest.uploadHandler = new UploadHandlerRaw(temp_jsonBytes);
                }

                tempRequest.downloadHandler = new DownloadHandlerBuffer();

                // Negative timeouts become 0, which UnityWebRequest treats as no time limit; this
                // path does not apply the 15-second default.
                if (tempData.m_TimeOut < 0)
                {
                    tempData.m_TimeOut = 0;
                }

                tempRequest.timeout = tempData.m_TimeOut;
                var tempAsyncOp = tempRequest.SendWebRequest();
                // Reports downloadProgress (0 to 1) once per frame while the transfer runs, then a
                // final 1 after it ends, even when the request failed.
                while (!tempAsyncOp.isDone)
                {
                    if (tempData.m_ProgressCb != null)
                    {
                        tempData.m_ProgressCb.Invoke(tempRequest.downloadProgress);
                    }
                    yield return null;
                }

                if (tempData.m_ProgressCb != null)
                {
                    tempData.m_ProgressCb.Invoke(1);
                }

                if (tempRequest.result == UnityWebRequest.Result.ProtocolError || tempRequest.result == UnityWebRequest.Result.ConnectionError)
                {
                    tempRequestErrorOccurred = true;
                    if (tempRequest.error.Contains("401"))
                    {
                        Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Request failed, error return : " + tempRequest.error + ", API : " + tempData.m_Api);
                        if (!IsUnAuthorized)
                        {
                            EventBus.TriggerEvent(new WebRequestMultipleDeviceLoginErrorEvent());
                            IsUnAuthorized = true;
                        }
                    }
                }
                else if ((uint)HttpStatusCode.OK != tempRequest.responseCode)
                {
                    Debug.LogError("Http Rsponse code : " + tempRequest.responseCode);
                    tempRequestErrorOccurred = true;
                }

                if (tempRequestErrorOccurred == false)
                {
                    string temp_error = "";
                    // Even a successful download has its body parsed as JSON to look for an error
                    // field. An error value other than null sends the localized text to m_ErrorCb
                    // instead of running the success callbacks.
                    var jsonObj = new JSONObject(tempRequest.downloadHandler.text);
                    if (jsonObj != null && jsonObj.HasField("error"))
                    {
                        temp_error = jsonObj.GetField("error").ToString();
                        if ("null" == temp_error)
                        {
                            temp_error = string.Empty;
                        }
                    }

                    if (string.IsNullOrEmpty(temp_error))
                    {
                        try
                        {
                            Debug.Log("[WebRequestManager][DownloadFileCoroutine] Try to execute success callback for request : " + tempData.m_Api);
                            // m_WebRequestDownloadComplete receives the downloaded bytes and the
                            // target path, while m_DownloadFileCb receives null bytes with the
                            // path, only as a signal that the download has finished.
                            if (tempData.m_WebRequestDownloadComplete != null)
                            {
                                tempData.m_WebRequestDownloadComplete.Invoke(tempRequest.downloadHandler.data, tempData.m_DownloadFilePath);
                            }
                            if (tempData.m_DownloadFileCb != null)
                            {
                                tempData.m_DownloadFileCb.Invoke(null, tempData.m_DownloadFilePath);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Execute success callback for request : " + tempData.m_Api + ", exception : " + ex.Message);
                        }
                    }
                    else
                    {
                        if (tempData.m_ErrorCb != null)
                        {
                            try
                            {
                                Debug.Log("[WebRequestManager][DownloadFileCoroutine] Try to execute error callback for request : " + tempData.m_Api);
                                tempData.m_ErrorCb.Invoke(GetErrorMsgL10nKey(temp_error));
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Execute error callback for request : " + tempData.m_Api + ", exception : " + ex.Message);
                            }
                        }
                    }

                    this.downloadRetryCounter = 0;
                }
                else if (this.downloadRetryCounter < this.downloadRetryMax)
                {
                    // The copy is inserted at the head so it is retried straight away; m_RetryCb
                    // is called with an empty string, inside a try so an exception from it cannot
                    // stop the queue.
                    WebRequestData tempRetryData = new WebRequestData(tempData);
                    this.downloadFileQueueData.Insert(0, tempRetryData);
                    this.downloadRetryCounter++;
                    Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Retry web API : " + tempData.m_Url + " " + tempRetryData.m_Api + ", downloadRetryCounter : " + this.downloadRetryCounter.ToString());

                    try
                    {
                        if (tempData.m_RetryCb != null)
                        {
                            Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Invoke retry callback");
                            tempData.m_RetryCb.Invoke("");
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Execute retry callback for request : " + tempData.m_Api + ", exception : " + ex.Message);
                    }
                }
                else
                {
                    if (tempData.m_ErrorCb != null)
                    {
                        try
                        {
                            Debug.Log("[WebRequestManager][DownloadFileCoroutine] Try to execute error callback for request : " + tempData.m_Api);
                            tempData.m_ErrorCb.Invoke(tempRequest.error);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Execute error callback for request : " + tempData.m_Api + ", exception : " + ex.Message);
                        }
                    }
                    this.downloadRetryCounter = 0;
                }

                // Each attempt's request is disposed here whatever the outcome, since a retry
                // builds a new one.
                tempRequest.Dispose();

                if (tempRequest.uploadHandler != null)
                {
                    tempRequest.uploadHandler.Dispose();
                }

                if (tempRequest.downloadHandler != null)
                {
                    tempRequest.downloadHandler.Dispose();
                }

                tempRequest = null;
            }
            this.isDownloadExecuting = false;
        }

        #endregion DownloadFile
        #region DownloadFileImmediately

        /// <summary>
        /// Handles of coroutines started by DownloadFileImmediately, so CancelDownloadFileCoroutine
        /// can stop only coroutines this class started.
        /// </summary>
        private List<Coroutine> downloadFileImdCoroutines = new List<Coroutine>();

        /// <summary>
        /// Stops a download only when its handle is in the list and removes it from the list; a
        /// null or unknown handle is just logged. No callbacks are called for a download cancelled
        /// this way.
        /// </summary>
        public void CancelDownloadFileCoroutine(Coroutine inCoroutine)
        {
            Debug.Log("[WebRequestManager][CancelDownloadFileCoroutine]");

            if (inCoroutine == null)
            {
                Debug.LogError("[WebRequestManager][CancelDownloadFileCoroutine] Input is null, early return");
                return;
            }

            if (downloadFileImdCoroutines.Contains(inCoroutine))
            {
                StopCoroutine(inCoroutine);
                downloadFileImdCoroutines.Remove(inCoroutine);
                inCoroutine = null;
                Debug.Log("[WebRequestManager][CancelDownloadFileCoroutine] Stop download coroutine successfully");
            }
            else
            {
                Debug.LogError("[WebRequestManager][CancelDownloadFileCoroutine] Unable to find download coroutine to stop");
            }
        }

        /// <summary>
        /// Starts a download that skips the queue, so several can run at once, and returns its
        /// handle for cancelling. When offline it calls the error callback with "Offline mode" and
        /// returns null, so callers have to allow for a null handle.
        /// </summary>
        public Coroutine DownloadFileImmediately(WebRequestData inData, bool saveToFile)
        {
            Debug.Log("[WebRequestManager][DownloadFileImmediately]");

            if (Mode.OfflineMode == ServiceMode)
            {
                Debug.LogError("[WebRequestManager][DownloadFile] Offline mode, do not execute any web request");
                if (inData.m_ErrorCb != null)
                {
                    inData.m_ErrorCb.Invoke("Offline mode");
                }
                return null;
            }

            Coroutine tempCoroutine = StartCoroutine(this.DownloadFileImmediatelyCoroutine(inData, saveToFile));
            downloadFileImdCoroutines.Add(tempCoroutine);

            return tempCoroutine;
        }

        /// <summary>
        /// Retries in place rather than through a queue, waiting 0.5 seconds of real time between
        /// attempts. m_Retry is used as given, with no default, so zero or a negative value means
        /// the first failure goes straight to the give-up branch.
        /// </summary>
        private IEnumerator DownloadFileImmediatelyCoroutine(WebRequestData inData, bool saveToFile)
        {
            bool tempNeedDownloadRetry = false;
            int tempRetryCounter = 0;
            int tempMaxRetryNum = inData.m_Retry;
            float tempRetryPeriod = 0.5f;

            // The loop repeats only while a retry is wanted and the counter is still below
            // m_Retry; a success sets the retry flag false and ends it.
            do
            {
                Debug.Log("[DownloadFileImmediatelyCoroutine]");

                bool tempRequestErrorOccurred = false;
                string temp_jsonStr = string.Empty;
                byte[] temp_jsonBytes = null;

                UnityWebRequest tempRequest;
                if (inData.m_Method == WEB_REQUEST_METHOD.Post)
                {
                    tempRequest = new UnityWebRequest(inData.m_Url + inData.m_Api, "POST");
                }
                else
                {
                    tempRequest = new UnityWebRequest(inData.m_Url + inData.m_Api, "GET");
                }

                if (inData.m_UseJson && inData.m_Method == WEB_REQUEST_METHOD.Post)
                {
                    temp_jsonStr = inData.GetJsonStr();
                    var encoding = new System.Text.UTF8Encoding();
                    temp_jsonBytes = encoding.GetBytes(temp_jsonStr);

                    tempRequest.SetRequestHeader(HEADER_CONTENT_TYPE_KEY, HEADER_CONTENT_TYPE_VALUE);
                }
                tempRequest.SetRequestHeader(HEADER_USER_AGENT_KEY, "");
                if (!string.IsNullOrEmpty(inData.m_AuthToken))
                {
                    tempRequest.SetRequestHeader(HEADER_AUTHKEY_KEY, inData.m_AuthToken);
                }
                if (!string.IsNullOrEmpty(BusinessProfileUtils.devId))
                {
                    tempRequest.SetRequestHeader(HEADER_DEVICE_SN_KEY, BusinessProfileUtils.devId);
                }
                tempRequest.SetRequestHeader(HEADER_APP_TYPE_KEY, HEADER_APP_TYPE_VALUE);
                
                if (!string.IsNullOrEmpty(temp_jsonStr))
                {
                    tempRequest.uploadHandler = new UploadHandlerRaw(temp_jsonBytes);
                }

                // With saveToFile and a non-empty path, the body is written straight to that file;
                // otherwise it is kept in memory. An empty path therefore falls back to a buffer
                // even when saveToFile is true.
                tempRequest.downloadHandler = (saveToFile && !string.IsNullOrEmpty(inData.m_DownloadFilePath)) ? new DownloadHandlerFile(inData.m_DownloadFilePath) : new DownloadHandlerBuffer();

                if (inData.m_TimeOut < 0)
                {
                    inData.m_TimeOut = 0;
                }

                tempRequest.timeout = inData.m_TimeOut;
                var tempAsyncOp = tempRequest.SendWebRequest();
                while (!tempAsyncOp.isDone)
                {
                    if (inData.m_ProgressCb != null)
                    {
                        inData.m_ProgressCb.Invoke(tempRequest.downloadProgress);
                    }
                    yield return null;
                }

                if (inData.m_ProgressCb != null)
                {
                    inData.m_ProgressCb.Invoke(1);
                }

                if (tempRequest.result == UnityWebRequest.Result.ProtocolError || tempRequest.result == UnityWebRequest.Result.ConnectionError)
                {
                    tempRequestErrorOccurred = true;
                    if (tempRequest.error.Contains("401"))
                    {
                        Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Request failed, error return : " + tempRequest.error + ", API : " + inData.m_Api);
                        if (!IsUnAuthorized)
                        {
                            EventBus.TriggerEvent(new WebRequestMultipleDeviceLoginErrorEvent());
                            IsUnAuthorized = true;
                        }
                    }
                }
                else if ((uint)HttpStatusCode.OK != tempRequest.responseCode)
                {
                    Debug.LogError("Http Rsponse code : " + tempRequest.responseCode);
                    tempRequestErrorOccurred = true;
                }

                Debug.Log("[DownloadFileImmediatelyCoroutine] tempRequestErrorOccurred : " + tempRequestErrorOccurred);

                if (tempRequestErrorOccurred == false)
                {
                    string temp_error = "";
                    
                    if (string.IsNullOrEmpty(temp_error))
                    {
                        Debug.Log("[DownloadFileImmediatelyCoroutine] No error message");
                        tempNeedDownloadRetry = false;

                        if (inData.m_WebRequestDownloadComplete != null)
                        {
                            // Gets null bytes whenever saveToFile is true, including the buffer
                            // fallback; callers that save to file read the content from
                            // m_DownloadFilePath.
                            inData.m_WebRequestDownloadComplete.Invoke(saveToFile ? null : tempRequest.downloadHandler.data, inData.m_DownloadFilePath);
                        }

                        // The bytes are decoded into a 2x2 RGBA32 placeholder that LoadImage
                        // resizes, and the texture is marked non-readable. A result narrower than
                        // 10 pixels, 8 for example, counts as corrupt and is reported as null; an
                        // empty download also gives null.
                        if (inData.m_WebRequestDownloadTextureComplete != null)
                        {
                            if (tempRequest.downloadHandler.data != null && tempRequest.downloadHandler.data.Length > 0)
                            {
                                Debug.Log("[WebRequestManager][DownloadFileImmediatelyCoroutine] downloaded byte : " + tempRequest.downloadHandler.data.Length + ", path : " + inData.m_DownloadFilePath);
                                Texture2D tempTex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                                tempTex.LoadImage(tempRequest.downloadHandler.data, true);
                                if (tempTex.width < 10)
                                {
                                    Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] the texture is too small, should be corrupted");
                                    inData.m_WebRequestDownloadTextureComplete.Invoke(null, inData.m_DownloadFilePath);
                                }
                                else
                                {
                                    inData.m_WebRequestDownloadTextureComplete.Invoke(tempTex, inData.m_DownloadFilePath);
                                }
                            }
                            else
                            {
                                inData.m_WebRequestDownloadTextureComplete.Invoke(null, inData.m_DownloadFilePath);
                            }
                        }

                        // Called with null bytes and the path, as a signal that the download
                        // finished.
                        if (inData.m_DownloadFileCb != null)
                        {
                            inData.m_DownloadFileCb.Invoke(null, inData.m_DownloadFilePath);
                        }
                    }
                    else
                    {
                        Debug.LogError("[DownloadFileImmediatelyCoroutine] Download request has error message : " + temp_error + ", counter : " + tempRetryCounter);
                        tempNeedDownloadRetry = true;

                        if (tempRetryCounter >= tempMaxRetryNum)
                        {
                            if (!this.IsErrorMsgExculsiveApi(inData.m_Api) && (Time.realtimeSinceStartup - this.lastResumeTime > lastResumeAllowGapTime))
                            {
                                this.contErrorCounter++;
                                if (this.contErrorCounter >= maxContError)
                                {
                                    Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Request failed, API : " + inData.m_Api);
                                    this.contErrorCounter = 0;
                                    EventBus.TriggerEvent(new WebRequestGenericErrorEvent(inData.m_Api));
                                }
                            }

                            if (inData.m_ErrorCb != null)
                            {
                                Debug.LogError("[DownloadFileImmediatelyCoroutine] Invoke error callback");
                                try
                                {
                                    Debug.Log("[WebRequestManager][DownloadFileImmediatelyCoroutine] Try to execute error callback for request : " + inData.m_Api);
                                    inData.m_ErrorCb.Invoke(GetErrorMsgL10nKey(temp_error));
                                }
                                catch (Exception ex)
                                {
                                    Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Execute error callback for request : " + inData.m_Api + ", exception : " + ex.Message);
                                }
                            }
                        }
                        else
                        {
                            tempRetryCounter++;

                            if (inData.m_RetryCb != null)
                            {
                                Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Invoke retry callback");
                                inData.m_RetryCb.Invoke("");
                            }

                            yield return new WaitForSecondsRealtime(tempRetryPeriod);
                        }
                    }
                }
                else
                {
                    Debug.LogError("[DownloadFileImmediatelyCoroutine] HTTP error, response code : " + tempRequest.responseCode + ", error : " + tempRequest.error + ", counter : " + tempRetryCounter);
                    // Any error text containing timeout gives up at once: the counter is forced to
                    // the limit, so the error callback below runs on this pass and the loop ends.
                    if (tempRequest.error.ToLower().Contains("timeout"))
                    {
                        tempNeedDownloadRetry = false;
                        tempRetryCounter = tempMaxRetryNum;
                    }
                    else
                    {
                        tempNeedDownloadRetry = true;
                    }


                    if (tempRetryCounter >= tempMaxRetryNum)
                    {
                        // Failures that have given up count toward contErrorCounter only when the
                        // API name is not empty, not exclusive, and not too close to a resume.
                        // Every third such failure in a row raises WebRequestTimeoutErrorEvent,
                        // whatever the cause was.
                        if (!string.IsNullOrEmpty(inData.m_Api) && !this.IsErrorMsgExculsiveApi(inData.m_Api) && (Time.realtimeSinceStartup - this.lastResumeTime > lastResumeAllowGapTime))
                        {
                            this.contErrorCounter++;
                            if (this.contErrorCounter >= maxContError)
                            {
                                Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Request failed, API : " + inData.m_Api);
                                this.contErrorCounter = 0;
                                EventBus.TriggerEvent(new WebRequestTimeoutErrorEvent());
                            }
                        }

                        if (inData.m_ErrorCb != null)
                        {
                            Debug.LogError("[DownloadFileImmediatelyCoroutine] Invoke error callback");
                            try
                            {
                                Debug.Log("[WebRequestManager][DownloadFileImmediatelyCoroutine] Try to execute error callback for request : " + inData.m_Api);
                                inData.m_ErrorCb.Invoke(tempRequest.error);
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Execute error callback for request : " + inData.m_Api + ", exception : " + ex.Message);
                            }
                        }
                        // Texture waiters get null here, so a failed download still ends their
                        // wait, just as a corrupt image does.
                        if (inData.m_WebRequestDownloadTextureComplete != null)
                        {
                            inData.m_WebRequestDownloadTextureComplete.Invoke(null, inData.m_DownloadFilePath);
                        }
                    }
                    else
                    {
                        // Another attempt will follow: the counter goes up, m_RetryCb is called
                        // with an empty string, and the coroutine waits tempRetryPeriod of real
                        // time first.
                        tempRetryCounter++;

                        if (inData.m_RetryCb != null)
                        {
                            Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Invoke retry callback");
                            inData.m_RetryCb.Invoke("");
                        }

                        yield return new WaitForSecondsRealtime(tempRetryPeriod);
                    }
                }

                // Disposed after every attempt, successful or not; the next pass builds a fresh
                // request.
                tempRequest.Dispose();

                if (tempRequest.uploadHandler != null)
                {
                    tempRequest.uploadHandler.Dispose();
                }

                if (tempRequest.downloadHandler != null)
                {
                    tempRequest.downloadHandler.Dispose();
                }

                tempRequest = null;
            }
            while (tempNeedDownloadRetry && tempRetryCounter < tempMaxRetryNum);
        }
        #endregion DownloadFileImmediately

        #region ServerLocationConfig
        /// <summary>
        /// Loads ServerLocationConfig.txt and, unless it is empty or
        /// PDSSettingsUtils.ForceIgnoreChinaServerLocationConfig is set, parses it with
        /// JsonUtility. The first server set whose location equals the active name replaces this
        /// class's base URLs and the static service URLs of the logging, community, chat, speech
        /// and language helpers. A parse exception is logged and leaves every default in place.
        /// </summary>
        private void LoadServerLocationConfigFile()
        {
            Debug.Log("[WebRequestManager][LoadServerLocationConfigFile][Enter]");
            VRMeetingDataManager.instance.LoadStreamingAssetsTextConfig(SERVER_LOCATION_CONFIG, (inStr) =>
            {
                if (!string.IsNullOrEmpty(inStr))
                {
                    if(PDSSettingsUtils.ForceIgnoreChinaServerLocationConfig)
                    {
                        Debug.Log("[WebRequestManager][LoadServerLocationConfigFile] Detect force ignore server location config.");
                        return;
                    }
                    Debug.Log("[WebRequestManager][LoadServerLocationConfigFile] Server location config loaded");
                    ServerLocationConfigSets tempSets = null;
                    try
                    {
                        tempSets = JsonUtility.FromJson<ServerLocationConfigSets>(inStr);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("[WebRequestManager][LoadServerLocationConfigFile] e : " + ex.Message);
                        return;
                    }
                    if (tempSets != null)
                    {
                        if (!string.IsNullOrEmpty(tempSets.active))
                        {
                            // The active name is recorded before any set is matched, so it can be
                            // non-empty even when no entry matched and the default URLs remain.
                            serverLocationConfigActive = tempSets.active;
                            Debug.Log("[WebRequestManager][LoadServerLocationConfigFile] Server location active : " + tempSets.active);
                            // Only the first matching set is applied, because the callback returns
                            // right after copying its URLs.
                            for (int i = 0; i < tempSets.serverSets.Length; i++)
                            {
                                if (tempSets.serverSets[i].location == tempSets.active)
                                {
                                    loginServerUrl = tempSets.serverSets[i].loginServerUrl;
                                    accessAvatarDataUrl = tempSets.serverSets[i].accessAvatarDataUrl;
                                    cloudStorageStatusUrl = tempSets.serverSets[i].cloudStorageStatusUrl;
                                    meetingareaselectorUrl = tempSets.serverSets[i].meetingareaselectorUrl;
                                    customSceneUrl = tempSets.serverSets[i].customSceneUrl;
                                    proxyUrl = tempSets.serverSets[i].proxyUrl;
                                    CommonComponent.LogManager.UnityLogShipperManager.ServerUrl = tempSets.serverSets[i].logShipperUrl;
                                    FriendGraph.Model.Utility.SetServiceUrl(tempSets.serverSets[i].communityServiceUrl);
                                    AIChatPanelController.apiUrl = tempSets.serverSets[i].aiNpcUrl;
                                    VRPrototype.VoiceRecognition.SpeechToTextService.GoogleNonStreamingSpeechToTextHandler.serviceUrl = tempSets.serverSets[i].speechToTextUrl;
                                    VRPrototype.VoiceRecognition.EmotionRecognitionService.GoogleNaturalLanguageEmotionRecognitionHandler.serviceUrl = tempSets.serverSets[i].naturalLanguageUrl;
                                    Debug.Log("[WebRequestManager][LoadServerLocationConfigFile] Overwrited server locations");
                                    return;
                                }
                            }
                        }
                    }
                }
            });
            Debug.Log("[WebRequestManager][LoadServerLocationConfigFile][Leave]");
        }
        #endregion ServerLocationConfig

        /// <summary>
        /// True for APIs whose failures should not raise the generic error popup or the retry
        /// events.
        /// </summary>
        private bool IsErrorMsgExculsiveApi(string inApi)
        {
            return IsInApiList(inApi, this.exculsiveErrorMsgApis);
        }

        /// <summary>
        /// True for APIs that may still be sent while the service mode is ConnectingMode.
        /// </summary>
        private bool IsNeedToExecuteWhenConnectingModeApis(string inApi)
        {
            return IsInApiList(inApi, this.needToExecuteWhenConnectingModeApis);
        }

        /// <summary>
        /// A substring test on the lower-cased API path: for example api/v1/Health/CheckSpeed?x=1
        /// contains health/checkspeed. List entries are not lower-cased, so they have to be written
        /// in lower case. A null or empty API and null entries never match.
        /// </summary>
        private bool IsInApiList(string inApi, string[] inApiList)
        {
            for (int i = 0; i < inApiList.Length; i++)
            {
                if (inApiList[i] != null && !string.IsNullOrEmpty(inApi) && inApi.ToLower().Contains(inApiList[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The table is cleared first because Dictionary.Add throws on a key that is already
        /// present, which lets this be called more than once. Both expired-room texts map to the
        /// same localization key.
        /// </summary>
        private void GenerateErrMsgVsL10nKeyTable()
        {
            errorMsgVsL10nKeyTable.Clear();
            errorMsgVsL10nKeyTable.Add("Request timeout", "STRING_Web_Request_Error_Request_Timeout");
            errorMsgVsL10nKeyTable.Add("Invalid request", "STRING_Web_Request_Error_Invalid_Request");
            errorMsgVsL10nKeyTable.Add("Invalid version", "STRING_Web_Request_Error_Invalid_Version");
            errorMsgVsL10nKeyTable.Add("Invalid token", "STRING_Web_Request_Error_Invalid_Token");
            errorMsgVsL10nKeyTable.Add("The meeting room is expired", "STRING_Web_Request_Error_MeetingRoom_Expired");
            errorMsgVsL10nKeyTable.Add("Unable to find this annotation", "STRING_Web_Request_Error_Annotation_Not_Found");
            errorMsgVsL10nKeyTable.Add("File not found", "STRING_Web_Request_Error_File_Not_Found");
            errorMsgVsL10nKeyTable.Add("Info Json file not found", "STRING_Web_Request_Error_File_Info_Not_Found");
            errorMsgVsL10nKeyTable.Add("The page index is invalid", "STRING_Web_Request_Error_Page_Index_Invalid");
            errorMsgVsL10nKeyTable.Add("Pdf page image not found", "STRING_Web_Request_Error_Pdf_Page_Image_Not_Found");
            errorMsgVsL10nKeyTable.Add("MeetingRoomNotStart", "STRING_Web_Request_Error_MeetingRoom_NotStart");
            errorMsgVsL10nKeyTable.Add("MeetingRoomExpired", "STRING_Web_Request_Error_MeetingRoom_Expired");
        }

        /// <summary>
        /// Exact, case-sensitive lookup: "Invalid token" returns its localization key, while
        /// "invalid token" or a quoted form comes back unchanged. Callers therefore always get
        /// either a key or the original server text.
        /// </summary>
        public string GetErrorMsgL10nKey(string inWebRequestErrMsg)
        {
            if (errorMsgVsL10nKeyTable.ContainsKey(inWebRequestErrMsg))
            {
                return errorMsgVsL10nKeyTable[inWebRequestErrMsg];
            }
            else
            {
                return inWebRequestErrMsg;
            }
        }

        /// <summary>
        /// Stops the request queue and the download-queue coroutine; download-queue entries that
        /// have not started yet are left in their list.
        /// </summary>
        private void OnDestroy()
        {
            StopAndClearAllRequest();

            if (downloadFileCoroutine != null)
            {
                StopCoroutine(downloadFileCoroutine);
                downloadFileCoroutine = null;
            }
        }

        /// <summary>
        /// Records the time only on resume (pause is false), which starts the one-second window in
        /// which failures raise no generic error events.
        /// </summary>
        protected void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                this.lastResumeTime = Time.realtimeSinceStartup;
            }
        }
    }
}
