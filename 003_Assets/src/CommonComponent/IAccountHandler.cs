/*
 * Abstract base for account services. Subclasses implement sign-in, token refresh, profile, device
 * registration and validation requests, each reporting through an AccountHelperCallBack, while
 * this class holds the shared session state those operations fill in. The virtual members provide
 * defaults: some read that state (tokens, account and public ids, login type, profile lists), and
 * others report no saved login, no expiry and no domain. HasLoggedUser chooses which profile's
 * access token counts by the current login type, so SetLoggedType must match how the user actually
 * signed in.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;

namespace CommonComponent
{
    public abstract class IAccountHandler
    {
        /// <summary>
        /// keep some user information
        /// </summary>
        protected long m_nTokenExpiredTime;
        /// <summary>
        /// Session strings start empty rather than null, so a fresh handler returns empty strings
        /// from its getters.
        /// </summary>
        protected string m_CurrentRereshToken = "";
        protected string m_CurrentAccessToken = "";
        protected string m_CurrentUserId = "";
        protected int m_nAsyncDelay = 5; // sec 

        protected string m_CurrentAccountId = "";

        protected string m_StaySigninExpiredDate = "";

        /// <summary>
        /// Profile used for every login type other than mail, auth-code and local-file sign-in; it
        /// stays null until a subclass sets it, which HasLoggedUser allows for.
        /// </summary>
        protected AccountProfile m_TellemexLoginUser;
        
        /// <summary>
        /// Profile for mail, auth-code and local-file sign-in; it is created empty, so its
        /// AccessToken and lists are null until filled.
        /// </summary>
        protected AccountProfile m_AccountProfile = new AccountProfile();

        protected bool m_bLastLoginByVieport = false;

        protected static readonly long _RefreshTokenPeriod = 7200 * 1000; // ms, 2hr

        /// <summary>
        /// Reported by IsInitSSOComplete; stays false until a subclass sets it.
        /// </summary>
        protected bool m_bIsInitSSOComplete = false;

        protected string m_szWebServiceEnv = "DEFAULT";

        protected long m_nLastRefreshTime = 0;

        protected bool m_bSaveAccToken = false;

        /// <summary>
        /// Holds the enum's default value until SetLoggedType or a subclass assigns it;
        /// HasLoggedUser branches on it.
        /// </summary>
        protected eLoginType m_currentLoginType;

        protected const string CONST_EMPTY = "";

        // result codes given to the callers (AccountBaseResult.nResultCode)
        protected const int NET_SUCESS = (int)AccountHelperRetCode.TASK_SUCCESS;
        protected const int NET_ERROR_GENERAL = (int)AccountHelperRetCode.TASK_FAIL;
        protected const int NET_ERROR_NETWORK = (int)AccountHelperRetCode.NETWORK_ERROR;
        protected const int NET_ERROR_REQUEST_TIMEOUT = (int)AccountHelperRetCode.REQUEST_TIMEOUT;
        protected const int NET_ERROR_CREDENTIAL = (int)AccountHelperRetCode.LOGIN_WRONG_USERNAME_OR_PASSWORD;
        protected const int NET_ERROR_INVALID_CREDENTIAL = (int)AccountHelperRetCode.INVALID_CREDENTIAL;
        protected const int NET_ERROR_USER_NOT_EXIST = (int)AccountHelperRetCode.USER_NOT_EXIST;
        protected const int NET_ERROR_NO_PROFILE_INFO = (int)AccountHelperRetCode.NO_PROFILE_INFO;
        protected const int NET_ERROR_NO_SSO_USER = (int)AccountHelperRetCode.NO_SSO_USER;
        protected const int NET_ERROR_INVALID_FORMAT = (int)AccountHelperRetCode.INVALID_ACCOUNT_FORMAT;
        protected const int NET_ERROR_INVALID_LOCATION = (int)AccountHelperRetCode.INVALID_LOCATION;
        protected const int NET_ERROR_INVALID_LOGIN_AREA = (int)AccountHelperRetCode.INVALID_LOGIN_AREA;

        // "sruCode" that SimpleRestAPIUtil puts in every answer
        protected const int SruCode_OK = (int)eSimpleRestAPIResCode.Success;
        protected const int SruCode_ERROR_NETWORK = (int)eSimpleRestAPIResCode.FailedConnection;
        protected const int SruCode_ERROR_TIMEOUT = (int)eSimpleRestAPIResCode.TimeOut;

        // login
        public abstract void SigninByMailAsync(string mail, string pwd, AccountHelperCallBack ahCallBack, bool bKeepAccount = false);

        public abstract void SigninByTellemexUser(AccountHelperCallBack ahCallBack);

        // profile
        public abstract void GetPublicIdAsync(AccountHelperCallBack ahCallBack);

        // refresh or sign out
        public abstract void RefreshAccessTokenAsync(AccountHelperCallBack ahCallBack);

        // get paid type
        public abstract void GetUserPaidTypeAsync(AccountHelperCallBack ahCallBack);

        public abstract void RegisterDeviceAsync(RegisterDeviceData regDeviceData, AccountHelperCallBack ahCallBack);

        public abstract void GetRegisterDeviceListAsync(AccountHelperCallBack ahCallBack);

        public abstract void IsDeviceValidAsync(string deviceSN, AccountHelperCallBack ahCallBack);

        public abstract void DeleteDeviceAsync(string deviceSN, AccountHelperCallBack ahCallBack);

        public abstract void SetLoginInfoByAuthorizeCode(string authCode, AccountHelperCallBack ahCallBack);

        public abstract void ForceSaveSigninDataToLocal(bool isKeepData);

        public abstract void SetStaySigninExpiredDate();

        public abstract void ResetStaySigninExpiredDate();

        public abstract void CheckEmailValidAsync(string email, AccountHelperCallBack ahCallBack);

        public abstract void CheckPhoneValidAsync(string phoneNumber, int dialingCode, AccountHelperCallBack ahCallBack);

        public abstract void RetrieveServiceTokenAsync(string clientId, string sec_ret, AccountHelperCallBack ahCallBack);

        protected string GetRefreshToken()
        {
            return m_CurrentRereshToken;
        }

        public virtual string GetAccessToken()
        {
            return m_CurrentAccessToken;
        }

        public virtual void Init()
        {

        }

        public virtual void ForceReadDataFromLocalFolder()
        {

        }

        /// <summary>
        /// Default when no saved login exists: reports not expired and returns the in-memory
        /// profile rather than null.
        /// </summary>
        public virtual bool IsLastLoginExpired(out AccountProfile acProfile)
        {
           // no last login
            acProfile = m_AccountProfile;
            return false;
        }

        /// <summary>
        /// Wraps the single in-memory profile in a new list; the second out value may be null.
        /// </summary>
        public virtual bool IsLastLoginExpired(out List<AccountProfile> accProfiles, out AccountProfile tellemexLoginUserProfile)
        {
            // no last login
            accProfiles = new List<AccountProfile>() { m_AccountProfile };
            tellemexLoginUserProfile = m_TellemexLoginUser;
            return false;
        }

        /// <summary>
        /// Same default, but it always reports the m_TellemexLoginUser profile as changed.
        /// </summary>
        public virtual bool IsLastLoginExpired(out List<AccountProfile> accProfiles, out AccountProfile tellemexLoginUserProfile, out bool bTellemexUserChanged)
        {
            // no last login
            accProfiles = new List<AccountProfile>() { m_AccountProfile };
            tellemexLoginUserProfile = m_TellemexLoginUser;
            bTellemexUserChanged = true;
            return false;
        }

        public virtual bool IsTokenExpired()
        {
            return false;
        }

        public virtual void SignOut()
        {
        }

        public virtual bool IsLocalEnvironment()
        {
            return false;
        }

        public virtual List<EnterpriseOrgInfo> GetUserOrgList()
        {
            // Returns the profile's list reference itself, which is null until set; changes made
            // by the caller alter the handler's profile.
            return m_AccountProfile.OrgList;
        }

        public virtual List<EnterpriseAppInfo> GetUserAppList()
        {
            return m_AccountProfile.AppList;
        }

        /// <summary>
        /// Uses string.Equals(object), so the argument must be a string with identical text; null
        /// or any other type gives false.
        /// </summary>
        internal bool IsSignInAccount(object accoundId)
        {
            if (!m_CurrentAccountId.Equals(accoundId))
                return false;
            return true;
        }

        public virtual bool HasLoggedUser()
        {
            bool bRet = false;
            // Mail, auth-code and local-file sign-ins keep their token in m_AccountProfile; every
            // other login type is judged by m_TellemexLoginUser, with a null check because that
            // profile may never have been set.
            if (m_currentLoginType == eLoginType.byInputMailUI || m_currentLoginType == eLoginType.byWebViewAuthCode || m_currentLoginType == eLoginType.byLocalFile)
            {
                if (!string.IsNullOrEmpty(m_AccountProfile.AccessToken))
                    bRet = true;
            }
            else
            {
                if (m_TellemexLoginUser != null && !string.IsNullOrEmpty(m_TellemexLoginUser.AccessToken))
                    bRet = true;
            }
            return bRet;
        }

        public virtual string GetLoggedAccountId()
        {
            return m_CurrentAccountId;
        }

        public virtual string GetLoggedPublicId()
        {
            return m_CurrentUserId;
        }

        public virtual eLoginType GetLoggedType()
        {
            return m_currentLoginType;
        }

        public virtual void SetLoggedType(eLoginType type)
        {
            m_currentLoginType = type;
        }

        public virtual void SignOutAll()
        {
            // virtual
        }

        public virtual void ReNewSSOProcess(AccountHelperCallBack ahCallBack, bool bSingIn)
        {
            // virtual
        }

        public virtual string GetSyncAPIDomain()
        {
            return ""; // virtual
        }

        public virtual bool IsInitSSOComplete()
        {
            return m_bIsInitSSOComplete;
        }

        /// <summary>
        /// By default sets the out flag to false and returns an empty domain; subclasses decide
        /// both.
        /// </summary>
        public virtual string GetAccountDomain(ref bool bIsChina)
        {
            bIsChina = false;
            return ""; // virtual
        }

        public virtual string GetWebSeviceEnv()
        {
            return m_szWebServiceEnv;
        }
    }
}
