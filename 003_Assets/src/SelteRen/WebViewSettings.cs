using System;

namespace SelteRen
{
    /// <summary>
    /// Default pages of the web view: the loading page shown before a url is set and the search engine used for typed keywords
    /// </summary>
    public static class WebViewSettings
    {
        public const string LoadingPageUrl = "about:blank";
        public const string GoogleSearchUrl = "https://www.google.com/";
        public const string GoogleSearchWithKeywordUrl = "https://www.google.com/search?q=";
        public const string BaiduSearchUrl = "https://www.baidu.com/";
        public const string BaiduSearchWithKeywordUrl = "https://www.baidu.com/s?wd=";

        /// <summary>
        /// Debug switch: use baidu as the default search engine outside China too
        /// </summary>
        public static bool ForceUseDefaultBaidu = false;

        private static bool IsUseBaidu
        {
            // This is read on every call, so changing ForceUseDefaultBaidu affects the next search
            // url.
            get { return ForceUseDefaultBaidu || VRMeeting.Version.IsChinaSku; }
        }

        public static string GetLoadingPageUrl()
        {
            return LoadingPageUrl;
        }

        public static bool IsLoadingPageUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            // Surrounding whitespace and case are ignored, so " About:Blank " matches. Null or
            // empty is never the loading page.
            return url.Trim().Equals(LoadingPageUrl, StringComparison.OrdinalIgnoreCase);
        }

        public static string GetDefaultSearchUrl()
        {
            return IsUseBaidu ? BaiduSearchUrl : GoogleSearchUrl;
        }

        public static string GetSearchUrlWithKeyword(string keyword)
        {
            string prefix = IsUseBaidu ? BaiduSearchWithKeywordUrl : GoogleSearchWithKeywordUrl;
            // The keyword is percent-escaped, so "a b" becomes "a%20b". A null keyword gives the
            // bare prefix.
            return prefix + Uri.EscapeDataString(keyword ?? string.Empty);
        }
    }
}
