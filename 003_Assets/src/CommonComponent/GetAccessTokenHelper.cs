#define ENABLE_MUGNET_SDK

using Braribex.Magnet.Apis;
using Braribex.Magnet.Apis.Http;
using Braribex.Vrs.Common;
using Braribex.Vrs.Common.NetworkInfo;
using Braribex.Vrs.Common.Token;
using Braribex.Vrs.SDK;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using UnityEngine;
using VRMeeting;
using Debug = UnityEngine.Debug;

namespace CommonComponent
{
    public class RegisterDeviceData
    {
        public string SN { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string CreatedTime { get; set; }
        public string UpdatedTime { get; set; }
    }
    
    public class XAuthorizeInfo
    {
        public string GrantType { get; set; }
        public string ClientId { get; set; }
        public string AppId { get; set; }
        public string ResponseType { get; set; }
        public string SignKey { get; set; }
        public string Scope { get; set; }
        public string RedirtUrl { get; set; }
        public string State { get; set; }
        public bool AppendState { get; set; }
    }
    public struct AccountToken
    {
        public string token { get; set; }
        public long expried { get; set; }
    }

    public class ViveMagnetHelper
    {
        protected bool m_UseProfileApi = ViveRegisterApp.UseProfileApi;
        protected string m_AppId = ViveRegisterApp.TelleMexAppId;
        protected string m_AppSecret = ViveRegisterApp.TellemexAppSecret;
        protected UserManager m_UserManager = null;
        protected List< AccountProfile> m_MagnetUserList = new List<AccountProfile>();
        protected GenericDataBuffer<string, AccountToken> m_TokenList = new GenericDataBuffer<string, AccountToken>();
        protected bool m_bExtraInfoComplete = false;
        protected static readonly string _PRD_ProfileDomain = "https://account-profile.htcvive.com/";
        protected static readonly string _ProfileAPI = "WS/Profiles/v3/Me";
        protected static readonly string _ProfilePara = "?fields=id,firstName,languageCode,location,publicName";
        public async Task<bool> Init()
        {
            Debug.LogFormat("[ViveMagnetHelper:Init] Start...appID: {0}", m_AppId);

            ClientIdentityInfo clientIdInfo = new ClientIdentityInfo
            {
                ClientId = m_AppId,
                ClientSecret = m_AppSecret
            };

            UserManager userManager = null;
            try 
            { 
                userManager = PlatformManagerFactory.GetInstance(clientIdInfo).GetPlatformManager<UserManager>(); 
            }
            catch (Exception exception)
            {
                Debug.LogErrorFormat("[ViveMagnetHelper:Init] Get user manager failed.", exception.StackTrace.ToString());
                return false;
            }

            if (null == userManager)
            {
                Debug.LogErrorFormat("[ViveMagnetHelper:Init] Get user manager failed.");
                return false;
            }
            m_UserManager = userManager;
            if (m_UseProfileApi)
            {
                GetMagnetUserProcess();
            }
            else
            {
                await Task.Run(() => 
                {
                    
                    AndroidJNI.AttachCurrentThread();
                    GetMagnetUserList();
                    AndroidJNI.DetachCurrentThread();
                });
            }
            return true;
        }
        protected async Task<int> RequestLogin(int nTimeOutMiniSec)
        {
            int nResultCode = 0;
            string szFunc = "[ViveMagnetHelper:RequestLogin]";

            UserManager.RequestUserLoginResult loginRetResult = m_UserManager.RequestUserLogin();
            GenericStatus ret = loginRetResult.Status;
            if (ret != GenericStatus.Ok)
            {
                Debug.LogWarningFormat("{0} Request Magnet SDK login result: {1}, failed!", szFunc, ret);
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();

            string loginTrackingId = loginRetResult.LoginStatusTrackingId;
            while (true)
            {
                if (sw.ElapsedMilliseconds > nTimeOutMiniSec)
                {
                    Debug.LogFormat("{0} wating Magnet SDK login timeout! ", szFunc);
                    nResultCode = 1;
                    break;
                }

                UserManager.GetUserLoginStatusResult loginStatusResult = m_UserManager.GetUserLoginStatus(loginTrackingId);
                GenericStatus statusRet = loginStatusResult.Status;
                if (statusRet != GenericStatus.Ok)
                {
                    Debug.LogFormat("{0} wating Magnet SDK login status.. ", szFunc);
                    await Task.Delay(200);
                    continue;
                }

                UserLoginStatus loginStatus = loginStatusResult.LoginStatus;
                Debug.LogFormat(" {0} LoginStatus: {1}", szFunc, loginStatus);

                if (loginStatus != UserLoginStatus.LoggingIn)
                    return loginStatus == UserLoginStatus.LoginSuccess ? nResultCode : 1;
            }

            nResultCode = 1;
        
            return nResultCode;
        }

        protected void GetMagnetUserList()
        {
            string szFunc = "[ViveMagnetHelper:GetMagnetUserList]";
            Debug.LogFormat("{0} In..", szFunc);

            if (m_UserManager == null)
                return;
        
            UserManager.GetUserListResult userListResult = m_UserManager.GetUserList();
            GenericStatus status = userListResult.Status;
            if (status != GenericStatus.Ok)
            {
                Debug.LogErrorFormat("{0} Can not get user list. status: {1}", szFunc, status);
                return;
            }

            List<string> userList = userListResult.UserList;
            if (userList == null || userList.Count <= 0)
            {
                Debug.LogErrorFormat("{0} Can not get available user. (userList == null)", szFunc);
                return;
            }

            Debug.LogFormat("{0} Tellemex Users count: {1}", szFunc, userList.Count);

            HashSet<string> accessTokenScope = new HashSet<string>();
            foreach (string userId in userList)
            {
                if (string.IsNullOrWhiteSpace(userId))
                    continue;
                Debug.LogFormat("{0} Get user: {1} profile..", szFunc, userId);

                AccountProfile acProfile = GetMagnetUserProfile(userId, accessTokenScope);

                if(acProfile!=null)
                    m_MagnetUserList.Add(acProfile);
            }
            Debug.LogFormat("{0} Out.", szFunc );
        }

        public List<AccountProfile> GetTellemexLoginUsers()
        {
            return m_MagnetUserList;
        }
        protected AccountProfile GetMagnetUserProfile(string userId, HashSet<string> accessTokenScope )
        {
            string szFunc = "[ViveMagnetHelper:GetMagnetUserProfile]";
            Debug.LogFormat("{0} In.. ", szFunc);
            AccountProfile acProfile = null;
#if ENABLE_MUGNET_SDK
            string accessToken = ForceGetAccessToken(userId);
            if (string.IsNullOrEmpty(accessToken))
                return null;

            acProfile = new AccountProfile();
            acProfile.AccessToken = accessToken;
            acProfile.PublicId = userId;

            UserManager.GetUserInternalIdResult getInternalIdRet = m_UserManager.GetUserInternalId(userId);
            if (getInternalIdRet.Status != GenericStatus.Ok)
            {
                Debug.LogErrorFormat("{0} Can not get internal id for user:{1} ", szFunc, userId);
                return acProfile;
            }
            string id = getInternalIdRet.InternalId;
            Debug.LogFormat("{0} Get user internal id OK ", szFunc);


            UserManager.GetUserInternalDetailsResult getInterDetailsRet = m_UserManager.GetUserInternalDetails(userId);
            GenericStatus getInterDetailsStatus = getInterDetailsRet.Status;
            if (getInterDetailsStatus != GenericStatus.Ok)
            {
                Debug.LogErrorFormat("{0} Can not get internal detail for user:{1} , ret:{2}", szFunc, userId, getInterDetailsStatus);
                return acProfile;
            }
            UserInternalDetailsInfo interDetailsInfo = getInterDetailsRet.UserInternalDetails;
            acProfile.Mail = interDetailsInfo.Email;
            acProfile.PublicName = interDetailsInfo.PublicName;
            acProfile.Location = "";
#endif

            Debug.LogFormat("{0} Out! ", szFunc);
            return acProfile;
        }
        public bool RefreshAccessToken(string userId, out string szToken)
        {
            long getTimeStamp = Utilities.AccountAuthUtility.GetTimestamp();
            AccountToken accessTokenBuff = m_TokenList.GetItem(userId);
            if (getTimeStamp > accessTokenBuff.expried)
            {
                szToken = ForceGetAccessToken(userId);
            }
            else
            {
                szToken = accessTokenBuff.token;
            }

            if (!string.IsNullOrEmpty(szToken))
                return true;

            return false;
        }
        protected string ForceGetAccessToken(string userId)
        {
            string szFunc = "[ViveMagnetHelper:ForceGetAccessToken]";
            HashSet<string> accessTokenScope = new HashSet<string>
            {
                "issuetoken",
                "email",
                "profile.write",
                "payment.security.write",
            };

            string scopes = String.Join(",", accessTokenScope);

            Debug.LogFormat("{0} GetUserAccessToken call start.. scope: {1} ", szFunc, scopes);
            UserManager.GetUserAccessTokenResult getUserAccessTokenResult = m_UserManager.GetUserAccessToken(userId, accessTokenScope);
            Debug.LogFormat("{0} GetUserAccessToken call back..:" , szFunc);

            GetUserAccessTokenStatus getTokenStatus = getUserAccessTokenResult.Status;
            if (getTokenStatus != GetUserAccessTokenStatus.Ok)
            {
                Debug.LogErrorFormat("{0} Can't get AccessToken from Magnet manager. Retrun status: {1}", szFunc, getTokenStatus);
                return "";
            }
            string accessToken = getUserAccessTokenResult.UserAccessToken.AccessToken;
            int expiryTime = getUserAccessTokenResult.UserAccessToken.AccessTokenExpiryTimeInSec;
            long expireTimestamp = 0;
            long getTimeStamp = Utilities.AccountAuthUtility.GetTimestamp();
            if (expiryTime > Utilities.AccountAuthUtility.ExpriedTimeBuffer)
                expireTimestamp = ((long)expiryTime - (long)Utilities.AccountAuthUtility.ExpriedTimeBuffer) * 1000L;
            else
                expireTimestamp = expiryTime * 1000L;
            expireTimestamp += getTimeStamp;
            AccountToken toeknBuffer = new AccountToken
            {
                token = accessToken,
                expried = expireTimestamp
            };
            m_TokenList.AddItem(userId, toeknBuffer);

            Debug.LogFormat("{0} Get user accessToken OK. expired at: {1}", szFunc, expireTimestamp);

            return accessToken;

        }
        protected void GetMagnetUserProcess()
        {
            int nLoop = 0;
            m_bExtraInfoComplete = false;
            GetMagnetUsersBasicInfo();            
            Task.Run(() => { return GetMagnetUsersExtraInfo(); } );
            while (m_bExtraInfoComplete == false && nLoop < 10)
            {
                Debug.LogFormat("[ViveMagnetHelper:GetMagnetUserProcess] Waiting SSO profile {0}..", nLoop);
                Task.Delay(500).Wait();
                nLoop++;
            }
            Debug.LogFormat("[ViveMagnetHelper:GetMagnetUserProcess] Waiting SSO profile Done: ");
        }
        protected void GetMagnetUsersBasicInfo()
        {
            string szFunc = "[ViveMagnetHelper:GetMagnetUsersBasicInfo]";
            Debug.LogFormat("{0} In..", szFunc);

            if (m_UserManager == null)
            {
                Debug.LogErrorFormat("{0} No magnet manager: {1}", szFunc);
                return;
            }

            UserManager.GetUserListResult userListResult = m_UserManager.GetUserList();
            GenericStatus status = userListResult.Status;
            int nRetry = 1;
            while(status != GenericStatus.Ok && nRetry <= 3)
            {
                Debug.LogFormat("{0} Can not get user list. status: {1}, retry {2}", szFunc, status, nRetry);
                userListResult = m_UserManager.GetUserList();
                Debug.LogFormat("{0} Call user list done.", szFunc);
                status = userListResult.Status;
                nRetry++;
            }
            if (GenericStatus.Ok != status)
            {
                Debug.LogErrorFormat("{0} Still can not get user list. status: {1}", szFunc, status);
                return;
            }

            List<string> userList = userListResult.UserList;
            if (userList == null || userList.Count <= 0)
            {
                Debug.LogErrorFormat("{0} Can not get available user. (userList == null)", szFunc);
                return;
            }

            Debug.LogFormat("{0} Tellemex Users count: {1}", szFunc, userList.Count);

            HashSet<string> accessTokenScope = new HashSet<string>();
            foreach (string userId in userList)
            {
                if (string.IsNullOrWhiteSpace(userId))
                    continue;
                Debug.LogFormat("{0} Get user: {1} profile..", szFunc, userId);

                AccountProfile acProfile = GetLoginUserBasicInformation(userId, accessTokenScope);

                if (acProfile != null)
                    m_MagnetUserList.Add(acProfile);
            }
            Debug.LogFormat("{0} Out.", szFunc);
        }
        protected async Task GetMagnetUsersExtraInfo()
        {

            string szFunc = "[ViveMagnetHelper:GetMagnetUsersExtraInfo]";
            if (m_MagnetUserList.Count == 0)
            {
                Debug.LogFormat("{0} No available login tellemex user!!", szFunc);
            }
            else
            {
                Debug.LogFormat("{0} Start get tellemex user extra info!!", szFunc);

                foreach (AccountProfile acProfile in m_MagnetUserList)
                {
                    string szAccessToken = acProfile.AccessToken;
                    JSONObject userProfileObj = await ForceGetUserProfileAsync(szAccessToken);
                    AccountProfile tmpProfile = ParseProfileOjbect(userProfileObj);
                    if (tmpProfile != null)
                        acProfile.PublicName = tmpProfile.PublicName;
                }
                    
            }

            m_bExtraInfoComplete = true;
        }
        protected AccountProfile GetLoginUserBasicInformation(string userId, HashSet<string> accessTokenScope)
        {
            string szFunc = "[ViveMagnetHelper:GetLoginUserBasicInformation]";

            AccountProfile acProfile = null;
            string accessToken = "";
            int nLoop = 1;
            while(string.IsNullOrEmpty(accessToken) && nLoop <= 3)
            {
                accessToken = ForceGetAccessToken(userId);
                Debug.LogFormat("{0} Get access token, {1} time..", szFunc, nLoop) ;
                Task.Delay(500).Wait();
                nLoop++;
            }
            if (string.IsNullOrEmpty(accessToken))
                return null;

            acProfile = new AccountProfile();
            acProfile.AccessToken = accessToken;
            acProfile.PublicId = userId;
            Debug.LogFormat("{0} token :{1}", szFunc, accessToken.Substring(0, 5) + "***");

            return acProfile;
        }
        protected async Task< AccountProfile> GetMagnetUserProfileAsync(string userId, HashSet<string> accessTokenScope)
        {
            string szFunc = "[ViveMagnetHelper:GetMagnetUserProfileAsync]";
            Debug.LogFormat("{0} In.. ",szFunc);

            string szAccessToken = ForceGetAccessToken(userId);
            if (string.IsNullOrEmpty(szAccessToken))
                return null;

            AccountProfile accProfile = new AccountProfile();
            accProfile.AccessToken = szAccessToken;
            accProfile.PublicId = userId;
            
            JSONObject userProfileObj = await ForceGetUserProfileAsync(szAccessToken);
            AccountProfile tmpProfile = ParseProfileOjbect(userProfileObj);
            if (tmpProfile != null)
                accProfile.PublicName = tmpProfile.PublicName;

            Debug.LogFormat("{0} public id :{1}, name: {2} ", szFunc, userId, accProfile.PublicName);

            return accProfile;
        }
        protected async Task<JSONObject> ForceGetUserProfileAsync(string szAccessToken = null)
        {
            string szFunc = "[ViveMagnetHelper:ForceGetUserProfileAsync]";
            Debug.LogFormat("{0} go ", szFunc);
        
            string szReqUrl = _PRD_ProfileDomain;
            string szReqApi = _ProfileAPI + _ProfilePara;


            RestAPIData tmpData = new RestAPIData();
            tmpData.m_szUrl = szReqUrl;
            tmpData.m_szApi = szReqApi;
            tmpData.m_nParseLevel = 1;
            tmpData.RequestTimeOut = SimpleRestAPIUtil.SensitiveTimeout;
            string accessToken = szAccessToken;
            if (string.IsNullOrEmpty(accessToken))
                return null;
            Dictionary<string, string> headerKeyVal = new Dictionary<string, string>();
            headerKeyVal.Add("AuthKey", accessToken);
            tmpData.m_HeaderKeyVal = headerKeyVal;

            SimpleRestAPIUtil restUtil = new SimpleRestAPIUtil(tmpData, "GET", eRestAPIContent.Jason);

            return await restUtil.SendRequest();
        }
        protected AccountProfile ParseProfileOjbect(JSONObject jsObj)
        {
            string szFunc = "[ViveMagnetHelper:ParseProfileOjbect]";
            AccountProfile accProfile = null;

            if (jsObj != null)
            {
                int nCode = 0;
                jsObj.GetField(out nCode, "sruCode");
                if (nCode == 0)
                {
                    accProfile = new AccountProfile();
                    string publicName = null;
                    jsObj.GetField(out publicName, "publicName");

                    if (string.IsNullOrEmpty(publicName))
                    {
                        Debug.LogWarningFormat("{0} Public name is empty, use guest.. ", szFunc);
                        publicName = "Guest";
                    }
                    else
                    {
                        string protectPN = (publicName.Length > 2) ? publicName.Substring(0, 1) + "***" : publicName;
                        Debug.LogFormat("{0} Public name: {1}", szFunc, protectPN);
                    }
                    accProfile.PublicName = publicName;

                }
                else
                {
                    string errMag;
                    jsObj.GetField(out errMag, "message");
                    Debug.LogWarningFormat("{0} Get profile object failed: {1}", szFunc, errMag);
                }
            }
            else
            {
                Debug.LogWarningFormat("{0} get null profile object", szFunc);
            }
            return accProfile;
        }
        internal void ClearTellemexUsers()
        {
            m_MagnetUserList.Clear();
        }
        internal async Task ReNewTellemexUsers()
        {
            if(m_UserManager == null)
            {
                await Init();
            }else if (m_UseProfileApi)
            {
                GetMagnetUserProcess();
            }
            else
            {
                GetMagnetUserList();
            }
        }
    }
}
