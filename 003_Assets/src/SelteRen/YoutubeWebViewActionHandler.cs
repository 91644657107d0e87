/*
 * Handles YouTube links the same way as other video handlers. A link is recognized by host and by
 * an 11-character video id, then redirected to a local page, file/youtubeV2.html, with that id and
 * a start time. The current time on the regular YouTube site is read through JavaScript on its
 * movie_player element. On mobile, YouTube pages are forced into desktop view, and redirect,
 * reload and desktop-mode URLs are kept out of history.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace SelteRen
{
    public class YoutubeWebViewActionHandler : IVVideoWebViewActionHandler
    {
        public static readonly string ContentProviderYouTube = "YouTube";
        
        private static Regex regexYoutubeExtractId = new Regex(YoutubeLinkRegex, RegexOptions.Compiled);

        private const string YoutubeLinkRegex = @"(?:.+?)?(?:\/v\/|watch\/|\?v=|\&v=|youtu\.be\/|\/v=|^youtu\.be\/)([a-zA-Z0-9_-]{11})+";
        private static string[] validYoutubeAuthorities = new string[]{"m.youtube.com", "youtube.com", "www.youtube.com","youtu.be", "www.youtu.be"};

        public override bool IsHandledUrl(string url)
        {
            if(url.Contains("file/youtubeV2.html"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Local player pages and URLs containing pbjreload are always skipped; desktop-mode URLs
        /// are skipped only on mobile.
        /// </summary>
        public override bool IsSkipUrlToHistory(string url)
        {
            if (IsHandledUrl(url) || url.Contains("pbjreload"))
            {
                return true;
            }

            if (Application.isMobilePlatform && url.Contains("app=desktop"))
            {
                return true;
            }
            
            return false;
        }

        protected override void InitCotentType()
        {
            SetCotentType(ContentProviderYouTube, "OnYouTubeVideoStateChanged", "OnYouTubeVideoReady");
        }

        public override bool IsFitContentProvider(string Url)
        {
            if(string.IsNullOrEmpty(Url))
            {
                Debug.LogError("[YoutubeWebViewActionHandler::IsFitContentProvider] url is null !!");
                return false;
            }
            if(IsYouTubeVideoPath(Url))
            {
                return true;
            }
            if(IsHandledUrl(Url))
            {
                return true;
            }
            return false;
        }

        public override bool IsUrlAutoChangeUA(string Url)
        {
            return CheckIsYoutube(Url);
        }

        /// <summary>
        /// Both conditions are required: a YouTube host and an extractable id. A channel page on
        /// youtube.com without a video id therefore fails.
        /// </summary>
        public static bool IsYouTubeVideoPath(string url)
        {
            if(CheckIsYoutube(url) && !string.IsNullOrEmpty(ExtractYouTubeVideoIdFromUri(new Uri(url))))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the id in videoIdentify so that GetStreamingHtmlPath can rebuild the page URL
        /// with a new play time.
        /// </summary>
        public override string GetHandledUrl(WebViewContentHandler.WebViewData data)
        {
            videoIdentify = ExtractYouTubeVideoIdFromUri(new Uri(data.Url));
            return GetStreamingHtmlPath(data.PlayTime);
        }

        public override string GetStreamingHtmlPath(float playTime = 0.0F)
        {
            return GetStreamingHtmlPathByIdentify(videoIdentify, playTime);
        }

        public override string GetStreamingHtmlPathByIdentify(string videoId, float playTime = 0.0F)
        {
            return "" + GrpcServiceUtils.GetWebViewHttpServiceAddress() + "file/youtubeV2.html?video=" + videoId + "&time=" + playTime;
        }

        //判別連結是否為Youtube
        public static bool CheckIsYoutube(string uri) 
        {
            // UriBuilder also accepts strings without a scheme; parse failures are swallowed and
            // return false.
            try 
            {
                string authority = new UriBuilder(uri).Uri.Authority.ToLower();

                foreach (string contains in validYoutubeAuthorities) 
                {
                    if (authority.Contains(contains)) 
                    {
                        return true;
                    }
                }

            } 
            catch (Exception) 
            {
                // Ignore.
            }
            return false;
        }
        
        //拿出影片id
        public static string ExtractYouTubeVideoIdFromUri(Uri uri)
        {
            try
            {
                Match match = regexYoutubeExtractId.Match(uri.ToString());
                if (match.Success)
                {
                    // Returns null when there is no match or an exception is caught.
                    return match.Groups[1].Value;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public override void GetCurrentVideoTimeByNativeSite(Action<string> resultCallback, Action failCallback = null)
        {
            // Runs on the regular YouTube page, not the local player; the evaluated result is
            // passed to resultCallback by ExecuteEvalJS.
            string playerJavaScript = string.Format("ytplayer = document.getElementById(\"movie_player\");ytplayer.getCurrentTime();");
            Debug.Log("[YoutubeWebViewActionHandler::GetCurrentVideoTime] evalJS: " + playerJavaScript);
            StartCoroutine(ExecuteEvalJS(playerJavaScript, resultCallback, failCallback));
        }

        public override void DoUrlChangedOnFreedomMode(string url, string title)
        {
            Debug.Log("[YoutubeWebViewActionHandler::DoUrlChangedOnFreedomMode]" );
            // On desktop platforms, the URL is left untouched.
            if(!Application.isMobilePlatform)
            {
                return;
            }
            if(CheckIsYoutube(url))
            {
                ForceToDesktopViewMode(url);
            }
        }
    }
}
