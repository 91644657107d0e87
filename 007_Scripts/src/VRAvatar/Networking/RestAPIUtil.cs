/*
 * Sends one HTTP request described by a RestAPIData object and turns the reply into a JSONObject
 * that carries an added sruCode status field. SimpleRestAPIUtil is built with the data, a method
 * string and a body format, and SendRequest then routes to Post, Get or Delete by that string.
 * Each of those joins m_szUrl and m_szApi into the endpoint, copies m_HeaderKeyVal onto the
 * request and sends it with a new HttpClient that is disposed afterwards. The outcome becomes
 * sruCode 0 for a success status, 1 for a non-success status and 2 for an HttpRequestException.
 * Any other exception is only logged, and the method then usually returns null.
 */
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using VRAvatar.JsonObject;
using System;
using System.Net.Http.Headers;
using System.Collections.Generic;
using UnityEngine;

namespace VRAvatar.Networking
{
    /// <summary>
    /// Describes one request for SimpleRestAPIUtil's verbs. Both dictionaries start empty, so a
    /// caller can add headers or form fields without creating the dictionaries first.
    /// </summary>
    public class RestAPIData
    {
        /// <summary>
        /// Joined to m_szApi by plain string concatenation with nothing inserted, so any separating
        /// slash must already be at the end of this value or the start of m_szApi.
        /// </summary>
        public string m_szUrl;
        public string m_szApi;
        /// <summary>
        /// Copied onto the request by Post, Get and Delete whenever it is non-null. Get and Delete
        /// log and swallow an invalid header, while in Post the exception escapes to the caller.
        /// </summary>
        public Dictionary<string, string> m_HeaderKeyVal = new Dictionary<string, string>();
        /// <summary>
        /// Body fields, read only by Post and only for the FormUrlEnocded and FormData formats. The
        /// Jason format ignores this and sends m_joPayload instead.
        /// </summary>
        public Dictionary<string, string> m_ContentKeyVal = new Dictionary<string, string>();
        public RestAPICallBack m_swCallBack;
        /// <summary>
        /// JSON body for the Jason content type. When it is null, Post sends the request with no
        /// body.
        /// </summary>
        public JSONObject m_joPayload;
        /// <summary>
        /// Passed as the second JSONObject constructor argument when a success reply is parsed, and
        /// by Delete for failure replies too. Post and Get parse failure bodies with 1 instead.
        /// </summary>
        public int m_nParseLevel;

        /// <summary>
        /// Field name used when a reply is a top-level JSON array: the array is moved under this
        /// key, so the caller still receives an object to which sruCode is added.
        /// </summary>
        public static readonly string ExListKey = "exList";
    }

    /// <summary>
    /// Each instance serves one request: the constructor stores the data, the verb and the body
    /// format, and SendRequest is then awaited to carry it out.
    /// </summary>
    public class SimpleRestAPIUtil
    {
        protected RestAPIData m_apiData;
        protected string m_szMethod;
        /// <summary>
        /// Read only by Post, because Get and Delete never attach a body.
        /// </summary>
        protected eRestAPIContent m_eContentType;
        /// <summary>
        /// The body format defaults to eRestAPIContent.Jason. The method string is matched later,
        /// case-sensitively, against "POST", "GET" and "DELETE".
        /// </summary>
        public SimpleRestAPIUtil(RestAPIData restAPIData, string szMethod, eRestAPIContent eContentType = eRestAPIContent.Jason)
        {
            m_apiData = restAPIData;
            m_szMethod = szMethod;
            m_eContentType = eContentType;
        }

        /// <summary>
        /// Dispatch uses exact, case-sensitive Equals, so a value such as "post" or "PUT" matches
        /// no branch and the task yields null. Callers must check for null before they read
        /// sruCode.
        /// </summary>
        public async Task<JSONObject> SendRequest()
        {
            JSONObject tReturn = null;
            Debug.Log("[SimpleRestAPIUtil:SendRequest] Start..");
            if (m_szMethod.Equals("POST"))
            {
                tReturn = await Post();

            }
            else if (m_szMethod.Equals("GET"))
            {
                tReturn = await Get();
            }

            // This is a separate if rather than part of the chain above. Because the three strings
            // differ, no more than one of the three calls runs.
            if (m_szMethod.Equals("DELETE"))
            {
                tReturn = await Delete();
            }

            return tReturn;
        }

