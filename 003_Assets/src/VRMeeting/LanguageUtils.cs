using System;
using UnityEngine;

namespace VRMeeting
{
    // The languages of the app's texts and of the captions.
    public static class LanguageUtils
    {
        public const string DEFAULT_LANGUAGE = "en-US";

        /// <summary>
        /// Codes the app texts may use. GetDefaultLanguage accepts a system language only if it is
        /// listed here.
        /// </summary>
        private static readonly string[] SupportedLanguages = new string[]
        {
            "en-US", "zh-TW", "zh-CN", "ja-JP", "ko-KR", "fr-FR", "de-DE", "es-ES", "it-IT"
        };

        /// <summary>
        /// Captions accept everything above plus pt-BR and ru-RU.
        /// </summary>
        private static readonly string[] SupportedCaptionLanguages = new string[]
        {
            "en-US", "zh-TW", "zh-CN", "ja-JP", "ko-KR", "fr-FR", "de-DE", "es-ES", "it-IT", "pt-BR", "ru-RU"
        };

        public static bool IsLanguageSupported(string languageCode)
        {
            // Exact, case-sensitive match: "en-us" and "en" are not supported, and null gives
            // false.
            return Array.IndexOf(SupportedLanguages, languageCode) >= 0;
        }

        public static bool IsCaptionLanguageSupported(string languageCode)
        {
            return Array.IndexOf(SupportedCaptionLanguages, languageCode) >= 0;
        }

        // The system language when the app supports it, otherwise English.
        public static void GetDefaultLanguage(ref string languageCode)
        {
            string systemLanguage;
            if (GetSystemLanguage(out systemLanguage) && IsLanguageSupported(systemLanguage))
            {
                languageCode = systemLanguage;
                return;
            }
            languageCode = DEFAULT_LANGUAGE;
        }

        public static bool GetSystemLanguage(out string languageCode)
        {
            // Unlisted languages still set en-US but return false, so the out value is always
            // usable.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.ChineseTraditional:
                    languageCode = "zh-TW";
                    return true;
                // Chinese with no script given maps to simplified.
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    languageCode = "zh-CN";
                    return true;
                case SystemLanguage.Japanese:
                    languageCode = "ja-JP";
                    return true;
                case SystemLanguage.Korean:
                    languageCode = "ko-KR";
                    return true;
                case SystemLanguage.French:
                    languageCode = "fr-FR";
                    return true;
                case SystemLanguage.German:
                    languageCode = "de-DE";
                    return true;
                case SystemLanguage.Spanish:
                    languageCode = "es-ES";
                    return true;
                case SystemLanguage.Italian:
                    languageCode = "it-IT";
                    return true;
                case SystemLanguage.English:
                    languageCode = "en-US";
                    return true;
                default:
                    languageCode = DEFAULT_LANGUAGE;
                    return false;
            }
        }

        // The sign-in page takes "en", "zh-TW", "zh-CN", "ja" ... as its hl parameter.
        public static bool ConvertLangCodeToTellemexLoginPageLangCode(string languageCode, out string loginPageLangCode)
        {
            // Null or empty falls back to "en" and reports false.
            if (string.IsNullOrEmpty(languageCode))
            {
                loginPageLangCode = "en";
                return false;
            }

            switch (languageCode)
            {
                // Chinese keeps its region, since the two scripts need different pages.
                case "zh-TW":
                case "zh-CN":
                    loginPageLangCode = languageCode;
                    return true;
                default:
                    // Other codes drop the region: "ja-JP" gives "ja", "pt-BR" gives "pt". A code
                    // without a dash passes unchanged.
                    int dash = languageCode.IndexOf('-');
                    loginPageLangCode = dash > 0 ? languageCode.Substring(0, dash) : languageCode;
                    // Reports whether the full code is an app language, so "pt-BR" yields "pt" but
                    // false.
                    return IsLanguageSupported(languageCode);
            }
        }
    }
}
