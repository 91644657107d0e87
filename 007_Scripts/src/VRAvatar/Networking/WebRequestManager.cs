/*
 * Sends the app's HTTP requests through Unity's UnityWebRequest, using one component reached
 * through Instance. ExecuteWebRequest adds requests to a first-in, first-out queue, and one
 * coroutine works through it in order. For each item, CreateHeader and CreateRequest build the
 * request, a timeout counted in frames runs, and then HandleResponse, the 401 path, a retry at the
 * front of the queue or the timeout handler takes over. DownloadFile feeds a separate queue with
 * its own coroutine, while DownloadFileImmediately and UploadFile start one coroutine per call.
 * The retry counter, the consecutive-error counter and the last error text are fields that these
 * paths share.
 */
using VRMeeting;
namespace VRAvatar.Networking
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;
    using UnityEngine.Networking;
    using VRAvatar.SimpleJSON;
    using VRAvatar.JsonObject;
    using System;

    /// <summary>
    /// The Web Request manager class took care of HTTP request
    /// </summary>
    public class WebRequestManager : MonoBehaviour
    {
        #region Singleton

        /// <summary>
        /// the singleton instance
        /// </summary>
        private static WebRequestManager s_instance;

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static WebRequestManager Instance
        {
            // Finds the instance lazily. It uses the cached field first, then any
            // WebRequestManager already in the scene. Only if neither exists does it create a new
            // GameObject, named after the full type name, and add the component to it.
            get
            {
                if (s_instance == null)
                {
                    s_instance = GameObject.FindObjectOfType<WebRequestManager>();

                    if (s_instance == null)
                    {
                        s_instance = new GameObject(typeof(WebRequestManager).FullName).AddComponent<WebRequestManager>();
                    }
                }

                return s_instance;
            }
        }

        /// <summary>
        /// Awakes this instance.
        /// </summary>
        private void Awake()
        {
            // Check the exist instance
            if (s_instance != null && s_instance != this)
            {
                // A second component would run its own queues and coroutines, so a duplicate
                // removes itself. Destroy(this) removes only this component, not its GameObject.
                Destroy(this);
                return;
            }

            // Handles the case where the component is already in the scene before Instance is
            // first read.
            s_instance = this;
        }

        #endregion

        #region Member Variable

        /// <summary>
        /// Payload type whose version field SetupWebRequestDataVersion overwrites with appVer just
        /// before the request is built, so callers need not fill it in.
        /// </summary>
        [Serializable]
        public class ClientVersionData
        {
            public string version;
        }

        /// <summary>
        /// Header names and values. CreateHeader adds enctype and User-Agent to every request,
        /// AuthKey when a token is given, and the JSON Content-Type when m_UseJson is set.
        /// </summary>
        private const string HEADER_AUTHKEY_KEY = "AuthKey";
        private const string HEADER_CONTENT_TYPE_KEY = "Content-Type";
        private const string HEADER_CONTENT_TYPE_VALUE = "application/json;charset=utf-8";
        private const string HEADER_ENC_TYPE_KEY = "enctype";
        private const string HEADER_ENC_TYPE_VALUE = "multipart/form-data";
        private const string HEADER_DEVICE_SN_KEY = "X-MIVATOR-DEVICE-ID";
        private const string HEADER_APP_TYPE_KEY = "X-Mivator-App-Type";
        private const string HEADER_APP_TYPE_VALUE = "Sync_Business";
        private const string HEADER_USER_AGENT_KEY = "User-Agent";

        /// <summary>
        /// The server URL
        /// </summary>
        private string serverUrl;
        /// <summary>
        /// Pending requests for ExecutingWebRequestCoroutine. Items are taken from index 0 and new
        /// ones are appended. Retries are inserted back at index 0, so they run before anything
        /// queued later.
        /// </summary>
        private List<WebRequestData> m_queueData = new List<WebRequestData>();
		/// <summary>
		/// True while ExecutingWebRequestCoroutine is working through m_queueData.
		/// ExecuteWebRequest starts a new coroutine only when this is false, so one loop pulls from
		/// the queue at a time.
		/// </summary>
		private bool m_isExecuting = false;
        /// <summary>
        /// The same guard for the download queue and DownloadFileCoroutine.
        /// </summary>
        private bool isDownloadExecuting = false;
        /// <summary>
        /// Reference time for the 5-second window in the consecutive-error checks. An error counts
        /// only when more than 5 seconds of real time lie between this value and now. With the
        /// initial 0, that means any error after the first 5 seconds since startup.
        /// </summary>
        private float lastResumeTime = 0.0f;
        /// <summary>
        /// Written into ClientVersionData.version for outgoing payloads; it starts empty.
        /// </summary>
        private string appVer = String.Empty;
        /// <summary>
        /// Handle of the running loop coroutine, kept so that a stale one can be stopped before a
        /// new one starts.
        /// </summary>
        private Coroutine m_executingWebRequestCoroutine = null;

        #endregion

        #region Public Method

        /// <summary>
        /// Executes the web request.
        /// </summary>
        /// <param name="request">The request.</param>
        public void ExecuteWebRequest(WebRequestData p_data)
        {
            // Check the server url is empty, set it.
            if (string.IsNullOrEmpty(p_data.m_Url))
            {
                // Requests with no base URL fall back to ServerUrl, so ServerUrl must be set
                // before such requests are queued. The final address is still this base plus
                // m_Api.
                p_data.m_Url = this.serverUrl;
            }

            // Only appends. If a loop is already running, it reaches this item after everything
            // ahead of it, including any retries inserted at the front.
            m_queueData.Add(p_data);
            Debug.Log("[WebRequestManager][ExecuteWebRequest] Enqueue request : " + p_data.ToString() + ", current queue size : " + m_queueData.Count);

            // When no loop is running, any leftover coroutine handle is stopped first, so two
            // loops never pull from the same queue.
            if (false == m_isExecuting)
            {
                if (null != m_executingWebRequestCoroutine)
                {
                    StopCoroutine(m_executingWebRequestCoroutine);
                    m_executingWebRequestCoroutine = null;
                }

				m_executingWebRequestCoroutine = StartCoroutine(ExecutingWebRequestCoroutine());
            }
        }

        /// <summary>
        /// Base URL used when a request's m_Url is empty. The substitution happens at enqueue time,
        /// so changing this affects only requests queued afterwards.
        /// </summary>
        public string ServerUrl { get => serverUrl; set => serverUrl = value; }
        #endregion

        #region Private Method

        /// <summary>
        /// Applies each header pair to the request. The download paths use this, while
        /// CreateRequest applies headers through its own closure.
        /// </summary>
        private void SetHeaders(Dictionary<string, string> headers, UnityWebRequest tempWww){
            foreach (var item in headers)
            {
                tempWww.SetRequestHeader(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Executing the Web Request coroutine.
        /// </summary>
        /// <returns></returns>
        private IEnumerator ExecutingWebRequestCoroutine()
        {
            Debug.Log("[WebRequestManager][ExecutingWebRequestCoroutine]");

            // Set before the loop, so ExecuteWebRequest calls made while this coroutine is
            // suspended only add to the queue.
            m_isExecuting = true;

            while (null != m_queueData &&
                0 < m_queueData.Count)
            {
                // The item is removed before it is processed. A retry is a new copy that
                // SetupRetryForHttpError inserts back at the front.
                var tempData = m_queueData[0];
                m_queueData.RemoveAt(0);

                // Setup retry related variable
                this.httpErrorRetryMaxNum = tempData.m_Retry;
                // The retry limit comes from the item just dequeued. A negative m_Retry becomes
                // 10, and 0 means the first HTTP error goes straight to the error callback.
                // httpErrorRetryCounter is not reset here, so it carries over between a request
                // and its queued retries.
                if (0 > this.httpErrorRetryMaxNum)
                {
                    // Default http error retry max number is 10
                    this.httpErrorRetryMaxNum = 10;
                }

                // Cleared for each dequeued request, so GetLastErrorDetail reports only an error
                // body from the request being processed or processed last. A later success leaves
                // it empty.
                this.lastErrorDetail = "";

                // Must run before CreateRequest so that the version written into the payload is
                // part of the serialized body.
                this.SetupWebRequestDataVersion(tempData);

                // Setup header
                var tempHeader = this.CreateHeader(tempData);

                // Create the web request
                UnityWebRequest tempWww = this.CreateRequest(tempData, tempHeader);
                // CreateRequest returns null for an unknown method or for a form or byte payload
                // that is missing. The loop then ends after the error callback. Any items still in
                // m_queueData wait until the next ExecuteWebRequest call starts a new loop.
                if (null == tempWww)
                {
                    if (null != tempData.m_ErrorCb)
                    {
                        tempData.m_ErrorCb("Unsupported Request Type");
                    }

                    m_isExecuting = false;
                    yield break;
                }

                // Pass time out for request.
                if (0 >= tempData.m_TimeOut)
                {
                    // set default time out as 30 seconds.
                    tempData.m_TimeOut = 30;
                }

                Debug.Log("[WebRequestManager][ExecutingWebRequestCoroutine] Try to send request, url : " + (tempData.m_Url + ", api : " + tempData.m_Api + ", retryMaxNum: " + this.httpErrorRetryMaxNum + ", timeOut: " + tempData.m_TimeOut));

                // Send the request, check timeout
                float tempTimer = 0.0f;
                // The timeout is counted here rather than through UnityWebRequest.timeout. Each
                // frame adds Time.unscaledDeltaTime, so changes to timeScale do not stretch it.
                // For example, m_TimeOut 5 at 60 frames per second stops polling after about 300
                // frames.
                bool tempTimeout = false;
                tempWww.SendWebRequest();

                while (false == tempWww.isDone &&
                    false == tempTimeout)
                {
                    // tempTimer also becomes the response time that HandleResponse passes on when
                    // m_withResponseTime is set.
                    tempTimer += Time.unscaledDeltaTime;
                    if (tempData.m_TimeOut <= tempTimer)
                    {
                        Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Timeout, URL: " + tempData.m_Url + ", API: " + tempData.m_Api + " time : " + tempTimer);
                        tempTimeout = true;
                    }

                    // Waits one frame between checks of isDone.
                    yield return null;
                }

                // Three outcomes follow: a timeout with no retry, an HTTP or network error, or a
                // completed response.
                if (true == tempTimeout)
                {
                    this.ResetErrorCounterAndNotRetryForTimeout(tempData);
                }
                else if (false == string.IsNullOrEmpty(tempWww.error))
                {
                    Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Http request return error(" + tempWww.error + "):" + tempWww.downloadHandler.text);

                    // The error response body is kept for GetLastErrorDetail.
                    this.lastErrorDetail = tempWww.downloadHandler.text;
                    // An error text containing 401 is reported once through m_ErrorCb with no
                    // retry queued; every other error goes through the retry logic. The match is
                    // on the text, so any error string containing 401 takes this path.
                    if (tempWww.error.Contains("401"))
                    {
                        Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] Request failed, error return : " + tempWww.error + ", API : " + tempData.m_Api);

                        // Use callback to let main thread know the request is failed.
                        if (null != tempData.m_ErrorCb)
                        {
                            tempData.m_ErrorCb(tempWww.error);
                        }
                    }
                    else
                    {
                        Debug.LogError("[WebRequestManager][ExecutingWebRequestCoroutine] " + "httpErrorRetryCounter : " + httpErrorRetryCounter);
                        // Yielding the nested IEnumerator makes this loop wait out the retry delay
                        // before it takes the next item, which is the retry just inserted when one
                        // was queued.
                        yield return this.SetupRetryForHttpError(tempWww, tempData);
                    }
                }
                else 
                {
                    // Handle response
                    this.HandleResponse(tempTimer, tempWww, tempData);
                }
            }

            // Reached only when the queue is empty. Clearing the flag lets the next
            // ExecuteWebRequest start a fresh loop.
            m_isExecuting = false;

            yield break;
        }

        /// <summary>
        /// Dispatches a completed response that has no error. Without m_Cb, nothing is parsed and
        /// only m_DownloadFileCb runs. With m_IgnoreVersion false, the body must be a JSON object:
        /// its data field goes to m_Cb, and its error field, unless empty or the literal null, goes
        /// to m_ErrorCb. With m_IgnoreVersion true, the raw Text() result goes to m_Cb.
        /// </summary>
        private void HandleResponse(float tempTimer, UnityWebRequest tempWww, WebRequestData tempData) 
        {
            Debug.Log("[WebRequestManager][HandleResponse] Web Api " + tempData.m_Api);
            // A completed response ends any retry chain, so the shared retry counter starts from 0
            // for the next request.
            this.httpErrorRetryCounter = 0;

            if (null != tempData.m_Cb)
            {
                // ignoreVersion
                if (false == tempData.m_IgnoreVersion)
                {
                    // Check the data is valid or not
                    VRAvatar.SimpleJSON.JSONObject jsonObject = VRAvatar.SimpleJSON.JSON.Parse(tempWww.Text()).AsObject;
                    // AsObject yields null when the parsed root is not a JSON object, and this
                    // branch then reports the request as failed.
                    if (null == jsonObject)
                    {
                        Debug.LogError("[WebRequestManager][HandleResponse] Server return null or invalid data");

                        // This request failed
                        if (null != tempData.m_ErrorCb)
                        {
                            try
                            {
                                Debug.Log("[WebRequestManager][HandleResponse] Try to execute error callback for request : " + tempData.m_Api);
                                // Because the server do not use HTTP error code, we pick an invalid data generated by our self.
                                tempData.m_ErrorCb("Server return null or invalid data : " + tempWww.Text());
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("[WebRequestManager][HandleResponse] Execute error callback for request : " + tempData.m_Api + ", exception : " + e.Message);
                            }
                        }

                        // Disposing and nulling here makes the later success checks and the final
                        // Dispose skip this request. m_DownloadFileCb then receives null.
                        tempWww.Dispose();
                        tempWww = null;
                    }
                    else
                    {
                        string tempData1 = string.Empty;
                        string tempError = string.Empty;

                        // Check the server content error message or not
                        if (jsonObject.HasKey("version"))
                        {
                            string tempResponseVersion = jsonObject["version"].ToString().Replace("\"", "");
                        }

                        // Check data command
                        if (jsonObject.HasKey("data"))
                        {
                            // data is passed on as its JSON text, whatever its type.
                            tempData1 = jsonObject["data"].ToString();
                        }

                        // Check the server return error or not
                        if (jsonObject.HasKey("error"))
                        {
                            // Quotes are stripped so that a string error compares plainly. The
                            // next check treats the text null as no error.
                            tempError = jsonObject["error"].ToString().Replace("\"", "");
                        }

                        if (false == string.IsNullOrEmpty(tempError))
                        {
                            // Only a real message counts as a failure. A missing, empty or null
                            // error field falls through to the success path.
                            if ("null" != tempError)
                            {
                                Debug.LogError("[WebRequestManager][HandleResponse] Server returns handled error");

                                // This request failed
                                if (null != tempData.m_ErrorCb)
                                {
                                    try
                                    {
                                        Debug.Log("[WebRequestManager][HandleResponse] Try to execute error callback for request : " + tempData.m_Api);
                                        tempData.m_ErrorCb(tempError);
                                    }
                                    catch (Exception e)
                                    {
                                        Debug.LogError("[WebRequestManager][HandleResponse] Execute error callback for request : " + tempData.m_Api + ", exception : " + e.Message);
                                    }
                                }

                                // Nulling tempWww is what suppresses the success callback below.
                                tempWww.Dispose();
                                tempWww = null;
                            }
                        }

                        // This request success
                        this.contErrorCounter = 0;

                        // Runs only when no handled server error has nulled tempWww.
                        if (null != tempData.m_Cb &&
                            null != tempWww)
                        {
                            try
                            {
                                Debug.Log("[WebRequestManager][HandleResponse] Try to execute callback for request : " + tempData.m_Api);
                                // Check do we need to process data from response time or not
                                if (true == tempData.m_withResponseTime) 
                                {
                                    // The elapsed seconds come first, then a pipe. For example,
                                    // tempTimer 0.42 and data {"a":1} give 0.42|{"a":1}, so the
                                    // first pipe separates the time from the data.
                                    tempData.m_Cb((tempTimer.ToString() + "|" + tempData1));    
                                }
                                else 
                                {
                                    tempData.m_Cb(tempData1);
                                }
                            }
                            catch (Exception e)
                            {
                                // An exception thrown by m_Cb is logged and also handed to
                                // m_ErrorCb as its message, so one request can reach both
                                // callbacks.
                                Debug.LogException(e);
                                Debug.LogError("[WebRequestManager][HandleResponse] Execute callback for request : " + tempData.m_Api + ", exception : " + e.Message);
                                if (null != tempData.m_ErrorCb)
                                {
                                    tempData.m_ErrorCb(e.Message);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This request success
                    if (null != tempWww)
                    {
                        // With m_IgnoreVersion set, success depends on the HTTP result alone, and
                        // the raw response text is passed on unparsed.
                        this.contErrorCounter = 0;

                        try
                        {
                            Debug.Log("[WebRequestManager][HandleResponse] Try to execute callback for request : " + tempData.m_Api);
                            // Check do we need to process data from response time or not
                            if (true == tempData.m_withResponseTime) 
                            {
                                tempData.m_Cb((tempTimer.ToString() + "|" + tempWww.Text()));  
                            }
                            else
                            {
                                tempData.m_Cb(tempWww.Text());
                            }
                        }
                        catch (Exception e)
                        {
                            // Unlike the parsed path, an exception from the callback here is only
                            // logged, and m_ErrorCb is not called.
                            Debug.LogError("[WebRequestManager][HandleResponse] Execute callback for request : " + tempData.m_Api + ", exception : " + e.Message);
                        }
                    }
                }
            }

            // Runs whatever m_Cb and the parsing outcome are. It receives null when a failure
            // branch above has already disposed the request.
            if (null != tempData.m_DownloadFileCb)
            {
                tempData.m_DownloadFileCb(tempWww, tempData.m_DownloadFilePath);
            }

            // Disposes only if no branch above has already done so.
            if (null != tempWww)
            {
                tempWww.Dispose();
            }
            tempWww = null;
        }

        /// <summary>
        /// Handles a request that hit the timeout counted in frames. It is never retried: the
        /// shared retry counter is reset and m_ErrorCb gets the name of
        /// WebRequestError.RequestTimeout. For APIs not in the exempt list, contErrorCounter also
        /// rises, and from the third consecutive failure on a failure line is logged.
        /// </summary>
        private void ResetErrorCounterAndNotRetryForTimeout(WebRequestData tempData) 
        {
            // Check ignore error message.
            if (!this.IsErrorMsgExculsiveApi(tempData.m_Api))
            {
                // Errors within 5 seconds of lastResumeTime do not count towards the
                // consecutive-error total.
                if ((Time.realtimeSinceStartup - lastResumeTime) > 5.0f)
                {
                    // Add error counter for not exculsive api
                    this.contErrorCounter++;

                    // 3 matches maxContError. A successful response in HandleResponse or
                    // UploadFileCoroutine resets the counter to 0.
                    if (3 <= this.contErrorCounter)
                    {
                        Debug.LogError("[WebRequestManager][ResetErrorCounterAndNotRetryForTimeout] Request failed, API : " + tempData.m_Api);
                    }
                }
            }

            // Reset so that the next request starts with its own retry budget.
            this.httpErrorRetryCounter = 0;

            if (null != tempData.m_ErrorCb)
            {
                try
                {
                    Debug.Log("[WebRequestManager][ResetErrorCounterAndNotRetryForTimeout] Try to execute error callback for request : " + tempData.m_Api);
                    // The callback receives the enum member's name as text rather than an HTTP
                    // error string, so a timeout can be told apart from other failures.
                    tempData.m_ErrorCb(WebRequestError.RequestTimeout.ToString());
                }
                catch (Exception e)
                {
                    Debug.LogError("[WebRequestManager][ResetErrorCounterAndNotRetryForTimeout] Execute error callback for request : " + tempData.m_Api + ", exception : " + e.Message);
                }
            }

            Debug.LogError("[WebRequestManager][ResetErrorCounterAndNotRetryForTimeout] Http request timeout");
        }

        /// <summary>
        /// Decides whether to retry or give up after an HTTP or network error other than 401. While
        /// httpErrorRetryCounter is below httpErrorRetryMaxNum, a copy goes to the front of the
        /// queue and the caller waits httpErrorRetryDelayPeriod. Example with m_Retry 2, starting
        /// from 0: the first error raises the counter to 1 and the second to 2. At the third, 2
        /// &lt; 2 is false, so m_ErrorCb runs. That makes three attempts in all, and the counter
        /// returns to 0.
        /// </summary>
        private IEnumerator SetupRetryForHttpError(UnityWebRequest tempWww, WebRequestData tempData)
        {
            if (this.httpErrorRetryCounter < this.httpErrorRetryMaxNum)
            {
                // Http request return error, retry request directly.
                WebRequestData tempRetryData = new WebRequestData(tempData);

                // Index 0 puts the retry ahead of requests queued later, so a failing request is
                // repeated before the queue moves on.
                this.m_queueData.Insert(0, tempRetryData);

                this.httpErrorRetryCounter++;
                Debug.LogError("[WebRequestManager][SetupRetryForHttpError] Retry web API : " + tempData.m_Url + " " + tempRetryData.m_Api + "");

                // Invoke retry call back.
                if (tempData.m_RetryCb != null)
                {
                    Debug.LogError("[WebRequestManager][SetupRetryForHttpError] Invoke retry callback");
                    // m_RetryCb gets an empty string; it only signals that another attempt is
                    // queued.
                    tempData.m_RetryCb("");
                }

                // Wait several second for wait server return correct response.
                yield return new WaitForSecondsRealtime(this.httpErrorRetryDelayPeriod);
            }
            else
            {
                // Out of retries. The consecutive-error count follows the same exempt-API and
                // 5-second rules as the timeout path.
                if (!this.IsErrorMsgExculsiveApi(tempData.m_Api))
                {
                    if ((Time.realtimeSinceStartup - lastResumeTime) > 5.0f)
                    {
                        this.contErrorCounter++;
                        if (3 <= this.contErrorCounter)
                        {
                            Debug.LogError("[WebRequestManager][SetupRetryForHttpError] Request failed, API : " + tempData.m_Api);
                        }
                    }
                }

                // Server down, reset the error counter and popup error message.
                if (null != tempData.m_ErrorCb)
                {
                    try
                    {
                        Debug.Log("[WebRequestManager][SetupRetryForHttpError] Try to execute error callback for request : " + tempData.m_Api);
                        // Passes on the error text of the final attempt. lastErrorDetail already
                        // holds that attempt's response body.
                        tempData.m_ErrorCb(tempWww.error);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[WebRequestManager][SetupRetryForHttpError] Execute error callback for request : " + tempData.m_Api + ", exception : " + e.Message);
                    }
                }

                // Reset so that the next dequeued request starts with a full retry budget.
                this.httpErrorRetryCounter = 0;
            }
        }

        /// <summary>
        /// Writes appVer into ClientVersionData payloads; any other m_Data type is left untouched.
        /// </summary>
        private void SetupWebRequestDataVersion(WebRequestData tempData) 
        {
            if (tempData.m_Data is ClientVersionData)
            {
                ClientVersionData tempData1 = tempData.m_Data as ClientVersionData;
                if (null != tempData1)
                {
                    tempData1.version = this.appVer;
                }
            }
        }

        /// <summary>
        /// Reports whether the API path contains any entry of exculsiveErrorMsgApis, compared in
        /// lower case. For example, Health/CheckSpeed?id=7 lowercases to health/checkspeed?id=7 and
        /// matches, so its timeouts and used-up retries do not raise contErrorCounter. A null or
        /// empty API never matches.
        /// </summary>
        private bool IsErrorMsgExculsiveApi(string inApi)
        {
            bool tempResult = false;

            // Check ignore error message.
            for (int i = 0; i < this.exculsiveErrorMsgApis.Length; i++)
            {
                // Only the API side is lowercased before Contains, so entries must be stored in
                // lower case to match.
                if (null != this.exculsiveErrorMsgApis[i] &&
                    false == string.IsNullOrEmpty(inApi) &&
                    inApi.ToLower().Contains(this.exculsiveErrorMsgApis[i]))
                {
                    tempResult = true;
                    break;
                }
            }

            return tempResult;
        }

        /// <summary>
        /// Builds the header set for a request. The keys are distinct constants, so Dictionary.Add
        /// never meets a duplicate here.
        /// </summary>
        private Dictionary<string, string> CreateHeader(WebRequestData tempData)
        {
            Dictionary<string, string> tempResult = new Dictionary<string, string>();

            //Setup HTTP headers
            tempResult.Add(HEADER_ENC_TYPE_KEY, HEADER_ENC_TYPE_VALUE);

            // Check the auth token is empty or not
            if (false == string.IsNullOrEmpty(tempData.m_AuthToken))
            {
                // AuthKey is sent only for a non-empty token, so requests without one carry no
                // auth header at all.
                tempResult.Add(HEADER_AUTHKEY_KEY, tempData.m_AuthToken);
            }

            tempResult.Add(HEADER_USER_AGENT_KEY, "Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:87.0) Gecko/20100101 Firefox/87.0");

            // Only JSON requests declare a content type here. Form and byte uploads leave it to
            // the UnityWebRequest helpers that create them.
            if (true == tempData.m_UseJson)
            {
                tempResult.Add(HEADER_CONTENT_TYPE_KEY, HEADER_CONTENT_TYPE_VALUE);
            }

            return tempResult;
        }

        /// <summary>
        /// Builds a UnityWebRequest for GET, POST, PATCH or PUT at m_Url plus m_Api. It returns
        /// null when the method is unknown or the payload has the wrong type. JSON bodies come from
        /// GetJsonStr, encoded as UTF-8. A non-JSON POST needs a WWWForm, and a non-JSON PATCH or
        /// PUT needs a byte[].
        /// </summary>
        private UnityWebRequest CreateRequest(WebRequestData tempData, Dictionary<string, string> tempHeader)
        {
            UnityWebRequest tempWww = null;
            // The closure reads tempWww when it is called, not when it is created, so each case
            // must assign tempWww before calling SetupHeader.
            System.Action SetupHeader = delegate {
                // Setup header
                foreach (var item in tempHeader) 
                {
                    tempWww.SetRequestHeader(item.Key, item.Value);
                }
            };

            // Plain concatenation, so any separator must already be in m_Url or m_Api: base/ plus
            // users gives base/users.
            String tempURL = tempData.m_Url + tempData.m_Api;
            switch (tempData.m_Method)
            {
                case WEB_REQUEST_METHOD.Get:
                    tempWww = UnityWebRequest.Get(tempURL);
                    SetupHeader();
                    break;
                case WEB_REQUEST_METHOD.Post:
                    if (tempData.m_UseJson)
                    {
                        var jsonStr = tempData.GetJsonStr();
                        tempWww = new UnityWebRequest(tempURL, "POST");
                        
                        SetupHeader();

                        UTF8Encoding encoding = new UTF8Encoding();
                        var tempRequestBytes = encoding.GetBytes(jsonStr);
                        tempWww.uploadHandler = new UploadHandlerRaw(tempRequestBytes);
                        // A buffer handler is needed so that HandleResponse can read the response
                        // text.
                        tempWww.downloadHandler = new DownloadHandlerBuffer();
                        // Set after SetupHeader, so this is the last value applied for
                        // Content-Type on JSON requests.
                        tempWww.SetRequestHeader(HEADER_CONTENT_TYPE_KEY, "application/json");
                    }
                    else
                    {
                        // A non-JSON POST without a WWWForm leaves tempWww null, which the caller
                        // reports as Unsupported Request Type.
                        WWWForm tempForm = tempData.m_Data as WWWForm;
                        if (null != tempForm)
                        {
                            tempWww = UnityWebRequest.Post(tempURL, tempForm);
                            SetupHeader();
                        }
                        else
                        {
                            Debug.LogError("[WebRequestManager][CreateRequest] the web form is null or empty");
                        }
                    }
                    break;
                case WEB_REQUEST_METHOD.Patch:
                    if (tempData.m_UseJson)
                    {
                        var jsonStr = tempData.GetJsonStr();
                        tempWww = new UnityWebRequest(tempURL, "PATCH");
                        
                        SetupHeader();

                        UTF8Encoding encoding = new UTF8Encoding();
                        var tempRequestBytes = encoding.GetBytes(jsonStr);
                        tempWww.uploadHandler = new UploadHandlerRaw(tempRequestBytes);
                        tempWww.downloadHandler = new DownloadHandlerBuffer();
                        tempWww.SetRequestHeader(HEADER_CONTENT_TYPE_KEY, "application/json");
                    }
                    else
                    {
                        byte[] _data = tempData.m_Data as byte[];
                        if (null != _data)
                        {
                            tempWww = UnityWebRequest.Put(tempURL, _data);
                            SetupHeader();
                        }
                        else
                        {
                            Debug.LogError("[WebRequestManager][CreateRequest] the web form is null or empty");
                        }
                    }
                    break;
                case WEB_REQUEST_METHOD.Put:
                    // The PUT case never serializes JSON, even when m_UseJson is set; m_Data must
                    // already be a byte[].
                    byte[] tempData1 = tempData.m_Data as byte[];
                    if (null != tempData1)
                    {
                        tempWww = UnityWebRequest.Put(tempURL, tempData1);
                        SetupHeader();
                    }
                    else
                    {
                        Debug.LogError("[WebRequestManager][CreateRequest] the web form is null or empty");
                    }
                    break;
                default:
                    // Returning null here ends the loop through the caller's null check.
                    Debug.LogError("[WebRequestManager][CreateRequest] Unknown http method: " + tempData.m_Method);
                    return null;
            }

            return tempWww;
        }
        #endregion
        #region Porting from old iOS WebRequestManager

        /// <summary>
        /// Number of retries already made for the current request chain.
        /// ExecutingWebRequestCoroutine, HandleResponse and the retry and timeout helpers all share
        /// it.
        /// </summary>
        private int httpErrorRetryCounter = 0;
        /// <summary>
        /// Overwritten from each dequeued request's m_Retry, with 10 used in place of negative
        /// values.
        /// </summary>
        private int httpErrorRetryMaxNum = 10;
        /// <summary>
        /// Seconds of real time waited before a queued retry is taken.
        /// </summary>
        private float httpErrorRetryDelayPeriod = 0.5f;
        private const float timeout = 30.0f;
        /// <summary>
        /// Consecutive failures of APIs not in the exempt list. Successes reset it, and values of 3
        /// or more produce the failure log.
        /// </summary>
        private int contErrorCounter = 0;
        private const int maxContError = 3;
        // Contain the name of API. This exculsiveErrorMsgApis are used to check the error message api
        // need to be exculsive or not. If it is inside exculsiveErrorMsgApis, ignore it, otherwise
        // pop general error message.
        private string[] exculsiveErrorMsgApis = { "health/checkspeed", "contentroom/syncdraw3ddata" };
        /// <summary>
        /// Response body of the last HTTP error in the queued path, read through
        /// GetLastErrorDetail.
        /// </summary>
        private string lastErrorDetail;

        #endregion

        #region Downloar File Method

        /// <summary>
        /// Member variable : Used to downloa file.
        /// Contain the downloading list.
        /// </summary>
        private List<WebRequestData> downloadFileQueueData = new List<WebRequestData>();

        /// <summary>
        /// Member variable : Used to downloa file.
        /// </summary>
        private Coroutine downloadFileCoroutine = null;
        /// <summary>
        /// Outcome codes passed to the DownloadFileImmediately callback. GeneralError or Timeout is
        /// sent when failures reach the consecutive-error threshold.
        /// </summary>
        public enum RequestResult
        {
            Success,
            GeneralError,
            Timeout
        }
        /// <summary>
        /// Share Method : Used to downloa file.
        /// Download the file.
        /// </summary>
        /// <param name="p_data">The request.</param>
        public void DownloadFile(WebRequestData inData)
        {
            // Enqueue download request to request queue
            this.downloadFileQueueData.Add(inData);
            // Download requests have their own queue and flag, so they run alongside the main
            // request queue and never wait for it. A fresh coroutine starts only when no download
            // loop is running; otherwise the running loop picks this item up.
            Debug.Log("[WebRequestManager][DownloadFile] Enqueue request : " + inData.ToString() + ", current queue size : " + downloadFileQueueData.Count);

            // Check manager is still downloading file or not.
            if (false == isDownloadExecuting)
            {
                // Try to stop precessing download coroutine
                if (null != downloadFileCoroutine)
                {
                    // A handle left from a finished loop is stopped before a new one starts,
                    // keeping one loop per queue.
                    StopCoroutine(downloadFileCoroutine);
                    downloadFileCoroutine = null;
                }

                // The condition for download file is successful
                // 1. Web request command running at foreground is success
                // 2. HTTP response code is 200
                // 3. The JSON data is no error exist
                downloadFileCoroutine = StartCoroutine(DownloadFileCoroutine());
            }
        }

        /// <summary>
        /// Coroutine Method : Used to downloa file.
        /// Executing the Web Request coroutine.
        /// </summary>
        private IEnumerator DownloadFileCoroutine()
        {
            // Mark download file operation is running.
            isDownloadExecuting = true;

            // Processes downloads one at a time in arrival order, with no retries. A request fails
            // on a network or HTTP error, on any status other than 200, or when the JSON body has
            // an error field. Failures go to m_ErrorCb. Successes go to
            // m_WebRequestDownloadComplete with the buffered bytes and to m_DownloadFileCb with a
            // null request.
            while (null != downloadFileQueueData &&
                0 < downloadFileQueueData.Count)
            {
                // Get first element of download list.
                WebRequestData tempData = downloadFileQueueData[0];

                // Pop first element from downloading list.
                downloadFileQueueData.RemoveAt(0);

                // Mark network error is occur
                bool tempRequestErrorOccurred = false;

                // Contain http response data
                string tempData1 = string.Empty;
                // Stays null unless a JSON POST body is built, and is used only in that case.
                byte[] tempRequestBytes = null;
                // Create UnityWebRequest
                UnityWebRequest tempRequest;

                // Only POST is honoured; any other method, including PUT or PATCH, is sent as GET.
                if (tempData.m_Method == WEB_REQUEST_METHOD.Post)
                {
                    // Because UnityWebRequest.Post() recive WWWForm as upload data,
                    // and our request does not use WWWForm as upload data. 
                    // Therefore, we have to dirctlly create address from method and API.
                    tempRequest = new UnityWebRequest(tempData.m_Url + tempData.m_Api, "POST");
                }
                else // Use get as the information request using GET method.
                {
                    tempRequest = new UnityWebRequest(tempData.m_Url + tempData.m_Api, "GET");
                }

                // Pass the header
                SetHeaders(CreateHeader(tempData), tempRequest);

                // Check whether the request need to include JSON data.
                // Because DownLoadFile only supports POST method with JSON data
                // therefore we do not need to make request data depend on method type.
                if (tempData.m_UseJson &&
                    tempData.m_Method == WEB_REQUEST_METHOD.Post)
                {
                    // Pass json string to data string.
                    tempData1 = tempData.GetJsonStr();
                    // Conver json string data to utf 8 format.
                    tempRequestBytes = System.Text.Encoding.UTF8.GetBytes(tempData1);   // to bytes
                }

                // Passing atatched data to web request
                if (false == string.IsNullOrEmpty(tempData1))
                {
                    // Passing request body to request.
                    tempRequest.uploadHandler = new UploadHandlerRaw(tempRequestBytes);
                }

                // Setup downloadHandler
                tempRequest.downloadHandler = new DownloadHandlerBuffer();

                // Check the time out parameter
                if (0 > tempData.m_TimeOut)
                {
                    // A negative timeout is clamped to 0, which UnityWebRequest treats as no
                    // timeout. Unlike the main queue, there is no 30-second default here.
                    tempData.m_TimeOut = 0;
                }

                // Setup time out paramater of web request.
                tempRequest.timeout = tempData.m_TimeOut;

                // Start sending web request.
                Debug.Log("[WebRequestManager][DownloadFileCoroutine] Try to download file, url : " + (tempData.m_Url + ", api : " + tempData.m_Api + ", timeOut: " + tempData.m_TimeOut));

                // send the request and wait for the download to finish.
                UnityWebRequestAsyncOperation tempAsyncOp = tempRequest.SendWebRequest();

                // Wait web request fone to finish.
                while (false == tempAsyncOp.isDone)
                {
                    // Progress is reported once per frame from downloadProgress, a value between 0
                    // and 1.
                    if (null != tempData.m_ProgressCb)
                    {
                        // 	One number between 0f..1f, where 0 represents “0% complete” and 1 represents “100% complete”
                        tempData.m_ProgressCb(tempRequest.downloadProgress);
                    }

                    yield return null;
                }

                // A final 1.0 is always sent after completion, whether or not the request
                // succeeded.
                if (null != tempData.m_ProgressCb)
                {
                    // Use callback to omit the buffer.
                    tempData.m_ProgressCb(1.0f);
                }

                // Any status other than 200 counts as a failure here, even another 2xx code such
                // as 204.
                if (tempRequest.isNetworkError ||
                    tempRequest.isHttpError)
                {
                    // Mark the network return error occur.
                    tempRequestErrorOccurred = true;

                    // A 401 only adds a log line; it is reported through m_ErrorCb like any other
                    // failure.
                    if (tempRequest.error.Contains("401"))
                    {
                        Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Request failed, error return : " + tempRequest.error + ", API : " + tempData.m_Api);
                    }
                }
                else if (200 != tempRequest.responseCode)
                {
                    Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Http Rsponse code : " + tempRequest.responseCode);
                    tempRequestErrorOccurred = true;
                }

                // check network error dir to server proble, not to socket response.
                if (false == tempRequestErrorOccurred)
                {
                    // Assume send http request without error and get a reponse.
                    // Check server return error or not.

                    string tempError = "";
                    // The response text is parsed with the JsonObject library's JSONObject, and a
                    // field named error in the result marks a failure on the server side.
                    VRAvatar.JsonObject.JSONObject tempResJsonObject = new VRAvatar.JsonObject.JSONObject(tempRequest.downloadHandler.text, -2, false, false);
                    if (null != tempResJsonObject &&
                        tempResJsonObject.HasField("error"))
                    {
                        // Pass the error message to sub thread.
                        tempError = tempResJsonObject.GetField("error").ToString();
                    }

                    if (true == string.IsNullOrEmpty(tempError))
                    {
                        // Downloading file success without error, execute callback function.
                        try
                        {
                            Debug.Log("[WebRequestManager][DownloadFileCoroutine] Try to execute success callback for request : " + tempData.m_Api);

                            // Check the WebRequest callback
                            if (null != tempData.m_WebRequestDownloadComplete)
                            {
                                // Receives the raw downloaded bytes plus the target path; the
                                // callback writes them out itself.
                                tempData.m_WebRequestDownloadComplete(tempRequest.downloadHandler.data, tempData.m_DownloadFilePath);
                            }

                            // Check the download file callback
                            if (null != tempData.m_DownloadFileCb)
                            {
                                // Signals completion with a null request, since the request object
                                // is disposed at the end of this loop step.
                                tempData.m_DownloadFileCb(null, tempData.m_DownloadFilePath);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Execute success callback for request : " + tempData.m_Api + ", exception : " + e.Message);
                        }
                    }
                    else
                    {
                        // Server return error message.

                        // Download file failed, return error
                        if (null != tempData.m_ErrorCb)
                        {
                            try
                            {
                                Debug.Log("[WebRequestManager][DownloadFileCoroutine] Try to execute error callback for request : " + tempData.m_Api);
                                tempData.m_ErrorCb(tempError);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Execute error callback for request : " + tempData.m_Api + ", exception : " + e.Message);
                            }
                        }
                    }
                }
                else
                {
                    if (null != tempData.m_ErrorCb)
                    {
                        try
                        {
                            Debug.Log("[WebRequestManager][DownloadFileCoroutine] Try to execute error callback for request : " + tempData.m_Api);
                            tempData.m_ErrorCb(tempRequest.error);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("[WebRequestManager][DownloadFileCoroutine] Execute error callback for request : " + tempData.m_Api + ", exception : " + e.Message);
                        }
                    }
                }

                // Release memory of web request object.
                tempRequest.Dispose();
            }

            // Mark download file operation is over.
            isDownloadExecuting = false;
        }

        #endregion
        #region Download file immediately and save to file.

        /// <summary>
        /// Download the file.
        /// </summary>
        /// <param name="inData">The http request data.</param>
        /// <param name="saveToFile">
        /// Save the data directly to file for memory saving.
        /// The target directory needs to be confirmed before calling this api.
        /// </param>
        public Coroutine DownloadFileImmediately(WebRequestData inData, bool saveToFile, System.Action<RequestResult, string> callback = null)
        {
            // Starts the download at once on its own coroutine, bypassing both queues. It returns
            // the Coroutine so that a caller can yield on it.
            Debug.Log("[WebRequestManager][DownloadFileImmediately] Request : " + inData.ToString() + ", saveToFile : " + saveToFile);
            return StartCoroutine(DownloadFileImmediatelyCoroutine(inData, saveToFile, callback));
        }

        private IEnumerator DownloadFileImmediatelyCoroutine(WebRequestData inData, bool saveToFile, System.Action<RequestResult, string> callback)
        {
            // The attempt loop repeats while a retry is needed and tempRetryCounter is below
            // m_Retry. An error text containing timeout stops it at once by setting the counter to
            // the limit.
            bool tempNeedDownloadRetry = false;
            int tempRetryCounter = 0;
            // m_Retry is used as given here. With 0 or a negative value, the first failure goes
            // straight to the error path.
            int tempMaxRetryNum = inData.m_Retry;
            // Half second is the period between two HTTP retry.
            float tempRetryPeriod = 0.5f;

            // Each attempt builds a fresh UnityWebRequest with the same headers and body, since a
            // UnityWebRequest can be sent only once.
            do
            {
                // Mark network error is occur
                bool tempRequestErrorOccurred = false;
                // Contain http response data
                string tempData = string.Empty;
                // Create UnityWebRequest
                UnityWebRequest tempRequest;

                // The same choice between POST and GET as in DownloadFileCoroutine.
                if (inData.m_Method == WEB_REQUEST_METHOD.Post)
                {
                    // Because UnityWebRequest.Post() recive WWWForm as upload data,
                    // and our request does not use WWWForm as upload data. 
                    // Therefore, we have to dirctlly create address from method and API.
                    tempRequest = new UnityWebRequest(inData.m_Url + inData.m_Api, "POST");
                }
                else // Use get as the information request using GET method.
                {
                    tempRequest = new UnityWebRequest(inData.m_Url + inData.m_Api, "GET");
                }

                // Pass the header
                SetHeaders(CreateHeader(inData), tempRequest);

                // Check whether the request need to include JSON data.
                if (inData.m_UseJson &&
                    inData.m_Method == WEB_REQUEST_METHOD.Post)
                {
                    // Pass json string to data string.
                    tempData = inData.GetJsonStr();
                    tempRequest.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(tempData));
                }

                // Setup downloadHandler
                if (true == saveToFile &&
                    false == string.IsNullOrEmpty(inData.m_DownloadFilePath))
                {
                    // With saveToFile and a path, DownloadHandlerFile writes the body straight to
                    // m_DownloadFilePath instead of keeping it in memory. The caller must have
                    // confirmed the target directory beforehand.
                    tempRequest.downloadHandler = new DownloadHandlerFile(inData.m_DownloadFilePath);
                }
                else
                {
                    // Without a path, saveToFile still gets a buffer handler. The completion
                    // callback below then receives null bytes, because it tests saveToFile alone.
                    tempRequest.downloadHandler = new DownloadHandlerBuffer();
                }

                // Check the time out parameter
                if (0 > inData.m_TimeOut)
                {
                    // Clamped to 0 as in DownloadFileCoroutine, meaning no timeout.
                    inData.m_TimeOut = 0;
                }

                // Setup time out paramater of web request.
                tempRequest.timeout = inData.m_TimeOut;

                // Start sending web request.
                Debug.Log("[WebRequestManager][DownloadFileImmediatelyCoroutine] Try to download file, url : " + (inData.m_Url + ", api : " + inData.m_Api + ", retryMaxNum: " + inData.m_Retry + ", timeOut: " + inData.m_TimeOut));

                // send the request and wait for the download to finish.
                UnityWebRequestAsyncOperation tempAsyncOp = tempRequest.SendWebRequest();

                // Wait web request fone to finish.
                while (false == tempAsyncOp.isDone)
                {
                    if (null != inData.m_ProgressCb)
                    {
                        // 	One number between 0f..1f, where 0 represents “0% complete” and 1 represents “100% complete”
                        inData.m_ProgressCb(tempRequest.downloadProgress);
                    }

                    yield return null;
                }

                if (null != inData.m_ProgressCb)
                {
                    // Use callback to omit the buffer.
                    inData.m_ProgressCb(1.0f);
                }
                
                // Failure rules match DownloadFileCoroutine: a network or HTTP error, or any
                // status other than 200.
                if (tempRequest.isNetworkError ||
                    tempRequest.isHttpError)
                {
                    // Mark the network return error occur.
                    tempRequestErrorOccurred = true;

                    if (tempRequest.error.Contains("401"))
                    {
                        Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Request failed, error return : " + tempRequest.error + ", API : " + inData.m_Api);
                    }
                }
                else if (200 != tempRequest.responseCode)
                {
                    Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Http Rsponse code : " + tempRequest.responseCode);
                    tempRequestErrorOccurred = true;
                }
                Debug.Log("[WebRequestManager][DownloadFileImmediatelyCoroutine] tempRequestErrorOccurred : " + tempRequestErrorOccurred);

                // check network error dir to server proble, not to socket response.
                if (false == tempRequestErrorOccurred)
                {
                    // Assume send http request without error and get a reponse.
                    // Check server return error or not.
                    string tempError = "";

                    if (string.IsNullOrEmpty(tempError))
                    {
                        Debug.Log("[WebRequestManager]DownloadFileImmediatelyCoroutine] No error message");
                        // Downloading file success without error, execute callback function.
                        tempNeedDownloadRetry = false;

                        // m_ResponseHeaderCb gets the response header dictionary before the
                        // completion callbacks run.
                        if (null != inData.m_ResponseHeaderCb)
                        {
                            inData.m_ResponseHeaderCb(tempRequest.GetResponseHeaders());
                        }

                        // Check the WebRequest callback
                        if (null != inData.m_WebRequestDownloadComplete)
                        {
                            // When saving to a file, the bytes are already on disk, so null is
                            // passed along with the path.
                            inData.m_WebRequestDownloadComplete(saveToFile ? null : tempRequest.downloadHandler.data, inData.m_DownloadFilePath);
                        }

                        // Check the download file callback
                        if (null != inData.m_DownloadFileCb)
                        {
                            inData.m_DownloadFileCb(null, inData.m_DownloadFilePath);
                        }
                    }
                    else
                    {
                        // Server return error message.
                        Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Download request has error message : " + tempError + ", counter : " + tempRetryCounter);
                        tempNeedDownloadRetry = true;

                        if (tempRetryCounter >= tempMaxRetryNum)
                        {
                            if (false == this.IsErrorMsgExculsiveApi(inData.m_Api))
                            {
                                // Check time for not reset error callback.
                                if ((Time.realtimeSinceStartup - lastResumeTime) > 5.0f)
                                {
                                    this.contErrorCounter++;
                                    if (3 <= this.contErrorCounter)
                                    {
                                        Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Request failed, API : " + inData.m_Api);
                                        // Use callback to let main thread know the request is failed.
                                        callback?.Invoke(RequestResult.GeneralError, "");
                                    }
                                }
                            }

                            // Invoke error call back
                            if (inData.m_ErrorCb != null)
                            {
                                Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Invoke error callback");
                                inData.m_ErrorCb(tempError);
                            }
                        }
                        else
                        {
                            // Still have available retry request
                            tempRetryCounter++;

                            // Invoke retry call back.
                            if (inData.m_RetryCb != null)
                            {
                                Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Invoke retry callback");
                                inData.m_RetryCb("");
                            }

                            // Wait several second for wait server return correct response.
                            yield return new WaitForSecondsRealtime((float)tempRetryPeriod);
                        }
                    }
                }
                else
                {
                    Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] HTTP error, response code : " + tempRequest.responseCode + ", error : " + tempRequest.error + ", counter : " + tempRetryCounter);

                    // An error text containing timeout ends retrying. The counter is set to the
                    // limit, so the check below goes straight to the error callbacks.
                    if (tempRequest.error.ToLower().Contains("timeout"))
                    {
                        tempNeedDownloadRetry = false;
                        tempRetryCounter = tempMaxRetryNum;
                    }
                    else
                    {
                        tempNeedDownloadRetry = true;
                    }

                    // The give-up path. With m_Retry 0, a first connection failure lands here. The
                    // consecutive-error counter may rise, callback gets Timeout once that counter
                    // reaches 3, and m_ErrorCb gets the error text.
                    if (tempRetryCounter >= tempMaxRetryNum)
                    {
                        // Besides the exempt list, an empty API is also kept out of the
                        // consecutive-error count here.
                        if (!string.IsNullOrEmpty(inData.m_Api) &&
                            false == this.IsErrorMsgExculsiveApi(inData.m_Api))
                        {
                            // Check time for not reset error callback.
                            if ((Time.realtimeSinceStartup - lastResumeTime) > 5.0f)
                            {
                                this.contErrorCounter++;
                                if (3 <= this.contErrorCounter)
                                {
                                    Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Request failed, API : " + inData.m_Api);
                                    // Use callback to let main thread know the request is failed.
                                    callback?.Invoke(RequestResult.Timeout, "");
                                }
                            }
                        }
                        // Invoke error call back
                        if (inData.m_ErrorCb != null)
                        {
                            Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Invoke error callback");
                            inData.m_ErrorCb(tempRequest.error);
                        }
                    }
                    else
                    {
                        // Still have available retry request
                        tempRetryCounter++;

                        // Invoke retry call back.
                        if (inData.m_RetryCb != null)
                        {
                            // m_RetryCb gets an empty string before the 0.5-second real-time wait
                            // that comes before the next attempt.
                            Debug.LogError("[WebRequestManager][DownloadFileImmediatelyCoroutine] Invoke retry callback");
                            inData.m_RetryCb("");
                        }

                        // Wait several second for wait server return correct response.
                        yield return new WaitForSecondsRealtime((float)tempRetryPeriod);
                    }
                }

                // Release memory of web request object.
                tempRequest.Dispose();
            // Uptil retry count max is reached or no need to retry is true
            } while(tempNeedDownloadRetry && tempRetryCounter < tempMaxRetryNum);
            
        }
        #endregion
        #region Public method
        /// <summary>
        /// Public method : Get the Last Error Detail.
        /// </summary>
        public string GetLastErrorDetail()
        {
            // Holds the error body from the queued path. It is empty once a newer queued request
            // has started, and null before any queued request has run.
            return this.lastErrorDetail;
        }

        public void UploadFile(WebRequestData inData)
        {
            // Starts an upload at once on its own coroutine, outside both queues, with no retry
            // and no timeout set.
            StartCoroutine(UploadFileCoroutine(inData));
        }

		/// <summary>
		/// Sends m_Data to m_Url alone; m_Api appears only in log lines. POST expects a WWWForm and
		/// PUT a byte[]. Any other method is logged and ends without calling any callback.
		/// </summary>
		private IEnumerator UploadFileCoroutine(WebRequestData inData)
		{
            UnityWebRequest tempRequest = null;

            switch (inData.m_Method)
            {
                case WEB_REQUEST_METHOD.Post:
		            WWWForm form = inData.m_Data as WWWForm;
                    tempRequest = UnityWebRequest.Post(inData.m_Url, form);
                    break;
                case WEB_REQUEST_METHOD.Put:
		            byte[] formByte = inData.m_Data as byte[];
                    tempRequest = UnityWebRequest.Put(inData.m_Url, formByte);
                    break;
                default:
                    Debug.LogError(string.Format("[UploadFileCoroutine] Upload method not support: {0}", inData.m_Method));
                    yield break;
            }

            // Yielding the async operation suspends the coroutine until the upload completes.
            yield return tempRequest.SendWebRequest();

            var errStr = "";
            bool errorOccur = false;
			// Network and HTTP errors pass their error text on. A body whose error field is
			// neither empty nor the text null is also a failure. A successful response with an
			// empty body counts as success.
			if (tempRequest.isNetworkError || tempRequest.isHttpError) {
				Debug.LogError("[UploadFileCoroutine] Err: " + tempRequest.error);
                errorOccur = true;
                errStr = tempRequest.error;
                if (tempRequest.error.Contains("401"))
                {
                    Debug.LogError("[WebRequestManager][UploadFileCoroutine] Request failed, error return : " + tempRequest.error + ", API : " + inData.m_Api);
                }
            }
            else if (null != tempRequest.downloadHandler && false == string.IsNullOrEmpty(tempRequest.downloadHandler.text))
            {
                Debug.Log("[UploadFileCoroutine] Upload complete! Return : " + tempRequest.downloadHandler.text);
                VRAvatar.JsonObject.JSONObject tempResJsonObject = new VRAvatar.JsonObject.JSONObject(tempRequest.downloadHandler.text, -2, false, false);
                if (null != tempResJsonObject &&
                    tempResJsonObject.HasField("error"))
                {
                    errStr = tempResJsonObject.GetField("error").ToString();
                    if (false == string.IsNullOrEmpty(errStr)
                        && errStr != "null") 
                    {
                        errorOccur = true;
                    }
                }
            }

            if (errorOccur)
            {
                // Upload file failed, return error
                if (null != inData.m_ErrorCb)
                {
                    try
                    {
                        Debug.Log("[WebRequestManager][UploadFileCoroutine] Try to execute error callback for request : " + inData.m_Api);
                        inData.m_ErrorCb(errStr);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[WebRequestManager][UploadFileCoroutine] Execute error callback for request : " + inData.m_Api + ", exception : " + e.Message);
                    }
                }
            }
            else
            {
                // This request success
                this.contErrorCounter = 0;

                if (null != inData.m_Cb)
                {
                    try
                    {
                        Debug.Log("[WebRequestManager][UploadFileCoroutine] Try to execute callback for request : " + inData.m_Api);
                        // m_Cb always gets a string: the response body, or an empty string when
                        // there is none.
                        if (null != tempRequest.downloadHandler && false == string.IsNullOrEmpty(tempRequest.downloadHandler.text)) 
                        {
                            inData.m_Cb(tempRequest.downloadHandler.text);    
                        }
                        else {
                            inData.m_Cb("");
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[WebRequestManager][UploadFileCoroutine] Try to execute callback for request : " + inData.m_Api + ", exception : " + e.Message);
                    }
                }
            }
        }
        #endregion
    }
}
