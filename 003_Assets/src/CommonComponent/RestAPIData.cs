/*
 * Carries one REST request's settings: SimpleRestAPIUtil and UnityPatchRequest build the endpoint
 * as m_szUrl followed by m_szApi, send m_HeaderKeyVal as headers, and take the body from
 * m_joPayload, m_ContentKeyVal or m_FilePathKeyVal according to the content type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CommonComponent
{
    public class RestAPIData
    {
        /// <summary>
        /// Seconds; zero or below makes the senders use SimpleRestAPIUtil.DefaultTimeout (15).
        /// </summary>
        public double RequestTimeOut { get; set; }
        #region Request data
        public string m_szUrl;
        public string m_szApi;
        public RestAPICallBack m_swCallBack;
        public JSONObject m_joPayload;
        public int m_nParseLevel;

        /// <summary>
        /// 字典的keyVar鍵值對送出時會強迫加上"HttpRequestHeader."的開頭, 無法只送出{Authorization:Basic XXX}, 所以要用這個Ｖar
        /// </summary>
        public Dictionary<string, string> m_HeaderKeyVal = new Dictionary<string, string>();

        /// <summary>
        /// 從嫩知道只有FromUrlEncoded的header才要用key-val來送出, 其他直送payload的Json就好, 因為不知道.NET怎麼處理這樣的header鍵, 所以乾脆當作一般Ｖar送
        /// </summary>
        public Dictionary<string, string> m_ContentKeyVal = new Dictionary<string, string>();

        /// <summary>
        /// To push files
        /// </summary>
        public Dictionary<string, string> m_FilePathKeyVal = new Dictionary<string, string>();
        #endregion

        /// <summary>
        /// Key under which a top-level JSON array reply is wrapped so callers always get an object.
        /// </summary>
        public static readonly string ExListKey = "exList";
    }
}
