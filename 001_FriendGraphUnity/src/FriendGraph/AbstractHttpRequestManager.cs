/*
 * Sends JSON and plain HTTP requests through UnityWebRequest for manager subclasses, which supply
 * the authorization header through ConfigRequestAuthHeader. The typed helpers serialize a request
 * object with Newtonsoft, then pass the JSON text to the verb methods (Post, Delete, Patch, Get).
 * These funnel into DoJsonRequest or GetJsonRequest, which build a header-setting callback, and
 * finally into DoWebRequest, which sends the request and returns the response body as text.
 * Response text is written into a caller-supplied instance with JsonUtility, and HTTP or network
 * failures surface as ErrorResponseException.
 */
#nullable enable

using Cysharp.Threading.Tasks;
using FriendGraph.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace FriendGraph
{
    public abstract class AbstractHttpRequestManager
    {
        protected ILogger _logger = Debug.unityLogger;
        /// <summary>
        /// Uses the runtime subclass's type name, so log lines name the concrete manager rather
        /// than this base class.
        /// </summary>
        protected string _tag => GetType().UnderlyingSystemType.Name;

        /// <summary>Base url of the community service, from the manager's host setting.</summary>
        public string HostNameCommunity => Constants.HTTPS_PROTOCAL + Utility.GetHost(Configs.BE_ServiceType.Community, CurrentCommunityHostType());

        /// <summary>Base url of the community business service, from the manager's host setting.</summary>
        public string HostNameCommunityBusiness => Constants.HTTPS_PROTOCAL + Utility.GetHost(Configs.BE_ServiceType.CommunityBusiness, CurrentCommunityHostType());

        /// <summary>
        /// Falls back to CUSTOM when the FriendGraphManager singleton or its Configs is null, so
        /// the host properties can still produce a URL before configuration exists.
        /// </summary>
        private static Configs.BE_HostType CurrentCommunityHostType()
        {
            FriendGraphManager manager = Singleton<FriendGraphManager>.Instance;
            return manager != null && manager.Configs != null ? manager.Configs.CommunityHost : Configs.BE_HostType.CUSTOM;
        }

        async protected UniTask<IGroupChatMemberResponse> RemoveFriendGroupMembersImp(IUserCertification session, string groupID, string[] memberIris,
            string apiUrl)
        {
            // The anonymous object serializes with property names groupID and memberIris, taken
            // from the parameter names, so renaming the parameters changes the request body.
            var requestBody = new
            {
                groupID,
                memberIris,
            };
            var result = await PostJsonRequestWithResponse(session, apiUrl, requestBody, new GroupChatMemberResponse());
            return result;
        }

        internal async UniTask PostJsonRequest(IUserCertification? session, string apiUrl, object requestBody)
        {
            var json = JsonConvert.SerializeObject(requestBody, Formatting.Indented);
            await PostJsonRequest(session, apiUrl, json);
        }

        /// <summary>
        /// The passed result instance is overwritten in place and returned; fields missing from the
        /// response JSON keep whatever values it already held.
        /// </summary>
        internal async UniTask<T> PostJsonRequestWithResponse<T>(IUserCertification? session, string apiUrl, object requestBody, T result) where T : class
        {
            var json = JsonConvert.SerializeObject(requestBody, Formatting.Indented);
            // Passing true adds an accept: application/json header for this call.
            var res = await PostJsonRequest(session, apiUrl, json, true);
            JsonUtility.FromJsonOverwrite(res, result);
            return result;
        }

        /// <summary>
        /// Query pairs are appended to apiUrl before sending, and the response fields are copied
        /// into data, which is returned.
        /// </summary>
        internal async UniTask<T> GetJsonRequest<T>(IUserCertification session, string apiUrl, T data, Dictionary<string, string>? queries = null)
        {
            var res = await GetJsonRequest(session, apiUrl, queries);
            JsonUtility.FromJsonOverwrite(res, data);
            return data;
        }


        #region delete functions

        internal async UniTask DeleteJsonRequest(IUserCertification? session, string apiUrl, object requestBody)
        {
            var json = JsonConvert.SerializeObject(requestBody, Formatting.Indented);
            await DeleteJsonRequest(session, apiUrl, json);
        }
        /// <summary>
        /// Unlike the Post and Patch variants, this calls DeleteJsonRequest without the response
        /// flag, so no accept header is set.
        /// </summary>
        internal async UniTask<T> DeleteJsonRequestWithResponse<T>(IUserCertification session, string apiUrl, object requestBody, T result) where T : class
        {
            var json = JsonConvert.SerializeObject(requestBody, Formatting.Indented);
            var res = await DeleteJsonRequest(session, apiUrl, json);
            JsonUtility.FromJsonOverwrite(res, result);
            return result;
        }
        #endregion

        internal async UniTask<T> PatchJsonRequestWithResponse<T>(IUserCertification session, string apiUrl, object requestBody, T result)
        {
            var json = JsonConvert.SerializeObject(requestBody, Formatting.Indented);
            var res = await PatchJsonRequest(session, apiUrl, json, true);
            JsonUtility.FromJsonOverwrite(res, result);
            return result;
        }

        async protected UniTask<string> GetJsonRequest(IUserCertification session, string apiUrl, Dictionary<string, string>? queries = null)
        {
            // UniTask.Yield moves the rest of the method to a later player-loop step, so the
            // request is built after the caller's current frame work continues.
            await UniTask.Yield();

            if (queries != null)
            {
                apiUrl = GetQueryUrl(apiUrl, queries);
            }
            _logger.Log(_tag, $"{nameof(GetJsonRequest)}: method: {UnityWebRequest.kHttpVerbGET}\napiUrl: {apiUrl}");

            // Unlike DoJsonRequest, the auth hook is called even when session is null, so
            // ConfigRequestAuthHeader implementations must handle that.
            void configRequest(UnityWebRequest req) {
                req.SetRequestHeader("accept", "application/json");
                ConfigRequestAuthHeader(session, req);
            }
            string result = await DoWebRequest(UnityWebRequest.kHttpVerbGET,
                apiUrl: apiUrl,
                configRequest: configRequest
                );
            return result;
        }

        /// <summary>
        /// The local configRequest closure captures jsonPost, jsonRes and session; DoWebRequest
        /// runs it on the new request before sending.
        /// </summary>
        async protected UniTask<string> DoJsonRequest(string method, IUserCertification? session, string apiUrl, string jsonPost, bool jsonRes = false)
        {
            await UniTask.Yield();
            _logger.Log(_tag, $"{nameof(DoJsonRequest)}: method: {method}\napiUrl: {apiUrl}");

            void configRequest(UnityWebRequest req) {
                // An empty or null body attaches no upload handler and no Content-Type, which is
                // how the bodyless DeleteJsonRequest overload sends a DELETE.
                if (!string.IsNullOrEmpty(jsonPost))
                {
                    byte[] bytes = (new UTF8Encoding()).GetBytes(jsonPost);
#nullable disable
                    // From here to the end of the file the nullable context is disabled, so later
                    // declarations get no nullable warnings.
                    req.uploadHandler = new UploadHandlerRaw(bytes);
                    req.SetRequestHeader("Content-Type", "application/json");
                }

                if (jsonRes) req.SetRequestHeader("accept", "application/json");

                if (session != null)
                {
                    ConfigRequestAuthHeader(session, req);
                }
            }
            string result = await DoWebRequest(method,
                apiUrl: apiUrl,
                configRequest: configRequest
                );
            return result;
        }

        protected async UniTask<string> DoWebRequest(string method, string apiUrl, Action<UnityWebRequest> configRequest)
        {
            // The using declaration disposes the request when the method exits, including when it
            // throws, so nothing here may keep the request past the return.
            using var req = new UnityWebRequest(apiUrl, method);
            req.downloadHandler = new DownloadHandlerBuffer();
            configRequest?.Invoke(req);

            _logger.Log(_tag, $"{nameof(DoWebRequest)}: method: {method}, apiUrl: {apiUrl}");
            try
            {
                // UniTask's awaiter raises UnityWebRequestException when the request reports a
                // failed result, which the first catch handles.
                await req.SendWebRequest();
                var res = req.downloadHandler;
                // Status codes of 300 and above are turned into an ErrorResponseException here;
                // that type is not a UnityWebRequestException, so it passes through the general
                // catch and is rethrown.
                if (req.responseCode >= 300)
                {
                    throw HandleUnityWebRequestException(new UnityWebRequestException(req));
                }
                else
                {
                    _logger.Log(_tag, $"{nameof(DoWebRequest)}: res text: {res.text}");
                    return res.text;
                }
            }
            catch (UnityWebRequestException ex)
            {
                _logger.LogError(_tag, $"{nameof(DoWebRequest)}: " +
                    $"\nurl: {apiUrl}\nmethod: {method}" +
                    $"\nResult: {ex.Result}\nText: {ex.Text}" +
                    $"\nStackTrace:{ex.StackTrace}");

                // Logs the raw failure details first, then converts them to the same
                // ErrorResponseException shape used for status-code failures.
                throw HandleUnityWebRequestException(ex);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Subclasses set the authorization headers from the certification; it runs before the
        /// request is sent.
        /// </summary>
        protected abstract void ConfigRequestAuthHeader(IUserCertification? sessionCertification, UnityWebRequest req);

        protected async UniTask<string> PostJsonRequest(IUserCertification? session, string apiUrl, string jsonPost, bool jsonRes = false)
        {
            var result = await DoJsonRequest(UnityWebRequest.kHttpVerbPOST, session,
                apiUrl,
                jsonPost,
                jsonRes);

            return result;
        }

        protected async UniTask<string> DeleteJsonRequest(IUserCertification? session, string apiUrl, string jsonPost, bool response = false)
        {
            var result = await DoJsonRequest(UnityWebRequest.kHttpVerbDELETE, session,
                apiUrl: apiUrl,
                jsonPost: jsonPost,
                jsonRes: response);
            return result;
        }

        protected async UniTask<string> DeleteJsonRequest(IUserCertification? session, string apiUrl)
        {
            // Passes an empty body, so DoJsonRequest attaches no upload handler, and no accept
            // header is set.
            return await DoJsonRequest(UnityWebRequest.kHttpVerbDELETE, session, apiUrl, string.Empty);
        }
        protected async UniTask<string> PatchJsonRequest(IUserCertification? session, string apiUrl, string jsonPost, bool response = false)
        {
            // UnityWebRequest has no PATCH constant, so the verb is given as a literal string.
            var result = await DoJsonRequest("PATCH", session,
                apiUrl,
                jsonPost,
                response);

            return result;
        }
        /// <summary>
        /// Example: baseUrl "u" with {a:"1", b:"2"} gives "u?a=1&amp;b=2"; an empty dictionary
        /// leaves the URL unchanged. Keys and values are joined as-is, in dictionary enumeration
        /// order.
        /// </summary>
        protected string GetQueryUrl(string baseUrl, Dictionary<string, string> queries)
        {
            var url = baseUrl;
            if (queries.Count > 0) url += "?";

            var keys = queries.Keys.ToArray();
            for (int i = 0; i < queries.Count; i++)
            {
                var key = keys[i];
                var value = queries[key];

                url += $"{key}={value}";
                // Adds a separator after every pair except the last, so the URL never ends with
                // "&".
                if (i < queries.Count - 1) url += "&";
            }
            return url;
        }

        protected static ErrorResponseException HandleUnityWebRequestException(UnityWebRequestException e)
        {
            var errorRes = new ErrorResponse();

            // A JSON body from the server fills Msg, Code and other fields directly, while the
            // transport Result is always taken from the exception.
            if (Utility.IsValidJson(e.Text))
            {
                JsonUtility.FromJsonOverwrite(e.Text, errorRes);
                errorRes.Result = e.Result;
            }
            else
            {
                // For a non-JSON body, the exception message and numeric status code, such as
                // "404", stand in for the server's error fields.
                errorRes.Msg = e.Message;
                errorRes.Code = e.ResponseCode.ToString();
                errorRes.Result = e.Result;
            }
            // Every error is tagged BE_ERROR, whichever branch built it.
            errorRes.errorType = ErrorResponse.ErrorType.BE_ERROR;

            var ex = new ErrorResponseException(errorRes);
            return ex;
        }
    }
}