        /// <summary>
        /// Chooses the body by m_eContentType, adds the headers, sends the request and maps the
        /// reply as SendRequest describes. A content type that matches none of the three branches
        /// sends the POST with no body.
        /// </summary>
        public async Task<JSONObject> Post()
        {
            string endPoint = m_apiData.m_szUrl + m_apiData.m_szApi;
            JSONObject tobj = null;
            string szFunc = "[SimpleRestAPIUtil:Post]";
            Debug.LogFormat("{0} endPoint:{1}", szFunc, endPoint);
            using (HttpClient client = new HttpClient())
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, endPoint))
                {
                    if (eRestAPIContent.Jason == m_eContentType)
                    {
                        if (m_apiData.m_joPayload != null)
                        {
                            string requestString = m_apiData.m_joPayload.ToString();
                            request.Content = new StringContent(requestString, Encoding.UTF8);
                            // StringContent starts out with a text/plain media type. Replacing the
                            // header here declares JSON and leaves no charset parameter.
                            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        }
                    }
                    else if (eRestAPIContent.FormUrlEnocded == m_eContentType)
                    {
                        // Encodes the dictionary as ampersand-joined key=value pairs with the form
                        // media type. For example, entries name=a and id=1 become name=a&id=1.
                        FormUrlEncodedContent Ddcontent = new FormUrlEncodedContent(m_apiData.m_ContentKeyVal);
                        request.Content = Ddcontent;

                    }
                    else if (eRestAPIContent.FormData == m_eContentType)
                    {
                        // Each dictionary entry becomes one string part named by its key, and no
                        // file parts are added.
                        MultipartFormDataContent nvc = new MultipartFormDataContent();
                        foreach (KeyValuePair<string, string> valuePair in m_apiData.m_ContentKeyVal)
                        {
                            nvc.Add(new StringContent(valuePair.Value), valuePair.Key);
                        }
                        request.Content = nvc;

                    }

                    if (m_apiData.m_HeaderKeyVal != null)
                    {
                        foreach (KeyValuePair<string, string> valuePair in m_apiData.m_HeaderKeyVal)
                        {
                            // Unlike in Get and Delete, this loop sits outside any try. An invalid
                            // header name or value therefore throws out of Post before anything is
                            // sent.
                            request.Headers.Add(valuePair.Key, valuePair.Value);
                        }
                    }

                    try
                    {
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            // The body is read before the status check, so the text of a failure
                            // reply can also be parsed into the result.
                            string responseString = await response.Content.ReadAsStringAsync();
                            if (response.IsSuccessStatusCode)
                            {
                                Debug.LogFormat("{0} Response OK.", szFunc);
                                tobj = new JSONObject(responseString, m_apiData.m_nParseLevel);
                                // For a reply of [1,2], the parsed array goes under exList, and
                                // the caller gets an object holding exList and sruCode 0. An
                                // object reply just gains sruCode 0.
                                if (tobj.IsArray)
                                {
                                    JSONObject tReturn = new JSONObject();
                                    tReturn.AddField(RestAPIData.ExListKey, tobj);
                                    tobj = tReturn;
                                }
                                tobj.AddField("sruCode", 0);
                            }
                            else
                            {
                                Debug.LogWarningFormat("{0} Request response failed status: {1}", szFunc, response.StatusCode);
                                // A failure with an empty body still yields an object, an empty
                                // one, so the caller can always test sruCode 1.
                                if (!string.IsNullOrEmpty(responseString))
                                {
                                    tobj = new JSONObject(responseString, 1);
                                }
                                else
                                {
                                    tobj = new JSONObject();
                                }
                                tobj.AddField("sruCode", 1);
                            }
                        }
                    }
                    catch (HttpRequestException ex)
                    {
                        // Connection-level failures arrive as HttpRequestException and produce an
                        // otherwise empty object with sruCode 2. The inner message is logged
                        // separately because it often holds the socket-level reason.
                        tobj = new JSONObject();
                        tobj.AddField("sruCode", 2);
                        if (ex.InnerException != null && ex.InnerException.Message != null)
                        {
                            Debug.LogErrorFormat("{0} http inner exception msg: {1}", szFunc, ex.InnerException.Message);
                        }
                        Debug.LogErrorFormat("{0} http exception msg: {1}, {2}", szFunc, ex.Message, (ex.StackTrace).ToString());
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions, such as the cancellation thrown on a timeout, are only
                        // logged. tobj is not reset, so it stays null unless the exception came
                        // after parsing.
                        Debug.LogErrorFormat("{0} exception: {1}", szFunc, (ex.StackTrace).ToString());
                    }
                }
            }
            return tobj;
        }

        /// <summary>
        /// Follows the same flow as Post but sends no body. A header error is caught and logged,
        /// and the request still goes out with the headers added before the failing one.
        /// </summary>
        public async Task<JSONObject> Get()
        {
            string endPoint = m_apiData.m_szUrl + m_apiData.m_szApi;
            JSONObject tobj = null;
            string szFunc = "[SimpleRestAPIUtil:Get]";
            Debug.LogFormat("{0} endPoint:{1}", szFunc, endPoint);
            using (HttpClient client = new HttpClient())
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, endPoint))
                {
                    if (m_apiData.m_HeaderKeyVal != null)
                    {
                        try
                        {
                            foreach (KeyValuePair<string, string> valuePair in m_apiData.m_HeaderKeyVal)
                            {
                                request.Headers.Add(valuePair.Key, valuePair.Value);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogErrorFormat("{0} exception-> {1}", szFunc, e.StackTrace.ToString());
                        }
                    }

                    try
                    {
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            string responseString = await response.Content.ReadAsStringAsync();
                            if (response.IsSuccessStatusCode)
                            {
                                Debug.LogFormat("{0} Response OK.", szFunc);
                                tobj = new JSONObject(responseString, m_apiData.m_nParseLevel);
                                if (tobj.IsArray)
                                {
                                    JSONObject tReturn = new JSONObject();
                                    tReturn.AddField(RestAPIData.ExListKey, tobj);
                                    tobj = tReturn;
                                }
                                tobj.AddField("sruCode", 0);
                            }
                            else
                            {
                                Debug.LogWarningFormat("{0} Request response failed status: {1}", szFunc, response.StatusCode);
                                if (!string.IsNullOrEmpty(responseString))
                                {
                                    tobj = new JSONObject(responseString, 1);
                                }
                                else
                                {
                                    tobj = new JSONObject();
                                }
                                tobj.AddField("sruCode", 1);
                            }
                        }
                    }
                    catch (HttpRequestException ex)
                    {
                        tobj = new JSONObject();
                        tobj.AddField("sruCode", 2);
                        if (ex.InnerException != null && ex.InnerException.Message != null)
                        {
                            Debug.LogErrorFormat("{0} http inner exception msg: {1}", szFunc, ex.InnerException.Message);
                        }
                        Debug.LogErrorFormat("{0} http exception msg: {1}, {2}", szFunc, ex.Message, (ex.StackTrace).ToString());
                    }
                    catch (Exception ex)
                    {
                        Debug.LogErrorFormat("{0}  exception: {1}", szFunc, (ex.StackTrace).ToString());
                    }
                }
            }
            return tobj;
        }


        /// <summary>
        /// Follows the same flow as Get, with two differences. An empty success body gives an empty
        /// object instead of being parsed, and failure bodies are parsed with m_nParseLevel rather
        /// than 1.
        /// </summary>
        public async Task<JSONObject> Delete()
        {
            string endPoint = m_apiData.m_szUrl + m_apiData.m_szApi;
            JSONObject tobj = null;
            string szFunc = "[SimpleRestAPIUtil:Delete]";
            Debug.LogFormat("{0} endPoint:{1}", szFunc, endPoint);
            using (HttpClient client = new HttpClient())
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Delete, endPoint))
                {
                    if (m_apiData.m_HeaderKeyVal != null)
                    {
                        try
                        {
                            foreach (KeyValuePair<string, string> valuePair in m_apiData.m_HeaderKeyVal)
                            {
                                request.Headers.Add(valuePair.Key, valuePair.Value);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogErrorFormat("{0} exception-> {1}", szFunc, e.StackTrace.ToString());
                        }
                    }

                    try
                    {
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            string responseString = await response.Content.ReadAsStringAsync();
                            if (response.IsSuccessStatusCode)
                            {
                                Debug.LogFormat("{0} Response OK.", szFunc);
                                if (!string.IsNullOrEmpty(responseString))
                                {
                                    tobj = new JSONObject(responseString, m_apiData.m_nParseLevel);
                                }
                                else
                                {
                                    tobj = new JSONObject();
                                }
                                tobj.AddField("sruCode", 0);
                            }
                            else
                            {
                                Debug.LogWarningFormat("{0} Request response failed status: {1}", szFunc, response.StatusCode);
                                if (!string.IsNullOrEmpty(responseString))
                                {
                                    tobj = new JSONObject(responseString, m_apiData.m_nParseLevel);
                                }
                                else
                                {
                                    tobj = new JSONObject();
                                }
                                tobj.AddField("sruCode", 1);
                            }
                        }
                    }
                    catch (HttpRequestException ex)
                    {
                        tobj = new JSONObject();
                        tobj.AddField("sruCode", 2);
                        if (ex.InnerException != null && ex.InnerException.Message != null)
                        {
                            Debug.LogErrorFormat("{0} http inner exception msg: {1}", szFunc, ex.InnerException.Message);
                        }
                        Debug.LogErrorFormat("{0} http exception msg: {1}, {2}", szFunc, ex.Message, (ex.StackTrace).ToString());
                    }
                    catch (Exception ex)
                    {
                        Debug.LogErrorFormat("{0}  exception: {1}", szFunc, (ex.StackTrace).ToString());
                    }
                }
            }
            return tobj;
        }
    }
}
