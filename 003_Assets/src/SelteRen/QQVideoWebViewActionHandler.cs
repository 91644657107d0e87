/*
 * Binds the video handler to one provider. It recognises the local player page by path, builds
 * that page's URL from a video identifier and a start time, and, once the player is ready, fetches
 * the video's title from a remote info service and shows it in the web view.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace SelteRen
{
    public class QQVideoWebViewActionHandler : IVVideoWebViewActionHandler
    {
        public static readonly string ContentProvider = "qq";

        public override bool IsHandledUrl(string url)
        {
            // Substring match, so any URL containing the player page path counts, whatever its
            // host or query.
            if (url.Contains("file/qqV2.html"))
            {
                return true;
            }

            return false;
        }

        public override bool IsSkipUrlToHistory(string url)
        {
            if (IsHandledUrl(url))
            {
                return true;
            }

            return false;
        }

        protected override void InitCotentType()
        {
            SetCotentType(ContentProvider, "OnQqVideoStateChanged", "OnQqVideoReady");
        }

        /// <summary>
        /// Only the own player page counts as this provider. In the base OnUrlChanged, such a URL
        /// returns early outside preview mode, and in preview mode it is reopened through
        /// ChangeToOwnHtmlPlayer.
        /// </summary>
        public override bool IsFitContentProvider(string Url)
        {
            if (string.IsNullOrEmpty(Url))
            {
                Debug.LogError("[QQVideoWebViewActionHandler::IsFitContentProvider] url is null !!");
                return false;
            }

            if (IsHandledUrl(Url))
            {
                return true;
            }

            return false;
        }

        public override string GetHandledUrl(WebViewContentHandler.WebViewData data)
        {
            return data.Url;
        }

        public override string GetStreamingHtmlPath(float playTime = 0)
        {
            return GetStreamingHtmlPathByIdentify(videoIdentify, playTime);
        }

        /// <summary>
        /// For example, identify abc and playTime 12 give the service address followed by
        /// file/qqV2.html?video=abc&amp;time=12.
        /// </summary>
        public override string GetStreamingHtmlPathByIdentify(string identify, float playTime = 0)
        {
            return "" +
                GrpcServiceUtils.GetWebViewHttpServiceAddress() + "file/qqV2.html" +
                "?" + "video=" + identify +
                "&" + "time=" + playTime;
        }

        protected override void OnVideoReady()
        {
            // The base call runs first, so readiness and forced play are handled before the title
            // request starts.
            base.OnVideoReady();
            Debug.Log("[QQVideoWebViewActionHandler][OnVideoReady]");
            StartCoroutine(GetTitle(videoIdentify));
        }


        public IEnumerator GetTitle(string videoId)
        {
            Debug.Log("[QQVideoWebViewActionHandler][GetTitle] " + videoId);
            string path = "https://vv.video.qq.com/getinfo?otype=json&vid=" + videoId;
            UnityWebRequest tempRequest = UnityWebRequest.Get(path);
            yield return tempRequest.SendWebRequest();

            // A network or HTTP error leaves the title unchanged.
            if (tempRequest.isNetworkError || tempRequest.isHttpError)
            {
                Debug.LogWarning("[QQVideoWebViewActionHandler][GetTitle]" + tempRequest.error);
                yield break;
            }
            string tempXmlFile = tempRequest.downloadHandler.text;
            // The title is cut out by text search, not by parsing. The marker is 6 characters
            // long, so for a body containing "ti":"Hello", temp starts at the marker, the next
            // quote after position 6 is at 11, and Substring(6, 5) yields Hello. A missing marker
            // or closing quote leaves the title unchanged.
            int index = tempXmlFile.IndexOf("\"ti\":\"");
            if (index < 0)
            {
                yield break;
            }
            string temp = tempXmlFile.Substring(index);
            int index2 = temp.IndexOf("\"", 6);
            if (index2 < 0)
            {
                yield break;
            }
            string title = temp.Substring(6, index2 - 6);
            webView.ChangeTitle(title);
        }

    }
}
