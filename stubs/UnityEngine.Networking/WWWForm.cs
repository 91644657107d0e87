// Stand-in for Unity's UnityEngine.WWWForm and the old UnityEngine.WWW (a GET through UnityWebRequest).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    // Urlencoded while it holds only fields; multipart once binary data is added, as Unity does.
    public class WWWForm
    {
        readonly List<byte[]> formData = new List<byte[]>();
        readonly List<string> fieldNames = new List<string>();
        readonly List<string> fileNames = new List<string>();
        readonly List<string> types = new List<string>();
        readonly byte[] boundary;
        bool containsFiles;

        public WWWForm()
        {
            boundary = UnityWebRequest.GenerateBoundary();
        }

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);

        public void AddField(string fieldName, string value, Encoding e)
        {
            fieldNames.Add(fieldName);
            fileNames.Add(null);
            formData.Add(e.GetBytes(value ?? ""));
            types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            containsFiles = true;
            bool isPng = contents != null && contents.Length > 8 && contents[0] == 0x89 && contents[1] == 0x50 && contents[2] == 0x4e && contents[3] == 0x47;
            if (fileName == null) fileName = fieldName + (isPng ? ".png" : ".dat");
            if (mimeType == null) mimeType = isPng ? "image/png" : "application/octet-stream";
            fieldNames.Add(fieldName);
            fileNames.Add(fileName);
            formData.Add(contents ?? Array.Empty<byte>());
            types.Add(mimeType);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var result = new Dictionary<string, string>();
                if (containsFiles) result["Content-Type"] = "multipart/form-data; boundary=\"" + Encoding.UTF8.GetString(boundary) + "\"";
                else result["Content-Type"] = "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                if (containsFiles)
                {
                    string b = Encoding.UTF8.GetString(boundary);
                    for (int i = 0; i < formData.Count; i++)
                    {
                        Write("\r\n--" + b + "\r\n");
                        Write("Content-Type: " + types[i] + "\r\n");
                        Write("Content-disposition: form-data; name=\"" + fieldNames[i] + "\"");
                        if (fileNames[i] != null) Write("; filename=\"" + fileNames[i] + "\"");
                        Write("\r\n\r\n");
                        ms.Write(formData[i], 0, formData[i].Length);
                    }
                    Write("\r\n--" + b + "--\r\n");
                }
                else
                {
                    for (int i = 0; i < formData.Count; i++)
                    {
                        if (i > 0) Write("&");
                        Write(UnityWebRequest.EscapeURL(fieldNames[i]) + "=" + UnityWebRequest.EscapeURL(Encoding.UTF8.GetString(formData[i])));
                    }
                }
                return ms.ToArray();
            }
        }
    }

    // The old WWW: starts a GET (or a POST with a form) at once; waits in a coroutine until isDone.
    [Obsolete("Use UnityWebRequest")]
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public WWW(string url, WWWForm form)
        {
            request = form == null ? UnityWebRequest.Get(url) : UnityWebRequest.Post(url, form);
            request.SendWebRequest();
        }

        public WWW(string url, byte[] postData)
        {
            request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData));
            request.SendWebRequest();
        }

        public string url => request.url;
        public bool isDone => request.isDone;
        public override bool keepWaiting => !request.isDone;
        public float progress => request.downloadProgress < 0 ? 0 : request.downloadProgress;
        public float uploadProgress => request.uploadProgress < 0 ? 0 : request.uploadProgress;
        public int bytesDownloaded => (int)request.downloadedBytes;
        public Dictionary<string, string> responseHeaders => request.GetResponseHeaders() ?? new Dictionary<string, string>();

        // Like Unity, reading the result before it is in waits for it.
        void Wait()
        {
            while (!request.isDone) System.Threading.Thread.Sleep(1);
        }

        public string error
        {
            get
            {
                Wait();
                return request.result == UnityWebRequest.Result.Success ? null : request.error;
            }
        }

        public byte[] bytes
        {
            get
            {
                Wait();
                return request.downloadHandler?.data ?? Array.Empty<byte>();
            }
        }

        public string text
        {
            get
            {
                Wait();
                return request.downloadHandler?.text ?? "";
            }
        }

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public static string EscapeURL(string s) => UnityWebRequest.EscapeURL(s);
        public static string UnEscapeURL(string s) => UnityWebRequest.UnEscapeURL(s);
        public static string UnEscapeURL(string s, Encoding e) => UnityWebRequest.UnEscapeURL(s, e);

        public void Dispose() => request.Dispose();
    }
}
