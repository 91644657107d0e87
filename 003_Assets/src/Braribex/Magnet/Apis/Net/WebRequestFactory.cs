using System;
using System.Net;

namespace Braribex.Magnet.Apis.Net
{
    /// <summary>Creates the HTTP requests of the api, with its common settings.</summary>
    public class WebRequestFactory
    {
        /// <summary>
        /// 30000 ms is 30 seconds. It applies both to getting the response and to each stream read
        /// or write.
        /// </summary>
        private const int DefaultTimeoutInMilli = 30000;
        private static readonly WebRequestFactory Instance = new WebRequestFactory();

        public static WebRequestFactory GetInstance()
        {
            return Instance;
        }

        public HttpWebRequest GetHttpWebRequest(Uri uri)
        {
            if (uri == null)
            {
                // Null is rejected here, before it reaches WebRequest.Create.
                throw new ArgumentNullException("uri");
            }
#pragma warning disable SYSLIB0014
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
#pragma warning restore SYSLIB0014
            request.Timeout = DefaultTimeoutInMilli;
            request.ReadWriteTimeout = DefaultTimeoutInMilli;
            return request;
        }

        public HttpWebRequest GetHttpWebRequest(string uri)
        {
            // Null or relative text throws from the Uri constructor.
            return GetHttpWebRequest(new Uri(uri));
        }
    }
}
