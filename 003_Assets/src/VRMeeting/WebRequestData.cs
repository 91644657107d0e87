/*
 * Bundles everything one web request needs into a value type: URL and API path, method, payload,
 * download path, callbacks for success, error, retry, progress and downloads, flags, timeout, auth
 * token and retry count. A copy constructor duplicates it field by field. Helpers serialize the
 * payload to JSON and format a short log string.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace VRMeeting
{
    public struct WebRequestData
    {
        public string m_Url;
        public string m_Api;
        public WEB_REQUEST_METHOD m_Method;
        /// <summary>
        /// GetJsonStr passes this object to JsonUtility.ToJson.
        /// </summary>
        public object m_Data;
        public string m_DownloadFilePath;
        public CallbackDefs.StringDelegate m_Cb;
        public CallbackDefs.StringDelegate m_ErrorCb;
		public CallbackDefs.DownloadTextureDelegate m_DownloadFileCb;
        public WebRequestDownloadComplete    m_WebRequestDownloadComplete;
        public WebRequestDownloadTextureComplete    m_WebRequestDownloadTextureComplete;
        public bool m_UseJson;
        public bool m_IgnoreVersion;
        public bool m_withResponseTime;
        public int m_TimeOut;
        public string m_AuthToken;
        public int m_Retry;
        public CallbackDefs.StringDelegate m_RetryCb;
        public System.Action<float> m_ProgressCb;

        /// <summary>
        /// Unspecified arguments default to GET, m_IgnoreVersion true, a timeout of 20 and 10
        /// retries. Because this is a struct, new WebRequestData() with no arguments uses the
        /// implicit default constructor instead of this one. That leaves m_TimeOut and m_Retry at
        /// 0, m_IgnoreVersion false and the strings null, so pass at least one argument to get
        /// these defaults.
        /// </summary>
        public WebRequestData(string inUrl = "",
            string inApi = "",
            WEB_REQUEST_METHOD inMethod = WEB_REQUEST_METHOD.Get,
            object inData = null,
            string inDownloadFilePath = "",
            CallbackDefs.StringDelegate inCb = null,
            CallbackDefs.StringDelegate inErrorCb = null,
			CallbackDefs.DownloadTextureDelegate inDownloadFileCb = null,
			WebRequestDownloadComplete inWebRequestDownloadComplete = null,
            WebRequestDownloadTextureComplete inWebRequestDownloadTextureComplete = null,
			bool inUseJson = false,
            bool inIgnoreVersion = true,
            bool inWithResponseTime = false,
            int inTimeOut = 20,
            string inAuToken = "",
            int inRetry = 10,
            CallbackDefs.StringDelegate inRetryCb = null,
            System.Action<float> inProgressCb = null)
        {
            m_Url = inUrl;
            m_Api = inApi;
            m_Method = inMethod;
            m_Data = inData;
            m_DownloadFilePath = inDownloadFilePath;
            m_Cb = inCb;
            m_ErrorCb = inErrorCb;
            m_DownloadFileCb = inDownloadFileCb;
            m_WebRequestDownloadComplete = inWebRequestDownloadComplete;
			m_WebRequestDownloadTextureComplete = inWebRequestDownloadTextureComplete;
			m_UseJson = inUseJson;
            m_IgnoreVersion = inIgnoreVersion;
            m_withResponseTime = inWithResponseTime;
            m_TimeOut = inTimeOut;
            m_AuthToken = inAuToken;
            m_Retry = inRetry;
            m_RetryCb = inRetryCb;
            m_ProgressCb = inProgressCb;
        }

        /// <summary>
        /// The payload object and the delegates are references, so the copy shares them with the
        /// source and does not clone them.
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
            m_WebRequestDownloadTextureComplete = inData.m_WebRequestDownloadTextureComplete;
            m_UseJson = inData.m_UseJson;
            m_IgnoreVersion = inData.m_IgnoreVersion;
            m_withResponseTime = inData.m_withResponseTime;
            m_TimeOut = inData.m_TimeOut;
            m_AuthToken = inData.m_AuthToken;
            m_Retry = inData.m_Retry;
            m_RetryCb = inData.m_RetryCb;
            m_ProgressCb = inData.m_ProgressCb;
        }

        public string GetJsonStr()
        {
            // Trim removes any leading or trailing whitespace from the serialized text.
            return JsonUtility.ToJson(m_Data).Trim();
        }

        public override string ToString()
        {
            // Only the URL and API path appear, so logging a request does not print the payload or
            // m_AuthToken.
            return "URL : " + m_Url + ", API : " + m_Api;
        }
    }
}
