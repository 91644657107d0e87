/*
 * Signs a user in by email against a configurable account service, then fills one shared
 * AccountProfile with tokens, optional organization and app data, and public profile fields. Each
 * result is reported through an AccountHelperCallBack, never as a return value. SigninByMailAsync
 * drives the chain: ParseSigninOjbect stores the tokens, ForceGetUserOrgInfo and GetUserAppsAsync
 * run only when m_bCheckEnterprise is set, and ForceGetUserProfileAsync with ParseProfileOjbect
 * finishes the profile. The request helpers fall back to m_CurrentAccessToken, so they depend on a
 * successful sign-in parse having run first. A separate path, RegisterDeviceAsync, posts a device
 * record with a caller-supplied token and parses the echoed device.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using VRAvatar.JsonObject;

namespace VRAvatar.Networking
{
    /// <summary>
    /// MonoBehaviour holding mutable per-instance session state (tokens, account id, expiry,
    /// profile). Overlapping sign-ins on one instance write to the same fields.
    /// </summary>
    public class ViveAccountHandler : MonoBehaviour
    {
        /// <summary>
        /// Base URLs per environment. Only the production ones seed the instance fields below, and
        /// Awake then replaces four of those from serverUrlSettings.
        /// </summary>
        protected static readonly string _STG_AccountDomain = "https://account-stage.htcvive.com/";
        protected static readonly string _STG_ProfileDomain = "https://account-profile-stage.htcvive.com/";
        protected static readonly string _PRD_AccountDomain = "https://account.htcvive.com/";
        protected static readonly string _PRD_ProfileDomain = "https://account-profile.htcvive.com/";
        protected static readonly string _PRD_AccountTellemexDomain = "https://account.tellemex.com/";
        protected static readonly string _PRD_EnterpriseDomain = "https://enterprise.vive.com/";

        protected static readonly string _STG_AccountTellemexDomain = "https://account-stage-usw2.tellemex.com/";
        protected static readonly string _STG_EnterpriseDomain = "https://enterprise-stage-usw2.vive.com/";

        /// <summary>
        /// Relative API paths that RestAPIData pairs with one of the domain fields as m_szUrl plus
        /// m_szApi. Email sign-in posts to _EmailSignInAPINew.
        /// </summary>
        protected static readonly string _EmailSignInAPI = "$SS$/Services/Accounts/v2/signin_with_email";
        protected static readonly string _EmailSignInAPINew = "SS/api/authentication/v1/email/sign-in";
        protected static readonly string _PhoneSignInAPI = "SS/api/authentication/v1/phone/sign-in";
        protected static readonly string _RefreshTokenAPIV1 = "$WS$/Services/OAuth/Token HTTP/1.1";
        protected static readonly string _RefreshTokenAPIV2 = "SS/api/oauth/v2/token/refresh-token";
        protected static readonly string _PublicIdAPI = "SS/api/user-identity/v1/user-id";

        protected static readonly string _ProfileAPI = "WS/Profiles/v3/Me";
        /// <summary>
        /// Query appended to _ProfileAPI. It requests the same fields that ParseProfileOjbect reads
        /// back (id, languageCode, location, publicName).
        /// </summary>
        protected static readonly string _ProfilePara = "?fields=id,firstName,languageCode,location,publicName";
        protected static readonly string _OrgInfoAPI = "api/organization-relationship/v1/organizations";
        protected static readonly string _OrgAppAPI = "api/enterprisecontent/v1/contents/client";


        /// <summary>
        /// Client ids. m_ClientId starts as _PRD_SyncClientId and is passed into the email sign-in
        /// payload.
        /// </summary>
        protected static readonly string _PRD_ViveVivdeoClientId = "YOUR_VIDEO_CLIENT_ID";
        protected static readonly string _STG_SyncClientId = "YOUR_SYNC_CLIENT_ID";
        protected static readonly string _PRD_SyncClientId = "YOUR_SYNC_CLIENT_ID";
        protected static readonly string _PIDTellemexFile = "PIDTellemex.txt";
        protected static readonly string _PIDTellemexEncFile = "PIDTellemex.sef";
        protected static readonly string _PIDSyncFile = "PIDSyncDefault.txt";
        protected static readonly string _PIDSyncEncFile = "PIDSyncDefault.sef";

        protected static readonly string _PRD_UserAPIDomain = "https://sync.vive.com/";
        protected static readonly string _STG_UserAPIDomain = "https://sync-stage-usw2.vive.com/";
        protected static readonly string _DEV_UserAPIDomain = "https://sync-dev-usw2.vive.com/";
        protected static readonly string _DEVK8S_UserAPIDomain = "https://sync-dev-usw2-service.vsyncwow.com/";
        protected static readonly string _STGK8S_UserAPIDomain = "https://sync-stage-usw2-service.vsyncwow.com/";
        protected static readonly string _PRDK8S_UserAPIDomain = "https://sync-prod-use2-service.vsyncwow.com/";

        protected static readonly string _UserGetDeviceAPI = "/api/meetingentrance/v1/user/device";

        /// <summary>
        /// Header name and app type string. Type is also sent as the "type" field of every device
        /// registration, whatever RegisterDeviceData.Type holds.
        /// </summary>
        public static class SyncRegisterApp
        {
            public static readonly string Header_AppTypeKey = "X-Vsync-App-Type";
            public static string Type { get; } = "Sync_Business";
        }

        /// <summary>
        /// Used both as registration input, where only SN and Name are sent, and as the parsed
        /// server reply, where all five fields are filled.
        /// </summary>
        public class RegisterDeviceData
        {
            public string SN { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public string CreatedTime { get; set; }
            public string UpdatedTime { get; set; }
        }

        /// <summary>
        /// Production defaults that apply until Awake calls ReloadServerSettings, which overwrites
        /// the account, profile, tellemex and enterprise domains. m_ClientId is left unchanged.
        /// </summary>
        protected string m_AccountDomain = _PRD_AccountDomain;
        protected string m_ProfileDomain = _PRD_ProfileDomain;
        protected string m_ClientId = _PRD_SyncClientId;

        protected string m_AccountTellemexDomain = _PRD_AccountTellemexDomain;
        protected string m_EnterpriseDomain = _PRD_EnterpriseDomain;

        /// <summary>
        /// When true, a successful sign-in also fetches organization info and, for enterprise
        /// users, their apps before the profile. When false, the sign-in goes straight to the
        /// profile.
        /// </summary>
        protected bool m_bCheckEnterprise;

        protected bool m_bLastLoginByVieport = false;

        /// <summary>
        /// Filled by ParseSigninOjbect and wiped by ClearCurrentProfile. m_CurrentAccessToken is
        /// the default AuthKey for every ForceGet* request when no token argument is given.
        /// </summary>
        protected string m_CurrentRereshToken = "";
        protected string m_CurrentAccessToken = "";
        protected string m_CurrentUserId = "";

        /// <summary>
        /// Milliseconds awaited at the start of the public async methods, so they yield to the
        /// caller before doing any work or invoking the callback.
        /// </summary>
        protected int m_nAsyncDelay = 5;
        /// <summary>
        /// Field names shared by the registration payload builder and ParseDeviceObject, so request
        /// and reply use the same keys.
        /// </summary>
        private static readonly string _KeySN = "sn";
        private static readonly string _KeyName = "name";
        private static readonly string _KeyType = "type";
        private static readonly string _KeyCreatedAt = "created_at";
        private static readonly string _KeyUpdatedAt = "updated_at";

        /// <summary>
        /// Set from account.accountId during sign-in, then overwritten by the profile's "id" when
        /// the profile parses successfully.
        /// </summary>
        protected string m_CurrentAccountId = "";
        /// <summary>
        /// Seconds used when the sign-in reply lacks "expiresIn"; 86400 seconds is 24 hours.
        /// </summary>
        protected readonly int _DefaultExpiredIn = 86400;
        protected AccountProfile m_AccountProfile = new AccountProfile();
        /// <summary>
        /// When true, SigninByMailAsync skips all validation and network calls and returns the
        /// current profile with result code 1.
        /// </summary>
        protected bool m_bLocalEnvironment = false;

        /// <summary>
        /// Base URL for device registration. ReloadServerSettings does not change it.
        /// </summary>
        protected string m_UserAPIDomain = _PRD_UserAPIDomain;
        /// <summary>
        /// Absolute expiry on the GetTimestamp scale, computed in ParseSigninOjbect. It stays 0
        /// until the first successful sign-in.
        /// </summary>
        protected long m_nTokenExpiredTime = 0;

        /// <summary>
        /// Must be assigned before Awake runs, because ReloadServerSettings reads its fields
        /// without a null check.
        /// </summary>
        public ServerUrlSettings serverUrlSettings;
        /// <summary>
        /// Loads the configured domains once when the component initializes, before any sign-in can
        /// use them.
        /// </summary>
        private void Awake()
        {
            ReloadServerSettings();
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Copies four domain strings from serverUrlSettings. It can be called again at runtime to
        /// switch environments, and the next request picks up the new values because each request
        /// builder reads the fields when it runs.
        /// </summary>
        public void ReloadServerSettings()
        {
            m_AccountDomain = serverUrlSettings.AccountDomain;
            m_ProfileDomain = serverUrlSettings.ProfileDomain;
            m_AccountTellemexDomain = serverUrlSettings.AccountTellemexDomain;
            m_EnterpriseDomain = serverUrlSettings.EnterpriseDomain;
        }

        /// <summary>
        /// Entry point for email sign-in. Because it is async void, callers cannot await it. The
        /// callback is the only completion signal and is invoked exactly once on every path, always
        /// carrying m_AccountProfile except in the local-environment path's shortcut, which also
        /// carries it.
        /// </summary>
        public async void SigninByMailAsync(string mail, string pwd, AccountHelperCallBack ahCallBack, bool KeepInfo = false)
        {
            string szFunc = "[ViveAccountHandler:SigninByMailAsync]";
            m_bLastLoginByVieport = false;//tellemex login for fallback

            // Forces an asynchronous hop, so the callback never fires synchronously inside the
            // caller's stack.
            await Task.Delay(m_nAsyncDelay);

            AccountBaseResult ar = new AccountBaseResult();
            // Local mode reports success without checking mail or pwd and leaves the previous
            // profile contents untouched.
            if (m_bLocalEnvironment)
            {
                ar.nResultCode = 1;
                m_AccountProfile.KeepInfo = KeepInfo;
                ar.SetResultObj(m_AccountProfile);
                ahCallBack?.Invoke(ar);
                return;
            }

            Debug.LogFormat("{0} go ", szFunc);

            // This check runs before ClearCurrentProfile, so an empty input reports InvalidMail
            // while the callback still carries whatever profile the last session left.
            if (string.IsNullOrEmpty(mail) || string.IsNullOrEmpty(pwd))
            {
                ar.nResultCode = (int)eAccountHelperResult.InvalidMail;
                ar.szMsg = "The email address or password you entered is incorrect.";
                ar.SetResultObj(m_AccountProfile);
                Debug.LogErrorFormat("{0} Input mail/pwd is empty! ", szFunc);
                ahCallBack?.Invoke(ar);
                return;
            }

            RestAPIData data = new RestAPIData();
            JSONObject jsObj = null;
            // Builds the JSON body from the client id and credentials. The exact field layout is
            // decided by AccountAuthUtility.
            jsObj = AccountAuthUtility.CreateEmailObject(m_ClientId, mail, pwd);

            data.m_szApi = _EmailSignInAPINew;
            // Clears tokens and profile fields before the request, so a failed sign-in cannot
            // leave the previous user's token or name in the result.
            ClearCurrentProfile();

            data.m_szUrl = m_AccountDomain;

            data.m_joPayload = jsObj;
            data.m_nParseLevel = 2;

            // Posts the JSON payload to m_AccountDomain plus _EmailSignInAPINew. SendRequest
            // yields the parsed reply, and ParseSigninOjbect treats a null reply as a failure.
            var requestSignIn = new SimpleRestAPIUtil(data, "POST", eRestAPIContent.Jason);
            JSONObject jsSignIn = await requestSignIn.SendRequest();

            string szMessage = "Ok";
            int nCode = (int)eAccountHelperResult.Ok;
            // On success, m_CurrentAccessToken is set here, and every later request in this method
            // depends on it.
            if (ParseSigninOjbect(jsSignIn, out szMessage, out nCode))
            {
                // Org and app lookups run before the profile fetch. Their failures are only logged
                // and do not change the final result code.
                if (m_bCheckEnterprise)
                {
                    Debug.LogFormat("{0} Get user Org information.. ", szFunc);
                    //Get org info
                    JSONObject jsOrg = await ForceGetUserOrgInfo();
                    // ParseOrgInfoOjbect sets IsEnterpriseUser whenever an "organizations" field
                    // is present, even if it is empty. In that case GetUserAppsAsync returns
                    // early.
                    if (ParseOrgInfoOjbect(jsOrg, out szMessage))
                    {
                        if (m_AccountProfile.IsEnterpriseUser)
                        {
                            await GetUserAppsAsync();
                        }
                    }
                }

                //after signin successed, get profile
                Debug.LogFormat("{0} Sign in ok, try get profile.. ", szFunc);
                // Uses m_CurrentAccessToken, so it returns null if the sign-in reply had no
                // accessToken, and then ParseProfileOjbect fails.
                var jsProfile = await ForceGetUserProfileAsync();
                ParseProfileOjbect(jsProfile, out szMessage);
                // Success needs both a token and a public name. For example, if the profile
                // request fails, PublicName stays "" from ClearCurrentProfile and the result
                // becomes NetworkError even though sign-in itself succeeded.
                ar.nResultCode = IsProfileInfoComplete() ? 1 : (int)eAccountHelperResult.NetworkError;
            }
            else
            {
                // The server message is dropped here. Every failed sign-in reports the default
                // login error text, and only the code varies.
                szMessage = AccountBaseResult._DefaultLoginError;
                Debug.LogWarningFormat("{0} SignIn failed,--> nCode: {1} ", szFunc, nCode);
                // Maps sign-in codes to helper codes. Account-not-found or locked becomes
                // InvalidMail, phone-not-found becomes InvalidPhone, and anything else passes
                // through unchanged, such as the 99 set for invalid parameters.
                switch (nCode)
                {
                    case (int)eSRUResult.sruErrorAccontNotFound:
                    case (int)eSRUResult.sruErrorAccountLocked:
                        ar.nResultCode = (int)eAccountHelperResult.InvalidMail;
                        break;
                    case (int)eSRUResult.sruErrorPhoneNotFound:    // 27,
                        ar.nResultCode = (int)eAccountHelperResult.InvalidPhone;
                        break;
                    default:
                        ar.nResultCode = nCode;
                        break;
                }
            }

            // KeepInfo is stamped on the shared profile on both the success and failure paths just
            // before it is handed to the callback.
            m_AccountProfile.KeepInfo = KeepInfo;
            ar.szMsg = szMessage;
            ar.SetResultObj(m_AccountProfile);
            ahCallBack?.Invoke(ar);
            Debug.LogFormat("{0} end ", szFunc);
        }

        /// <summary>
        /// Resets the session tokens and identity fields. OrgList, AppList, m_CurrentAccountId and
        /// m_nTokenExpiredTime are not touched, so they keep values from an earlier session until
        /// overwritten.
        /// </summary>
        protected void ClearCurrentProfile()
        {
            m_AccountProfile.AccessToken = "";
            m_AccountProfile.Mail = "";
            m_AccountProfile.PublicId = "";
            m_AccountProfile.LanguageCode = "";
            m_AccountProfile.PublicName = "";
            m_AccountProfile.Location = "";
            m_AccountProfile.IsEnterpriseUser = false;

            m_CurrentAccessToken = "";
            m_CurrentRereshToken = "";
            m_CurrentUserId = "";
        }

        /// <summary>
        /// Returns true only when sruCode equals sruOk. The out values start as the default error
        /// and unknown code, and a null reply keeps those defaults.
        /// </summary>
        protected bool ParseSigninOjbect(JSONObject jsObj, out string msg, out int nCode)
        {
            string szFunc = "[ViveAccountHandler:ParseSigninOjbect]";
            msg = AccountBaseResult._DefaultLoginError;
            nCode = (int)eSRUResult.sruErrorUnknown;
            bool bOk = false;
            if (jsObj != null)
            {
                Debug.LogFormat("{0} start ", szFunc);
                int sruCode = 0;
                // A missing sruCode reads as 0.
                jsObj.GetField(out sruCode, "sruCode", 0);

                if (sruCode == (int)eSRUResult.sruOk)
                {
                    // The token goes both into the instance field used by later requests and onto
                    // the profile returned to callers.
                    jsObj.GetField(out m_CurrentAccessToken, "accessToken", "");
                    m_AccountProfile.AccessToken = m_CurrentAccessToken;
                    jsObj.GetField(out m_CurrentRereshToken, "refreshToken", "");

                    int nExpiredIn = 0;
                    jsObj.GetField(out nExpiredIn, "expiresIn", _DefaultExpiredIn);
                    // The expiry is shortened by ExpriedTimeBuffer when the lifetime exceeds it,
                    // and used in full otherwise. The factor of 1000 converts seconds to the
                    // timestamp scale. For example, with expiresIn 3600 and a buffer of 300, the
                    // expiry becomes now + 3300 * 1000.
                    if (nExpiredIn > AccountAuthUtility.ExpriedTimeBuffer)
                    {
                        m_nTokenExpiredTime = AccountAuthUtility.GetTimestamp() + (nExpiredIn - AccountAuthUtility.ExpriedTimeBuffer) * 1000;
                    }
                    else
                    {
                        m_nTokenExpiredTime = AccountAuthUtility.GetTimestamp() + nExpiredIn * 1000;
                    }

                    string szEmail;
                    // The "account" object is optional. Without it, Mail stays "" from the earlier
                    // clear and m_CurrentAccountId keeps its previous value.
                    var accountlObj = jsObj.GetField("account");
                    if (accountlObj != null)
                    {
                        accountlObj.GetField(out szEmail, "emailAddress", "");
                        m_AccountProfile.Mail = szEmail;
                        accountlObj.GetField(out szEmail, "accountId", "");
                        m_CurrentAccountId = szEmail;
                    }

                    bOk = true;
                }
                else if (sruCode == (int)eSRUResult.sruErrorInvalidParameters)
                {
                    // Before account will return the empty parameters to the sync set 99
                    msg = AccountBaseResult._DefaultLoginError;
                    // This code is not an eSRUResult mapping. SigninByMailAsync's switch falls to
                    // its default branch and passes 99 straight to the callback.
                    nCode = 99;
                }
                else
                {
                    // For other failures, the server's message and code replace the defaults, and
                    // the defaults are kept when those fields are missing.
                    jsObj.GetField(out msg, "message", AccountBaseResult._DefaultLoginError);
                    jsObj.GetField(out nCode, "code", (int)eSRUResult.sruErrorUnknown);
                    Debug.LogWarningFormat("{0} Rest api return sign object message: {1} ", szFunc, msg);
                }
            }
            else
            {
                Debug.LogErrorFormat("{0}, Null json object! ", szFunc);
            }

            return bOk;
        }

        /// <summary>
        /// Rebuilds the organization part of the profile. A null reply or a non-ok sruCode returns
        /// false with IsEnterpriseUser already reset to false.
        /// </summary>
        protected bool ParseOrgInfoOjbect(JSONObject jsObj, out string msg)
        {
            string szFunc = "[ViveAccountHandler:ParseOrgInfoOjbect]";
            bool bOK = true;

            msg = AccountBaseResult._DefaultOrgInfoError;
            AccountProfile profile = m_AccountProfile;
            // Reset first, so a user who was enterprise in an earlier session does not stay
            // flagged when this reply fails.
            profile.IsEnterpriseUser = false;
            if (jsObj != null)
            {
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 0);
                if (sruCode == (int)eSRUResult.sruOk)
                {
                    var organizations = jsObj.GetField("organizations");
                    if (organizations != null)
                    {
                        // OrgList is replaced, not appended to, but only when "organizations" is
                        // present. Otherwise the earlier list remains while IsEnterpriseUser is
                        // false.
                        List<JSONObject> list = organizations.list;
                        profile.IsEnterpriseUser = true;
                        profile.OrgList = new List<EnterpriseOrgInfo>();
                        foreach (var org in list)
                        {
                            EnterpriseOrgInfo eoi = new EnterpriseOrgInfo();
                            string szTmp = "";
                            // Missing id or name fields become empty strings, not skipped entries.
                            org.GetField(out szTmp, "organizationId", "");
                            eoi.organizationId = szTmp;
                            org.GetField(out szTmp, "name", "");
                            eoi.name = szTmp;

                            profile.OrgList.Add(eoi);
                        }
                    }

                    Debug.LogFormat("{0} Is enterpriseUser: {1}", szFunc, m_AccountProfile.IsEnterpriseUser);
                }
                else
                {
                    // On failure the message falls back to "", not to the default org error set
                    // above.
                    jsObj.GetField(out msg, "message", "");
                    Debug.LogWarningFormat("{0} Get Org object failed: {1}", szFunc, msg);
                    bOK = false;
                }
            }
            else
            {
                Debug.LogWarningFormat("{0} get null Org object", szFunc);
                bOK = false;
            }

            return bOK;
        }

        /// <summary>
        /// GETs the organization list from m_AccountTellemexDomain. It returns null without sending
        /// anything when no usable token exists.
        /// </summary>
        protected async Task<JSONObject> ForceGetUserOrgInfo(string szAccessToken = null)
        {
            string szFunc = "[ViveAccountHandler:ForceGetUserOrgInfo]";
            Debug.LogFormat("{0} go ", szFunc);

            RestAPIData data = new RestAPIData();

            data.m_szUrl = m_AccountTellemexDomain;
            data.m_szApi = _OrgInfoAPI;
            data.m_nParseLevel = 2;

            // Only a null argument falls back to the session token. Passing "" explicitly does not
            // fall back and makes the method return null.
            string szToken = (szAccessToken == null) ? m_CurrentAccessToken : szAccessToken;
            if (string.IsNullOrEmpty(szToken))
            {
                return null;
            }

            Dictionary<string, string> headKeyVal = new Dictionary<string, string>();
            // The token is sent in a custom "AuthKey" header rather than a standard Authorization
            // header. The other authenticated requests in this class use the same convention.
            headKeyVal.Add("AuthKey", szToken);
            data.m_HeaderKeyVal = headKeyVal;

            var RUAC = new SimpleRestAPIUtil(data, "GET", eRestAPIContent.Jason);
            var jObj = await RUAC.SendRequest();
            return jObj;
        }

        /// <summary>
        /// Fetches apps for every organization in OrgList, one after another. The return value
        /// reflects only the last organization's parse, and it is false if OrgList is null or
        /// empty.
        /// </summary>
        protected async Task<bool> GetUserAppsAsync()
        {
            bool bOk = false;

            // Yields before touching the profile, which matches the delay pattern of the public
            // methods.
            await Task.Delay(10);

            string szFunc = "[ViveAccountHandler:GetUserAppsAsync]";
            Debug.LogFormat("{0} start.. ", szFunc);
            if (m_AccountProfile.OrgList == null || m_AccountProfile.OrgList.Count == 0)
            {
                Debug.LogWarningFormat("{0} User org list is empty! ", szFunc);
                return false;
            }

            string szMsg;
            // Requests are awaited in order, not in parallel. Each result is appended to the
            // shared AppList through ParseAppsInfoOjbect.
            foreach (EnterpriseOrgInfo eoInfo in m_AccountProfile.OrgList)
            {
                string szOrgId = eoInfo.organizationId;
                Debug.LogFormat("{0} Get apps for Org: {1} ", szFunc, szOrgId);
                var jsApps = await ForceGetUserOrgApps(szOrgId);
                bOk = ParseAppsInfoOjbect(jsApps, out szMsg);
            }

            return bOk;
        }

        /// <summary>
        /// GETs the current user's profile from m_ProfileDomain with the same token fallback rules
        /// as ForceGetUserOrgInfo.
        /// </summary>
        protected async Task<JSONObject> ForceGetUserProfileAsync(string szAccessToken = null)
        {
            string szFunc = "[ViveAccountHandler:ForceGetUserProfileAsync]";
            Debug.LogFormat("{0} go ", szFunc);

            RestAPIData data = new RestAPIData();

            data.m_szUrl = m_ProfileDomain;
            data.m_szApi = _ProfileAPI + _ProfilePara;
            data.m_nParseLevel = 1;

            string szToken = (szAccessToken == null) ? m_CurrentAccessToken : szAccessToken;
            if (string.IsNullOrEmpty(szToken))
            {
                return null;
            }

            Dictionary<string, string> headKeyVal = new Dictionary<string, string>();
            headKeyVal.Add("AuthKey", szToken);
            data.m_HeaderKeyVal = headKeyVal;

            var RUAC = new SimpleRestAPIUtil(data, "GET", eRestAPIContent.Jason);
            var jObj = await RUAC.SendRequest();
            return jObj;
        }

        protected async Task<JSONObject> ForceGetUserOrgApps(string szOrgId, string szAccessToken = null)
        {
            string szFunc = "[ViveAccountHandler:ForceGetUserOrgApps]";
            Debug.LogFormat("{0} Start.. ", szFunc);
            // For an organization id "abc", the path becomes _OrgAppAPI +
            // "?oid=abc&size=5&from=0". The id is concatenated without URL encoding.
            string szPara = "?oid=" + szOrgId + "&size=5&from=0";
            RestAPIData data = new RestAPIData();
            data.m_szUrl = m_EnterpriseDomain;
            data.m_szApi = _OrgAppAPI + szPara;
            data.m_nParseLevel = 2;

            string szToken = (szAccessToken == null) ? m_CurrentAccessToken : szAccessToken;
            if (string.IsNullOrEmpty(szToken))
            {
                return null;
            }

            Dictionary<string, string> headKeyVal = new Dictionary<string, string>();
            headKeyVal.Add("AuthKey", szToken);
            // This request also sends a fixed User-Agent header along with the token.
            headKeyVal.Add("User-Agent", "TELLEMEX-All-VIVESYNC/1.0 (BRARIBEX;All;Enterprise)");
            data.m_HeaderKeyVal = headKeyVal;

            var RUAC = new SimpleRestAPIUtil(data, "GET", eRestAPIContent.Jason);
            var jObj = await RUAC.SendRequest();
            return jObj;
        }

        /// <summary>
        /// Returns true for a null-free ok reply even if "apps" is missing. Only a null reply or a
        /// non-ok sruCode returns false.
        /// </summary>
        protected bool ParseAppsInfoOjbect(JSONObject jsObj, out string msg)
        {
            string szFunc = "[ViveAccountHandler:ParseAppsInfoOjbect]";
            bool bOk = true;
            msg = AccountBaseResult._DefaultOrgInfoError;
            if (jsObj != null)
            {
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 0);
                if (sruCode == (int)eSRUResult.sruOk)
                {
                    AccountProfile profile = m_AccountProfile;
                    int nTotal = 0;
                    jsObj.GetField(out nTotal, "total", 0);
                    var jsApps = jsObj.GetField("apps");
                    if (jsApps != null)
                    {
                        // AppList is created once and only ever appended to. Nothing in this class
                        // clears it, so repeated sign-ins add duplicate entries.
                        if (profile.AppList == null)
                        {
                            profile.AppList = new List<EnterpriseAppInfo>();
                        }

                        // Each app contributes its id and title, with "" for missing fields. The
                        // "total" value read above is not used after it is read.
                        foreach (var jApp in jsApps.list)
                        {
                            string szTmp;
                            EnterpriseAppInfo eoi = new EnterpriseAppInfo();
                            jApp.GetField(out szTmp, "id", "");
                            eoi.id = szTmp;
                            jApp.GetField(out szTmp, "title", "");
                            eoi.title = szTmp;
                            profile.AppList.Add(eoi);
                            Debug.LogFormat("{0} Enterprise apps title: {1}", szFunc, szTmp);
                        }
                    }
                }
                else
                {
                    jsObj.GetField(out msg, "message", "");
                    Debug.LogWarningFormat("{0} Get enterprise apps failed: {1}", szFunc, msg);
                    bOk = false;
                }
            }
            else
            {
                Debug.LogWarningFormat("{0} get null enterprise apps object ", szFunc);
                bOk = false;
            }
            return bOk;
        }

        /// <summary>
        /// This is the success test for sign-in: a non-empty session token plus a non-empty
        /// PublicName.
        /// </summary>
        protected bool IsProfileInfoComplete()
        {
            if (!string.IsNullOrEmpty(m_CurrentAccessToken)
                 && !string.IsNullOrEmpty(m_AccountProfile.PublicName))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Fills the name, language, location and account id from the profile reply. It returns
        /// false with msg "" on a non-ok sruCode, and false with the default profile error on a
        /// null reply.
        /// </summary>
        protected bool ParseProfileOjbect(JSONObject jsObj, out string msg)
        {
            string szFunc = "[ViveAccountHandler:ParseProfileOjbect]";
            bool bOk = false;

            msg = AccountBaseResult._DefaultProfileError;
            if (jsObj != null)
            {
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 0);
                if (sruCode == (int)eSRUResult.sruOk)
                {
                    AccountProfile profile = m_AccountProfile;

                    string szTmp = null;
                    jsObj.GetField(out szTmp, "publicName", "");

                    // An empty or missing publicName becomes "Guest", so any ok profile reply
                    // satisfies the name half of IsProfileInfoComplete.
                    if (string.IsNullOrEmpty(szTmp))
                    {
                        Debug.LogWarningFormat("{0} Public name is empty, use guest.. ", szFunc);
                        szTmp = "Guest";
                    }

                    profile.PublicName = szTmp;
                    jsObj.GetField(out szTmp, "languageCode", "");
                    profile.LanguageCode = szTmp;
                    jsObj.GetField(out szTmp, "location", "");
                    Debug.LogFormat("{0} Get location: {1}", szFunc, szTmp);
                    profile.Location = szTmp;
                    // Replaces the account id taken from the sign-in reply with the profile's id.
                    jsObj.GetField(out szTmp, "id", "");
                    m_CurrentAccountId = szTmp;
                    msg = "Ok";
                    bOk = true;
                    Debug.LogFormat("{0} Parse profile end.", szFunc);
                }
                else
                {
                    jsObj.GetField(out msg, "message", "");
                    Debug.LogWarningFormat("{0} Get profile object failed: {1}", szFunc, msg);
                }
            }
            else
            {
                Debug.LogWarningFormat("{0} get null profile object", szFunc);
            }

            return bOk;
        }

        /// <summary>
        /// Registers a device using the supplied token only and never the session token. Like
        /// sign-in, it is async void and reports through the callback exactly once.
        /// </summary>
        public async void RegisterDeviceAsync(string accessToken, RegisterDeviceData regDeviceData, AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandler:GetUserRegisterDevice]";

            await Task.Delay(m_nAsyncDelay);

            Debug.LogFormat(" {0} go... ", szFunc);

            AccountBaseResult ar = new AccountBaseResult();

            // An empty token skips the request entirely and reports sruErrorUnknown with a null
            // result object.
            string szToken = accessToken;
            if (string.IsNullOrEmpty(szToken))
            {
                ar.nResultCode = (int)eSRUResult.sruErrorUnknown;// Access_Token invalid.;
                ar.szMsg = AccountBaseResult._DefaultGetRegisterDeviceListError;
                ar.SetResultObj(null);
            }
            else
            {
                // ForceRegisterDeviceAsync dereferences regDeviceData directly, so a null argument
                // throws there.
                JSONObject jsDevice = await ForceRegisterDeviceAsync(regDeviceData, szToken);

                string szMessage;
                int nCode;
                RegisterDeviceData device = ParseDeviceObject(jsDevice, out szMessage, out nCode);

                // Success is judged only by whether a device was parsed. The nCode out value from
                // ParseDeviceObject is not used for the result code.
                ar.nResultCode = (device == null) ? (int)eSRUResult.sruErrorUnknown : (int)eAccountHelperResult.Ok;
                ar.szMsg = szMessage;
                ar.SetResultObj(device);
            }

            ahCallBack?.Invoke(ar);

            Debug.LogFormat("{0} end! ", szFunc);
        }

        /// <summary>
        /// POSTs sn, name and the fixed app type to m_UserAPIDomain plus _UserGetDeviceAPI. The
        /// other RegisterDeviceData fields are not sent.
        /// </summary>
        protected async Task<JSONObject> ForceRegisterDeviceAsync(RegisterDeviceData regDeviceData, string szAccessToken)
        {
            string szFunc = "[ViveAccountHandler:ForceRegisterDeviceAsync]";

            Debug.LogFormat("{0} go... ", szFunc);

            JSONObject jsObj = new JSONObject();
            jsObj.AddField(_KeySN, regDeviceData.SN);
            jsObj.AddField(_KeyName, regDeviceData.Name);
            // The type always comes from SyncRegisterApp.Type, so it is the same value for every
            // device.
            jsObj.AddField(_KeyType, SyncRegisterApp.Type);

            RestAPIData data = new RestAPIData()
            {
                m_szUrl = m_UserAPIDomain,
                m_szApi = _UserGetDeviceAPI,
                m_joPayload = jsObj,

                m_nParseLevel = 2
            };
            // The token is added without an empty check here. RegisterDeviceAsync does that check
            // before calling.
            Dictionary<string, string> headKeyVal = new Dictionary<string, string>();
            headKeyVal.Add("AuthKey", szAccessToken);
            data.m_HeaderKeyVal = headKeyVal;

            var postRequest = new SimpleRestAPIUtil(data, "POST", eRestAPIContent.Jason);
            JSONObject jsDevice = await postRequest.SendRequest();

            Debug.LogFormat("{0} end! ", szFunc);
            return jsDevice;
        }

        /// <summary>
        /// Builds a RegisterDeviceData from the reply. It returns null for a null reply, a non-ok
        /// sruCode, or an ok reply whose "sn" is empty.
        /// </summary>
        private RegisterDeviceData ParseDeviceObject(JSONObject jsObj, out string msg, out int nCode)
        {
            string szFunc = "[ViveAccountHandler:ParseDeviceObject]";

            msg = AccountBaseResult._DefaultIsValidDeviceError;
            nCode = (int)eSRUResult.sruErrorUnknown;
            RegisterDeviceData device = null;
            if (jsObj != null)
            {
                int sruCode = 1;
                // Unlike the other parsers, this one reads a missing sruCode as 1 instead of 0.
                jsObj.GetField(out sruCode, "sruCode", 1);
                if (sruCode == (int)eSRUResult.sruOk)
                {
                    string key;
                    jsObj.GetField(out key, ViveAccountHandler._KeySN, "");
                    // An ok reply with no serial number returns null while msg and nCode keep
                    // their error defaults.
                    if (!string.IsNullOrEmpty(key))
                    {
                        device = new RegisterDeviceData()
                        {
                            SN = key,
                        };

                        jsObj.GetField(out key, ViveAccountHandler._KeyName, "");
                        device.Name = key;
                        jsObj.GetField(out key, _KeyType, "");
                        device.Type = key;
                        jsObj.GetField(out key, _KeyCreatedAt, "");
                        device.CreatedTime = key;
                        jsObj.GetField(out key, _KeyUpdatedAt, "");
                        device.UpdatedTime = key;

                        nCode = (int)eAccountHelperResult.Ok;
                        msg = "Success";

                        Debug.LogFormat("{0} Get register device name: {1} type: {2}", szFunc, device.Name, device.Type);
                    }
                }
                else
                {
                    // Error replies are read from "msg" here, while the other parsers in this
                    // class read "message".
                    jsObj.GetField(out msg, "msg", AccountBaseResult._DefaultIsValidDeviceError);
                    jsObj.GetField(out nCode, "code", (int)eSRUResult.sruErrorUnknown);
                    Debug.LogFormat("{0} Get register device error: {1} ", szFunc, msg);
                }
            }
            else
            {
                Debug.LogFormat("{0},  Null json object! ", szFunc);
            }

            return device;
        }

    }
}
