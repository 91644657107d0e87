using System;
using VRMeeting;

namespace VRAvatar.Networking
{
	/// <summary>
	/// API 리퀘스트 시 사용하는 데이터 
	/// </summary>
	public struct WebRequestData
	{
		/// <summary>
		/// This is a value type, so passing or queueing it copies the fields. Changes the manager
		/// makes to its copy, such as m_Url or m_TimeOut, never reach the caller's instance. m_Data
		/// and the delegates still refer to shared objects.
		/// </summary>
		public string m_Url;														// request url
		public string m_Api;														// request api name
		public WEB_REQUEST_METHOD m_Method;											// request method (post / get etc...)
		/// <summary>
		/// The manager reads this as a JsonUtility source when m_UseJson is set, as a WWWForm for
		/// form posts, and as a byte[] for Put or Patch. When it is a ClientVersionData, its
		/// version field is overwritten before sending.
		/// </summary>
		public System.Object m_Data;												// data object that will be send in request (if given)
		public string m_DownloadFilePath;											// request file url
		public StringDelegate m_Cb;													// response cb delegate (old api)
		public StringDelegate m_ErrorCb;											// error cb delegate (old api)
		public DownloadTextureDelegate m_DownloadFileCb;							// response cb delegate (for downloading file)

		public WebRequestDownloadCompleteDelegate m_WebRequestDownloadComplete;     // it will be called when response complete (can be handle all responses)
		public bool m_UseJson;														// should convert data object to json string
		public bool m_IgnoreVersion;												// should add version number to url
		public bool m_withResponseTime;												// add responsed time at get responses
		/// <summary>
		/// Seconds. The queued path replaces 0 or less with 30. The download paths turn a negative
		/// value into 0, which UnityWebRequest treats as no timeout.
		/// </summary>
		public int m_TimeOut;														// timeout sec for connection
		public string m_AuthToken;													// auth token will be create from application
		/// <summary>
		/// Retries after the first attempt. On the queued path a negative value becomes 10, and 0
		/// means a single attempt.
		/// </summary>
		public int m_Retry;															// retry count for response if request reaches error
		public StringDelegate m_RetryCb;											// retry cb once it tries 1 time or more
        public Action<float> m_ProgressCb;											// download progress cb
        public Action<object> m_ResponseHeaderCb;									// response Header cb

        /// <summary>
        /// Constructor for web request
        /// </summary>
        /// <param name="inUrl">full URL</param>
        /// <param name="inApi">API name</param>
        /// <param name="inMethod">[in] request method</param>
        /// <param name="inData">[in] Data Object</param>
        /// <param name="inDownloadFilePath">file path</param>
        /// <param name="inCb">old success cb delegate</param>
        /// <param name="inErrorCb">old error cb deleagte</param>
        /// <param name="inDownloadFileCb">new file download cb delegate</param>
        /// <param name="inWebRequestDownloadComplete">success cb</param>
        /// <param name="inUseJson">covert Data object to json string</param>
        /// <param name="inIgnoreVersion">ignore api server version</param>
        /// <param name="inWithResponseTime">appand response time</param>
        /// <param name="inTimeOut">time out</param>
        /// <param name="inAuToken">Auth token</param>
        /// <param name="inRetry">retry count</param>
        /// <param name="inRetryCb">delegate on retry</param>
        /// <param name="inProgressCb">download progress cb</param>
        public WebRequestData(
			string inUrl = "",
			string inApi = "",
			WEB_REQUEST_METHOD inMethod = WEB_REQUEST_METHOD.Get,
			object inData = null,
			string inDownloadFilePath = "",
			StringDelegate inCb = null,
			StringDelegate inErrorCb = null,
			DownloadTextureDelegate inDownloadFileCb = null,
			WebRequestDownloadCompleteDelegate inWebRequestDownloadComplete = null,
			bool inUseJson = false,
			bool inIgnoreVersion = true,
			bool inWithResponseTime = false,
			int inTimeOut = 20,
			string inAuToken = "",
			int inRetry = 10,
			StringDelegate inRetryCb = null,
            Action<float> inProgressCb = null,
            Action<object> inResponseHeaderCb = null)
		{
			// new WebRequestData() with no arguments does not run this constructor. C# zero-fills
			// the struct, leaving m_Retry and m_TimeOut at 0 and m_IgnoreVersion false, instead of
			// 10, 20 and true.
			m_Url = inUrl;
			m_Api = inApi;
			m_Method = inMethod;
			m_Data = inData;
			m_DownloadFilePath = inDownloadFilePath;
			m_Cb = inCb;
			m_ErrorCb = inErrorCb;
			m_DownloadFileCb = inDownloadFileCb;
            m_WebRequestDownloadComplete = inWebRequestDownloadComplete;
			m_UseJson = inUseJson;
			m_IgnoreVersion = inIgnoreVersion;
			m_withResponseTime = inWithResponseTime;
			m_TimeOut = inTimeOut;
			m_AuthToken = inAuToken;
			m_Retry = inRetry;
			m_RetryCb = inRetryCb;
            m_ProgressCb = inProgressCb;
            m_ResponseHeaderCb = inResponseHeaderCb;
		}

		/// <summary>
		/// Used for queued retries. A field added to the struct must also be copied here, or the
		/// retried request loses it. m_Data and the delegates are shared, not cloned.
		/// </summary>
		public WebRequestData(WebRequestData inData)
		{
			m_Url = inData.m_Url;
			m_Api = inData.m_Api;
			m_Method = inData.m_Method;
			m_Data = inData.m_Data;
			m_DownloadFilePath = inData.m_DownloadFilePath;
			m_Cb = inData.m_Cb;
			m_ErrorCb = inData.m_ErrorCb;
			m_DownloadFileCb = inData.m_DownloadFileCb;
            m_WebRequestDownloadComplete = inData.m_WebRequestDownloadComplete;
            m_UseJson = inData.m_UseJson;
			m_IgnoreVersion = inData.m_IgnoreVersion;
			m_withResponseTime = inData.m_withResponseTime;
			m_TimeOut = inData.m_TimeOut;
			m_AuthToken = inData.m_AuthToken;
			m_Retry = inData.m_Retry;
			m_RetryCb = inData.m_RetryCb;
            m_ProgressCb = inData.m_ProgressCb;
            m_ResponseHeaderCb = inData.m_ResponseHeaderCb;
		}

		/// <summary>
		/// The body comes from JsonUtility, so only fields JsonUtility serializes (public or
		/// [SerializeField]) appear in it.
		/// </summary>
		public string GetJsonStr()
		{
			string result = UnityEngine.JsonUtility.ToJson(m_Data).Trim();
			return result;
		}

		public override string ToString()
		{
			// Log lines use this, so only the url and api are written, never the token or the
			// body.
			return "URL : " + m_Url + ", API : " + m_Api;
		}
	}
}
