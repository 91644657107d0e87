/*
 * Handles account sign-in and token upkeep against several REST domains, then reads the user's
 * profile, public id, organizations, apps and registered devices. A user can sign in three ways:
 * by mail or phone with a password, by the first user that m_MagHelper reports, or by exchanging
 * an authorization code. The flag m_bLastLoginByVieport records which path was used last. Later
 * calls use it to choose between m_AccountProfile with m_CurrentAccessToken and
 * m_TellemexLoginUser. Most public methods run as async void and report back through an
 * AccountHelperCallBack that receives an AccountBaseResult. Successful sign-ins are written to a
 * local file, encrypted when m_bEncryptFile is set. Init must run first, because it creates
 * m_localFileUtil and picks the environment that every later request and file operation depends
 * on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Utilities;
using Utilities.Tasks;
using System.Threading.Tasks;
using VRMeeting;
using AudioSpectrum_SampleExample;
using VRAvatar.Networking;

namespace CommonComponent
{
    /// <summary>
    /// One instance holds all sign-in state in its fields: tokens, expiry time in milliseconds, the
    /// current user and account ids, and the chosen domains. The public async methods read and
    /// rewrite that state between awaits. Overlapping calls, such as a refresh running during a
    /// sign-in, therefore share the same fields and can replace each other's values.
    /// </summary>
    public  class ViveAccountHandler : IAccountHandler
    {
        /// <summary>
        /// These default to the production values. ReadAccConfig, SetAccountEnvironment and
        /// SetBPEnvironment may replace them during Init, so any request built before Init has
        /// finished uses these defaults.
        /// </summary>
        protected string m_AccountDomain = ViveAccountHandler._PRD_AccountDomain;
        protected string m_ProfileDomain = ViveAccountHandler._PRD_ProfileDomain;
        protected string m_ClientId = ViveRegisterApp.PRD_AccountClientId;
        protected string m_AccountTellemexDomain = ViveAccountHandler._PRD_AccountTellemexDomain;
        protected string m_EnterpriseDomain = ViveAccountHandler._PRD_EnterpriseDomain;
        /// <summary>
        /// Base URLs for each environment. SetAccountEnvironment and SetBPEnvironment choose one
        /// account and one profile domain from them by an environment key. ReadAccConfig chooses
        /// only between the plain PRD and STG sets.
        /// </summary>
        protected static readonly string _STG_AccountDomain = "https://account-stage.identity.example/";
        protected static readonly string _STG_ProfileDomain = " https://account-profile-stage.identity.example/";
        protected static readonly string _STG_CN_AccountDomain = "https://account-stage-cn.store.example/";
        protected static readonly string _STG_CN_ProfileDomain =  " https://account-profile-stage.identity.example/";
        protected static readonly string _PRD_AccountDomain = "https://account.identity.example/";
        protected static readonly string _PRD_ProfileDomain = "https://account-profile.identity.example/";
        protected static readonly string _PRD_CN_AccountDomain = "https://account-cn.store.example/";
        protected static readonly string _PRD_CN_ProfileDomain = "https://account-profile.identity.example/";
        protected static readonly string _PRD_AccountTellemexDomain = "https://account.store.example/";
        protected static readonly string _PRD_EnterpriseDomain = "https://enterprise.vendor.example/";
        protected static readonly string _STG_AccountTellemexDomain = "https://account-stage-usw2.store.example/";
        protected static readonly string _STG_EnterpriseDomain = "https://enterprise-stage-usw2.vendor.example/";
        /// <summary>
        /// Relative API paths. A request puts one of these in RestAPIData.m_szApi and one of the
        /// domain fields in m_szUrl. In this class the sign-in, refresh, public-id, search,
        /// service-token, auth-code and x-authorize paths go to m_AccountDomain. The profile path
        /// goes to m_ProfileDomain, the organization path to m_AccountTellemexDomain and the app
        /// path to m_EnterpriseDomain.
        /// </summary>
        protected static readonly string _EmailSignInAPI = "$SS$/Services/Accounts/v2/signin_with_email";
        protected static readonly string _EmailSignInAPINew = "SS/api/authentication/v1/email/sign-in";
        protected static readonly string _PhoneSignInAPI = "SS/api/authentication/v1/phone/sign-in";
        protected static readonly string _RefreshTokenAPIV1 = "$WS$/Services/OAuth/Token HTTP/1.1";
        protected static readonly string _RefreshTokenAPIV2 = "SS/api/oauth/v2/token/refresh-token";
        protected static readonly string _PublicIdAPI = "SS/api/user-identity/v1/user-id";
        /// <summary>
        /// The profile request always appends _ProfilePara to this path, so the reply carries only
        /// the listed fields that ParseProfileOjbect reads.
        /// </summary>
        protected static readonly string _ProfileAPI = "WS/Profiles/v3/Me";
        protected static readonly string _ProfilePara = "?fields=id,firstName,languageCode,location,publicName";
        protected static readonly string _SearchEmailAPI = "SS/api/account/v1/search/global-email"; 
        protected static readonly string _SearchPhoneAPI = "SS/api/account/v1/search/global-phone"; 
        protected static readonly string _GetServiceTokenAPI = "SS/api/oauth/v2/token/client-credentials"; 
        protected static readonly string _OrgInfoAPI = "api/organization-relationship/v1/organizations";
        protected static readonly string _OrgAppAPI = "api/enterprisecontent/v1/contents/client";
        /// <summary>
        /// This property is set once to the production account domain. The environment methods in
        /// this class change m_AccountDomain but not this property, so code that needs the active
        /// domain should call GetAccountDomain.
        /// </summary>
        public static  string AccountDomain { get; } = _PRD_AccountDomain;
        /// <summary>
        /// Both meeting-entrance paths go to m_UserAPIDomain. Device lookups and deletions extend
        /// _UserGetDeviceAPI with "/" + type + "/" + serial.
        /// </summary>
        protected static readonly string _UserRoleAPI = "api/meetingentrance/v1/user/role";
        protected static readonly string _UserGetDeviceAPI = "api/meetingentrance/v1/user/device";
        protected static readonly string _AuthCodeAPI = "SS/api/oauth/v2/token/authorization-code";
        protected static readonly string _XAuthorizeAPI = "SS/api/oauth/v1/x-authorize";
        /// <summary>
        /// Expiry used when a token reply has no expiry field. It is counted in seconds, so 86400
        /// is 24 hours before the buffer is subtracted.
        /// </summary>
        protected readonly int _DefaultExpiredIn = 86400;
        /// <summary>
        /// Set from the account config file by ReadAccConfig; it stays false when no config file is
        /// found.
        /// </summary>
        protected bool m_bCheckEnterprise = false;
        protected bool m_bCheckEnterpriseApp = false;
        protected LocalFileUtility m_localFileUtil;
        /// <summary>
        /// Selects both the encrypted file names and the encrypt flag passed to LocalFileUtility.
        /// Reads and writes must agree on it, or a saved profile will not be found.
        /// </summary>
        protected bool m_bEncryptFile = true;
        /// <summary>
        /// When false, the async save helpers and sign-out skip writing the profile file.
        /// ForceSaveSigninDataToLocal and the synchronous SaveDataToLocalFolder do not check this
        /// flag.
        /// </summary>
        protected bool m_bSaveUserProfile = true;
        /// <summary>
        /// Turned on only by the "LOCAL" value in the account config. When set, most sign-in,
        /// refresh and expiry methods return success at once without any network request.
        /// </summary>
        protected bool m_bLocalEnvironment = false;
        protected ViveMagnetHelper m_MagHelper;
        /// <summary>
        /// Snapshot of the SSO user saved on disk, read once in Init. IsLastLoginExpired compares
        /// it with the live user to report whether that user changed.
        /// </summary>
        protected AccountProfileSave m_SavedTellemexUser;
        protected ViveVRSHelper m_VRSHelper;
        /// <summary>
        /// Set together with m_AccountDomain by SetAccountEnvironment; true only for the CN_* keys.
        /// GetAccountDomain reports it through its ref parameter.
        /// </summary>
        protected bool m_bChinaDomain = false;
        /// <summary>
        /// JSON keys for the device records parsed by ParseDeviceObject and ParseDeviceListObject.
        /// </summary>
        protected static readonly string _KeySN = "sn";
        protected static readonly string _KeyName = "name";
        protected static readonly string _KeyType = "type";
        protected static readonly string _KeyCreatedAt = "created_at";
        protected static readonly string _KeyUpdatedAt = "updated_at";
        protected static readonly double _DefaultRequestTimeout = SimpleRestAPIUtil.SensitiveTimeout;
        /// <summary>
        /// ParsePaidTypeOjbect fills the current paid type from the role reply. The other two
        /// fields are not written by any method in this class.
        /// </summary>
        protected ESyncPaidType m_eCurrentPaidType = ESyncPaidType.Unkown;
        protected ESyncPaidType m_eCfgPaidType = ESyncPaidType.Unkown;
        protected bool m_bUseCfgPaidType = false;
        /// <summary>
        /// Starts from the value set in ViveRegisterApp. SetBPEnvironment replaces it only when the
        /// environment key is one it knows.
        /// </summary>
        protected string m_UserAPIDomain = VRMeeting.ViveRegisterApp.UserApiDomain;

        /// <summary>
        /// Only for base init like File I/O create...
        /// </summary>
        public override async void Init()
        {
            // The order matters. The file utility must exist before the config and profile files
            // can be read. The config is read first so m_bLocalEnvironment is known when
            // ReadDataFromLocalFolder decides whether to create a guest identity.
            // m_bIsInitSSOComplete is set only after m_MagHelper has finished its own Init, so a
            // caller that polls it can tell when the SSO user list is ready. Because the method is
            // async void, callers cannot await it.
            string szFunc = "[ViveAccountHandler:Init]";
            m_localFileUtil = new LocalFileUtility(ViveRegisterApp.APP_DataFolderName);
            ReadAccConfig();
            ReadDataFromLocalFolder(m_bEncryptFile);
            m_SavedTellemexUser = ReadTellemexUserDataFromLocalFolder(m_bEncryptFile);
            m_MagHelper = new ViveMagnetHelper();
            await m_MagHelper.Init();
            List<AccountProfile> accountProfileList = m_MagHelper.GetTellemexLoginUsers();
            // Only the first SSO user is used. An empty list leaves m_TellemexLoginUser null, and
            // the SSO sign-in path then reports NET_ERROR_NO_SSO_USER.
            m_TellemexLoginUser = accountProfileList.Count == 0 ? null : accountProfileList[0];
            m_bIsInitSSOComplete = true;
            Debug.LogFormat("{0} init complete ", szFunc);
            return;
        }

        /// <summary>
        /// Sign-in counts as complete only when both a token and a public name exist.
        /// ParseProfileOjbect puts "Guest" in place of an empty name, so once a profile reply
        /// parses successfully the name check passes.
        /// </summary>
        protected bool IsProfileInfoComplete()
        {
            if (string.IsNullOrEmpty(m_CurrentAccessToken) || string.IsNullOrEmpty(m_AccountProfile.PublicName))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// The same completeness test for the SSO user. Its token and name live on the
        /// m_TellemexLoginUser object, not in the m_Current* fields.
        /// </summary>
        protected bool IsTellemexUserProfileComplete()
        {
            if (m_TellemexLoginUser == null)
                return false;

            bool bOk = !string.IsNullOrEmpty(m_TellemexLoginUser.AccessToken) && !string.IsNullOrEmpty(m_TellemexLoginUser.PublicName);
            return bOk;
        }

        /// <summary>
        /// Clears the token, ids and visible profile fields before a new password sign-in, so a
        /// failed attempt cannot leave the previous user's token in place. Expiry time, account id,
        /// KeepInfo and the stay-signed-in date are not reset here.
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

        protected eInputAccountFormat ParseAccount(string szAccount)
        {
            string szFunc = "[ViveAccountHandler:ParseAccount]";
            eInputAccountFormat eFormat = eInputAccountFormat.NotDefined;
            try
            {
                string szMatchMail = @"^(\w+)@(\w*)";
                string szMatchPhoneWithV = @"^(\+)(\d+)$";
                string szMatchPureNumber = @"^(\d+)$";
                Match regMatch = Regex.Match(szAccount, szMatchMail);
                if (regMatch.Success)
                {
                    eFormat = eInputAccountFormat.Mail;
                }
                else
                {                    
                    regMatch = Regex.Match(szAccount, szMatchPhoneWithV);
                    if (regMatch.Success)
                        eFormat = eInputAccountFormat.NumberWithPlus;
                    else
                    {
                        regMatch = Regex.Match(szAccount, szMatchPureNumber);
                        eFormat = regMatch.Success ? eInputAccountFormat.PureNumber : eInputAccountFormat.NotDefined;
                    }

                    // regMatch here holds the last pattern tried, so a failed digits-only test
                    // also logs the wrong-format message.
                    if (regMatch.Success)
                    {
                        Debug.LogFormat("{0} Try parse phone number, match {1}", szFunc, regMatch.Groups[1]);
                    }
                    else
                    {
                        Debug.LogFormat("{0} Try parse account, but get wrong format: {1}", szFunc, szAccount);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("{0} Parse Account exception : {1}", szFunc, ex.StackTrace.ToString());
            }
            return eFormat;
        }

        #region IAccountHandler_Method

        /// <summary>
        /// Sign-in by mail or phone with a password. The steps are: check the input, choose an
        /// endpoint from ParseAccount, clear the previous profile, post credentials, then fetch the
        /// profile with the new token. The callback runs before the profile is saved, and only a
        /// NET_SUCESS result is saved. Clearing m_bLastLoginByVieport first makes the profile
        /// parser and the later token, public-id and refresh calls use m_AccountProfile.
        /// </summary>
        public override async void SigninByMailAsync(string mail, string pwd, AccountHelperCallBack ahCallBack, bool KeepInfo=false)
        {
            string szFunc = "[ViveAccountHandler:SigninByMailAsync]";
            m_bLastLoginByVieport = false;            
            // Yields once before doing any work, so the callback never runs inside the caller's
            // own call stack, even on the early-return paths.
            await Task.Delay(m_nAsyncDelay);
            AccountBaseResult abResult = new AccountBaseResult();
            // In a local environment the method reports success with whatever profile is already
            // in memory. This may be the guest identity created by ReadDataFromLocalFolder.
            if (m_bLocalEnvironment)
            {
                abResult.nResultCode = NET_SUCESS;
                m_AccountProfile.KeepInfo = KeepInfo;
                abResult.SetResultObj(m_AccountProfile);
                if (ahCallBack != null)
                    ahCallBack(abResult);
                return;
            }

            Debug.LogFormat("{0} go ", szFunc);
            if (string.IsNullOrEmpty(mail) || string.IsNullOrEmpty(pwd))
            {
                abResult.nResultCode = NET_ERROR_CREDENTIAL;
                abResult.szMsg = AccountBaseResult._DefaultCredentialError;
                abResult.SetResultObj(m_AccountProfile);
                Debug.LogErrorFormat("{0} Input mail/pwd is empty! ", szFunc);
                if (ahCallBack != null)
                    ahCallBack(abResult);
                return;
            }

            RestAPIData apiData = new RestAPIData();            
            eInputAccountFormat eFormat = ParseAccount(mail);
            JSONObject joObj = null;
            bool isPhoneSignUpInvalid = false;
            // A digits-only account is rejected here, before any request is sent. NotDefined
            // input, such as "bob.smith@x", falls through to the email endpoint, which then
            // accepts or rejects it.
            switch (eFormat)
            {
                case eInputAccountFormat.Mail:
                    joObj = AccountAuthUtility.CreateEmailObject(m_ClientId, mail, pwd, ViverseHomeLoginAuthInfo.GetScopeArray());
                    apiData.m_szApi = _EmailSignInAPINew;
                    break;
                case eInputAccountFormat.NumberWithPlus:
                    joObj = AccountAuthUtility.CreatePhoneObject(m_ClientId, mail, pwd, ViverseHomeLoginAuthInfo.GetScopeArray());
                    apiData.m_szApi = _PhoneSignInAPI;
                    break;
                case eInputAccountFormat.PureNumber:
                    abResult.nResultCode = NET_ERROR_INVALID_FORMAT;
                    abResult.szMsg = AccountBaseResult._DefaultPhoneNumberError;
                    abResult.SetResultObj(m_AccountProfile);
                    isPhoneSignUpInvalid = true;
                    break;
                default:
                    joObj = AccountAuthUtility.CreateEmailObject(m_ClientId, mail, pwd, ViverseHomeLoginAuthInfo.GetScopeArray());
                    apiData.m_szApi = _EmailSignInAPINew;
                    break;
            }

            if (isPhoneSignUpInvalid)
            {
                Debug.LogErrorFormat("{0} Input account is not valid ! ", szFunc);
                if (ahCallBack != null)
                    ahCallBack(abResult);
                return;
            }

            // The profile is cleared only after validation passes, so invalid input leaves the
            // current session untouched.
            ClearCurrentProfile();
            apiData.m_szUrl = m_AccountDomain;
            apiData.m_joPayload = joObj;
            apiData.m_nParseLevel = 2;
            apiData.RequestTimeOut = _DefaultRequestTimeout;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "POST", eRestAPIContent.Jason);
            JSONObject jsTokenObj = await simpleApi.SendRequest();
            string msg = "Ok"; int nCode = 1;
            // On success ParseSigninOjbect has already stored the access token, refresh token,
            // expiry and account id. The profile request below sends no explicit token and so uses
            // that new m_CurrentAccessToken.
            if (ParseSigninOjbect(jsTokenObj, out msg, out nCode))
            {
                m_currentLoginType = eLoginType.byInputMailUI;
                Debug.LogFormat("{0} Sign in ok, try get profile.. ", szFunc);
                JSONObject jsUserObj = await ForceGetUserProfileAsync();
                ParseProfileOjbect(jsUserObj, out msg);
                // The result depends on IsProfileInfoComplete, not on the profile parser's return
                // value. A missing token or name gives NET_ERROR_NO_PROFILE_INFO even though the
                // credentials were accepted.
                abResult.nResultCode = IsProfileInfoComplete() ? NET_SUCESS : NET_ERROR_NO_PROFILE_INFO;
            }
            else
            {
                msg = AccountBaseResult._DefaultLoginError;
                Debug.LogWarningFormat("{0} SignIn failed,--> nCode: {1} ", szFunc, nCode);
                // Server codes are mapped to the app's result codes. An invalid credential or an
                // unknown user both become NET_ERROR_CREDENTIAL, and a blocked location becomes
                // NET_ERROR_INVALID_LOGIN_AREA. Any other code, including NET_ERROR_NETWORK set by
                // the parser, is passed through unchanged.
                switch (nCode)
                {
                    case NET_ERROR_INVALID_CREDENTIAL:
                        if (eFormat == eInputAccountFormat.PureNumber)
                        {
                            abResult.nResultCode = NET_ERROR_INVALID_FORMAT;
                            msg = AccountBaseResult._DefaultPhoneNumberError;
                        }
                        else
                            abResult.nResultCode = NET_ERROR_CREDENTIAL;
                        break;
                    case NET_ERROR_USER_NOT_EXIST:
                        abResult.nResultCode = NET_ERROR_CREDENTIAL;
                        break;
                    case NET_ERROR_INVALID_LOCATION:
                        abResult.nResultCode = NET_ERROR_INVALID_LOGIN_AREA;
                        break;
                    default:
                        abResult.nResultCode = nCode;
                        break;
                }
            }
            // KeepInfo is recorded on both the success and failure paths, so the caller's choice
            // is in the result object either way.
            m_AccountProfile.KeepInfo = KeepInfo;
            abResult.szMsg = msg;
            abResult.SetResultObj(m_AccountProfile);

            if (ahCallBack != null)
                ahCallBack(abResult);

            Debug.LogFormat("{0} end ", szFunc);
            // The save is started without being awaited, and it runs after the callback has
            // already seen the result.
            if (abResult.nResultCode == NET_SUCESS)
            {
                SaveDataToLocalFolderAsync(m_bEncryptFile);
            }
        }

        /// <summary>
        /// Sign-in through the first SSO user that Init or ReNewSSOProcess picked. No password
        /// request is made. The profile is fetched with that user's own token. Setting
        /// m_bLastLoginByVieport first makes ParseProfileOjbect write into m_TellemexLoginUser and
        /// sends later token and public-id requests through the SSO helpers.
        /// </summary>
        public override async void SigninByTellemexUser(AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandler:SigninByTellemexUser]";
            Debug.LogFormat("{0}", szFunc);
            m_bLastLoginByVieport = true;
            await Task.Delay(m_nAsyncDelay);
            if (m_bLocalEnvironment)
            {
                Debug.LogFormat("{0} : Local environment", szFunc);
                AccountBaseResult tmpResult2 = new AccountBaseResult();
                tmpResult2.nResultCode = NET_SUCESS;
                tmpResult2.SetResultObj(m_AccountProfile);
                if (ahCallBack != null)
                    ahCallBack(tmpResult2);
                return;
            }

            Debug.LogFormat("{0} go", szFunc);
            AccountBaseResult abResult = new AccountBaseResult();
            string tmpMsg;
            if (m_TellemexLoginUser != null)
            {
                m_currentLoginType = eLoginType.bySSO;
                Debug.LogFormat("{0} get profile", szFunc); 
                // An explicit token is passed, so the profile request uses the SSO user's token
                // instead of m_CurrentAccessToken.
                bool ok = ParseProfileOjbect(await ForceGetUserProfileAsync(m_TellemexLoginUser.AccessToken), out tmpMsg);
                Debug.LogFormat("{0} : ParseProfileOjbect : {1}", szFunc, ok);
                abResult.nResultCode = IsTellemexUserProfileComplete() ? NET_SUCESS : NET_ERROR_NO_PROFILE_INFO;
                Debug.LogFormat("{0} : Result : {1}", szFunc, abResult.nResultCode);
            }
            else
            {
                Debug.LogWarningFormat("{0} No Tellemex desktop/M user SignIn !!", szFunc);
                tmpMsg = "No Tellemex desktop/M user SignIn !!";
                abResult.nResultCode = NET_ERROR_NO_SSO_USER;
            }

            abResult.szMsg = tmpMsg;
            // The result object is m_TellemexLoginUser itself, which is null when no SSO user
            // exists.
            abResult.SetResultObj(m_TellemexLoginUser);
            if (ahCallBack != null)
                ahCallBack(abResult);

            Debug.LogFormat("{0} end", szFunc);
            if (abResult.nResultCode == NET_SUCESS)
            {
                SaveTellemexUserDataAsync(m_bEncryptFile);
            }
        }

        #region Sign in helper function
        /// <summary>
        /// Reads a camelCase sign-in reply. Success requires the sruCode to equal SruCode_OK, and
        /// the method then fills the current tokens, expiry and account fields. A network code
        /// keeps the default message and returns NET_ERROR_NETWORK. Any other code copies "message"
        /// and "code" from the reply. A null reply returns false with NET_ERROR_GENERAL.
        /// </summary>
        protected bool ParseSigninOjbect(JSONObject jsObj, out string msg, out int nCode)
        {
            string szFunc = "[ViveAccountHandler:ParseSigninOjbect]";
            msg = AccountBaseResult._DefaultLoginError;
            nCode = NET_ERROR_GENERAL;
            bool bOk = false;
            if (jsObj != null)
            {
                Debug.LogFormat("{0} start ", szFunc);
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 0);
                if (sruCode == SruCode_OK)
                {
                    jsObj.GetField(out m_CurrentAccessToken, "accessToken", ""); 
                    m_AccountProfile.AccessToken = m_CurrentAccessToken;
                    jsObj.GetField(out m_CurrentRereshToken, "refreshToken", "");
                    int nSeconds = 0;
                    jsObj.GetField(out nSeconds, "expiresIn", _DefaultExpiredIn);
                    // Expiry is stored as a millisecond timestamp, pulled earlier by
                    // ExpriedTimeBuffer seconds when the lifetime is longer than the buffer. With
                    // expiresIn 3600 and a buffer of B seconds, where B is less than 3600, expiry
                    // is now + (3600 − B) × 1000 ms. A lifetime no longer than the buffer is used
                    // without the reduction.
                    if (nSeconds > AccountAuthUtility.ExpriedTimeBuffer)  // Expried in secodns, minus buffer time for expried checking
                        m_nTokenExpiredTime = AccountAuthUtility.GetTimestamp() + (nSeconds - AccountAuthUtility.ExpriedTimeBuffer) * 1000; // convert to milisednds
                    else
                        m_nTokenExpiredTime = AccountAuthUtility.GetTimestamp() + nSeconds * 1000;
                    string ss;
                    // The account block is optional. Without it, mail and account id keep their
                    // cleared or previous values.
                    JSONObject jAccountObj = jsObj.GetField("account");
                    if (jAccountObj != null)
                    {
                        jAccountObj.GetField(out ss, "emailAddress", "");
                        m_AccountProfile.Mail = ss;

                        jAccountObj.GetField(out ss, "accountId", "");
                        m_CurrentAccountId = ss;
                    }

                    bOk = true;
                }
                else if (sruCode == SruCode_ERROR_NETWORK)
                {
                    msg = AccountBaseResult._DefaultLoginError;
                    nCode = NET_ERROR_NETWORK;
                }
                else
                {

                    jsObj.GetField(out msg, "message", AccountBaseResult._DefaultLoginError);
                    jsObj.GetField(out nCode, "code", NET_ERROR_GENERAL);
                    Debug.LogWarningFormat("{0} Rest api return sign object message: {1} ", szFunc, msg);
                }

            }
            else
            {
                Debug.LogErrorFormat("{0}, Null json object! ", szFunc);
            }
            return bOk;
        }
        #endregion

        #region PublicId field
        /// <summary>
        /// GET of the user id, sending the token in the "AuthKey" header. Only a null argument
        /// falls back to m_CurrentAccessToken; an empty string is sent as it is. Unlike the profile
        /// request, there is no guard for an empty token here.
        /// </summary>
        protected async Task<JSONObject> ForceGetPublicIdAsync(string szAccessToken=null)
        {
            string szFunc = "[ViveAccountHandlder:ForceGetPublicIdAsync]";
            Debug.LogFormat(" {0} In... ", szFunc);
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_AccountDomain;
            apiData.m_szApi = _PublicIdAPI;
            apiData.m_nParseLevel = 1;
            apiData.RequestTimeOut = _DefaultRequestTimeout;
            string szToken = (szAccessToken == null ? m_CurrentAccessToken : szAccessToken);
            Dictionary<string, string> thisHeaderKeyVal = new Dictionary<string, string>();
            thisHeaderKeyVal.Add("AuthKey", szToken);
            apiData.m_HeaderKeyVal = thisHeaderKeyVal;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "GET", eRestAPIContent.Jason);
            return await simpleApi.SendRequest();
        }
        /// <summary>
        /// Returns the cached public id when one exists. Otherwise it requests the id once and
        /// saves the profile if parsing produced a non-empty id. When the last sign-in was SSO, the
        /// work goes to GetTellemexUserPublicIdAsync, which adds its own delay and calls the
        /// callback itself.
        /// </summary>
        public override async void GetPublicIdAsync(AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandlder:GetPublicIdAsync]";
            await Task.Delay(m_nAsyncDelay);
            AccountBaseResult abResult = new AccountBaseResult();
            if (m_bLocalEnvironment)
            {
                abResult.nResultCode = NET_SUCESS;
                abResult.SetResultObj(m_CurrentUserId);
                if (ahCallBack != null)
                    ahCallBack(abResult);
                return;
            }

            Debug.LogFormat(" {0} go... ", szFunc);
            if (m_bLastLoginByVieport)
            {
                GetTellemexUserPublicIdAsync(ahCallBack);
                return;
            }

            // Without a token nothing is requested, and the result object is null rather than an
            // empty id.
            if (string.IsNullOrEmpty(m_CurrentAccessToken))
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.szMsg = AccountBaseResult._DefaultPublicIdError;
                abResult.SetResultObj(null);
            }
            else
            {
                if (string.IsNullOrEmpty(m_CurrentUserId))
                {
                    JSONObject jsPidObj = await ForceGetPublicIdAsync();
                    if (ParsePIdOjbect(jsPidObj))
                        SaveDataToLocalFolderAsync(m_bEncryptFile);
                }

                abResult.nResultCode = string.IsNullOrEmpty(m_CurrentUserId) ? NET_ERROR_GENERAL : NET_SUCESS;
                abResult.SetResultObj(m_CurrentUserId);
            }

            if (ahCallBack != null)
                ahCallBack(abResult);

            Debug.LogFormat("{0} end! ", szFunc);
        }

        /// <summary>
        /// SSO version of the public-id lookup. It requests the id with the SSO user's own token
        /// only when PublicId is empty, and saves the SSO user file only when the final result is
        /// NET_SUCESS.
        /// </summary>
        protected async void GetTellemexUserPublicIdAsync(AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandlder:GetTellemexUserPublicIdAsync]";
            await Task.Delay(m_nAsyncDelay);
            Debug.LogFormat("{0} go... ", szFunc);

            AccountBaseResult abResult = new AccountBaseResult();
            if (m_TellemexLoginUser == null || string.IsNullOrEmpty(m_TellemexLoginUser.AccessToken))
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.szMsg = AccountBaseResult._DefaultNoTellemexUserError;
                abResult.SetResultObj(null);
                Debug.LogWarningFormat("{0} No tellemex user login! ", szFunc);
            }
            else
            {
                if (string.IsNullOrEmpty(m_TellemexLoginUser.PublicId))
                {
                    Debug.LogWarningFormat("{0} No public Id, forec to get Id..", szFunc);
                    JSONObject jsPidObj = await ForceGetPublicIdAsync(m_TellemexLoginUser.AccessToken);
                    ParsePIdOjbectforTellemexUser(jsPidObj);
                }

                abResult.nResultCode = string.IsNullOrEmpty(m_TellemexLoginUser.PublicId) ? NET_ERROR_GENERAL : NET_SUCESS;
                abResult.SetResultObj(m_TellemexLoginUser.PublicId);
            }

            if (ahCallBack != null)
                ahCallBack(abResult);

            Debug.LogFormat("{0} end! ", szFunc);
            if (abResult.nResultCode == NET_SUCESS)
            {
                SaveTellemexUserDataAsync(m_bEncryptFile);
            }
        }

        #region Get PublicId helper function
        /// <summary>
        /// The reply's userId is written into both m_CurrentUserId and the profile even when it is
        /// missing, in which case CONST_EMPTY is used. A reply without the field therefore replaces
        /// a cached id, and the method returns false.
        /// </summary>
        protected bool ParsePIdOjbect(JSONObject jsObj)
        {
            bool bOk = false;
            string szFunc = "[ViveAccountHandlder:ParsePIdOjbect]";
            if(jsObj!=null)
            {
                jsObj.GetField(out m_CurrentUserId, "userId", CONST_EMPTY);
                m_AccountProfile.PublicId = m_CurrentUserId;
                Debug.LogFormat("{0},  Get userId:{1} ", szFunc, m_CurrentUserId);
                bOk = string.IsNullOrEmpty(m_CurrentUserId) ? false : true;
            }
            else
            {                
                Debug.LogFormat("{0}, Get null json(userId) object! ", szFunc);
            }
            return bOk;

        }

        /// <summary>
        /// Writes the id into the SSO user and also into m_CurrentUserId, so both id views agree
        /// after an SSO lookup.
        /// </summary>
        protected bool ParsePIdOjbectforTellemexUser(JSONObject jsObj)
        {
            bool bOk = false;
            string szFunc = "[ViveAccountHandlder:ParsePIdOjbectforTellemexUser]";
            if (jsObj != null)
            {
                string szTemp;
                jsObj.GetField(out szTemp, "userId", CONST_EMPTY);
                m_TellemexLoginUser.PublicId = szTemp;
                m_CurrentUserId = szTemp;
                Debug.LogFormat("{0},  Get userId:{1} ", szFunc, szTemp);
                bOk = string.IsNullOrEmpty(szTemp) ? false : true;
            }
            else
            {
                Debug.LogFormat("{0}, Get null json(userId) object! ", szFunc);
            }
            return bOk;
        }
        #endregion
        #endregion

        #region Refresh Token API

        /// <summary>
        /// Refreshes the password-session token with a form-encoded refresh_token grant. SSO
        /// sessions go to RereshTellemexUserToken instead. Calls made within _RefreshTokenPeriod of
        /// the last attempt are skipped and report success with the current token. Sessions
        /// restored from the local file then have the outcome written back to disk.
        /// </summary>
        public override async void RefreshAccessTokenAsync(AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandler:RefreshAccessTokenAsync]";
            Debug.LogFormat("{0} go ", szFunc);
            await Task.Delay(m_nAsyncDelay);
            AccountBaseResult abResult = new AccountBaseResult();
            if (m_bLocalEnvironment)
            {
                Debug.LogFormat("{0} local environment, set result = 1 ", szFunc);
                abResult.nResultCode = NET_SUCESS;
                abResult.SetResultObj(m_CurrentAccessToken);
                if (ahCallBack != null)
                    ahCallBack(abResult);
                return;
            }

            if (m_bLastLoginByVieport)
            {
                Debug.LogFormat("{0} refresh by tellemex user ", szFunc);
                RereshTellemexUserToken(ahCallBack);
                return;
            }


            // GetTimestamp is in milliseconds, the same unit as m_nTokenExpiredTime. The skipped
            // path does not check that the current token is non-empty.
            if (AccountAuthUtility.GetTimestamp() - m_nLastRefreshTime < IAccountHandler._RefreshTokenPeriod)
            {
                Debug.LogFormat("{0} Ignore this refresh token for refresh time ", szFunc);
                abResult.nResultCode = NET_SUCESS;
                abResult.SetResultObj(m_CurrentAccessToken);
                if (ahCallBack != null)
                    ahCallBack(abResult);
                return;
            }
            // The attempt time is stamped before the request, so a failed refresh also holds off
            // the next one for a full period.
            m_nLastRefreshTime = AccountAuthUtility.GetTimestamp();

            if (!string.IsNullOrEmpty(m_CurrentRereshToken))
            {
                Debug.LogFormat("{0} Go refresh user token, has refresh token : {1} ", szFunc, !string.IsNullOrEmpty(m_CurrentRereshToken));
                Debug.LogFormat("{0} Go refresh user token, has access token : {1} ", szFunc, !string.IsNullOrEmpty(m_CurrentAccessToken));
                RestAPIData apiData = new RestAPIData();
                apiData.m_szUrl = m_AccountDomain;
                apiData.m_szApi = _RefreshTokenAPIV2;
                apiData.RequestTimeOut = _DefaultRequestTimeout;
                Dictionary<string, string> thisPropKeyVal = new Dictionary<string, string>();
                thisPropKeyVal.Add("grant_type", "refresh_token");
                thisPropKeyVal.Add("refresh_token", m_CurrentRereshToken);
                apiData.m_ContentKeyVal = thisPropKeyVal;
                SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "POST", eRestAPIContent.FormUrlEnocded);
                JSONObject jsTokenObj = await simpleApi.SendRequest();
                int nCode;
                ParseRefreshOjbect(jsTokenObj, out nCode);
                Debug.LogFormat("{0} Refreshed : has access token : {1} ", szFunc, !string.IsNullOrEmpty(m_CurrentAccessToken));
                // Success is judged only by whether an access token is present after parsing.
                // ParseRefreshOjbect clears the token on a server error code. A null reply or a
                // network code leaves the previous token in place.
                abResult.nResultCode = string.IsNullOrEmpty(m_CurrentAccessToken) ? NET_ERROR_GENERAL : NET_SUCESS;
                Debug.LogFormat("{0} Result : {1} ", szFunc, abResult.nResultCode.ToString());
                abResult.SetResultObj(m_CurrentAccessToken);
            }
            else
            {
                Debug.LogErrorFormat("{0} No current refresh token to use.. ", szFunc);
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.SetResultObj("");
                abResult.szMsg = AccountBaseResult._DefaultRefreshError;
            }

            if (ahCallBack != null)
                ahCallBack(abResult);

            Debug.LogFormat("{0} : m_currentLoginType == eLoginType.byLocalFile", szFunc);
            // Only sessions restored from the local file get this follow-up. On success the
            // refreshed tokens are saved; on failure the stay-signed-in date is cleared and an
            // empty record overwrites the file, so the next start will not restore the session.
            if (m_currentLoginType == eLoginType.byLocalFile)
            {
                if (abResult.nResultCode == NET_SUCESS)
                {
                    Debug.LogFormat("{0} : Refresh token success", szFunc);
                    ForceSaveSigninDataToLocal(true);
                }
                else
                {
                    Debug.LogFormat("{0} : Refresh token fail", szFunc);
                    ResetStaySigninExpiredDate();
                    ForceSaveSigninDataToLocal(false);
                }
            }

            Debug.LogFormat("{0} end! ", szFunc);
        }

        /// <summary>
        /// Refreshes through m_MagHelper using the SSO user's PublicId, synchronously and without
        /// the throttle. The new token goes only into m_TellemexLoginUser.AccessToken, and
        /// m_CurrentAccessToken is left unchanged.
        /// </summary>
        protected void RereshTellemexUserToken(AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandler:RereshTellemexUserToken]";
            AccountBaseResult abResult = new AccountBaseResult();
            if (m_TellemexLoginUser == null)
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.SetResultObj("");
                abResult.szMsg = AccountBaseResult._DefaultNoTellemexUserError;
                Debug.LogWarningFormat("{0} No vivport user login! ", szFunc);
                if (ahCallBack != null)
                    ahCallBack(abResult);
                return;
            }

            Debug.LogFormat("{0} go... ", szFunc);
            string szToken;
            if (m_MagHelper.RefreshAccessToken(m_TellemexLoginUser.PublicId, out szToken))
            {
                abResult.nResultCode = NET_SUCESS;
                m_TellemexLoginUser.AccessToken = szToken;
                abResult.SetResultObj(m_TellemexLoginUser.AccessToken);
            }
            else
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.SetResultObj("");
                abResult.szMsg = AccountBaseResult._DefaultRefreshError;
            }

            Debug.LogFormat("{0} end! ", szFunc);
            if (ahCallBack != null)
                ahCallBack(abResult);
        }

        /// <summary>
        /// Reads a snake_case OAuth token reply. The token exchange in SetLoginInfoByAuthorizeCode
        /// uses this parser too. A missing access_token, refresh_token or account_id keeps the
        /// previous value instead of clearing it. Only a non-OK, non-network sruCode clears
        /// m_CurrentAccessToken, and only an OK reply sets nCode to NET_SUCESS.
        /// </summary>
        protected void ParseRefreshOjbect(JSONObject jsObj, out int nCode)
        {
            string szFunc = "[ViveAccountHandler:ParseRefreshOjbect]";
            nCode = NET_ERROR_GENERAL;
            if (jsObj != null)
            {
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 0);
                if (sruCode == SruCode_OK)
                {
                    string szToken = null;
                    jsObj.GetField(out szToken, "access_token", "");
                    if (!string.IsNullOrEmpty(szToken))
                    {
                        m_CurrentAccessToken = szToken;
                        m_AccountProfile.AccessToken = szToken;
                    }
                    jsObj.GetField(out szToken, "refresh_token", "");
                    if(!string.IsNullOrEmpty(szToken))
                    m_CurrentRereshToken = szToken;
                    int nSeconds = 0;
                    jsObj.GetField(out nSeconds, "expires_in", _DefaultExpiredIn);
                    if (nSeconds > AccountAuthUtility.ExpriedTimeBuffer)  // expried in secodns, minus buffer time for expried checking
                    {
                        // The arithmetic is done in long. For example, expires_in 7200 with a
                        // buffer of B seconds gives an expiry of now + (7200 − B) × 1000 ms.
                        long tmpTime = (nSeconds - AccountAuthUtility.ExpriedTimeBuffer) * 1000L;
                        m_nTokenExpiredTime = AccountAuthUtility.GetTimestamp() + tmpTime; // convert to milisednds
                    }
                    else
                        m_nTokenExpiredTime = AccountAuthUtility.GetTimestamp() + nSeconds * 1000;

                    Debug.LogFormat("{0} Refresh token will be expirted at: {1}", szFunc, m_nTokenExpiredTime);
                    string tmpAccountId;
                    jsObj.GetField(out tmpAccountId, "account_id", "");
                    m_CurrentAccountId = string.IsNullOrEmpty(tmpAccountId) ? m_CurrentAccountId : tmpAccountId;
                    nCode = NET_SUCESS;
                }
                else if(sruCode == SruCode_ERROR_NETWORK)
                {
                    nCode = NET_ERROR_NETWORK;
                }
                else
                {
                    string tmpMsg = "";
                    jsObj.GetField(out tmpMsg, "msg", "NA");
                    jsObj.GetField(out nCode, "code", NET_ERROR_GENERAL);

                    Debug.LogWarningFormat("{0} Rest api return refresh token: code:{1}  message: {2}. ", szFunc, nCode, tmpMsg);
                    m_CurrentAccessToken = "";
                }
            }
            else
            {
                Debug.LogWarningFormat("{0} Get null(refresh) object!",szFunc);
            }

        }

        #endregion

        #region Get User Profile API
        /// <summary>
        /// GET of the profile fields from m_ProfileDomain with the token in "AuthKey". If the token
        /// is empty no request is sent and null is returned, which ParseProfileOjbect treats as a
        /// failure.
        /// </summary>
        protected async Task<JSONObject> ForceGetUserProfileAsync(string szAccessToken = null)
        {
            string szFunc = "[ViveAccountHandler:ForceGetUserProfileAsync]";
            Debug.LogFormat("{0} go ", szFunc);
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_ProfileDomain;
            apiData.m_szApi = _ProfileAPI + _ProfilePara;
            apiData.m_nParseLevel = 1;
            apiData.RequestTimeOut = _DefaultRequestTimeout;
            string szToken = (szAccessToken == null ? m_CurrentAccessToken : szAccessToken);
            if (string.IsNullOrEmpty(szToken))
                return null;
            Dictionary<string, string> thisHeaderKeyVal = new Dictionary<string, string>();
            thisHeaderKeyVal.Add("AuthKey", szToken);
            apiData.m_HeaderKeyVal = thisHeaderKeyVal;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "GET", eRestAPIContent.Jason);
            return await simpleApi.SendRequest();
        }

        /// <summary>
        /// Returns the profile of the active session. It fetches from the server only when the
        /// public name or the language code is missing. Only a password or auth-code session is
        /// saved after a successful fetch. The result is NET_ERROR_NO_PROFILE_INFO whenever the
        /// public name is still empty.
        /// </summary>
        public async void GetUserProfileAsync(AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandler:GetUserProfileAsync]";
            string msg = "OK";

            AccountProfile acProfile = m_bLastLoginByVieport ? m_TellemexLoginUser : m_AccountProfile;
            AccountBaseResult abResult = new AccountBaseResult();
            // The profile object can be null only for an SSO session with no SSO user, which is
            // why the message is the no-SSO-user one.
            if (acProfile == null)
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.SetResultObj("");
                abResult.szMsg = AccountBaseResult._DefaultNoTellemexUserError;
                Debug.LogWarningFormat("{0} No valid (tellemex) account to get profile !!", szFunc);
                if (ahCallBack != null)
                    ahCallBack(abResult);
                return;
            }
            
            if (string.IsNullOrEmpty(acProfile.AccessToken))
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.szMsg = AccountBaseResult._DefaultProfileError;
                abResult.SetResultObj(null);
                Debug.LogWarningFormat("{0} No access token to get profile!!", szFunc);
            }
            else
            {
                Debug.LogFormat("{0} Is by tellemex user? {1} ", szFunc, m_bLastLoginByVieport);
                if (string.IsNullOrEmpty(acProfile.PublicName) || string.IsNullOrEmpty(acProfile.LanguageCode))
                {
                    Debug.LogWarningFormat("{0} No public name, forec to get profile.", szFunc);
                    await Task.Delay(m_nAsyncDelay);
                    JSONObject jsUserObj = await ForceGetUserProfileAsync(acProfile.AccessToken);
                    if (ParseProfileOjbect(jsUserObj, out msg) && !m_bLastLoginByVieport)
                    {
                        SaveDataToLocalFolderAsync(m_bEncryptFile);
                    }
                }

                abResult.nResultCode = string.IsNullOrEmpty(acProfile.PublicName) ? NET_ERROR_NO_PROFILE_INFO : NET_SUCESS;
                abResult.szMsg = msg;
                abResult.SetResultObj(acProfile);
            }

            if (ahCallBack != null)
                ahCallBack(abResult);
            
            Debug.LogFormat("{0} end! ", szFunc);

        }

        #region Get User Profile helper function
        /// <summary>
        /// Writes profile fields into whichever profile m_bLastLoginByVieport selects. The reply's
        /// "id" always goes into m_CurrentAccountId, even for an SSO session. Success needs only an
        /// OK sruCode; an empty publicName becomes "Guest", while the language and location may
        /// stay empty.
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
                if (sruCode == SruCode_OK)
                {
                    AccountProfile acProfile = m_bLastLoginByVieport ? m_TellemexLoginUser : m_AccountProfile;
                    string szTemp = null;
                    jsObj.GetField(out szTemp, "publicName", "");
                    if (string.IsNullOrEmpty(szTemp))
                    {
                        Debug.LogWarningFormat("{0} Public name is empty, use guest.. ", szFunc);
                        szTemp = "Guest";
                    }
                    acProfile.PublicName = szTemp;

                    jsObj.GetField(out szTemp, "languageCode", "");
                    acProfile.LanguageCode = szTemp;

                    jsObj.GetField(out szTemp, "location", "");
                    Debug.LogFormat("{0} Get location: {1}", szFunc, szTemp);
                    acProfile.Location = szTemp;

                    jsObj.GetField(out szTemp, "id", "");                    
                    m_CurrentAccountId = szTemp;
                    msg = "Ok";
                    bOk = true;

                    Debug.LogFormat("{0} Parse profile end.", szFunc);
                }
                else
                {
                    jsObj.GetField(out msg, "message", CONST_EMPTY);
                    Debug.LogWarningFormat("{0} Get profile object failed: {1}", szFunc, msg);
                }

            }
            else
            {
                Debug.LogWarningFormat("{0} get null profile object", szFunc);
            }
            return bOk;
        }
        #endregion
        #endregion

        #region Save Profile Data To Local File
        /// <summary>
        /// Writes the password or auth-code session, including the refresh token and the
        /// stay-signed-in date, to the sync file without blocking. The file name follows
        /// m_bEncryptFile, while the encryption flag comes from the parameter. Every caller passes
        /// m_bEncryptFile, so the two agree.
        /// </summary>
        protected async void SaveDataToLocalFolderAsync(bool bEncrypt = false)
        {
            string szFunc = "[ViveAccountHandler:SaveDataToLocalFolderAsync]";
            string szFolder = m_localFileUtil.GetDefaultFolder();
            string szFileName = CONST_EMPTY;
            if (VRMeeting.Version.IsChinaSku)
            {
                szFileName = !m_bEncryptFile ? ViveRegisterApp.PID_SyncFile_CN : ViveRegisterApp.PID_SyncEncFile_CN;
            }
            else
            {
                szFileName = !m_bEncryptFile ? ViveRegisterApp.PID_SyncFile : ViveRegisterApp.PID_SyncEncFile;
            }

            if (!m_bSaveUserProfile)
                return;
            Debug.LogFormat("{0} Save local foder:{1}, {2} ", szFunc, szFolder, szFileName);
            AccountProfileSave tmpSave = new AccountProfileSave();
            tmpSave.Mail = m_AccountProfile.Mail;
            tmpSave.PublicId = m_AccountProfile.PublicId;
            tmpSave.PublicName = m_AccountProfile.PublicName;
            tmpSave.KeepInfo = m_AccountProfile.KeepInfo;
            tmpSave.Location = m_AccountProfile.Location;
            tmpSave.Token = m_CurrentAccessToken;
            tmpSave.nExpiredTime = m_nTokenExpiredTime;
            tmpSave.RefreshToken = m_CurrentRereshToken;
            tmpSave.AccountId = m_CurrentAccountId;
            tmpSave.StaySigninExpiredDate = m_StaySigninExpiredDate;
            tmpSave.IsEnterpriseUser = m_AccountProfile.IsEnterpriseUser;
            Debug.LogFormat("{0} Has RefreshToken : {1}", szFunc, !string.IsNullOrEmpty(m_CurrentRereshToken));
            await m_localFileUtil.SaveFileAsync(szFolder, szFileName, tmpSave, bEncrypt, eAESKeySize.KS256);
            return;
        }

        /// <summary>
        /// Writes the SSO user's visible fields to their own file. KeepInfo is always stored as
        /// false. Tokens are stored only when m_bSaveAccToken is set, and they come from the
        /// m_Current* fields rather than the SSO user's own token.
        /// </summary>
        protected async void SaveTellemexUserDataAsync(bool bEncrypt = false)
        {
            string szFunc = "[ViveAccountHandler:SaveTellemexLoginDataAsync]";
            string szFolder = m_localFileUtil.GetDefaultFolder();
            string szFile = !bEncrypt? ViveRegisterApp.PID_TellemexFile : ViveRegisterApp.PID_TellemexEncFile;

            if (!m_bSaveUserProfile)
                return;

            AccountProfileSave tmpSave = new AccountProfileSave();
            // Null mail and name are stored as empty strings, so the saved record never holds null
            // for them.
            tmpSave.Mail = m_TellemexLoginUser.Mail == null ? "" : m_TellemexLoginUser.Mail;
            tmpSave.PublicId = m_TellemexLoginUser.PublicId;
            tmpSave.PublicName = m_TellemexLoginUser.PublicName == null ? "" : m_TellemexLoginUser.PublicName;
            tmpSave.KeepInfo = false;
            tmpSave.Location = m_TellemexLoginUser.Location;
            if (m_bSaveAccToken)
            {
                tmpSave.Token = m_CurrentAccessToken;
                tmpSave.nExpiredTime = m_nTokenExpiredTime;
                tmpSave.RefreshToken = m_CurrentRereshToken;
            }
            else
            {
                tmpSave.Token = "";
                tmpSave.nExpiredTime = 0;
                tmpSave.RefreshToken = "";
            }
            tmpSave.IsEnterpriseUser = m_TellemexLoginUser.IsEnterpriseUser;

            Debug.LogFormat("{0} Save local foder:{1}, {2} ", szFunc, szFolder, szFile);
            await m_localFileUtil.SaveFileAsync(szFolder, szFile, tmpSave, bEncrypt, eAESKeySize.KS256);
        }

        /// <summary>
        /// Blocking version used by the sign-out methods, which need the file written before they
        /// continue. It does not write the stay-signed-in date, and it relies on the caller to
        /// check m_bSaveUserProfile.
        /// </summary>
        protected void SaveDataToLocalFolder(bool bEncrypt = false)
        {
            string szFunc = "[ViveAccountHandler:SaveDataToLocalFolder]";

            string szFolder = m_localFileUtil.GetDefaultFolder();
            string szFileName = CONST_EMPTY;
            if (VRMeeting.Version.IsChinaSku)
            {
                szFileName = !m_bEncryptFile? ViveRegisterApp.PID_SyncFile_CN : ViveRegisterApp.PID_SyncEncFile_CN;
            }
            else
            {
                szFileName = !m_bEncryptFile ? ViveRegisterApp.PID_SyncFile : ViveRegisterApp.PID_SyncEncFile;
            }

            AccountProfileSave tmpSave = new AccountProfileSave();
            tmpSave.Mail = m_AccountProfile.Mail;
            tmpSave.PublicId = m_AccountProfile.PublicId;
            tmpSave.PublicName = m_AccountProfile.PublicName;
            tmpSave.KeepInfo = m_AccountProfile.KeepInfo;
            tmpSave.Location = m_AccountProfile.Location;
            tmpSave.Token = m_CurrentAccessToken;
            tmpSave.nExpiredTime = m_nTokenExpiredTime;
            tmpSave.RefreshToken = m_CurrentRereshToken;
            tmpSave.IsEnterpriseUser = m_AccountProfile.IsEnterpriseUser;
            tmpSave.AccountId = m_CurrentAccountId;

            Debug.LogFormat("{0} Save local foder:{1}, {2} ", szFunc, szFolder, szFileName);
            m_localFileUtil.SaveFile(szFolder, szFileName, tmpSave, bEncrypt, eAESKeySize.KS256);
        }
        #endregion

        #region Read Profile Data From Local File
        public override void ForceReadDataFromLocalFolder()
        {
            ReadDataFromLocalFolder(m_bEncryptFile);
        }

        /// <summary>
        /// Restores the password session from the sync file. A record that fails IsValidData clears
        /// the stay-signed-in date and overwrites the file with an empty record before returning,
        /// so nothing from it is loaded. When no record exists and the environment is local, a
        /// guest identity is created instead.
        /// </summary>
        protected void ReadDataFromLocalFolder(bool bEncrypt=false)
        {
            string szFunc = "[ViveAccountHandler:ReadDataFromLocalFolder]";
            string szFolder = m_localFileUtil.GetDefaultFolder();
            string szFile = CONST_EMPTY;
            if (VRMeeting.Version.IsChinaSku)
            {
                szFile = !m_bEncryptFile? ViveRegisterApp.PID_SyncFile_CN : ViveRegisterApp.PID_SyncEncFile_CN;
            }
            else
            {
                szFile = !m_bEncryptFile ? ViveRegisterApp.PID_SyncFile : ViveRegisterApp.PID_SyncEncFile;
            }
            
            Debug.LogFormat("{0} Read local foder: {1}, {2} ", szFunc, szFolder, szFile);
            byte[] arrData = null;
            // Both a missing file and a read failure give null here, and the method then continues
            // to the local-environment branch.
            arrData = m_localFileUtil.ReadFile(szFolder, szFile, bEncrypt);
            AccountProfileSave tmpSave=null;
            if (arrData != null)
            {
                tmpSave = (AccountProfileSave)m_localFileUtil.DeSerialize(arrData);
            }
            else
            {
                Debug.LogWarningFormat("{0} read PIDfile failed.", szFunc);
            }

            if (tmpSave != null)
            {
                Debug.LogFormat("{0} PublicId: {1} ", szFunc, tmpSave.PublicId);
                Debug.LogFormat("{0} PublicName: {1} ", szFunc, tmpSave.PublicName);
                Debug.LogFormat("{0} Location: {1} ", szFunc, tmpSave.Location);
                Debug.LogFormat("{0} keepInfo: {1}", szFunc, tmpSave.KeepInfo);
                Debug.LogFormat("{0} Expired: {1}", szFunc, tmpSave.nExpiredTime);
                Debug.LogFormat("{0} Has Token: {1}", szFunc, !string.IsNullOrEmpty(tmpSave.Token));
                Debug.LogFormat("{0} Has RefreshToken: {1}", szFunc, !string.IsNullOrEmpty(tmpSave.RefreshToken));
                Debug.LogFormat("{0} AccountId: {1}", szFunc, tmpSave.AccountId);
                Debug.LogFormat("{0} StaySigninExpiredDate: {1}", szFunc, tmpSave.StaySigninExpiredDate);

                if(!tmpSave.IsValidData())
                {
                    Debug.LogFormat("{0} Data is invalid, clear data", szFunc);
                    ResetStaySigninExpiredDate();
                    ForceSaveSigninDataToLocal(false);
                    return;
                }

                Debug.LogFormat("{0} Set data", szFunc);
                // The token fields and the profile are filled from the same record, so
                // m_AccountProfile.AccessToken matches m_CurrentAccessToken after a restore.
                m_nTokenExpiredTime = tmpSave.nExpiredTime;
                m_CurrentRereshToken = tmpSave.RefreshToken;
                m_CurrentAccessToken = tmpSave.Token;
                m_CurrentUserId = tmpSave.PublicId;
                m_CurrentAccountId = tmpSave.AccountId;
                m_StaySigninExpiredDate = tmpSave.StaySigninExpiredDate;

                m_AccountProfile.Mail = tmpSave.Mail;
                m_AccountProfile.PublicName = tmpSave.PublicName;
                m_AccountProfile.KeepInfo = tmpSave.KeepInfo;
                m_AccountProfile.AccessToken = tmpSave.Token;
                m_AccountProfile.PublicId = tmpSave.PublicId;
                m_AccountProfile.Location = tmpSave.Location;
                m_AccountProfile.IsEnterpriseUser = tmpSave.IsEnterpriseUser;

            }
            else if(m_bLocalEnvironment)
            {

                // The guest id combines the Unix seconds with a random number seeded by those same
                // seconds. For example, seconds 1000 and a draw of 42 give the id "1000-42" and
                // the name "Guest42". Two starts in the same second produce the same id.
                int nSeconds = (int)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
                System.Random random = new System.Random(nSeconds);
                int tmpRand = random.Next(1, 10000);
                m_CurrentUserId = nSeconds.ToString()+"-"+tmpRand.ToString();

                m_AccountProfile.PublicId = m_CurrentUserId;
                m_AccountProfile.PublicName = "Guest"+tmpRand.ToString();
                m_AccountProfile.Location = "";
                m_AccountProfile.IsEnterpriseUser = true;
            }
        }


        /// <summary>
        /// Reads the saved SSO user record and returns null when the file is missing or unreadable.
        /// The file name follows the bEncrypt parameter. Init keeps the record only to detect a
        /// change of SSO user.
        /// </summary>
        protected AccountProfileSave ReadTellemexUserDataFromLocalFolder(bool bEncrypt = false)
        {
            string szFunc = "[ViveAccountHandler:ReadTellemexUserDataFromLocalFolder]";
            string szFolder = m_localFileUtil.GetDefaultFolder();
            string szFile = !bEncrypt ? ViveRegisterApp.PID_TellemexFile : ViveRegisterApp.PID_TellemexEncFile;
            Debug.LogFormat("{0} Read local foder:{1}, {2} ", szFunc, szFolder, szFile);
            byte[] arrData = m_localFileUtil.ReadFile(szFolder, szFile, bEncrypt);
            AccountProfileSave tmpSave = null;
            if (arrData != null)
            {
                tmpSave = (AccountProfileSave)m_localFileUtil.DeSerialize(arrData);
            }
            else
            {
                Debug.LogWarningFormat("{0} read Tellemex PIDfile failed.", szFunc);
            }
            return tmpSave;
        }
        #endregion

        /// <summary>
        /// Decides expiry from the stay-signed-in date instead of the token expiry. No stored date
        /// counts as expired. A stored date 30 or more days before now counts as expired, so 31
        /// days is expired and 29.9 days is not. The out profile is set before the
        /// local-environment check, so it is assigned on every path.
        /// </summary>
        public override bool IsLastLoginExpired(out AccountProfile acProfile)
        {
            // Get from local info by itself
            Debug.Log("[ViveAccountHandler]:[IsLastLoginExpired]: A");
            acProfile = m_bLastLoginByVieport ? m_TellemexLoginUser : m_AccountProfile;
            if (m_bLocalEnvironment)
                return false;

            if(string.IsNullOrEmpty(m_StaySigninExpiredDate))
            {
                Debug.Log("[ViveAccountHandler]:[IsLastLoginExpired]: string.IsNullOrEmpty(m_StaySigninExpiredDate)");
                return true;
            }

            Debug.Log("[ViveAccountHandler]:[IsLastLoginExpired]: Stay signin expired date: " + m_StaySigninExpiredDate);
            
            // The date was written by SetStaySigninExpiredDate as local time in "yyyy/MM/dd HH:mm"
            // format. Convert.ToDateTime parses it with the current culture, and the result is
            // compared with DateTime.Now.
            var stayDate = Convert.ToDateTime(m_StaySigninExpiredDate);
            TimeSpan interval = DateTime.Now - stayDate;
            Debug.Log("[ViveAccountHandler]:[IsLastLoginExpired]: TimeSpan: " + interval.TotalDays.ToString());
            if(interval.TotalDays >= 30)
            {
                Debug.Log("[ViveAccountHandler]:[IsLastLoginExpired]: Expired");
                return true;
            }
            else
            {
                Debug.Log("[ViveAccountHandler]:[IsLastLoginExpired]: No Expired");
                return false;
            }
        }
        /// <summary>
        /// Appending "0000" to the digits multiplies the value by 10,000, which turns milliseconds
        /// into 100-ns ticks. The ticks are counted from the Unix epoch in UTC and the result is
        /// returned in local time. For example, 1000 becomes 10,000,000 ticks, one second after the
        /// epoch.
        /// </summary>
        private DateTime ConvertLongToDateTime(long d) 
        {
            long timeTrick = long.Parse(d.ToString()+"0000");
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dt = dt.AddTicks(timeTrick);
            dt = dt.ToLocalTime();
            return  dt;
        }

        /// <summary>
        /// Reverses ConvertLongToDateTime by cutting the last four digits of the tick count since
        /// the epoch, which is a truncating division by 10,000. For example, one second after the
        /// epoch is 10,000,000 ticks and returns 1000. A tick count with fewer than four digits
        /// makes Substring throw.
        /// </summary>
        private long ConvertDateTimeToLong(DateTime dt)
        {
            DateTime dUnixTimeBaseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan t = dt.Subtract(dUnixTimeBaseTime);
            long l = t.Ticks;
            l = long.Parse(l.ToString().Substring(0, l.ToString().Length - 4)); 
            return l;
        }

        /// <summary>
        /// Each call reloads the SSO user list and replaces m_TellemexLoginUser as a side effect.
        /// accProfiles always holds just m_AccountProfile. Expiry compares the millisecond clock
        /// with m_nTokenExpiredTime; after sign-out that time is 0, so the login reads as expired.
        /// </summary>
        public override bool IsLastLoginExpired(out List<AccountProfile> accProfiles, out AccountProfile tellemexLoginUserProfile)
        {
            Debug.Log("[ViveAccountHandler]:[IsLastLoginExpired]: B");
            // Get from plugin and parse to local info
            List<AccountProfile> accountProfileList = m_MagHelper.GetTellemexLoginUsers();
            tellemexLoginUserProfile = accountProfileList.Count == 0 ? null : accountProfileList[0];
            m_TellemexLoginUser = tellemexLoginUserProfile;
            bool bHasSSO = m_TellemexLoginUser != null;

            accProfiles = new List<AccountProfile>();
            accProfiles.Add(m_AccountProfile);

            if (m_bLocalEnvironment)
                return false;
            bool bExpried = false;
            if (AccountAuthUtility.GetTimestamp() > m_nTokenExpiredTime)
            {
                bExpried = true;
            }
            Debug.LogFormat("[ViveAccountHandler:IsLoginExpired] hasSSO user: {0}", bHasSSO);

            return bExpried;
        }

        public override bool IsLastLoginExpired(out List<AccountProfile> accProfiles, out AccountProfile tellemexLoginUserProfile, out bool bTellemexUserChanged)
        {
            Debug.Log("[ViveAccountHandler]:[IsLastLoginExpired]: C");
            // Get from plugin and parse to local info
            List<AccountProfile> accountProfileList = m_MagHelper.GetTellemexLoginUsers();
            tellemexLoginUserProfile = accountProfileList.Count == 0 ? null : accountProfileList[0];
            m_TellemexLoginUser = tellemexLoginUserProfile;
            bool bHasSSO = m_TellemexLoginUser != null;

            accProfiles = new List<AccountProfile>();
            accProfiles.Add(m_AccountProfile);

            // The user counts as changed whenever either the saved or the live SSO user is
            // missing. Otherwise the public ids are compared exactly.
            if(m_SavedTellemexUser != null && m_TellemexLoginUser != null)
            {
                bTellemexUserChanged = !m_TellemexLoginUser.PublicId.Equals(m_SavedTellemexUser.PublicId);
            }
            else
                bTellemexUserChanged = true;

            if (m_bLocalEnvironment)
                return false;
            bool bExpried = false;
            if (AccountAuthUtility.GetTimestamp() > m_nTokenExpiredTime)
            {
                bExpried = true;
            }
            Debug.LogFormat("[ViveAccountHandler]:[IsLastLoginExpired]: hasSSO user: {0}", bHasSSO);

            return bExpried;
        }

        /// <summary>
        /// Strictly later than the stored expiry counts as expired. Because the buffer was
        /// subtracted when the expiry was stored, this reports expiry before the server's own
        /// deadline.
        /// </summary>
        public override bool IsTokenExpired()
        {
            if (AccountAuthUtility.GetTimestamp() > m_nTokenExpiredTime)
                return true;
            return false;
        }
        #region Sign out
        /// <summary>
        /// Clears the in-memory tokens and ids first and then saves, so the sync file keeps mail,
        /// name and location but no tokens. The profile token, organization lists and the SSO
        /// user's token and id are cleared afterwards, and the SSO user file is deleted.
        /// m_bLastLoginByVieport and m_MagHelper's user list are left unchanged here.
        /// </summary>
        public override void SignOut()
        {
            string szFunc = "[ViveAccountHandler:SignOut]";
            Debug.LogFormat("{0} clear token.", szFunc);
            // Clear cache
            m_CurrentAccessToken = "";
            m_CurrentRereshToken = "";
            m_nTokenExpiredTime = 0;
            m_CurrentAccountId = "";
            m_CurrentUserId = "";

            if (m_bSaveUserProfile)
                SaveDataToLocalFolder(m_bEncryptFile);

            m_AccountProfile.AccessToken = "";
            if (m_AccountProfile.OrgList != null)
                m_AccountProfile.OrgList.Clear();
            
            if (m_TellemexLoginUser!=null)
            {
                m_TellemexLoginUser.AccessToken = "";
                m_TellemexLoginUser.PublicId = "";
                if (m_TellemexLoginUser.OrgList != null)
                    m_TellemexLoginUser.OrgList.Clear();
            }

            if (m_bEncryptFile)
                m_localFileUtil.DeleteFile(ViveRegisterApp.PID_TellemexEncFile);
            else
                m_localFileUtil.DeleteFile(ViveRegisterApp.PID_TellemexFile);
        }

        /// <summary>
        /// Does the same clearing as SignOut. It also sends later calls back to the
        /// password-session path and asks m_MagHelper to clear its SSO users, so a following
        /// IsLastLoginExpired finds no SSO user.
        /// </summary>
        public override void SignOutAll()
        {
            string szFunc = "[ViveAccountHandler:SignOutAll]";
            Debug.LogFormat("{0} clear token.", szFunc);
            // Clear cache
            m_CurrentAccessToken = "";
            m_CurrentRereshToken = "";
            m_nTokenExpiredTime = 0;
            m_CurrentAccountId = "";
            m_CurrentUserId = "";

            if (m_bSaveUserProfile)
                SaveDataToLocalFolder(m_bEncryptFile);

            m_AccountProfile.AccessToken = "";
            if (m_AccountProfile.OrgList != null)
                m_AccountProfile.OrgList.Clear();

            if (m_TellemexLoginUser != null)
            {
                m_TellemexLoginUser.AccessToken = "";
                m_TellemexLoginUser.PublicId = "";
                if (m_TellemexLoginUser.OrgList != null)
                    m_TellemexLoginUser.OrgList.Clear();
            }

            if (m_bEncryptFile)
                m_localFileUtil.DeleteFile(ViveRegisterApp.PID_TellemexEncFile);
            else
                m_localFileUtil.DeleteFile(ViveRegisterApp.PID_TellemexFile);

            m_bLastLoginByVieport = false;
            if (m_MagHelper != null)
            {
                m_MagHelper.ClearTellemexUsers();
            }
        }
        #endregion
        #region Account Config
        /// <summary>
        /// Reads the JSON account config and applies its settings in order: environment set,
        /// optional client id, enterprise check, paid type, user-API environment, and finally
        /// explicit domain overrides. Because the domain keys are read last, they win over both the
        /// environment choice and the profile domain set by SetBPEnvironment. Without a config
        /// file, ServerLocationConfig.txt from streaming assets is loaded and applied in
        /// OnLoadServerConfig.
        /// </summary>
        protected void ReadAccConfig()
        {
            string szConfigFileName = ViveAccountCfg._FileName;
            JSONObject joCfg = m_localFileUtil.ReadJsonTxtFile(szConfigFileName, 1);
            if (joCfg != null)
            {
                Debug.LogFormat("[ViveAccountHandler:ReadAccConfig] Start get account domain from local config file.");
                string szAccEnv = "";
                // A missing key defaults to "PRD". The match is exact and case-sensitive, so "prd"
                // falls into the branch that keeps the code defaults.
                joCfg.GetField(out szAccEnv, ViveAccountCfg._AccountEnvironment, "PRD");
                if (szAccEnv.Equals("PRD"))
                {
                    m_AccountDomain = ViveAccountHandler._PRD_AccountDomain;
                    m_ProfileDomain = ViveAccountHandler._PRD_ProfileDomain;
                    m_ClientId = ViveRegisterApp.PRD_AccountClientId;
                    m_AccountTellemexDomain = ViveAccountHandler._PRD_AccountTellemexDomain;
                    m_EnterpriseDomain = ViveAccountHandler._PRD_EnterpriseDomain;
                }
                else if (szAccEnv.Equals("STG"))
                {
                    m_AccountDomain = ViveAccountHandler._STG_AccountDomain;
                    m_ProfileDomain = ViveAccountHandler._STG_ProfileDomain;
                    m_ClientId = ViveRegisterApp.STG_AccountClientId;
                    m_AccountTellemexDomain = ViveAccountHandler._STG_AccountTellemexDomain;
                    m_EnterpriseDomain = ViveAccountHandler._STG_EnterpriseDomain;
                }
                else if (szAccEnv.Equals("LOCAL"))
                {
                    // In LOCAL mode the domains are left as they were. The flag alone makes later
                    // sign-in, refresh and expiry methods skip the network.
                    m_bLocalEnvironment = true;
                    Debug.LogWarningFormat("[ViveAccountHandler:ReadAccConfig] Set as local domain!");
                }
                else
                {
                    Debug.LogFormat("[ViveAccountHandler:ReadAccConfig] No matched account var, use code defined !!");
                }

                string szClientId = "";
                joCfg.GetField(out szClientId, ViveAccountCfg._ClientId, "");
                if (!string.IsNullOrEmpty(szClientId))
                {
                    m_ClientId = szClientId;
                }

                joCfg.GetField(out m_bCheckEnterprise, ViveAccountCfg._KeyCheckEnterprise, false);
                Debug.LogFormat("[ViveAccountHandler:ReadAccConfig] CheckEnterprise: {0}", m_bCheckEnterprise);

                string szPaidTypeCfg;
                joCfg.GetField(out szPaidTypeCfg, ViveAccountCfg._KeyPaidType, "");
                ParseCfgPaidType(szPaidTypeCfg);

                string szBPEnv;
                joCfg.GetField(out szBPEnv, ViveAccountCfg._BPEnvironment, "");
                Debug.LogFormat("[ViveAccountHandler:ReadAccConfig] BP environment: {0}", szBPEnv);
                SetBPEnvironment(szBPEnv);
                // The field's current value is passed as the default, so a missing key keeps the
                // domain chosen above.
                joCfg.GetField(out m_AccountDomain, ViveAccountCfg._AccountDomain, m_AccountDomain);
                joCfg.GetField(out m_ProfileDomain, ViveAccountCfg._ProfileDomain, m_ProfileDomain);
                Debug.LogFormat("[ViveAccountHandler:ReadAccConfig] Final account domain: {0}", m_AccountDomain);
            }
            else
            {
                Debug.LogFormat("[ViveAccountHandler:ReadAccConfig] try load new server location config...");
                VRMeetingDataManager.instance.LoadStreamingAssetsTextConfig("ServerLocationConfig.txt", OnLoadServerConfig);
            }
        }

        /// <summary>
        /// Applies the server-location file unless PDSSettingsUtils forces it to be ignored. The
        /// "active" value is upper-cased so that, for example, "us_stg" matches the "US_STG" key in
        /// both environment maps. A parse exception is logged and leaves the variables at their
        /// initial empty or zero values, so no environment change is made. A partial parse can
        /// still apply the fields read before the exception.
        /// </summary>
        private void OnLoadServerConfig(string szConfig)
        {
            if(!string.IsNullOrEmpty(szConfig))
            {
                if (PDSSettingsUtils.ForceIgnoreChinaServerLocationConfig)
                {
                    Debug.Log("[ViveAccountHandler:OnLoadServerConfig] Detect force ignore server location config.");
                }
                else
                {
                    string szActiveEnv = "";
                    int nLoginOption = 0;
                    bool bAllowDebug = false;
                    try
                    {
                        JSONObject joServerData = new JSONObject(szConfig, 2, false, false);
                        joServerData.GetField(out szActiveEnv, "active", "us_stg");
                        joServerData.GetField(out nLoginOption, "loginUrlOption", 0);
                        joServerData.GetField(out bAllowDebug, "allowStringDebug", false);
                    }
                    catch(Exception ex)
                    {
                        Debug.LogErrorFormat("[ViveAccountHandler:OnLoadServerConfig] exception:{0}", ex.Message);
                    }

                    if(!string.IsNullOrEmpty(szActiveEnv))
                    {
                        Debug.LogFormat("[ViveAccountHandler:OnLoadServerConfig] server location: {0}", szActiveEnv);
                        // The user-API environment is set before the account environment. Both
                        // write the same profile domain for a given key, so their order does not
                        // change m_ProfileDomain.
                        SetBPEnvironment(szActiveEnv.ToUpper());
                        SetAccountEnvironment(szActiveEnv.ToUpper());
                    }

                    // Zero means the key is missing or set to 0, and the login option is then left
                    // at its current setting.
                    if(nLoginOption != 0)
                    {
                        Debug.Log("[ViveAccountHandler:OnLoadServerConfig] loginUrl option: " + nLoginOption.ToString());
                        ViverseHomeLoginAuthInfo.SetLoginOption(nLoginOption);
                    }

                    if(bAllowDebug)
                    {
                        Debug.Log("]ViveAccountHandler:OnLoadServerConfig] allowStringDebug " + bAllowDebug.ToString());
                        SyncStringUtils.AllowDebug = bAllowDebug;
                    }
                }
            }
            else
            {
                Debug.LogFormat("[ViveAccountHandler:OnLoadServerConfig] Parse new config file string is empty..");
            }
        }

        /// <summary>
        /// Looks up the key in two tables. For example, "CN_PRD" selects the CN production account
        /// domain and sets m_bChinaDomain to true. An unknown key leaves the account domain, the
        /// China flag and the profile domain unchanged, but is still stored in m_szWebServiceEnv.
        /// </summary>
        protected void SetAccountEnvironment(string szBPEnv)
        {
            Dictionary<string, (string, bool)> accountEnvMap = new Dictionary<string, (string, bool)>() 
            { 
                {"PRD", (_PRD_AccountDomain, false) },
                {"US_PRD", (_PRD_AccountDomain, false) },
                {"US_PRD_TRIAL", (_PRD_AccountDomain, false) },
                {"STG", (_STG_AccountDomain, false) },
                {"US_STG", (_STG_AccountDomain, false) },
                {"DEV", (_STG_AccountDomain, false) },
                {"CN_STG", (_STG_CN_AccountDomain, true) },
                {"CN_PRD", (_PRD_CN_AccountDomain, true) },
                {"CN_PRD_TRIAL", (_PRD_CN_AccountDomain, true) }
            };
            if(accountEnvMap.ContainsKey(szBPEnv))
            {
                var accEnv = accountEnvMap[szBPEnv];
                m_AccountDomain = accEnv.Item1;
                m_bChinaDomain = accEnv.Item2;
            }
            
            Dictionary<string, string> profileEnvMap = new Dictionary<string, string>() 
            { 
                {"PRD", _PRD_ProfileDomain},
                {"US_PRD", _PRD_ProfileDomain},
                {"US_PRD_TRIAL", _PRD_ProfileDomain},
                {"STG", _STG_ProfileDomain},
                {"US_STG", _STG_ProfileDomain},
                {"DEV", _STG_ProfileDomain},
                {"CN_STG", _STG_CN_ProfileDomain},
                {"CN_PRD", _PRD_CN_ProfileDomain},
                {"CN_PRD_TRIAL", _PRD_CN_ProfileDomain}
            };
            if(profileEnvMap.ContainsKey(szBPEnv))
            {
                m_ProfileDomain = profileEnvMap[szBPEnv];
            }
            m_szWebServiceEnv = szBPEnv;
            Debug.LogFormat("[ViveAccountHandler:SetAccountEnvironment] Set Account api domain:{0} ", m_AccountDomain);
        }

        /// <summary>
        /// Returns the active account domain and writes the China flag into the caller's variable.
        /// </summary>
        public override string GetAccountDomain(ref bool bIsChina)
        {
            bIsChina = m_bChinaDomain;
            return m_AccountDomain;
        }

        public override bool IsLocalEnvironment()
        {
            return m_bLocalEnvironment;
        }
        #endregion

        #region Check Organization API      
        /// <summary>
        /// GET of the user's organizations from m_AccountTellemexDomain. As with the profile
        /// request, an empty token returns null without sending anything.
        /// </summary>
        protected async Task<JSONObject> ForceGetUserOrgInfo(string szAccessToken = null)
        {
            string szFunc = "[ViveAccountHandler:ForceGetUserOrgInfo]";
            Debug.LogFormat("{0} go ", szFunc);
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_AccountTellemexDomain;
            apiData.m_szApi = _OrgInfoAPI;
            apiData.m_nParseLevel = 2;
            apiData.RequestTimeOut = _DefaultRequestTimeout;
            string szToken = (szAccessToken == null ? m_CurrentAccessToken : szAccessToken);
            if (string.IsNullOrEmpty(szToken))
                return null;
            Dictionary<string, string> thisHeaderKeyVal = new Dictionary<string, string>();
            thisHeaderKeyVal.Add("AuthKey", szToken);
            apiData.m_HeaderKeyVal = thisHeaderKeyVal;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "GET", eRestAPIContent.Jason);
            return await simpleApi.SendRequest();
        }


        /// <summary>
        /// Resets IsEnterpriseUser to false before parsing, so any failure leaves the user marked
        /// as non-enterprise. An OK reply with an "organizations" field marks the user as
        /// enterprise and replaces OrgList. An OK reply without that field returns true but keeps
        /// the old OrgList.
        /// </summary>
        protected bool ParseOrgInfoOjbect(JSONObject jsObj, out string msg)
        {
            string szFunc = "[ViveAccountHandler:ParseOrgInfoOjbect]";
            bool bOk = true;
            msg = AccountBaseResult._DefaultOrgInfoError;
            AccountProfile acProfile = m_bLastLoginByVieport ? m_TellemexLoginUser : m_AccountProfile;
            acProfile.IsEnterpriseUser = false; // reinitial
            if (jsObj != null)
            {
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 0);
                if (sruCode == SruCode_OK)
                {
                    JSONObject jsOrg = jsObj.GetField("organizations");
                    if (jsOrg != null)
                    {
                        List<JSONObject> values = jsOrg.list;
                        acProfile.IsEnterpriseUser = true;
                        acProfile.OrgList = new List<EnterpriseOrgInfo>(); // reinitial
                        int nFrom = 4;
                        foreach (JSONObject js in values)
                        {
                            EnterpriseOrgInfo orgInfo = new EnterpriseOrgInfo();
                            string tmp;
                            js.GetField(out tmp, "organizationId", "");
                            orgInfo.organizationId = tmp;
                            // Only the GetReplaceString result is logged. orgInfo keeps the
                            // original id and name, and the start position passed to
                            // GetReplaceString grows by one for each organization.
                            tmp = EncryptUtility.GetReplaceString(tmp, nFrom, 12, '*');
                            Debug.LogFormat("{0} orgId: {1} ", szFunc, tmp);

                            js.GetField(out tmp, "name", "");
                            orgInfo.name = tmp;
                            acProfile.OrgList.Add(orgInfo);
                            tmp = EncryptUtility.GetReplaceString(tmp, nFrom, 4, '$');
                            Debug.LogFormat("{0} orgName: {1} ", szFunc, tmp);
                            nFrom++;
                        }
                    }
                    int nOrgCount = (acProfile.OrgList == null ? 0 : acProfile.OrgList.Count);
                    Debug.LogFormat("{0} User belongs to {1} Orgs", szFunc, nOrgCount);

                }
                else
                {
                    jsObj.GetField(out msg, "message", CONST_EMPTY);
                    Debug.LogWarningFormat("{0} Get Org object failed: {1}", szFunc, msg);
                    bOk = false;
                }

            }
            else
            {
                Debug.LogWarningFormat("{0} get null Org object", szFunc);
                bOk = false;
            }
            return bOk;
        }

        #endregion

        #region Check Organization Apps API
        /// <summary>
        /// Fetches apps for each organization of m_AccountProfile in turn, awaiting each request.
        /// The return value reflects only the last organization's parse, and an empty or null list
        /// returns false. The parser adds apps to whichever profile m_bLastLoginByVieport selects.
        /// </summary>
        protected async Task<bool> GetUserAppsAsync()
        {
            bool bOk = false;
            await Task.Delay(10);
            string szFunc = "[ViveAccountHandler:GetUserAppsAsync]";
            Debug.LogFormat("{0} start.. ", szFunc);
            if (m_AccountProfile.OrgList != null && m_AccountProfile.OrgList.Count > 0)
            {
                foreach (EnterpriseOrgInfo orgInfo in m_AccountProfile.OrgList)
                {
                    string szMsg;
                    string szTemp = orgInfo.organizationId;
                    Debug.LogFormat("{0} Get apps for Org: {1} ", szFunc, szTemp);
                    bOk = ParseAppsInfoOjbect(await ForceGetUserOrgApps(szTemp), out szMsg);
                }
            }
            else
            {
                Debug.LogWarningFormat("{0} User org list is empty! ", szFunc);
            }
            return bOk;
        }

        /// <summary>
        /// SSO version of the app fetch. It uses the SSO user's own token, and m_TellemexLoginUser
        /// must be non-null before it is called.
        /// </summary>
        protected async Task<bool> GetTellemexUserAppsAsync()
        {
            bool bOk = false;
            await Task.Delay(10);
            string szFunc = "[ViveAccountHandler:GetTellemexUserAppsAsync]";
            Debug.LogFormat("{0} start.. ", szFunc);
            if (m_TellemexLoginUser.OrgList != null && m_TellemexLoginUser.OrgList.Count > 0)
            {
                foreach (EnterpriseOrgInfo orgInfo in m_TellemexLoginUser.OrgList)
                {
                    string szMsg;
                    string szTemp = orgInfo.organizationId;
                    Debug.LogFormat("{0} Get apps for Org: {1} ", szFunc, szTemp);
                    bOk = ParseAppsInfoOjbect(await ForceGetUserOrgApps(szTemp, m_TellemexLoginUser.AccessToken), out szMsg);

                }
            }
            else
            {
                Debug.LogWarningFormat("{0} User org list is empty! ", szFunc);
            }
            return bOk;
        }

        /// <summary>
        /// GET of the apps for one organization from m_EnterpriseDomain, with the fixed query
        /// size=5 and from=0 and an extra User-Agent header. An empty token returns null without a
        /// request.
        /// </summary>
        protected async Task<JSONObject> ForceGetUserOrgApps(string szOrgId, string szAccessToken = null)
        {
            string szFunc = "[ViveAccountHandler:ForceGetUserOrgApps]";
            Debug.LogFormat("{0} Start.. ", szFunc);
            string szPara = "?oid=" + szOrgId + "&size=5&from=0";
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_EnterpriseDomain;
            apiData.m_szApi = _OrgAppAPI + szPara;
            apiData.m_nParseLevel = 2;
            string szToken = (szAccessToken == null ? m_CurrentAccessToken : szAccessToken);
            if (string.IsNullOrEmpty(szToken))
                return null;
            Dictionary<string, string> thisHeaderKeyVal = new Dictionary<string, string>();
            thisHeaderKeyVal.Add("AuthKey", szToken);
            thisHeaderKeyVal.Add("User-Agent","TELLEMEX-All-VIVESYNC/1.0 (Vendor;All;Enterprise)");
            apiData.m_HeaderKeyVal = thisHeaderKeyVal;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "GET", eRestAPIContent.Jason);
            return await simpleApi.SendRequest();
        }

        /// <summary>
        /// Adds each app's id and title to the selected profile's AppList and creates the list on
        /// first use. Existing entries are never cleared, so calling it again for the same
        /// organization adds duplicates. An OK reply without "apps" still returns true.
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
                if (sruCode == SruCode_OK)
                {
                    AccountProfile acProfile = m_bLastLoginByVieport ? m_TellemexLoginUser : m_AccountProfile;
                    int total;
                    jsObj.GetField(out total, "total", 0);
                    JSONObject jsApps = jsObj.GetField("apps");
                    if (jsApps != null)
                    {
                        if (acProfile.AppList == null)
                            acProfile.AppList = new List<EnterpriseAppInfo>();
                        List<JSONObject> values = jsApps.list;
                        foreach (JSONObject js in values)
                        {
                            EnterpriseAppInfo tmpApp = new EnterpriseAppInfo();
                            string tmpStr;
                            js.GetField(out tmpStr, "id", "");
                            tmpApp.id = tmpStr;
                            js.GetField(out tmpStr, "title", "");
                            tmpApp.title = tmpStr;
                            acProfile.AppList.Add(tmpApp);
                            Debug.LogFormat("{0} Enterprise apps title: {1}", szFunc, tmpStr);

                        }
                    }

                }
                else
                {
                    jsObj.GetField(out msg, "message", CONST_EMPTY);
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
        #endregion

        #region Global API
        /// <summary>
        /// SSO sessions return the SSO user's token and all other sessions return
        /// m_CurrentAccessToken. The device methods use this to send the right token for the active
        /// session.
        /// </summary>
        public override string GetAccessToken()
        {
            if (m_bLastLoginByVieport && m_TellemexLoginUser != null)
                return m_TellemexLoginUser.AccessToken;
            return m_CurrentAccessToken;
        }
        #endregion

		#region Save/Get Signin Expired Date
		/// <summary>
		/// Stamps the current local time in the format that IsLastLoginExpired parses back. That
		/// check counts 30 days from this moment.
		/// </summary>
		public override void SetStaySigninExpiredDate()
		{
			Debug.Log("[ViveAccountHandler]:[SetStaySigninExpiredDate]");
			m_StaySigninExpiredDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm");
		}

		public override void ResetStaySigninExpiredDate()
		{
			Debug.Log("[ViveAccountHandler]:[ResetStaySigninExpiredDate]");
			m_StaySigninExpiredDate = "";
		}

		/// <summary>
		/// Overwrites the sync file with the current session when isKeepData is true, or with an
		/// empty AccountProfileSave when it is false, which drops the saved session. It ignores
		/// m_bSaveUserProfile. Both refresh failure and invalid saved data rely on the false case.
		/// </summary>
		public override async void ForceSaveSigninDataToLocal(bool isKeepData)
		{
			Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]");
			string szFileName = CONST_EMPTY;
            
            if (VRMeeting.Version.IsChinaSku)
            {
                szFileName = !m_bEncryptFile ? ViveRegisterApp.PID_SyncFile_CN : ViveRegisterApp.PID_SyncEncFile_CN;
            }
            else
            {
                szFileName = !m_bEncryptFile ? ViveRegisterApp.PID_SyncFile : ViveRegisterApp.PID_SyncEncFile;
            }
			AccountProfileSave tmpSave = new AccountProfileSave();
			if(isKeepData)
			{
				Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]: Keep data");
				tmpSave.Mail = m_AccountProfile.Mail;
				tmpSave.PublicId = m_AccountProfile.PublicId;
				tmpSave.PublicName = m_AccountProfile.PublicName;
				Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]: PublicName: " + tmpSave.PublicName);
				tmpSave.KeepInfo = m_AccountProfile.KeepInfo;
				tmpSave.Location = m_AccountProfile.Location;
				tmpSave.Token = m_CurrentAccessToken;
				Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]: Has CurrentAccessToken: " + (!string.IsNullOrEmpty(tmpSave.Token)).ToString());
				tmpSave.nExpiredTime = m_nTokenExpiredTime;
				Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]: TokenExpiredTime: " + tmpSave.nExpiredTime.ToString());
				tmpSave.RefreshToken = m_CurrentRereshToken;
				Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]: Has CurrentRereshToken: " + (!string.IsNullOrEmpty(tmpSave.RefreshToken)).ToString());
				tmpSave.IsEnterpriseUser = m_AccountProfile.IsEnterpriseUser;
				tmpSave.AccountId = m_CurrentAccountId;
				Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]: CurrentAccountId: " + tmpSave.AccountId);
				tmpSave.StaySigninExpiredDate = m_StaySigninExpiredDate;
				Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]: StaySigninExpiredDate: " + tmpSave.StaySigninExpiredDate);
			}
			else
			{
				Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]: Clear data");
			}

			string szFolder = m_localFileUtil.GetDefaultFolder();
			Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]: file path: " + szFolder);
			Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]: file name: " + szFileName);
			Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal]: Encrypt: " + m_bEncryptFile);
			await m_localFileUtil.SaveFileAsync(szFolder, szFileName, tmpSave, m_bEncryptFile, eAESKeySize.KS256);
			Debug.Log("[ViveAccountHandler]:[ForceSaveSigninDataToLocal] Complete");
		}
		#endregion

		#region Check Account API
		/// <summary>
		/// Asks whether an email is already registered. The result code is NET_SUCESS on every
		/// path, and the answer is the boolean result object. A null reply or a non-OK code
		/// therefore also appears as a success that reports the email as not found.
		/// </summary>
		public override async void CheckEmailValidAsync(string email, AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandlder:CheckEmailValidAsync]";
            Debug.LogFormat(" {0} In... ", szFunc);
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_AccountDomain;

            apiData.m_szApi = _SearchEmailAPI;
            apiData.m_nParseLevel = 1;
            apiData.RequestTimeOut = _DefaultRequestTimeout;
            JSONObject joCondition = new JSONObject();
            joCondition.AddField("email", email);
            apiData.m_joPayload = joCondition;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "POST", eRestAPIContent.Jason);
            JSONObject jsSearchObj = await simpleApi.SendRequest();
            bool bExisted = ParseSearchEmailOjbect(jsSearchObj);
            AccountBaseResult abResult = new AccountBaseResult();
            abResult.nResultCode = NET_SUCESS;
            abResult.SetResultObj(bExisted);
            if (ahCallBack != null)
                ahCallBack(abResult);
        }

        #region Check Email Valid helper function
        /// <summary>
        /// Existence means only that the reply contains an "exList" field. The list's contents are
        /// not checked, so an empty list still counts as existing.
        /// </summary>
        protected bool ParseSearchEmailOjbect(JSONObject jsObj)
        {
            bool bExisted = false;
            string szFunc = "[ViveAccountHandlder:ParseSearchEmailOjbect]";
            if (jsObj != null)
            {
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 0);
                Debug.LogFormat("{0},  Get sruCode:{1} ", szFunc, sruCode);
                if (sruCode == SruCode_OK)
                {
                    JSONObject jsResult = jsObj.GetField("exList");
                    if (jsResult != null)
                    {                       
                        Debug.LogFormat("{0},  Get result:{1} ", szFunc, jsResult);
                        bExisted = true;
                    }
                    else
                    {
                        bExisted = false;
                        Debug.LogFormat("{0}, Get null json object! ", szFunc);
                    }
                }
            }
            return bExisted;
        }
        #endregion

        /// <summary>
        /// Phone version of the existence check. It sends the full number and the dialing code as
        /// separate fields and reports the result the same way as the email check.
        /// </summary>
        public override async void CheckPhoneValidAsync(string phoneNumber, int dialingCode, AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandlder:CheckPhoneValidAsync]";
            Debug.LogFormat(" {0} In... ", szFunc);
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_AccountDomain;
            apiData.m_szApi = _SearchPhoneAPI;
            apiData.m_nParseLevel = 1;
            apiData.RequestTimeOut = _DefaultRequestTimeout;
            JSONObject joCondition = new JSONObject();
            joCondition.AddField("fullNumber", phoneNumber);
            joCondition.AddField("dialingCode", dialingCode);
            apiData.m_joPayload = joCondition;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "POST", eRestAPIContent.Jason);
            JSONObject jsSearchObj = await simpleApi.SendRequest();
            bool bExisted = ParseSearchPhoneOjbect(jsSearchObj);
            AccountBaseResult abResult = new AccountBaseResult();
            abResult.nResultCode = NET_SUCESS;
            abResult.SetResultObj(bExisted);
            if (ahCallBack != null)
                ahCallBack(abResult);
        }
        #region CheckPhoneValidAsync helper function
        protected bool ParseSearchPhoneOjbect(JSONObject jsObj)
        {
            bool bExisted = false;
            string szFunc = "[ViveAccountHandlder:ParseSearchPhoneOjbect]";
            if (jsObj != null)
            {
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 0);
                Debug.LogFormat("{0},  Get sruCode:{1} ", szFunc, sruCode);
                if (sruCode == SruCode_OK)
                {
                    JSONObject jsResult = jsObj.GetField("exList");
                    if (jsResult != null)
                    {
                        Debug.LogFormat("{0},  Get result:{1} ", szFunc, jsResult);
                        bExisted = true;
                    }
                    else
                    {
                        bExisted = false;
                        Debug.LogFormat("{0}, Get null json object! ", szFunc);
                    }
                }
            }
            return bExisted;
        }
        #endregion

        /// <summary>
        /// Gets a service token through a form-encoded client_credentials grant with the given
        /// client id and secret. The result succeeds only when a non-empty access token comes back.
        /// The token and its lifetime are returned in a ServiceTokenInfo object, not stored on this
        /// instance.
        /// </summary>
        public override async void RetrieveServiceTokenAsync(string clientId, string sec_ret, AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandlder:RetrieveServiceTokenAsync]";
            Debug.LogFormat(" {0} In... ", szFunc);
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_AccountDomain;
            apiData.m_szApi = _GetServiceTokenAPI;
            apiData.m_nParseLevel = 1;
            apiData.RequestTimeOut = _DefaultRequestTimeout;
            Dictionary<string, string> thisPropKeyVal = new Dictionary<string, string>();
            thisPropKeyVal.Add("grant_type", "client_credentials");
            thisPropKeyVal.Add("client_id", clientId);
            thisPropKeyVal.Add("client_secret", sec_ret);
            apiData.m_ContentKeyVal = thisPropKeyVal;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "POST", eRestAPIContent.FormUrlEnocded);
            JSONObject jsRetrieveObj = await simpleApi.SendRequest();
            ServiceTokenInfo tokenInfo = new ServiceTokenInfo();
            ParseServiceTokenOjbect(jsRetrieveObj, out tokenInfo.accessToken, out tokenInfo.expiresIn);
            AccountBaseResult abResult = new AccountBaseResult();
            abResult.nResultCode = string.IsNullOrEmpty(tokenInfo.accessToken) ? NET_ERROR_GENERAL : NET_SUCESS;
            abResult.SetResultObj(tokenInfo);
            if (ahCallBack != null)
                ahCallBack(abResult);
        }
        #region RetrieveServiceTokenAsync helper function
        /// <summary>
        /// Both outputs start empty or zero, so a null reply or a non-OK reply returns an empty
        /// token with an expiry of 0.
        /// </summary>
        protected bool ParseServiceTokenOjbect(JSONObject jsObj, out string serviceToken, out int expiresIn)
        {
            bool bResult = false;
            string szFunc = "[ViveAccountHandlder:ParseServiceTokenOjbect]";
            serviceToken = CONST_EMPTY;
            expiresIn = 0;
            if (jsObj != null)
            {
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 0);
                Debug.LogFormat("{0},  Get sruCode:{1} ", szFunc, sruCode);
                if (sruCode == SruCode_OK)
                {
                    jsObj.GetField(out expiresIn, "expires_in", 0);
                    jsObj.GetField(out serviceToken, "access_token", "");
                    if (!string.IsNullOrEmpty(serviceToken))
                    {
                        Debug.LogFormat("{0},  Get access_token ", szFunc);
                        bResult = true;
                    }
                    else
                    {
                        bResult = false;
                        Debug.LogFormat("{0}, Get null json object! ", szFunc);
                    }
                }

            }
            return bResult;
        }
        #endregion
        #endregion
        #region User/ReigsterDevice API

        /// <summary>
        /// Returns ESyncPaidType.Enterprise at once without any request. ForceGetPaidTypeAsync and
        /// ParsePaidTypeOjbect are not called from here.
        /// </summary>
        public override async void GetUserPaidTypeAsync(AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandler:GetUserPaidTypeAsync]";
            await Task.Delay(m_nAsyncDelay);
            AccountBaseResult abResult = new AccountBaseResult();
            Debug.LogFormat(" {0} VFB version return directlly ... ", szFunc);
            abResult.nResultCode = NET_SUCESS;
            abResult.szMsg = "Success";
            abResult.SetResultObj(ESyncPaidType.Enterprise);

            if (ahCallBack != null)
                ahCallBack(abResult);
        }

        /// <summary>
        /// GET of the user role from m_UserAPIDomain. Only a null argument falls back to
        /// m_CurrentAccessToken, and the token is sent without an emptiness check.
        /// </summary>
        protected async Task<JSONObject> ForceGetPaidTypeAsync(string szAccessToken = null)
        {
            string szFunc = "[ViveAccountHandlder:ForceGetPaidTypeAsync]";
            Debug.LogFormat(" {0} In... ", szFunc);
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_UserAPIDomain;
            apiData.m_szApi = _UserRoleAPI;
            apiData.m_nParseLevel = 2;
            apiData.RequestTimeOut = _DefaultRequestTimeout;
            string szToken = (szAccessToken == null ? m_CurrentAccessToken : szAccessToken);
            Dictionary<string, string> thisHeaderKeyVal = new Dictionary<string, string>();
            thisHeaderKeyVal.Add("AuthKey", szToken);
            apiData.m_HeaderKeyVal = thisHeaderKeyVal;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "GET", eRestAPIContent.Jason);
            return await simpleApi.SendRequest();
        }


        /// <summary>
        /// nCode starts as success and changes only on a timeout or a server error. Of the reply's
        /// fields, only "role" is used, because reading it overwrites the userId value just read.
        /// An OK reply with an unknown role still returns true, but with the paid-type error
        /// message.
        /// </summary>
        protected bool ParsePaidTypeOjbect(JSONObject jsObj, out string msg, out int nCode)
        {
            string szFunc = "[ViveAccountHandler:ParsePaidTypeOjbect]";
            msg = AccountBaseResult._DefaultLoginError;
            nCode = NET_SUCESS;
            bool bOk = true;
            if (jsObj != null)
            {
                Debug.LogFormat("{0} start ", szFunc);
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 0);
                if (sruCode == SruCode_OK)
                {
                    string szTemp;
                    jsObj.GetField(out szTemp, "userId", "");
                    jsObj.GetField(out szTemp, "role", "");
                    Debug.LogFormat("{0} Get user paid type: {1} ", szFunc, szTemp);
                    m_eCurrentPaidType = ConvertPaidType(szTemp);
                    msg = (m_eCurrentPaidType == ESyncPaidType.Unkown) ? AccountBaseResult._DefaultPaidTypeError : "Success.";
                }
                else
                {
                    if (sruCode == SruCode_ERROR_TIMEOUT)
                    {
                        msg = AccountBaseResult._DefaultRequestTimeout;
                        nCode = NET_ERROR_REQUEST_TIMEOUT;
                    }
                    else
                    {
                        jsObj.GetField(out msg, "msg", AccountBaseResult._DefaultPaidTypeError);
                        jsObj.GetField(out nCode, "code", NET_ERROR_GENERAL);
                        Debug.LogFormat("{0} Get user paid type error: {1} ", szFunc, msg);
                    }
                    bOk = false;
                }
            }
            else
            {
                bOk = false;
                Debug.LogFormat("{0},  Null json object! ", szFunc);
            }
            return bOk;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. "free" and "lite" both map to Free, while
        /// "Enterprise" or any unlisted value gives Unkown, as do null and empty input.
        /// </summary>
        protected ESyncPaidType ConvertPaidType(string szPaidTypeEnc)
        {
            if (string.IsNullOrEmpty(szPaidTypeEnc))
                return ESyncPaidType.Unkown;
            ESyncPaidType sType;
            if (szPaidTypeEnc.Equals("enterprise"))
                sType = ESyncPaidType.Enterprise;
            else if (szPaidTypeEnc.Equals("xr-suite"))
                sType = ESyncPaidType.XR_Suite;
            else if (szPaidTypeEnc.Equals("free") || szPaidTypeEnc.Equals("lite"))
                sType = ESyncPaidType.Free;
            else if (szPaidTypeEnc.Equals("personal"))
                sType = ESyncPaidType.Personal;
            else
                sType = ESyncPaidType.Unkown;

            return sType;
        }

        protected void ParseCfgPaidType(string szPaidType)
        {
        }

        /// <summary>
        /// Sets the user-API domain and the profile domain from the environment key. An unknown key
        /// keeps both as they were. For example, "DEV" selects the DEV user-API domain but the
        /// staging profile domain.
        /// </summary>
        protected void SetBPEnvironment(string szBPEnv)
        {
            Dictionary<string, string> ApiEnvMap = new Dictionary<string, string>()
            {
                {"PRD", ViveRegisterApp.PRD_UserAPIDomain},
                {"US_PRD", ViveRegisterApp.PRD_UserAPIDomain},
                {"US_PRD_TRIAL", ViveRegisterApp.PRD_UserAPIDomain},
                {"STG", ViveRegisterApp.STG_UserAPIDomain},
                {"US_STG", ViveRegisterApp.STG_UserAPIDomain},
                {"DEV", ViveRegisterApp.DEV_UserAPIDomain},
                {"CN_STG", ViveRegisterApp.STG_CN_UserAPIDomain},
                {"CN_PRD", ViveRegisterApp.PRD_CN_UserAPIDomain},
                {"CN_PRD_TRIAL", ViveRegisterApp.PRD_CN_UserAPIDomain}
            };
            m_UserAPIDomain = ApiEnvMap.ContainsKey(szBPEnv) ? ApiEnvMap[szBPEnv] : m_UserAPIDomain;

            Dictionary<string, string> ProfileEnvMap = new Dictionary<string, string>()
            {
                {"PRD", _PRD_ProfileDomain},
                {"US_PRD", _PRD_ProfileDomain},
                {"US_PRD_TRIAL", _PRD_ProfileDomain},
                {"STG", _STG_ProfileDomain},
                {"US_STG", _STG_ProfileDomain},
                {"DEV", _STG_ProfileDomain},
                {"CN_STG", _STG_CN_ProfileDomain},
                {"CN_PRD", _PRD_CN_ProfileDomain},
                {"CN_PRD_TRIAL", _PRD_CN_ProfileDomain}
            };
            if(ProfileEnvMap.ContainsKey(szBPEnv))
            {
                m_ProfileDomain = ProfileEnvMap[szBPEnv];
            }

            Debug.LogFormat("[ViveAccountHandler:SetBPEnvironment] Set user api domain:{0} ", m_UserAPIDomain);
        }

		public override string GetSyncAPIDomain() { return m_UserAPIDomain; }
        #endregion
        #region User Defined API
        /// <summary>
        /// Registers a device under the active session's token and returns the parsed device
        /// record. The result is NET_SUCESS only when the reply yields a record with a serial
        /// number.
        /// </summary>
        public override async void RegisterDeviceAsync(RegisterDeviceData regDeviceData, AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandler:GetUserRegisterDevice]";
            await Task.Delay(m_nAsyncDelay);
            Debug.LogFormat(" {0} go... ", szFunc);

            AccountBaseResult abResult = new AccountBaseResult();
            string szToken = GetAccessToken();
            if (string.IsNullOrEmpty(szToken))
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.szMsg = AccountBaseResult._DefaultGetRegisterDeviceListError;
                abResult.SetResultObj(null);
            }
            else
            {
                JSONObject jsObj = await ForceRegisterDeviceAsync(regDeviceData, szToken);
                string msg;
                int nCode;
                RegisterDeviceData deviceData = ParseDeviceObject(jsObj, out msg, out nCode);
                abResult.nResultCode = (null == deviceData) ? NET_ERROR_GENERAL : NET_SUCESS;
                abResult.szMsg = msg;
                abResult.SetResultObj(deviceData);
            }
            if (ahCallBack != null)
                ahCallBack(abResult);
            Debug.LogFormat("{0} end! ", szFunc);
        }

        /// <summary>
        /// Posts the serial and name from the argument together with ViveRegisterApp.Type; the
        /// argument's own Type is not sent. The timeout is medium when SocialManager.instance
        /// reports a China domain and the sensitive timeout otherwise. That check uses
        /// SocialManager's account domain, not this instance's m_bChinaDomain.
        /// </summary>
        protected async Task<JSONObject> ForceRegisterDeviceAsync(RegisterDeviceData regDeviceData, string szAccessToken)
        {
            string szFunc = "[ViveAccountHandler:ForceRegisterDeviceAsync]";
            Debug.LogFormat("{0} go... ", szFunc);

            JSONObject joPara = new JSONObject();
            joPara.AddField("sn", regDeviceData.SN);
            joPara.AddField("name", regDeviceData.Name);
            joPara.AddField("type", ViveRegisterApp.Type);
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_UserAPIDomain;
            apiData.m_szApi = _UserGetDeviceAPI;
            apiData.m_joPayload = joPara;
            apiData.m_nParseLevel = 2;
            bool bIsChina = false;
            SocialManager.instance.GetAccountDomain(ref bIsChina);
            apiData.RequestTimeOut = bIsChina ? SimpleRestAPIUtil.MediumTimeout : SimpleRestAPIUtil.SensitiveTimeout;
            Dictionary<string, string> thisHeaderKeyVal = new Dictionary<string, string>();
            thisHeaderKeyVal.Add("AuthKey", szAccessToken);
            apiData.m_HeaderKeyVal = thisHeaderKeyVal;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "POST", eRestAPIContent.Jason);
            JSONObject jsTKObj = await simpleApi.SendRequest();

            Debug.LogFormat("{0} end! ", szFunc);
            return jsTKObj;
        }

        /// <summary>
        /// A record is built only when sruCode is OK and the reply has a non-empty serial number.
        /// An OK reply without a serial returns null with the default error message and code. A
        /// missing sruCode defaults to 1 here.
        /// </summary>
        protected RegisterDeviceData ParseDeviceObject(JSONObject jsObj, out string msg, out int nCode)
        {
            string szFunc = "[ViveAccountHandler:ParseDeviceObject]";
            msg = AccountBaseResult._DefaultIsValidDeviceError;
            nCode = NET_ERROR_GENERAL;
            RegisterDeviceData deviceData = null;
            if (jsObj != null)
            {
                int sruCode;
                jsObj.GetField(out sruCode, "sruCode", 1);
                if (sruCode == SruCode_OK)
                {
                    string szMsg;
                    jsObj.GetField(out szMsg, _KeySN, "");
                    if (!string.IsNullOrEmpty(szMsg))
                    {
                        deviceData = new RegisterDeviceData();
                        deviceData.SN = szMsg;
                        jsObj.GetField(out szMsg, _KeyName, "");
                        deviceData.Name = szMsg;
                        jsObj.GetField(out szMsg, _KeyType, "");
                        deviceData.Type = szMsg;
                        jsObj.GetField(out szMsg, _KeyCreatedAt, "");
                        deviceData.CreatedTime = szMsg;
                        jsObj.GetField(out szMsg, _KeyUpdatedAt, "");
                        deviceData.UpdatedTime = szMsg;
                        nCode = NET_SUCESS;
                        msg = "Success";
                        Debug.LogFormat("{0} Get register device name: {1} type: {2}", szFunc, deviceData.Name, deviceData.Type);
                    }
                }
                else
                {
                    jsObj.GetField(out msg, "msg", AccountBaseResult._DefaultIsValidDeviceError);
                    jsObj.GetField(out nCode, "code", NET_ERROR_GENERAL);
                    Debug.LogFormat("{0} Get register device error: {1} ", szFunc, msg);
                }
            }
            else
            {
                Debug.LogFormat("{0},  Null json object! ", szFunc);
            }
            return deviceData;
        }

        /// <summary>
        /// Lists the devices registered to the active session. A null list means failure. An empty
        /// list is still a success, which is what a reply without the list field produces.
        /// </summary>
        public override async void GetRegisterDeviceListAsync(AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandler:GetRegisterDeviceListAsync]";
            await Task.Delay(m_nAsyncDelay);
            Debug.LogFormat(" {0} go... ", szFunc);

            AccountBaseResult abResult = new AccountBaseResult();
            string szToken = GetAccessToken();
            if (string.IsNullOrEmpty(szToken))
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.szMsg = AccountBaseResult._DefaultGetRegisterDeviceListError;
                abResult.SetResultObj(null);
            }
            else
            {
                JSONObject jsObj = await ForceGetDeviceListAsync(szToken);
                string msg;
                int nCode;
                List<RegisterDeviceData> listDevices = ParseDeviceListObject(jsObj, out msg, out nCode);
                abResult.nResultCode = (null == listDevices) ? NET_ERROR_GENERAL : NET_SUCESS;
                abResult.szMsg = msg;
                abResult.SetResultObj(listDevices);
            }
            if (ahCallBack != null)
                ahCallBack(abResult);
            Debug.LogFormat("{0} end! ", szFunc);
        }

        /// <summary>
        /// Sends a GET to the same path that RegisterDeviceAsync posts to, so only the HTTP method
        /// tells listing and registering apart.
        /// </summary>
        protected async Task<JSONObject> ForceGetDeviceListAsync(string szAccessToken)
        {
            string szFunc = "[ViveAccountHandlder:ForceGetDeviceListAsync]";
            Debug.LogFormat(" {0} go... ", szFunc);
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_UserAPIDomain;
            apiData.m_szApi = _UserGetDeviceAPI;
            apiData.m_nParseLevel = 1;
            bool bIsChina = false;
            SocialManager.instance.GetAccountDomain(ref bIsChina);
            apiData.RequestTimeOut = bIsChina ? SimpleRestAPIUtil.MediumTimeout : SimpleRestAPIUtil.SensitiveTimeout;
            Dictionary<string, string> thisHeaderKeyVal = new Dictionary<string, string>();
            thisHeaderKeyVal.Add("AuthKey", szAccessToken);
            apiData.m_HeaderKeyVal = thisHeaderKeyVal;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "GET", eRestAPIContent.Jason);
            JSONObject jsTKObj = await simpleApi.SendRequest();
            Debug.LogFormat(" {0} end! ", szFunc);
            return jsTKObj;
        }
        #endregion
        #region GetRegisterDeviceListAsync helper function
        /// <summary>
        /// Keeps only entries whose type equals ViveRegisterApp.Type and that have a non-empty
        /// serial number. For example, three entries where one has another type and one has no
        /// serial give a list of one. The caller checks only whether the list is null, so when
        /// nothing is kept an empty list still counts as success, while msg and nCode keep their
        /// error defaults.
        /// </summary>
        protected List<RegisterDeviceData> ParseDeviceListObject(JSONObject jsDeviceObj, out string msg, out int nCode)
        {
            msg = AccountBaseResult._DefaultGetRegisterDeviceListError;
            nCode = NET_ERROR_GENERAL;
            string szFunc = "[ViveAccountHandler:ParseDeviceListObject]";
            List<RegisterDeviceData> lbsData = null;
            if (jsDeviceObj != null)
            {
                int sruCode = 0;
                jsDeviceObj.GetField(out sruCode, "sruCode", 1);
                if (sruCode == SruCode_OK)
                {
                    // A missing list field returns an empty list immediately, so the caller
                    // reports success with no devices.
                    if (!jsDeviceObj.HasField(RestAPIData.ExListKey))
                    {
                        Debug.LogWarningFormat("{0} No register device list", szFunc);
                        lbsData = new List<RegisterDeviceData>();
                        return lbsData;
                    }

                    List<JSONObject> Values = jsDeviceObj.GetField(RestAPIData.ExListKey).list;
                    Debug.LogFormat("{0} Get total register device count:{1}", szFunc, Values.Count);
                    lbsData = new List<RegisterDeviceData>();
                    foreach (JSONObject js in Values)
                    {
                        string szMsg;
                        js.GetField(out szMsg, _KeyType, "");
                        Debug.LogFormat("{0} Get register device app: {1} ", szFunc, szMsg);
                        if (!szMsg.Equals(ViveRegisterApp.Type))
                        {
                            Debug.LogFormat("{0} Ignore this device due to app type!", szFunc);
                            continue;
                        }
                        RegisterDeviceData tmpData = new RegisterDeviceData();
                        tmpData.Type = szMsg;
                        js.GetField(out szMsg, _KeySN, "");
                        if (!string.IsNullOrEmpty(szMsg))
                        {
                            tmpData.SN = szMsg;
                            js.GetField(out szMsg, _KeyName, "");
                            tmpData.Name = szMsg;
                            Debug.LogFormat("{0} Get register device name: {1} ", szFunc, tmpData.Name);
                            js.GetField(out szMsg, _KeyCreatedAt, "");
                            tmpData.CreatedTime = szMsg;
                            js.GetField(out szMsg, _KeyUpdatedAt, "");
                            tmpData.UpdatedTime = szMsg;
                            lbsData.Add(tmpData);
                            nCode = NET_SUCESS;
                            msg = "Success";
                        }
                    }
                    Debug.LogFormat("{0} Valid devices count:{1}", szFunc, lbsData.Count);

                }
                else
                {
                    jsDeviceObj.GetField(out msg, "msg", AccountBaseResult._DefaultGetRegisterDeviceListError);
                    jsDeviceObj.GetField(out nCode, "code", NET_ERROR_GENERAL);
                    Debug.LogWarningFormat("{0} Get device object failed: {1}", szFunc, msg);
                }
            }
            else
            {
                Debug.LogWarningFormat("{0} get null device object", szFunc);
            }
            return lbsData;
        }
        #endregion

        #region POST/GET/DELETE/UserSN API        
        /// <summary>
        /// Checks one serial number. If no record comes back and the reply code is 404, the result
        /// code is 15 with _InvalidDeviceMsg. Any other failure gives NET_ERROR_GENERAL with the
        /// reply's message. The last SetResultObj call sets what the callback receives: true
        /// exactly when a record was parsed.
        /// </summary>
        public override async void IsDeviceValidAsync(string deviceSN, AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandler:IsDeviceValidAsync]";
            await Task.Delay(m_nAsyncDelay);
            Debug.LogFormat(" {0} go... ", szFunc);

            AccountBaseResult abResult = new AccountBaseResult();
            string szToken = GetAccessToken();
            if (string.IsNullOrEmpty(szToken))
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.szMsg = AccountBaseResult._DefaultIsValidDeviceError;
                abResult.SetResultObj(false);
            }
            else
            {
                JSONObject jsObj = await ForceGetDeviceAsync(szToken, deviceSN);
                string msg;
                int nCode;
                RegisterDeviceData deviceData = ParseDeviceObject(jsObj, out msg, out nCode);
                if (deviceData == null)
                {
                    abResult.nResultCode = nCode == 404 ? 15 : NET_ERROR_GENERAL;
                    msg = nCode == 404 ? AccountBaseResult._InvalidDeviceMsg : msg;
                    abResult.SetResultObj(false);
                }
                else
                {
                    abResult.nResultCode = NET_SUCESS;
                    abResult.SetResultObj(true);
                }
                abResult.szMsg = msg;
                abResult.SetResultObj(deviceData != null);
            }
            if (ahCallBack != null)
                ahCallBack(abResult);
            Debug.LogFormat("{0} end! ", szFunc);
        }

        /// <summary>
        /// Builds the path as _UserGetDeviceAPI + "/" + ViveRegisterApp.Type + "/" + serial, so
        /// serial "ABC" is requested at "api/meetingentrance/v1/user/device/&lt;type&gt;/ABC".
        /// </summary>
        protected async Task<JSONObject> ForceGetDeviceAsync(string szAccessToken, string szSN)
        {
            string szFunc = "[ViveAccountHandlder:ForceGetRegisterDeviceAsync]";
            Debug.LogFormat(" {0} go... ", szFunc);
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_UserAPIDomain;
            apiData.m_szApi = _UserGetDeviceAPI + "/" + ViveRegisterApp.Type + "/" + szSN;
            apiData.m_nParseLevel = 1;
            apiData.RequestTimeOut = _DefaultRequestTimeout;
            Dictionary<string, string> thisHeaderKeyVal = new Dictionary<string, string>();
            thisHeaderKeyVal.Add("AuthKey", szAccessToken);
            apiData.m_HeaderKeyVal = thisHeaderKeyVal;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "GET", eRestAPIContent.Jason);
            JSONObject jsTKObj = await simpleApi.SendRequest();
            Debug.LogFormat(" {0} end! ", szFunc);
            return jsTKObj;
        }

        /// <summary>
        /// Deletes a device by serial number. There is no initial delay. On failure the result code
        /// is the code the parser took from the reply.
        /// </summary>
        public override async void DeleteDeviceAsync(string deviceSN, AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandler:DeleteDeviceAsync]";
            Debug.LogFormat(" {0} go... ", szFunc);

            AccountBaseResult abResult = new AccountBaseResult();
            string szToken = GetAccessToken();
            if (string.IsNullOrEmpty(szToken))
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.szMsg = AccountBaseResult._DefaultDeleteDeviceError;
                abResult.SetResultObj(false);
            }
            else
            {
                JSONObject jsObj = await ForceDeleteDeviceAsync(szToken, deviceSN);
                string msg;
                int nCode;
                bool bOk = ParseDeleteObject(jsObj, out msg, out nCode);
                abResult.nResultCode = bOk ? NET_SUCESS : nCode;
                abResult.szMsg = msg;
                abResult.SetResultObj(bOk);
            }
            if (ahCallBack != null)
                ahCallBack(abResult);
            Debug.LogFormat("{0} end! ", szFunc);
        }

        /// <summary>
        /// Sends DELETE to the same path that ForceGetDeviceAsync reads.
        /// </summary>
        protected async Task<JSONObject> ForceDeleteDeviceAsync(string szAccessToken, string szSN)
        {
            string szFunc = "[ViveAccountHandlder:ForceDeleteDeviceAsync]";
            Debug.LogFormat(" {0} go delete SN:{1} ", szFunc, szSN);
            RestAPIData apiData = new RestAPIData();
            apiData.m_szUrl = m_UserAPIDomain;
            apiData.m_szApi = _UserGetDeviceAPI + "/" + ViveRegisterApp.Type + "/" + szSN;
            apiData.m_nParseLevel = 1;
            apiData.RequestTimeOut = _DefaultRequestTimeout;
            Dictionary<string, string> thisHeaderKeyVal = new Dictionary<string, string>();
            thisHeaderKeyVal.Add("AuthKey", szAccessToken);
            apiData.m_HeaderKeyVal = thisHeaderKeyVal;
            SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "DELETE", eRestAPIContent.Jason);
            JSONObject jsTKObj = await simpleApi.SendRequest();
            Debug.LogFormat(" {0} end! ", szFunc);
            return jsTKObj;
        }

        /// <summary>
        /// Success requires sruCode to be exactly 0. A missing sruCode defaults to 1 and counts as
        /// a failure, and in that case the reply's "msg" and "code" are used when present.
        /// </summary>
        protected bool ParseDeleteObject(JSONObject jsObj, out string msg, out int nCode)
        {
            string szFunc = "[ViveAccountHandler:ParseDeleteObject]";
            msg = AccountBaseResult._DefaultDeleteDeviceError;
            nCode = NET_ERROR_GENERAL;
            bool bOk = false;
            if (jsObj != null)
            {
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 1);
                if (sruCode == 0)
                {       
                    nCode = NET_SUCESS;
                    msg = "Success";
                    bOk = true;
                }
                else
                {
                    jsObj.GetField(out msg, "msg", AccountBaseResult._DefaultDeleteDeviceError);
                    jsObj.GetField(out nCode, "code", NET_ERROR_GENERAL);
                    Debug.LogFormat("{0} Get register device error: {1} ", szFunc, msg);
                }
            }
            else
            {
                Debug.LogFormat("{0},  Null json object! ", szFunc);
            }
            return bOk;
        }
        #endregion
        #endregion
        #region SSO LOGIN

        /// <summary>
        /// Exchanges an authorization code, with the client id and secret from
        /// ViverseHomeLoginAuthInfo, as a form-encoded POST. The snake_case reply goes through
        /// ParseRefreshOjbect, which stores the tokens. On success it records the login type,
        /// stamps m_nLastRefreshTime so a refresh right after is skipped, fetches the profile and
        /// sets KeepInfo to true. The session is saved only after the callback, and only on
        /// NET_SUCESS.
        /// </summary>
        public  override async void SetLoginInfoByAuthorizeCode(string authCode, AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandlerEx:SetLoginInfoByAuthorizeCode]";
            Debug.LogFormat("{0} go ", szFunc);
            await Task.Delay(m_nAsyncDelay);
            AccountBaseResult abResult = new AccountBaseResult();
            if (!string.IsNullOrEmpty(authCode))
            {
                m_bLastLoginByVieport = false;

                RestAPIData apiData = new RestAPIData();
                apiData.m_szUrl = m_AccountDomain;
                apiData.m_szApi = _AuthCodeAPI;
                Dictionary<string, string> thisPropKeyVal = new Dictionary<string, string>();
                thisPropKeyVal.Add("grant_type", "authorization_code");
                thisPropKeyVal.Add("code", authCode);
                thisPropKeyVal.Add("client_id", VRMeeting.ViverseHomeLoginAuthInfo.AccountClientId);
                thisPropKeyVal.Add("client_secret", VRMeeting.ViverseHomeLoginAuthInfo.AccountClientSecret);
                apiData.m_ContentKeyVal = thisPropKeyVal;
                Dictionary<string, string> thisHeaderKeyVal = new Dictionary<string, string>();
                thisHeaderKeyVal.Add("Connection", "keep-alive");
                apiData.m_HeaderKeyVal = thisHeaderKeyVal;
                apiData.RequestTimeOut = _DefaultRequestTimeout;
                SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "POST", eRestAPIContent.FormUrlEnocded);
                JSONObject accessTokenJson = await simpleApi.SendRequest();

                int nCode;
                // nCode is NET_SUCESS only for an OK reply. A null reply keeps the
                // NET_ERROR_GENERAL default and goes to the error branch.
                ParseRefreshOjbect(accessTokenJson, out nCode);
                if (nCode != NET_SUCESS)
                {
                    abResult.nResultCode = nCode;
                    abResult.SetResultObj("");
                    abResult.szMsg = AccountBaseResult._AuthorizeCodeError;
                    Debug.LogErrorFormat("{0} API return error code {1} ", szFunc, nCode);
                }
                else
                {
                    m_currentLoginType = eLoginType.byWebViewAuthCode;
                    m_nLastRefreshTime = AccountAuthUtility.GetTimestamp();
                    Debug.LogFormat("{0} Verify Authcode OK, try get profile.. ", szFunc);
                    JSONObject jsUserObj = await ForceGetUserProfileAsync();
                    string szMsg;
                    ParseProfileOjbect(jsUserObj, out szMsg);
                    abResult.nResultCode = IsProfileInfoComplete() ? NET_SUCESS : NET_ERROR_NO_PROFILE_INFO;
                    m_AccountProfile.KeepInfo = true;
                    abResult.szMsg = szMsg;
                    abResult.SetResultObj(m_AccountProfile);
                }
            }
            else
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.SetResultObj("");
                abResult.szMsg = AccountBaseResult._AuthorizeCodeError;
                Debug.LogErrorFormat("{0} No auth code to use.. ", szFunc);
            }
            if (ahCallBack != null)
                ahCallBack(abResult);

            if (abResult.nResultCode == NET_SUCESS)
            {
                SaveDataToLocalFolderAsync(m_bEncryptFile);
            }

            Debug.LogFormat("{0} end! ", szFunc);
        }

        /// <summary>
        /// Asks m_MagHelper to reload its SSO users and takes the first one, or null when the list
        /// is empty. With bSingIn the SSO sign-in runs and calls the callback itself after its own
        /// delay. Otherwise the callback receives the new user, or an error when there is none.
        /// </summary>
        public override async void ReNewSSOProcess(AccountHelperCallBack ahCallBack, bool bSingIn)
        {
            string szFunc = "[ViveAccountHandler:ReNewSSOProcess]";
            await Task.Delay(m_nAsyncDelay);
            Debug.LogFormat("{0} go.. is also SSO signin? {1}", szFunc, bSingIn);
            await m_MagHelper.ReNewTellemexUsers();
            List<AccountProfile> newList = m_MagHelper.GetTellemexLoginUsers();
            AccountProfile tmpVPUser = newList.Count == 0 ? null : newList[0];
            m_TellemexLoginUser = tmpVPUser;
            if (bSingIn)
                SigninByTellemexUser(ahCallBack);
            else
            {
                AccountBaseResult abResult = new AccountBaseResult();
                if (m_TellemexLoginUser != null)
                {
                    abResult.nResultCode = NET_SUCESS;
                    abResult.SetResultObj(tmpVPUser);
                }
                else
                {
                    abResult.nResultCode = NET_ERROR_GENERAL;
                    abResult.SetResultObj(null);
                    Debug.LogWarningFormat("{0} Can't get SSO users..", szFunc);
                }

                if (ahCallBack != null)
                    ahCallBack(abResult);
                Debug.LogFormat("{0} end.", szFunc);
            }
        }
        #endregion
        #region External Client Login API
        /// <summary>
        /// Requests an authorization-code URL for an external client, using the token and account
        /// domain from SocialManager.instance rather than this instance's fields. The "state" field
        /// is added only when AppendState is set. The result is NET_SUCESS only when a non-empty
        /// URL comes back, and otherwise carries the parser's code.
        /// </summary>
        public async void GetAuthCodeUrl(XAuthorizeInfo authInfo, AccountHelperCallBack ahCallBack)
        {
            string szFunc = "[ViveAccountHandlerEx:GetAuthCodeUrl]";
            Debug.LogFormat("{0} go ", szFunc);

            AccountBaseResult abResult = new AccountBaseResult();
            string szToken = SocialManager.instance.GetAccessToken();
            if (szToken == null)
            {
                abResult.nResultCode = NET_ERROR_GENERAL;
                abResult.szMsg = AccountBaseResult._DefaultNoTellemexUserError;
                abResult.SetResultObj(null);
                Debug.LogWarningFormat("{0} No tellemex user login! ", szFunc);
            }
            else
            {
                RestAPIData apiData = new RestAPIData();
                bool tmpbool = false;
                apiData.m_szUrl = SocialManager.instance.GetAccountDomain(ref tmpbool);
                apiData.m_szApi = _XAuthorizeAPI;
                apiData.RequestTimeOut = _DefaultRequestTimeout;
                Dictionary<string, string> thisPropKeyVal = new Dictionary<string, string>();
                thisPropKeyVal.Add("grant_type", authInfo.GrantType);
                thisPropKeyVal.Add("client_id", authInfo.ClientId);
                thisPropKeyVal.Add("app_id", authInfo.AppId);
                thisPropKeyVal.Add("response_type", authInfo.ResponseType);
                thisPropKeyVal.Add("sign_key", authInfo.SignKey);
                thisPropKeyVal.Add("scope", authInfo.Scope);
                thisPropKeyVal.Add("redirect_url", authInfo.RedirtUrl);
                if(authInfo.AppendState)
                {
                    thisPropKeyVal.Add("state", authInfo.State);
                }
                apiData.m_ContentKeyVal = thisPropKeyVal;
                // Put Auth key
                Dictionary<string, string> thisHeaderKeyVal = new Dictionary<string, string>();
                thisHeaderKeyVal.Add("AuthKey", szToken);
                apiData.m_HeaderKeyVal = thisHeaderKeyVal;
                SimpleRestAPIUtil simpleApi = new SimpleRestAPIUtil(apiData, "POST", eRestAPIContent.FormUrlEnocded);
                JSONObject jsAuthObj = await simpleApi.SendRequest();
                string szMsg;
                int nCode;
                string szAuthUrl = ParseXAutorizeOjbect(jsAuthObj, out szMsg, out nCode);
                abResult.nResultCode = string.IsNullOrEmpty(szAuthUrl)? nCode : NET_SUCESS;
                abResult.szMsg = szMsg;
                abResult.SetResultObj(szAuthUrl);
            }
            if (ahCallBack != null)
                ahCallBack(abResult);
        }

        /// <summary>
        /// Returns "auth_code_url" from an OK reply; the expiry, client id and scope are only
        /// logged. On success msg and nCode keep their error defaults, so callers must judge the
        /// result by the returned URL, as GetAuthCodeUrl does.
        /// </summary>
        protected string ParseXAutorizeOjbect(JSONObject jsObj, out string msg, out int nCode)
        {
            string szFunc = "[ViveAccountHandlerEx:ParseXAutorizeOjbect]";
            msg = AccountBaseResult._AuthorizeCodeError;
            nCode = NET_ERROR_GENERAL;
            string szAuthUrl = "";
            if (jsObj != null)
            {
                Debug.LogFormat("{0} start ", szFunc);
                int sruCode = 0;
                jsObj.GetField(out sruCode, "sruCode", 0);               
                if (sruCode == SruCode_OK)
                {
                    jsObj.GetField(out szAuthUrl, "auth_code_url", "");
                    Debug.LogFormat("{0} AuthUrl: {1} ", szFunc, szAuthUrl);
                    int nSeconds = 0;
                    jsObj.GetField(out nSeconds, "expires_in", _DefaultExpiredIn);
                    Debug.LogFormat("{0} Expires in: {1} ", szFunc, nSeconds);

                    string ss;
                    jsObj.GetField(out ss, "client_id", "NA");
                    Debug.LogFormat("{0} client id: {1} ", szFunc, ss);
                    jsObj.GetField(out ss, "scope", "NA");
                    Debug.LogFormat("{0} scope: {1} ", szFunc, ss);
                    
                }
                else if(sruCode == SruCode_ERROR_NETWORK)
                {
                    msg = AccountBaseResult._DefaultNetworkError;
                    nCode = NET_ERROR_NETWORK;
                    Debug.LogWarningFormat("{0} Rest api network exception: {1} ", szFunc, msg);
                }
                else
                {
                    jsObj.GetField(out msg, "message", AccountBaseResult._AuthorizeCodeError);
                    jsObj.GetField(out nCode, "code", NET_ERROR_GENERAL);
                    Debug.LogWarningFormat("{0} Rest api return x-auth message: {1} ", szFunc, msg);
                }
            }
            else
            {
                Debug.LogErrorFormat("{0}, Null json object! ", szFunc);
            }
            return szAuthUrl;
        }
        #endregion
    }
}
