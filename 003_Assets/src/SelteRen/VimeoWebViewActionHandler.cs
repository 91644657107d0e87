/*
 * Recognizes Vimeo links and redirects them to a local page, file/vimeoV2.html, served from
 * GrpcServiceUtils' web-view address with the video id and start time. Playback is driven by
 * evaluating JavaScript on that page's videoPlayer. Volume, current time and duration queries are
 * asynchronous: the page posts a tagged message back through window.vuplex, OnMessage passes each
 * message to three matchers, and the matching one invokes the stored callback. Only one callback
 * per query kind is held, so a newer request replaces an older pending one.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace SelteRen
{
    public class VimeoWebViewActionHandler : IVVideoWebViewActionHandler
    {
        public static readonly string ContentProviderVimeo = "Vimeo";

        /// <summary>
        /// The pattern is a const, so it is available here even though it is declared after this
        /// initializer.
        /// </summary>
        private static Regex regexVimeoExtractId = new Regex(VimeoLinkRegex, RegexOptions.Compiled);

        private const string VimeoLinkRegex = @"^https?:\/\/(?:www\.|player\.)?vimeo.com\/(?:channels\/(?:\w+\/)?|groups\/([^\/]*)\/videos\/|album\/(\d+)\/video\/|video\/|)(\d+)(?:$|\/|\?)(?:[?]?.*)$";

        /// <summary>
        /// Matched by substring against the lowercased authority, so subdomains containing
        /// vimeo.com pass.
        /// </summary>
        private static string[] validVimeoAuthorities = new string[]{"vimeo.com", "www.vimeo.com", "player.vimeo.com"};

        private Action<string> getVolumeResultCallback;
        private Action<string> getCurrentVideoTimeResultCallback;
        private Action<string> getDurationResultCallback;

        public override bool IsHandledUrl(string url)
        {
            if(url.Contains("file/vimeoV2.html"))
            {
                return true;
            }
            return false;
        }

        protected override void InitCotentType()
        {
            SetCotentType(ContentProviderVimeo, "OnVimeoVideoStateChanged", "OnVimeoVideoReady");
        }

        /// <summary>
        /// Accepts either an external Vimeo link that yields an id or an already redirected local
        /// page URL.
        /// </summary>
        public override bool IsFitContentProvider(string Url)
        {
            if(string.IsNullOrEmpty(Url))
            {
                Debug.LogError("[VimeoWebViewActionHandler::IsFitContentProvider] url is null !!");
                return false;
            }
            if(CheckIsVimeo(Url) && !string.IsNullOrEmpty(ExtractVimeoVideoIdFromUri(new Uri(Url))))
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
            return CheckIsVimeo(Url);
        }

        /// <summary>
        /// Stores the id in videoIdentify so that later GetStreamingHtmlPath calls reuse it.
        /// </summary>
        public override string GetHandledUrl(WebViewContentHandler.WebViewData data)
        {
            videoIdentify = ExtractVimeoVideoIdFromUri(new Uri(data.Url));
            return GetStreamingHtmlPath(data.PlayTime);
        }

        public override string GetStreamingHtmlPath(float playTime = 0.0F)
        {
            return GetStreamingHtmlPathByIdentify(videoIdentify, playTime);
        }

        public override string GetStreamingHtmlPathByIdentify(string videoId, float playTime = 0.0F)
        {
            // Example: id 123456 and playTime 30 produce
            // <address>file/vimeoV2.html?video=123456&time=30.
            return "" + GrpcServiceUtils.GetWebViewHttpServiceAddress() + "file/vimeoV2.html?video=" + videoId + "&time=" + playTime;
        }

        //驗證連結→判別是否為Vimeo連結
        public static bool CheckIsVimeo(string uri)
        {
            try
            {
                // UriBuilder also accepts strings without a scheme; malformed input throws and
                // ends up returning false.
                string authority = new UriBuilder(uri).Uri.Authority.ToLower();
                foreach (string contains in validVimeoAuthorities)
                {
                    if (authority.Contains(contains))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        
        public static string ExtractVimeoVideoIdFromUri(Uri uri)
        {
            try
            {
                Match match = regexVimeoExtractId.Match(uri.ToString());
                if (match.Success)
                {
                    // Returns null on no match or when an exception is caught, for example a null
                    // uri.
                    return match.Groups[3].Value;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public override void OnMessage(string type, string value) 
        {
            base.OnMessage(type, value);
            Debug.Log("[VimeoWebViewActionHandler::OnMessage] " + type + ", " + value);
            OnGetVolume(type, value);
            OnGetCurrentTime(type, value);
            OnGetDuration(type, value);
        }

        /// <summary>
        /// Reports "0" immediately and never calls failCallback.
        /// </summary>
        public override void GetCurrentVideoTimeByNativeSite(Action<string> resultCallback, Action failCallback = null)
        {
            resultCallback(0.ToString());
        }

        public override void DoPlay()
        {
            string js = "videoPlayer.play();";
            Debug.Log("[VimeoWebViewActionHandler::Play] evalJS: " + js);
            webView.EvalJS(js, null);
        }

        public override void DoPause()
        {
            string js = "videoPlayer.pause();";
            Debug.Log("[VimeoWebViewActionHandler::Pause] evalJS: " + js);
            webView.EvalJS(js, null);
        }

        public override void GetVolume(Action<string> resultCallback, Action failCallback = null)
        {
            // The volume is multiplied by 100, so a player volume of 0.5 arrives as 50.
            string js = 
                "videoPlayer.getVolume()" +
                ".then(function(volume)\r\n{\r\nvar nowMsg = \"OnVimeoGetVolume,\" + (volume*100);\r\nconsole.log(nowMsg);\r\nif (typeof window.vuplex !== \"undefined\") \r\n{\r\n" +
                "        window.vuplex.postMessage({ type: 'OnMessage', value: nowMsg });\r\n}\r\n});";

            getVolumeResultCallback = resultCallback;
            // With null callbacks, the result comes only through the posted message handled by
            // OnGetVolume.
            StartCoroutine(this.ExecuteEvalJS(js, null, null));
        }

        private void OnGetVolume(string type, string value) 
        {
            // Each matcher tests whether type contains its own tag, so one message triggers at
            // most the callback whose tag it carries.
            if(type.Contains("OnVimeoGetVolume"))
            {
                getVolumeResultCallback?.Invoke(value);
            }
        }

        public override void GetCurrentVideoTime(Action<string> resultCallback, Action failCallback = null)
        {
            string js =
                "videoPlayer.getCurrentTime()" +
                ".then(function(sec)\r\n{\r\nvar nowMsg = \"OnVimeoGetCurrentTime,\" + sec;\r\nconsole.log(nowMsg);\r\nif (typeof window.vuplex !== \"undefined\") \r\n{\r\n" +
                "        window.vuplex.postMessage({ type: 'OnMessage', value: nowMsg });\r\n}\r\n});";

            getCurrentVideoTimeResultCallback = resultCallback;
            StartCoroutine(this.ExecuteEvalJS(js, null, null));
            
        }

        private void OnGetCurrentTime(string type, string value) 
        {
            if(type.Contains("OnVimeoGetCurrentTime"))
            {
                getCurrentVideoTimeResultCallback?.Invoke(value);
            }
        }

        public override void GetVideoDuration(Action<string> resultCallback, Action failCallback = null)
        {
            string js =
                "videoPlayer.getDuration()" +
                ".then(function(sec)\r\n{\r\nvar nowMsg = \"OnVimeoGetDuration,\" + sec;\r\nconsole.log(nowMsg);\r\nif (typeof window.vuplex !== \"undefined\") \r\n{\r\n" +
                "        window.vuplex.postMessage({ type: 'OnMessage', value: nowMsg });\r\n}\r\n});";

            getDurationResultCallback = resultCallback;
            StartCoroutine(this.ExecuteEvalJS(js, null, null));
        }

        private void OnGetDuration(string type, string value) 
        {
            if(type.Contains("OnVimeoGetDuration"))
            {
                getDurationResultCallback?.Invoke(value);
            }
        }
  
        /// <summary>
        /// Only on mobile platforms are Vimeo pages forced into desktop view.
        /// </summary>
        public override void DoUrlChangedOnFreedomMode(string url, string title)
        {
            Debug.Log("[VimeoWebViewActionHandler::DoUrlChangedOnFreedomMode]" );
            if(!Application.isMobilePlatform)
            {
                return;
            }
            if(CheckIsVimeo(url))
            {
                ForceToDesktopViewMode(url);
            }
        }
    }
}
