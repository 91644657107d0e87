using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using VRAvatar.AvatarData;

namespace VRAvatar.Networking
{
    /// <summary>
    /// Downloads avatar files (binary data, vrm) from their urls and keeps a copy in the download folder
    /// </summary>
    public class ViveDownloadService : MonoBehaviour, IDownloadService
    {
        /// <summary>
        /// Local copies live under Application.temporaryCachePath, which the operating system may
        /// clear, so a landing path is not a lasting location.
        /// </summary>
        private const string TAG = "ViveDownloadService";
        private const string DownloadFolderName = "AvatarDownloads";

        public string DownloadFolder
        {
            get { return Path.Combine(Application.temporaryCachePath, DownloadFolderName); }
        }

        /// <param name="inUrl">File url</param>
        /// <param name="downloadSuccess">Called with the file content and the path of its local copy</param>
        /// <param name="downloadFailed">Called with the error</param>
        /// <param name="inTimeout">Timeout in seconds</param>
        /// <param name="responseHeaderCallback">Called with the response headers (Dictionary&lt;string, string&gt;)</param>
        /// <param name="progressCallback">Called with the download progress (0 to 1)</param>
        public void DownloadFromUrl(string inUrl, Action<byte[], string> downloadSuccess, Action<string> downloadFailed, int inTimeout = 20, Action<object> responseHeaderCallback = null, Action<float> progressCallback = null)
        {
            // A null or empty url fails at once, inside this call, before any coroutine starts.
            if (string.IsNullOrEmpty(inUrl))
            {
                downloadFailed?.Invoke("Empty url");
                return;
            }
            StartCoroutine(DownloadCoroutine(inUrl, downloadSuccess, downloadFailed, inTimeout, responseHeaderCallback, progressCallback));
        }

        /// <summary>
        /// Sends one GET with the given timeout in seconds and reports progress every frame. On
        /// success it reports the headers, then keeps a local copy, then passes the bytes to
        /// downloadSuccess.
        /// </summary>
        private IEnumerator DownloadCoroutine(string url, Action<byte[], string> downloadSuccess, Action<string> downloadFailed, int timeout, Action<object> responseHeaderCallback, Action<float> progressCallback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                request.timeout = timeout;
                UnityWebRequestAsyncOperation operation = request.SendWebRequest();
                while (!operation.isDone)
                {
                    // Mathf.Max turns any negative progress value into 0, so callers only ever see
                    // values from 0 to 1.
                    progressCallback?.Invoke(Mathf.Max(0f, request.downloadProgress));
                    yield return null;
                }

                // Any result other than Success ends here. Progress 1 and the response headers are
                // reported only for a successful download.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("[" + TAG + "::DownloadFromUrl] Download failed: " + request.error + " url: " + url);
                    downloadFailed?.Invoke(request.error);
                    yield break;
                }

                progressCallback?.Invoke(1f);
                responseHeaderCallback?.Invoke(request.GetResponseHeaders());

                byte[] data = request.downloadHandler.data;
                string landingPath = string.Empty;
                // Failing to keep the local copy does not fail the download. The bytes still reach
                // downloadSuccess, but with an empty path.
                try
                {
                    Directory.CreateDirectory(DownloadFolder);
                    // Two urls that end in the same file name write to the same path, and
                    // WriteAllBytes overwrites the earlier copy.
                    landingPath = Path.Combine(DownloadFolder, GetFileName(url));
                    File.WriteAllBytes(landingPath, data);
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("[" + TAG + "::DownloadFromUrl] Could not keep a local copy: " + ex.Message);
                    landingPath = string.Empty;
                }
                downloadSuccess?.Invoke(data, landingPath);
            }
        }

        /// <summary>
        /// Uses the last segment of the url path, with invalid file name characters replaced by
        /// '_'. AbsolutePath stays percent-encoded and leaves out the query. Example: the path
        /// /a/b/model.vrm gives model.vrm, while a path ending in '/' or a url that is not absolute
        /// gives "download".
        /// </summary>
        private static string GetFileName(string url)
        {
            string name = string.Empty;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                name = Path.GetFileName(uri.AbsolutePath);
            }
            if (string.IsNullOrEmpty(name))
            {
                name = "download";
            }
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name;
        }
    }
}
