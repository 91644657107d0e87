using System;
using System.IO;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The sign-in web page's OAuth client (id, secret, scopes) and the chosen login url option.
    /// The client and the page urls are read from the setting file ViverseHomeLoginAuthInfo.json (persistent data
    /// folder, else StreamingAssets); nothing secret is kept in the code. The sign-in page sends the browser back to
    /// the redirect url with "code" and "state" (state=ViverseHome, or ViverseHome&op=sign-up-mvr after a sign-up).
    /// </summary>
    public static class ViverseHomeLoginAuthInfo
    {
        public const string SETTING_FILENAME = "ViverseHomeLoginAuthInfo.json";

        [Serializable]
        private class Settings
        {
            public string accountClientId = string.Empty;
            public string accountClientSecret = string.Empty;
            public string[] scopes = new string[0];
            // OAuth authorize page, sign-up page and the redirect (approval) url of the account web site
            public string authorizeUrl = string.Empty;
            public string signUpUrl = string.Empty;
            public string redirectUrl = string.Empty;
        }

        public const string LoginState = "ViverseHome";
        public const string SignUpState = "ViverseHome&op=sign-up-mvr";

        private static Settings settings;
        /// <summary>
        /// Until SetLoginOption accepts a value, sign-in urls use RemberList, which adds the state
        /// and prompt=select_account.
        /// </summary>
        private static eAccountLoginUrlOption loginOption = eAccountLoginUrlOption.RemberList;

        private static Settings Current
        {
            get
            {
                // Read on first use and then kept. Empty settings from a missing or unreadable
                // file stay cached too, until ResetClientSecret clears them.
                if (settings == null)
                {
                    settings = Load();
                }
                return settings;
            }
        }

        public static string AccountClientId { get { return Current.accountClientId; } }

        public static string AccountClientSecret { get { return Current.accountClientSecret; } }

        public static eAccountLoginUrlOption LoginOption { get { return loginOption; } }

        public static string[] GetScopeArray()
        {
            // Returns a copy, so a caller that changes the array does not change the scopes
            // written into the urls.
            return (string[])Current.scopes.Clone();
        }

        /// <summary> The sign-in page url with the client, scopes, redirect and (but for SignInWithoutState) the login state. </summary>
        public static string GetAuthUrlWithParameter(eAccountLoginUrlOption option)
        {
            // Joins with "&" when the configured url already has a query, else with "?". For
            // example ".../authorize?lang=en" becomes ".../authorize?lang=en&client_id=...". An
            // empty authorizeUrl gives a url that starts with "?".
            string url = Current.authorizeUrl + (Current.authorizeUrl.Contains("?") ? "&" : "?") + GetCommonParameter();
            switch (option)
            {
                case eAccountLoginUrlOption.SignInWithoutState:
                    break;
                case eAccountLoginUrlOption.SignInWith_MSSSO:
                    url += "&state=" + Uri.EscapeDataString(LoginState) + "&provider=microsoft";
                    break;
                case eAccountLoginUrlOption.RemberList:
                    url += "&state=" + Uri.EscapeDataString(LoginState) + "&prompt=select_account";
                    break;
                default:
                    url += "&state=" + Uri.EscapeDataString(LoginState);
                    break;
            }
            return url;
        }

        /// <summary> The sign-up page url; after the sign-up the page comes back with the sign-up state. </summary>
        public static string GetSignUpUrlWithParameter()
        {
            // Uri.EscapeDataString turns "&" and "=" into %26 and %3D. The whole sign-up state
            // therefore travels as one value, "ViverseHome%26op%3Dsign-up-mvr", not as two
            // parameters.
            return Current.signUpUrl + (Current.signUpUrl.Contains("?") ? "&" : "?") + GetCommonParameter() +
                "&state=" + Uri.EscapeDataString(SignUpState);
        }

        /// <summary> Which sign-in page a url shows (NotLoginPage for other pages). </summary>
        public static eLoginPageType ParseLoginUrl(string url)
        {
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return eLoginPageType.NotLoginPage;
            }

            // Lowercased so the host, query and path tests below ignore case.
            string host = uri.Host.ToLowerInvariant();
            string query = uri.Query.ToLowerInvariant();
            string path = uri.AbsolutePath.ToLowerInvariant();

            // Microsoft sign-in hosts are matched by prefix, whatever the configured urls are. A
            // login_hint in the query means the email is already filled in.
            if (host.StartsWith("login.microsoftonline.") || host.StartsWith("login.live."))
            {
                return query.Contains("login_hint=") ? eLoginPageType.MSSignIn : eLoginPageType.GenericMSSignIn;
            }

            if (!IsAccountSiteHost(host))
            {
                return eLoginPageType.NotLoginPage;
            }

            // Tested before the path, so a sign-in page with a prefilled email counts as
            // SignInWithPrefillEmail, not SignIn.
            if (query.Contains("login_hint=") || query.Contains("email="))
            {
                return eLoginPageType.SignInWithPrefillEmail;
            }
            if (path.Contains("sign-in") || path.Contains("signin"))
            {
                return eLoginPageType.SignIn;
            }
            return eLoginPageType.RemberListOrProviderSelection;
        }

        private static bool IsAccountSiteHost(string host)
        {
            // Empty or relative configured urls are skipped. With no setting file, no page counts
            // as an account-site page.
            string[] urls = new string[] { Current.authorizeUrl, Current.signUpUrl };
            for (int i = 0; i < urls.Length; i++)
            {
                Uri siteUri;
                if (!string.IsNullOrEmpty(urls[i]) && Uri.TryCreate(urls[i], UriKind.Absolute, out siteUri) &&
                    string.Equals(siteUri.Host, host, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private static string GetCommonParameter()
        {
            // Scopes are joined with spaces before escaping, so ["openid","profile"] gives
            // scope=openid%20profile. The client id and redirect url are escaped the same way.
            return "client_id=" + Uri.EscapeDataString(AccountClientId) +
                "&response_type=code" +
                "&scope=" + Uri.EscapeDataString(string.Join(" ", Current.scopes)) +
                "&redirect_uri=" + Uri.EscapeDataString(Current.redirectUrl);
        }

        /// <summary> The login url option from the server location config (eAccountLoginUrlOption values). </summary>
        public static void SetLoginOption(int option)
        {
            // An int that matches no declared member is only logged, and the previous option
            // stays.
            if (Enum.IsDefined(typeof(eAccountLoginUrlOption), option))
            {
                loginOption = (eAccountLoginUrlOption)option;
            }
            else
            {
                Debug.LogWarningFormat("[ViverseHomeLoginAuthInfo:SetLoginOption] unknown option {0}", option);
            }
        }

        /// <summary> Forgets the client read so far; the next use reads the setting file again. </summary>
        public static void ResetClientSecret()
        {
            settings = null;
        }

        private static Settings Load()
        {
            // The persistent data folder comes first, so a file there wins over the
            // StreamingAssets copy.
            string[] folders = new string[] { Application.persistentDataPath, Application.streamingAssetsPath };
            for (int i = 0; i < folders.Length; i++)
            {
                if (string.IsNullOrEmpty(folders[i]))
                {
                    continue;
                }

                string path = Path.Combine(folders[i], SETTING_FILENAME);
                try
                {
                    if (File.Exists(path))
                    {
                        Settings loaded = JsonUtility.FromJson<Settings>(File.ReadAllText(path));
                        if (loaded != null)
                        {
                            // Keeps scopes non-null, because Clone and string.Join are later
                            // called on it.
                            if (loaded.scopes == null)
                            {
                                loaded.scopes = new string[0];
                            }
                            return loaded;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A file that cannot be read or parsed is logged, and the next folder is
                    // tried.
                    Debug.LogWarningFormat("[ViverseHomeLoginAuthInfo:Load] {0}: {1}", path, ex.Message);
                }
            }
            // With no usable file every field is empty, so the urls carry an empty client id and
            // redirect.
            return new Settings();
        }
    }
}
