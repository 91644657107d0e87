using System;

namespace VRMeeting
{
    // The web pages the app opens: legal texts, help, stores and the avatar web site.
    public static class UrlUtils
    {
        /// <summary>
        /// Every public URL below is a const built from one of these two roots, so each is fixed at
        /// compile time. Callers in other assemblies keep the value they were compiled against
        /// until they are rebuilt.
        /// </summary>
        private const string WebRoot = "https://www.example.com/";
        /// <summary>
        /// The CN constants are built on this root; all the others use WebRoot.
        /// </summary>
        private const string WebRootCn = "https://www.example.cn/";

        /// <summary>
        /// Language variants differ only in the lang query value, such as en-US, zh-TW or zh-CN.
        /// </summary>
        public const string PrivacyEN = WebRoot + "legal/privacy?lang=en-US";
        public const string PrivacyCHT = WebRoot + "legal/privacy?lang=zh-TW";
        public const string PrivacyCHS = WebRoot + "legal/privacy?lang=zh-CN";
        public const string PrivacyCHSVFB = WebRootCn + "legal/privacy?lang=zh-CN";
        public const string UsageTrackingPrivacy = WebRoot + "legal/usage-tracking";
        public const string UsageTrackingPrivacyCN = WebRootCn + "legal/usage-tracking";

        public const string VRTermsOfUseEN = WebRoot + "legal/terms-of-use?lang=en-US";
        public const string VRTermsOfUseCHT = WebRoot + "legal/terms-of-use?lang=zh-TW";
        public const string VRTermsOfUseCHS = WebRoot + "legal/terms-of-use?lang=zh-CN";
        public const string ViveVRTermsOfUseEN = WebRoot + "legal/vr-terms-of-use?lang=en-US";
        public const string ViveVRTermsOfUseCHT = WebRoot + "legal/vr-terms-of-use?lang=zh-TW";
        public const string ViveVRTermsOfUseCN = WebRootCn + "legal/vr-terms-of-use?lang=zh-CN";
        public const string ViewerTermsOfUseEN = WebRoot + "legal/viewer-terms-of-use?lang=en-US";
        public const string ViewerTermsOfUseCHT = WebRoot + "legal/viewer-terms-of-use?lang=zh-TW";
        public const string ViewerTermsOfUseCHS = WebRoot + "legal/viewer-terms-of-use?lang=zh-CN";
        public const string BraribexAccountTermsEN = WebRoot + "legal/account-terms?lang=en-US";
        public const string BraribexAccountTermsCHT = WebRoot + "legal/account-terms?lang=zh-TW";
        public const string BraribexAccountTermsCHS = WebRoot + "legal/account-terms?lang=zh-CN";
        public const string ViverseBusinessAddendumWW = WebRoot + "legal/business-addendum";
        public const string ViverseBusinessAddendumCN = WebRootCn + "legal/business-addendum";
        public const string ThirdPartyInfoUrl = WebRoot + "legal/third-party";
        public const string ChinaICPUrl = WebRootCn + "icp";

        public const string AltatroContactUsUrlEN = WebRoot + "contact?lang=en-US";
        public const string AltatroContactUsUrlCHT = WebRoot + "contact?lang=zh-TW";
        public const string AltatroContactUsUrlCHS = WebRoot + "contact?lang=zh-CN";
        public const string AltatroContactUsUrlCHSVFB = WebRootCn + "contact?lang=zh-CN";
        public const string AltatroContactUsUrlJP = WebRoot + "contact?lang=ja-JP";

        public const string SyncHomePageUrl = WebRoot + "sync";
        public const string ViveSyncFAQUrl = WebRoot + "sync/faq";
        public const string ViveSyncUserGuideUrl = WebRoot + "sync/user-guide";
        public const string ForgetPasswordUrl = WebRoot + "account/forgot-password";
        /// <summary>
        /// Private, so callers reach it only through GetCreateTellemexAccountUrl.
        /// </summary>
        private const string CreateAccountUrl = WebRoot + "account/sign-up";

        public const string VersionCheckDownloadGeneralLinkVFB = WebRoot + "download";
        public const string VersionCheckDownloadGeneralLinkVFBCN = WebRootCn + "download";
        public const string VersionCheckDownloadGoogleStoreLinkVFB = WebRoot + "download/android";
        public const string VersionCheckDownloadIOSLinkVFB = WebRoot + "download/ios";
        public const string VersionCheckDownloadIOSLinkVFBCN = WebRootCn + "download/ios";

        public const string AvatarCreatorAndroidStoreUrl = WebRoot + "download/avatar-creator/android";
        public const string AvatarCreatorAppleStoreUrl = WebRoot + "download/avatar-creator/ios";
        public const string AvatarCreatorApkUrl = WebRoot + "download/avatar-creator/apk";

        public const string AvatarWebRootUrlGlobal_PRD = "https://avatar.example.com/";
        public const string AvatarWebRootUrlGlobal_STG = "https://avatar-stage.example.com/";
        public const string AvatarWebRootUrlCn_PRD = "https://avatar.example.cn/";
        public const string AvatarWebRootUrlCn_STG = "https://avatar-stage.example.cn/";
        /// <summary>
        /// Same string as WebRoot, so the global production web root shares a host with the legal
        /// and download pages.
        /// </summary>
        public const string ViverseWebRootUrlGlobal_PRD = WebRoot;
        public const string ViverseWebRootUrlGlobal_STG = "https://stage.example.com/";

        // Chosen by the server environment at sign-in.
        public static string AvatarWebRootUrl = AvatarWebRootUrlGlobal_PRD;
        /// <summary>
        /// These are writable statics. AvatarWebUrl and IsAvatarWebCallbackUrl read
        /// AvatarWebRootUrl on every call, so a change applies to the next URL built or checked.
        /// </summary>
        public static string ViverseWebRootUrl = ViverseWebRootUrlGlobal_PRD;

        private const string AvatarWebCallbackPath = "avatar/callback";

        public static string GetCreateTellemexAccountUrl()
        {
            return CreateAccountUrl;
        }

        public static string AvatarWebUrl(string languageCode, eViverseWebPage page)
        {
            string root = AvatarWebRootUrl;
            // A root assigned without a trailing slash still gets exactly one separator before the
            // language.
            if (!root.EndsWith("/"))
            {
                root += "/";
            }
            // Null or empty falls back to en-US. Any other code is escaped as given and is not
            // checked.
            string lang = string.IsNullOrEmpty(languageCode) ? "en-US" : Uri.EscapeDataString(languageCode);
            // The page segment is the enum member name, so renaming a member changes the URL.
            return root + lang + "/" + page.ToString() + "?callback=" + Uri.EscapeDataString(root + AvatarWebCallbackPath);
        }

        // The avatar web site goes to its callback page when the avatar is done.
        public static bool IsAvatarWebCallbackUrl(string url)
        {
            // Null or empty is never a callback.
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            // Uses the same slash rule as AvatarWebUrl, so the prefix equals the callback sent
            // there. The test ignores case and only checks the prefix, so a callback carrying a
            // query string still matches.
            string root = AvatarWebRootUrl.EndsWith("/") ? AvatarWebRootUrl : AvatarWebRootUrl + "/";
            return url.StartsWith(root + AvatarWebCallbackPath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
