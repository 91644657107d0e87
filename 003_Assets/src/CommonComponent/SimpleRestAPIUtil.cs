/*
 * Sends one HTTP request described by a RestAPIData and turns the reply into a JSONObject or a raw
 * string. SendRequest picks Post, Get, Delete or Patch from the method string given to the
 * constructor. The first three each build a fresh HttpClient with a timeout, add content and
 * headers, and record the outcome as an "sruCode" field taken from eSimpleRestAPIResCode. Patch
 * goes through UnityPatchRequest instead, which starts a UnityWebRequest and checks it every 200
 * ms until it finishes or a fixed loop budget runs out. SendRequestStr, PostReturnStr and
 * GetReturnStr return the body text without that status field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.Networking;

namespace CommonComponent
{
    /// <summary>
    /// Holds one request's data, method and content type; the send methods read these fields and
    /// never change them.
    /// </summary>
    public class SimpleRestAPIUtil
    {
        /// <summary>
        /// Seconds used whenever RequestTimeOut is zero or negative; UnityPatchRequest also derives
        /// its polling budget from this value.
        /// </summary>
        public static readonly double DefaultTimeout = 15D;
        public static readonly double SensitiveTimeout = 5D;
        public static readonly double MediumTimeout = 10D;

        protected RestAPIData m_apiData;
        protected string m_szMethod;
        protected eRestAPIContent m_eContentType;
        /// <summary>
        /// Static, so switching it on affects every instance; when true, Post success bodies and
        /// the failure bodies in Post, Get and Delete are logged.
        /// </summary>
        protected static bool bLogDetail = false;

        /// <summary>
        /// eContentType only matters to Post and PostReturnStr; szMethod must be upper case,
        /// because dispatch uses exact, case-sensitive Equals.
        /// </summary>
        public SimpleRestAPIUtil(RestAPIData restAPIData, string szMethod, eRestAPIContent eContentType = eRestAPIContent.Jason)
        {
            m_apiData = restAPIData;
            m_szMethod = szMethod;
            m_eContentType = eContentType;
        }

        /// <summary>
        /// Any other value, such as "PUT" or "post", matches no branch and returns null; a null
        /// m_szMethod throws on the first Equals call.
        /// </summary>
        public async Task<JSONObject> SendRequest()
        {
            JSONObject retObj = null;
            if (m_szMethod.Equals("POST"))
            {
                Debug.Log("[SimpleRestAPIUtil:SendRequest] Start post..");
                retObj = await Post();
            }
            else if (m_szMethod.Equals("GET"))
            {
                Debug.Log("[SimpleRestAPIUtil:SendRequest] Start get");
                retObj = await Get();
            }
            else if (m_szMethod.Equals("DELETE"))
            {
                Debug.Log("[SimpleRestAPIUtil:SendRequest] Start delete..");
                retObj = await Delete();
            }
            else if (m_szMethod.Equals("PATCH"))
            {
                //應對由於xpath在.Net部會被當成POST處理, 導視權限認證出問題, 而臨時實作的PATCH
                Debug.Log("[SimpleRestAPIUtil:SendRequest] Start Patch..");
                retObj = await Patch();
            }

            return retObj;
        }

        /// <summary>
        /// The returned object carries sruCode except after the general catch, where tobj keeps
        /// whatever it held when the exception was thrown, usually null.
        /// </summary>
        public async Task<JSONObject> Post()
        {
            // Plain concatenation with no slash added: m_szUrl "base/" plus m_szApi "v1/items"
            // gives "base/v1/items".
            string endPoint = m_apiData.m_szUrl + m_apiData.m_szApi;
            JSONObject tobj = null; ;

            string szFunc = "[SimpleRestAPIUtil:Post]";

            Debug.LogFormat("{0} endPoint:{1}", szFunc, endPoint);

            // A new client per call, disposed by the using block, so no headers or connections
            // carry over between requests.
            using (HttpClient client = new HttpClient())
            {
                // RequestTimeOut 0 or -1 gives 15 s and 7.5 gives 7.5 s; when the time runs out,
                // HttpClient raises a TaskCanceledException, which is handled below.
                client.Timeout = (m_apiData.RequestTimeOut <= 0) ? TimeSpan.FromSeconds(DefaultTimeout) : TimeSpan.FromSeconds(m_apiData.RequestTimeOut);

                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, endPoint))
                {
                    // One body encoding per content type; with Jason and a null payload, or a
                    // content type no branch matches, the POST is sent with no content.
                    if (m_eContentType == eRestAPIContent.Jason)
                    {
                        //(1) Json 傳送
                        if (m_apiData.m_joPayload != null)
                        {
                            string strContext = m_apiData.m_joPayload.ToString();
                            request.Content = new StringContent(strContext, Encoding.UTF8);
                            // Replaces the StringContent default of text/plain with charset, so
                            // the header reads exactly application/json.
                            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        }
                    } else if (m_eContentType == eRestAPIContent.FormUrlEnocded)
                    {
                        //(2) From-Urlencoded 傳送
                        request.Content = new FormUrlEncodedContent(m_apiData.m_ContentKeyVal);
                    } else if (m_eContentType == eRestAPIContent.FormData)
                    {
                        // Only the string fields go into the form here; files from
                        // m_FilePathKeyVal are attached only by PostReturnStr.
                        MultipartFormDataContent form = new MultipartFormDataContent();

                        foreach (var pair in m_apiData.m_ContentKeyVal)
                            form.Add(new StringContent(pair.Value), pair.Key);

                        request.Content = form;
                    }

                    //(2) 檔頭文字從Dictionary加入
                    if (m_apiData.m_HeaderKeyVal != null)
                    {
                        // This loop sits outside the try, so a header that HttpRequestHeaders
                        // rejects throws out of Post, whereas Get and Delete catch it.
                        foreach (KeyValuePair<string, string> entry in m_apiData.m_HeaderKeyVal)
                        {
                            request.Headers.Add(entry.Key, entry.Value);
                        }
                    }//if (m_HeaderKeyVal!=null) :

                    //送REST
                    try
                    {
                        // SendAsync throws only for transport failures and timeouts; an HTTP error
                        // status still returns a response and goes to the else branch.
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            string strRet = await response.Content.ReadAsStringAsync();

                            if (response.IsSuccessStatusCode)
                            {
                                Debug.LogFormat("{0} Post Response OK.", szFunc);
                                if (bLogDetail)
                                    Debug.LogFormat("{0} Post Response {1}.", szFunc, strRet);
                                // Success bodies use the caller's parse level; error bodies below
                                // are parsed at a fixed level 1.
                                tobj = new JSONObject(strRet, m_apiData.m_nParseLevel, false, false);

                                //PlayerFab's list(array) : { store : [{itemid:..}, ...], version: }, parse as { exList : [{itemid:..}, ...] } to allow walking thru
                                if (tobj.IsArray)
                                {
                                    List<JSONObject> templist = tobj.list;
                                    JSONObject joEx = new JSONObject();
                                    joEx.AddField(RestAPIData.ExListKey, tobj);
                                    tobj = joEx;
                                }

                                // Callers read this field to tell success apart from the failure
                                // codes set in the else branch and the catch blocks.
                                tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.Success);
                            }
                            else
                            {
                                Debug.LogWarningFormat("{0} Request response failed status: {1}", szFunc, response.StatusCode);
                                if (bLogDetail)
                                    Debug.LogWarningFormat("{0} Request response : {1}", szFunc, strRet);
                                // An empty error body becomes an empty object, so sruCode can
                                // still be attached without parsing anything.
                                tobj = (string.IsNullOrEmpty(strRet)) ? new JSONObject() : new JSONObject(strRet, 1, false, false);
                                tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.FailedProtocol);
                            }
                        }
                    }
                    catch (HttpRequestException err)
                    {
                        // Connection failures send back the inner exception's message, when there
                        // is one, under "message".
                        tobj = new JSONObject();
                        tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.FailedConnection);
                        if (err.InnerException != null && err.InnerException.Message != null)
                        {
                            Debug.LogErrorFormat("{0} http inner exception msg: {1}", szFunc, err.InnerException.Message);
                            tobj.AddField("message", err.InnerException.Message);
                        }

                        Debug.LogErrorFormat("{0} http exception msg: {1}, {2}", szFunc, err.Message, err.StackTrace.ToString());
                    }
                    catch (TaskCanceledException ex)
                    {
                        // The log prints RequestTimeOut as set, so it shows 0 or less when the 15
                        // s default was the limit actually used.
                        tobj = new JSONObject();
                        tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.TimeOut);
                        tobj.AddField("message", "Request time out.");
                        Debug.LogErrorFormat("{0} Task cancel exception msg: {1} in : {2} sec timeout", szFunc, ex.Message, m_apiData.RequestTimeOut);
                    }
                    catch (Exception ex)
                    {
                        // tobj is not assigned in this branch, so the caller receives null or an
                        // object without sruCode.
                        if (ex.InnerException != null && ex.InnerException.Message != null)
                        {
                            Debug.LogErrorFormat("{0} Inner exception msg: {1}", szFunc, ex.InnerException.Message);
                        }
                        Debug.LogErrorFormat("{0} Exception msg: {1}, stack: {2}", szFunc, ex.Message, ex.StackTrace.ToString());
                    }
                }//using (HttpRequestMessage request)
            }//using (HttpClient client) :   

            return tobj;
        }

        /// <summary>
        /// Same flow as Post but with no body; headers are added inside a try, so a bad header is
        /// logged and the request still goes out.
        /// </summary>
        public async Task<JSONObject> Get()
        {
            string endPoint = m_apiData.m_szUrl + m_apiData.m_szApi;
            JSONObject tobj = null;

            string szFunc = "[SimpleRestAPIUtil:Get]";
            Debug.LogFormat("{0} endPoint:{1}", szFunc, endPoint);

            using (HttpClient client = new HttpClient())
            {
                client.Timeout = (m_apiData.RequestTimeOut <= 0) ? TimeSpan.FromSeconds(DefaultTimeout) : TimeSpan.FromSeconds(m_apiData.RequestTimeOut);

                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, endPoint))
                {
                    //(1) 先加請求檔頭
                    if (m_apiData.m_HeaderKeyVal != null)
                    {
                        // A rejected header stops the loop, so the entries after it are never
                        // added, but the request is still sent.
                        try
                        {
                            foreach (KeyValuePair<string, string> entry in m_apiData.m_HeaderKeyVal)
                            {
                                request.Headers.Add(entry.Key, entry.Value);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.LogErrorFormat("{0} exception-> {1}", szFunc, ex.StackTrace.ToString());
                        }
                    }//if (m_HeaderKeyVal!=null) :

                    try
                    {
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            string strRet = await response.Content.ReadAsStringAsync();

                            if (response.IsSuccessStatusCode)
                            {
                                Debug.LogFormat("{0} Get Response OK.", szFunc);

                                // Unlike Delete, a success body goes to the parser with no
                                // empty-body check.
                                tobj = new JSONObject(strRet, m_apiData.m_nParseLevel, false, false);

                                //PlayerFab's list(array) : { store : [{itemid:..}, ...], version: }, parse as { exList : [{itemid:..}, ...] } to allow walking thru
                                if (tobj.IsArray)
                                {
                                    List<JSONObject> templist = tobj.list;
                                    JSONObject joEx = new JSONObject();
                                    joEx.AddField(RestAPIData.ExListKey, tobj);
                                    tobj = joEx;
                                }

                                tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.Success);
                            }
                            else
                            {
                                Debug.LogWarningFormat("{0} Request response failed status: {1}", szFunc, response.StatusCode);
                                if (bLogDetail)
                                    Debug.LogWarningFormat("{0} Request response : {1}", szFunc, strRet);
                                // Error bodies are parsed at level 1 whatever m_nParseLevel is, as
                                // in Post.
                                tobj = (string.IsNullOrEmpty(strRet)) ? new JSONObject() : new JSONObject(strRet, 1, false, false);
                                tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.FailedProtocol);
                            }
                        }
                    }
                    catch (HttpRequestException err)
                    {
                        tobj = new JSONObject();
                        tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.FailedConnection);
                        if (err.InnerException != null && err.InnerException.Message != null)
                        {
                            Debug.LogErrorFormat("{0} http inner exception msg: {1}", szFunc, err.InnerException.Message);
                            tobj.AddField("message", err.InnerException.Message);
                        }

                        Debug.LogErrorFormat("{0} http exception msg: {1}, {2}", szFunc, err.Message, err.StackTrace.ToString());
                    }
                    catch (TaskCanceledException ex)
                    {
                        tobj = new JSONObject();
                        tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.TimeOut);
                        tobj.AddField("message", "Request time out.");
                        Debug.LogErrorFormat("{0} Task cancel exception msg: {1} in : {2} sec timeout", szFunc, ex.Message, m_apiData.RequestTimeOut);
                    }
                    catch (Exception ex)
                    {
                        if (ex.InnerException != null && ex.InnerException.Message != null)
                        {
                            Debug.LogErrorFormat("{0} Inner exception msg: {1}", szFunc, ex.InnerException.Message);
                        }
                        Debug.LogErrorFormat("{0} Exception msg: {1}, stack:{2}", szFunc, ex.Message, ex.StackTrace.ToString());
                    }
                }//using (HttpRequestMessage request) :
            }//using (HttpClient client) :    

            return tobj;
        }

        /// <summary>
        /// Same shape as Get, except that success and error bodies both use m_nParseLevel, empty
        /// bodies become empty objects, and array replies are not wrapped under exList.
        /// </summary>
        public async Task<JSONObject> Delete()
        {
            string endPoint = m_apiData.m_szUrl + m_apiData.m_szApi;
            JSONObject tobj = null;

            string szFunc = "[SimpleRestAPIUtil:Delete]";
            Debug.LogFormat("{0} endPoint:{1}", szFunc, endPoint);

            using (HttpClient client = new HttpClient())
            {
                client.Timeout = (m_apiData.RequestTimeOut <= 0) ? TimeSpan.FromSeconds(DefaultTimeout) : TimeSpan.FromSeconds(m_apiData.RequestTimeOut);

                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Delete, endPoint))
                {
                    //(1) 先加請求檔頭
                    if (m_apiData.m_HeaderKeyVal != null)
                    {
                        try
                        {
                            foreach (KeyValuePair<string, string> entry in m_apiData.m_HeaderKeyVal)
                            {
                                request.Headers.Add(entry.Key, entry.Value);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.LogErrorFormat("{0} exception-> {1}", szFunc, ex.StackTrace.ToString());
                        }
                    }//if (m_HeaderKeyVal!=null) :

                    try
                    {
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            string strRet = await response.Content.ReadAsStringAsync();

                            if (response.IsSuccessStatusCode)
                            {
                                Debug.LogFormat("{0} Delete Response OK.", szFunc);

                                // A 204 reply with no body becomes an empty object tagged Success.
                                tobj = (string.IsNullOrEmpty(strRet)) ? new JSONObject() : new JSONObject(strRet, m_apiData.m_nParseLevel, false, false);
                                tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.Success);
                            }
                            else
                            {
                                Debug.LogWarningFormat("{0} Request response failed status: {1}", szFunc, response.StatusCode);
                                if (bLogDetail)
                                    Debug.LogWarningFormat("{0} Request response : {1}", szFunc, strRet);
                                tobj = (string.IsNullOrEmpty(strRet)) ? new JSONObject() : new JSONObject(strRet, m_apiData.m_nParseLevel, false, false);
                                tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.FailedProtocol);
                            }
                        }
                    }
                    catch (HttpRequestException err)
                    {
                        tobj = new JSONObject();
                        tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.FailedConnection);
                        if (err.InnerException != null && err.InnerException.Message != null)
                        {
                            Debug.LogErrorFormat("{0} http inner exception msg: {1}", szFunc, err.InnerException.Message);
                            tobj.AddField("message", err.InnerException.Message);
                        }

                        Debug.LogErrorFormat("{0} http exception msg: {1}, {2}", szFunc, err.Message, err.StackTrace.ToString());
                    }
                    catch (TaskCanceledException ex)
                    {
                        tobj = new JSONObject();
                        tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.TimeOut);
                        tobj.AddField("message", "Request time out.");
                        Debug.LogErrorFormat("{0} Task cancel exception msg: {1} in : {2} sec timeout", szFunc, ex.Message, m_apiData.RequestTimeOut);
                    }
                    catch (Exception ex)
                    {
                        // Unlike Post and Get, the inner exception is not logged; tobj stays null,
                        // or stays as it was assigned before the throw.
                        Debug.LogErrorFormat("{0}  General exception, StackTrace: {1}", szFunc, ex.StackTrace.ToString());
                    }
                }//using (HttpRequestMessage request) :
            }//using (HttpClient client) :    

            return tobj;
        }


        /// <summary>
        /// 改用UniWeb實作, 因為XPath/..Patch要呼叫HttpMethod.Patch會出現 - not mapped to a public HTTP verb on property PATCH
        /// </summary>
        public async Task<JSONObject> Patch()
        {
            // A new UnityPatchRequest per call owns its own UnityWebRequest, so separate patches
            // share no request state.
            UnityPatchRequest patchobj = new UnityPatchRequest();
            // The result already holds sruCode (TimeOut if polling ran out); SendAsync disposes
            // the web request before this returns.
            return await patchobj.SendAsync(m_apiData);
        }

        /// <summary>
        /// Supports only POST and GET; any other method logs an error and returns the empty string.
        /// </summary>
        public async Task<string> SendRequestStr()
        {
            string returnStr = "";
            if (m_szMethod.Equals("POST"))
            {
                Debug.Log("[SimpleRestAPIUtil][SendRequestStr] Start post");
                returnStr = await PostReturnStr();
            }
            else if (m_szMethod.Equals("GET"))
            {
                Debug.Log("[SimpleRestAPIUtil][SendRequestStr] Start get");
                returnStr = await GetReturnStr();
            }
            else
            {
                Debug.LogError("[SimpleRestAPIUtil][SendRequestStr] Not supported method");
            }

            return returnStr;
        }

        /// <summary>
        /// Unlike Post, this sets no client timeout, so HttpClient's default of 100 s applies, and
        /// it returns the raw body for both success and error statuses.
        /// </summary>
        public async Task<string> PostReturnStr()
        {
            string endPoint = m_apiData.m_szUrl + m_apiData.m_szApi;

            // Stays empty when the general catch handles the exception, which includes a timeout's
            // TaskCanceledException.
            string tempReturnStr = "";
            using (HttpClient client = new HttpClient())
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, endPoint))
                {
                    if (m_eContentType == eRestAPIContent.Jason)
                    {
                        //(1) Json 傳送
                        if (m_apiData.m_joPayload != null)
                        {
                            string strContext = m_apiData.m_joPayload.ToString();
                            request.Content = new StringContent(strContext, Encoding.UTF8);
                            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        }
                    }
                    else if (m_eContentType == eRestAPIContent.FormUrlEnocded)
                    {
                        //(2) From-Urlencoded 傳送
                        request.Content = new FormUrlEncodedContent(m_apiData.m_ContentKeyVal);
                    }
                    else if (m_eContentType == eRestAPIContent.FormData)
                    {
                        MultipartFormDataContent form = new MultipartFormDataContent();

                        foreach (var pair in m_apiData.m_ContentKeyVal)
                            form.Add(new StringContent(pair.Value), pair.Key);

                        // Each entry maps a form field name to a file path, and the last path
                        // segment becomes the part's filename: key "avatar" with "/tmp/a.png"
                        // sends field avatar with filename a.png.
                        foreach (var pair in m_apiData.m_FilePathKeyVal)
                        {
                            string szFilename = Path.GetFileName(pair.Value);

                            // A missing file throws here, outside the try, so the exception
                            // reaches the caller; the stream belongs to the form and is released
                            // when the request and its content are disposed.
                            var fileStream = File.OpenRead(pair.Value);
                            Debug.Log("[SimpleRestAPIUtil][PostReturnStr] File length : " + fileStream.Length);
                            var streamContent = new StreamContent(fileStream);
                            Debug.Log("[SimpleRestAPIUtil][PostReturnStr] File key : " + pair.Key + ", filename : " + szFilename);
                            form.Add(streamContent, pair.Key, szFilename);
                        }

                        request.Content = form;
                    }

                    //(2) 檔頭文字從Dictionary加入
                    if (m_apiData.m_HeaderKeyVal != null)
                    {
                        foreach (KeyValuePair<string, string> entry in m_apiData.m_HeaderKeyVal)
                        {
                            request.Headers.Add(entry.Key, entry.Value);
                        }
                    }

                    //送REST
                    try
                    {
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            string strRet = await response.Content.ReadAsStringAsync();
                            // The body is returned whatever the status, so the string alone does
                            // not show whether the call succeeded.
                            tempReturnStr = strRet;

                            if (!response.IsSuccessStatusCode)
                            {
                                Debug.LogError("[SimpleRestAPIUtil][PostReturnStr] url : " + request.RequestUri.AbsoluteUri);
                                Debug.LogError("[SimpleRestAPIUtil][PostReturnStr] Request response failed status : " + response.StatusCode);
                                Debug.LogError("[SimpleRestAPIUtil][PostReturnStr] Request response : " + strRet);
                                tempReturnStr = strRet;
                            }
                        }
                    }
                    catch (HttpRequestException err)
                    {
                        // Transport failures return text beginning with "Exception : " instead of
                        // a body.
                        tempReturnStr = "Exception : " + err.Message;
                        if (err.InnerException != null && err.InnerException.Message != null)
                        {
                            Debug.LogError("[SimpleRestAPIUtil][PostReturnStr] http inner exception msg : " + err.InnerException.Message);
                        }
                        Debug.LogError("[SimpleRestAPIUtil][PostReturnStr] http exception msg : " + err.Message);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("[SimpleRestAPIUtil][PostReturnStr] exception : " + ex.StackTrace.ToString());
                    }
                }
            }

            return tempReturnStr;
        }

        /// <summary>
        /// Mirrors Get but sets no client timeout and does no JSON parsing; the body comes back raw
        /// for any status.
        /// </summary>
        public async Task<string> GetReturnStr()
        {
            string endPoint = m_apiData.m_szUrl + m_apiData.m_szApi;

            string szFunc = "[SimpleRestAPIUtil:GetReturnStr]";
            Debug.LogFormat("{0} endPoint:{1}", szFunc, endPoint);

            string tempReturnStr = "";
            using (HttpClient client = new HttpClient())
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, endPoint))
                {
                    //(1) 先加請求檔頭
                    if (m_apiData.m_HeaderKeyVal != null)
                    {
                        try
                        {
                            foreach (KeyValuePair<string, string> entry in m_apiData.m_HeaderKeyVal)
                            {
                                request.Headers.Add(entry.Key, entry.Value);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.LogErrorFormat("{0} exception-> {1}", szFunc, ex.StackTrace.ToString());
                        }
                    }

                    try
                    {
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            string strRet = await response.Content.ReadAsStringAsync();
                            tempReturnStr = strRet;
                            if (!response.IsSuccessStatusCode)
                            {
                                Debug.LogWarningFormat("{0} Request response failed status: {1}", szFunc, response.StatusCode);
                                Debug.LogWarningFormat("{0} Request response : {1}", szFunc, strRet);
                            }
                        }
                    }
                    catch (HttpRequestException err)
                    {
                        // This prefix is spelled differently from the one PostReturnStr uses, so
                        // callers matching on it must use this exact text.
                        tempReturnStr = "Exceptoin : " + err.Message;
                        if (err.InnerException != null && err.InnerException.Message != null)
                        {
                            Debug.LogErrorFormat("{0} http inner exception msg: {1}", szFunc, err.InnerException.Message);
                        }

                        Debug.LogErrorFormat("{0} http exception msg: {1}, {2}", szFunc, err.Message, err.StackTrace.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Timeouts land here, so the caller receives the empty string.
                        Debug.LogErrorFormat("{0}  exception: {1}", szFunc, ex.StackTrace.ToString());
                    }
                }
            }

            return tempReturnStr;
        }
    }


    /// <summary>
    /// 實作不支援HTTPMethod.Patch, 改用UniWeb
    /// </summary>
    class UnityPatchRequest
    {
        /// <summary>
        /// Polling interval in milliseconds; with DefaultTimeout at 15 s the loop budget is 15000 /
        /// 200 = 75 checks.
        /// </summary>
        private static readonly int _LoopDelay = 200;

        /// <summary>
        /// Set by TryGetResult once the request finishes, or by SendAsync on timeout;
        /// GetResultObject returns it.
        /// </summary>
        protected JSONObject retObj;
        /// <summary>
        /// Created by PatchAsync; SendAsync polls it and then disposes it, so PatchAsync must run
        /// first.
        /// </summary>
        protected UnityWebRequest webRequest;

        /// <param name="apiData"></param>
        /// <returns>packet with sruCode (with 0/1/2/3 in eSimpleRestAPIResCode)</returns>
        public async Task<JSONObject> SendAsync(RestAPIData apiData)
        {
            string szFunc = "[UnityPatchRequest:SendAsync]";

            // The returned operation is ignored; completion is detected by polling
            // webRequest.result instead.
            PatchAsync(apiData);

            bool tWaiting = true;
            // The budget comes from DefaultTimeout, not RequestTimeOut, so at most 75 waits of 200
            // ms (about 15 s) pass. A RequestTimeOut above 15 s is still cut off here, while a
            // shorter one ends sooner through UnityWebRequest's own timeout.
            for (int nct = 0, nLoop = ((int)(SimpleRestAPIUtil.DefaultTimeout * 1000)) / _LoopDelay; tWaiting && (nct < nLoop); nct++)
            {
                await Task.Delay(_LoopDelay);

                // Returns false once the request has left InProgress, which ends the loop with
                // retObj already set.
                tWaiting = TryGetResult(apiData.m_nParseLevel);
            }

            Debug.LogFormat("{0} WebRequest not complete?: {1}", szFunc, tWaiting);
            
            // Still in progress after the whole budget: report TimeOut; the request is disposed
            // below while it may still be running.
            if(tWaiting)
            {
                retObj = new JSONObject();
                retObj.AddField("sruCode", (int)eSimpleRestAPIResCode.TimeOut);
                retObj.AddField("message", "Request time out.");
                Debug.LogWarningFormat("{0} WebRequest timeout...", szFunc);
            }

            // Disposed only after TryGetResult has copied the body text out of the handler into
            // retObj.
            webRequest.downloadHandler.Dispose();
            webRequest.Dispose();

            return retObj;
        }

        /// <summary>
        /// Returns the last object stored by SendAsync or TryGetResult; null before any request has
        /// finished.
        /// </summary>
        public JSONObject GetResultObject()
        {
            return retObj;
        }

        private UnityWebRequestAsyncOperation PatchAsync(RestAPIData apiData)
        {
            string szFunc = "[UnityPatchRequest:PatchAsync]";

            // m_joPayload must be set; a null payload throws here, before any request starts, and
            // the exception leaves SendAsync.
            string json = apiData.m_joPayload.ToString();
            Debug.LogFormat("{0} Pathc payload: {1}", szFunc, json);
            
            byte[] jsonToSend = new UTF8Encoding().GetBytes(json);

            string endPoint = apiData.m_szUrl + apiData.m_szApi;
            // Put is used only to attach an upload handler holding the bytes; the verb is then
            // switched to PATCH.
            webRequest = UnityWebRequest.Put(endPoint, jsonToSend);
            webRequest.method = "PATCH";
            if (apiData.m_HeaderKeyVal != null)
            {
                foreach (KeyValuePair<string, string> entry in apiData.m_HeaderKeyVal)
                {
                    webRequest.SetRequestHeader(entry.Key, entry.Value);
                }
            }//if (m_HeaderKeyVal!=null) :
            // Set after the caller's headers, so this JSON content type is the last value written
            // for that header.
            webRequest.SetRequestHeader("Content-Type", "application/json");
            // Counts the UTF-8 bytes, not the characters, so non-ASCII text gives a larger number
            // than json.Length.
            webRequest.SetRequestHeader("Content-length", jsonToSend.Length.ToString());
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            //timeout should be integer in sec
            int timeout = (apiData.RequestTimeOut <= 0) ? (int)SimpleRestAPIUtil.DefaultTimeout : (int)Math.Round(apiData.RequestTimeOut, 0, MidpointRounding.AwayFromZero);
            webRequest.timeout = timeout;

            // Starts the request and returns at once; SendAsync then polls for completion.
            return webRequest.SendWebRequest();
        }

        /// <summary>
        /// Return true if still waiting
        /// </summary>
        /// <param name="ParseLevel"></param>
        /// <returns></returns>
        protected bool TryGetResult(int ParseLevel)
        {
            string szFunc = "[UnityPatchRequest:TryGetResult]";

            // Any result other than InProgress counts as finished; a DataProcessingError result
            // matches no branch below, so retObj ends up null.
            if (webRequest.result == UnityWebRequest.Result.InProgress)
            {
                Debug.LogFormat("{0} Waiting web request complete..", szFunc);

                return true;
            }
            else
            {
                JSONObject tobj = null;

                Debug.LogFormat("{0} Request response code: {1}", szFunc, webRequest.responseCode);

                if (webRequest.result == UnityWebRequest.Result.ConnectionError)
                {
                    Debug.LogWarningFormat("{0} Connection error : {1}", szFunc, webRequest.error);

                    // Connection errors return only sruCode, with no "message" field, unlike the
                    // HttpClient paths.
                    tobj = new JSONObject();
                    tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.FailedConnection);
                }
                else if (webRequest.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogWarningFormat("{0} Protocol error : {1}", szFunc, webRequest.error);
                    // Error bodies are parsed at SrcOnly level regardless of ParseLevel.
                    tobj = new JSONObject(webRequest.downloadHandler.text, (int)eJsonParseLevelInt.SrcOnly, false, false);
                    tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.FailedProtocol);
                }
                else if (webRequest.result == UnityWebRequest.Result.Success)
                {
                    string szTemp = webRequest.downloadHandler.text;

                    Debug.LogFormat("{0} Result string: {1}", szFunc, szTemp);

                    // Success bodies use the caller's parse level, and array replies get the same
                    // exList wrapping as Post and Get.
                    tobj = new JSONObject(szTemp, ParseLevel, false, false);
                    //PlayerFab's list(array) : { store : [{itemid:..}, ...], version: }, parse as { exList : [{itemid:..}, ...] } to allow walking thru
                    if (tobj.IsArray)
                    {
                        List<JSONObject> templist = tobj.list;
                        JSONObject joEx = new JSONObject();
                        joEx.AddField(RestAPIData.ExListKey, tobj);
                        tobj = joEx;
                    }

                    tobj.AddField("sruCode", (int)eSimpleRestAPIResCode.Success);
                }

                // Stored before returning false, so SendAsync finds the result in place as soon as
                // its loop stops.
                retObj = tobj;
                return false;
            }
        }
    }//class UnityPatchRequest
}
