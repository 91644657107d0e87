// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: real HTTP through one shared HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        static int s_InFlight;
        internal static int InFlight => Volatile.Read(ref s_InFlight);
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = true,
            AutomaticDecompression = DecompressionMethods.All,
            UseCookies = false,
        })
        { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> m_ResponseHeaders;
        CancellationTokenSource m_Abort;
        UnityWebRequestAsyncOperation m_Operation;
        volatile bool m_IsDone;
        string m_Url;

        public UnityWebRequest() : this((string)null, kHttpVerbGET) { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(Uri uri) : this(uri?.AbsoluteUri, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }
        public UnityWebRequest(Uri uri, string method) : this(uri?.AbsoluteUri, method, null, null) { }
        public UnityWebRequest(Uri uri, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(uri?.AbsoluteUri, method, downloadHandler, uploadHandler) { }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method ?? kHttpVerbGET;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get => m_Url; set => m_Url = value; }
        public Uri uri { get => string.IsNullOrEmpty(m_Url) ? null : new Uri(m_Url); set => m_Url = value?.AbsoluteUri; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public bool useHttpContinue { get; set; } = true;
        public bool chunkedTransfer { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;

        public bool isDone => m_IsDone;
        public bool isModifiable => m_Operation == null;
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        [Obsolete] public bool isNetworkError => result == Result.ConnectionError || result == Result.DataProcessingError;
        [Obsolete] public bool isHttpError => result == Result.ProtocolError;
        public float downloadProgress { get; private set; } = -1f;
        public float uploadProgress { get; private set; } = -1f;
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            m_RequestHeaders[name] = value;
        }

        public string GetRequestHeader(string name) => m_RequestHeaders.TryGetValue(name, out var v) ? v : null;

        public string GetResponseHeader(string name)
        {
            if (m_ResponseHeaders == null || name == null) return null;
            return m_ResponseHeaders.TryGetValue(name, out var v) ? v : null;
        }

        public Dictionary<string, string> GetResponseHeaders() => m_ResponseHeaders == null ? null : new Dictionary<string, string>(m_ResponseHeaders, StringComparer.OrdinalIgnoreCase);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again.");
            m_Operation = new UnityWebRequestAsyncOperation(this);
            m_Abort = new CancellationTokenSource();
            downloadProgress = 0f;
            uploadProgress = 0f;
            if (string.IsNullOrEmpty(m_Url) || !Uri.TryCreate(m_Url, UriKind.Absolute, out var target))
            {
                Finish(Result.ConnectionError, 0, "Cannot resolve destination host", null);
            }
            else if (target.IsFile)
            {
                Task.Run(() => ReadFile(target));
            }
            else
            {
                Interlocked.Increment(ref s_InFlight);
                Task.Run(() => SendAsync(target));
            }
            return m_Operation;
        }

        [Obsolete] public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public void Abort()
        {
            if (m_IsDone || m_Abort == null) return;
            try { m_Abort.Cancel(); } catch (ObjectDisposedException) { }
        }

        void ReadFile(Uri target)
        {
            try
            {
                byte[] bytes = System.IO.File.ReadAllBytes(LocalFilePath(m_Url, target));
                Deliver(bytes, bytes.Length);
                Finish(Result.Success, 0, null, new Dictionary<string, string>());
            }
            catch (Exception ex)
            {
                Finish(Result.ConnectionError, 0, "Cannot connect to destination host: " + ex.Message, null);
            }
        }

        // "file:///" + an absolute path gives four slashes on this system: that still means the local path.
        static string LocalFilePath(string url, Uri target)
        {
            if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return target.LocalPath;
            string p = Uri.UnescapeDataString(url.Substring(5));
            if (System.IO.Path.DirectorySeparatorChar == '/')
            {
                while (p.StartsWith("//")) p = p.Substring(1);
                return p;
            }
            return target.LocalPath;
        }

        async Task SendAsync(Uri target)
        {
            var token = m_Abort.Token;
            CancellationTokenSource timeoutCts = null;
            if (timeout > 0)
            {
                timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(token);
                timeoutCts.CancelAfter(TimeSpan.FromSeconds(timeout));
                token = timeoutCts.Token;
            }
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), target);
                byte[] body = uploadHandler?.data;
                if (body != null && !string.Equals(method, kHttpVerbGET, StringComparison.OrdinalIgnoreCase) && !string.Equals(method, kHttpVerbHEAD, StringComparison.OrdinalIgnoreCase))
                {
                    message.Content = new ByteArrayContent(body);
                    string contentType = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                    if (MediaTypeHeaderValue.TryParse(contentType, out var mt)) message.Content.Headers.ContentType = mt;
                    else message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                foreach (var h in m_RequestHeaders)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                if (body != null) uploadedBytes = (ulong)body.Length;
                uploadProgress = 1f;

                using var response = await s_Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false);
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in response.Headers) headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in response.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                long total = response.Content.Headers.ContentLength ?? -1;
                if (downloadHandler != null && total > 0) downloadHandler.ReceiveContentLengthHeaderInternal((ulong)total);

                using (var stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                {
                    var buffer = new byte[65536];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
                    {
                        if (!Deliver(buffer, read)) break;
                        if (total > 0) downloadProgress = Math.Min(1f, (float)downloadedBytes / total);
                    }
                }

                int code = (int)response.StatusCode;
                if (code >= 400) Finish(Result.ProtocolError, code, "HTTP/1.1 " + code + " " + (response.ReasonPhrase ?? StatusText(code)), headers);
                else Finish(Result.Success, code, null, headers);
            }
            catch (OperationCanceledException)
            {
                bool aborted = m_Abort.IsCancellationRequested;
                Finish(Result.ConnectionError, 0, aborted ? "Request aborted" : "Request timeout", null);
            }
            catch (HttpRequestException ex)
            {
                Finish(Result.ConnectionError, 0, ex.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : ex.Message, null);
            }
            catch (Exception ex)
            {
                Finish(Result.DataProcessingError, responseCode, ex.Message, null);
            }
            finally
            {
                timeoutCts?.Dispose();
                Interlocked.Decrement(ref s_InFlight);
            }
        }

        static string StatusText(int code) => Enum.IsDefined(typeof(HttpStatusCode), code) ? ((HttpStatusCode)code).ToString() : "";

        bool Deliver(byte[] buffer, int length)
        {
            downloadedBytes += (ulong)length;
            if (downloadHandler == null) return true;
            return downloadHandler.ReceiveDataInternal(buffer, length);
        }

        // The request's state is set here; the operation then completes on the frame thread.
        void Finish(Result r, long code, string err, Dictionary<string, string> headers)
        {
            responseCode = code;
            m_ResponseHeaders = headers;
            error = err;
            if (r == Result.Success && downloadHandler != null)
            {
                try { downloadHandler.CompleteContentInternal(); }
                catch (Exception ex) { r = Result.DataProcessingError; error = ex.Message; }
                if (r == Result.Success && downloadHandler.error != null) { r = Result.DataProcessingError; error = downloadHandler.error; }
            }
            else if (downloadHandler != null && r == Result.ProtocolError)
            {
                try { downloadHandler.CompleteContentInternal(); } catch (Exception) { }
            }
            result = r;
            downloadProgress = 1f;
            uploadProgress = 1f;
            m_IsDone = true;
            m_Operation.Complete();
        }

        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
            if (disposeCertificateHandlerOnDispose) certificateHandler?.Dispose();
        }

        // Factories
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.AbsoluteUri);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Delete(Uri uri) => Delete(uri.AbsoluteUri);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Head(Uri uri) => Head(uri.AbsoluteUri);

        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(Uri uri, byte[] bodyData) => Put(uri.AbsoluteUri, bodyData);
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(Uri uri, string bodyData) => Put(uri.AbsoluteUri, bodyData);

        // Post(url, string) sends the text urlencoded, as Unity does.
        public static UnityWebRequest Post(string uri, string postData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (!string.IsNullOrEmpty(postData))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(WWWTranscoder.DataEncode(postData));
                request.uploadHandler = new UploadHandlerRaw(bytes) { contentType = "application/x-www-form-urlencoded" };
            }
            return request;
        }
        public static UnityWebRequest Post(Uri uri, string postData) => Post(uri.AbsoluteUri, postData);

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (!string.IsNullOrEmpty(postData))
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData)) { contentType = contentType };
            return request;
        }
        public static UnityWebRequest Post(Uri uri, string postData, string contentType) => Post(uri.AbsoluteUri, postData, contentType);

        public static UnityWebRequest PostWwwForm(string uri, string form) => Post(uri, form);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (formData != null)
            {
                byte[] data = formData.data;
                if (data.Length > 0)
                    request.uploadHandler = new UploadHandlerRaw(data);
                foreach (var h in formData.headers) request.SetRequestHeader(h.Key, h.Value);
            }
            return request;
        }
        public static UnityWebRequest Post(Uri uri, WWWForm formData) => Post(uri.AbsoluteUri, formData);

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            foreach (var kv in formFields) form.AddField(kv.Key, kv.Value);
            return Post(uri, form);
        }

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections) => Post(uri, multipartFormSections, GenerateBoundary());

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            byte[] data = SerializeFormSections(multipartFormSections, boundary);
            request.uploadHandler = new UploadHandlerRaw(data) { contentType = "multipart/form-data; boundary=" + Encoding.UTF8.GetString(boundary) };
            return request;
        }

        public static byte[] GenerateBoundary()
        {
            var bytes = new byte[40];
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            var rnd = new System.Random();
            for (int i = 0; i < bytes.Length; i++) bytes[i] = (byte)chars[rnd.Next(chars.Length)];
            return bytes;
        }

        public static byte[] SerializeFormSections(List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            var ms = new System.IO.MemoryStream();
            string b = Encoding.UTF8.GetString(boundary);
            void Write(string s) { var bytes = Encoding.UTF8.GetBytes(s); ms.Write(bytes, 0, bytes.Length); }
            foreach (var section in multipartFormSections)
            {
                Write("\r\n--" + b + "\r\n");
                string disposition = "form-data";
                if (!string.IsNullOrEmpty(section.sectionName)) disposition += "; name=\"" + section.sectionName + "\"";
                if (!string.IsNullOrEmpty(section.fileName)) disposition += "; filename=\"" + section.fileName + "\"";
                Write("Content-Disposition: " + disposition + "\r\n");
                if (!string.IsNullOrEmpty(section.contentType)) Write("Content-Type: " + section.contentType + "\r\n");
                Write("\r\n");
                var data = section.sectionData ?? Array.Empty<byte>();
                ms.Write(data, 0, data.Length);
            }
            Write("\r\n--" + b + "--");
            return ms.ToArray();
        }

        public static Dictionary<string, string> SerializeSimpleForm(Dictionary<string, string> formFields)
        {
            return formFields;
        }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e) => s == null ? null : WWWTranscoder.URLEncode(s, e);
        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);
        public static string UnEscapeURL(string s, Encoding e) => s == null ? null : WWWTranscoder.URLDecode(s, e);

        public static void ClearCookieCache() { }
        public static void ClearCookieCache(Uri uri) { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        // isDone turns true and completed fires on the frame thread.
        internal void Complete() => Cysharp.Threading.Tasks.PlayerLoopHelper.RunOnMainThread(SetDone);
    }

    // Unity's form and URL encoding.
    internal static class WWWTranscoder
    {
        // Unity escapes like this: space as '+', letters, digits and -_.* kept, all else %XX (lower-case hex).
        public static string URLEncode(string s, Encoding e)
        {
            var bytes = e.GetBytes(s);
            var sb = new StringBuilder(bytes.Length * 3);
            foreach (byte b in bytes)
            {
                char c = (char)b;
                if (c == ' ') sb.Append('+');
                else if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        public static string URLDecode(string s, Encoding e)
        {
            var bytes = new List<byte>(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '+') bytes.Add((byte)' ');
                else if (c == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.AddRange(e.GetBytes(c.ToString()));
            }
            return e.GetString(bytes.ToArray());
        }

        // Post(url, string): encodes the characters that a form body must not hold raw.
        public static string DataEncode(string s)
        {
            var sb = new StringBuilder(s.Length);
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if (b < 0x20 || b >= 0x7f || c == ' ' || c == '"' || c == '%' || c == '\'' || c == '<' || c == '>' || c == '\\' || c == '`')
                    sb.Append('%').Append(b.ToString("X2"));
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
