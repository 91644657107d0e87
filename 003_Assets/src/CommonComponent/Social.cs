/*
 * Wraps the social platform's login, player-stat and account services behind one scene-wide
 * MonoBehaviour. SocialManager creates its handlers in Start from the serialized platform choice.
 * Most public methods then forward straight to the account handler or the VRS helper, while player
 * and stat calls go through only once the login handler reports it is initialized. The stats
 * handler requests a stats download on Init, serves reads and writes only after that download
 * succeeds, and uploads after each write. Account changes from the VRS helper are compared with
 * the logged public id and re-raised through OnAccountChangedCB.
 */
using SocialOnVR;
using System;
using System.Collections.Generic;
using UnityEngine;
using VRSAccount;
using Tellemex;
using VerseHomeUI;
using VRMeeting;
using FriendGraph.Model;
using VRMeeting.Dialog;
using VRMeeting.AddressBook;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;

namespace CommonComponent
{
    /// <summary>
    /// This class is a wrapper class for the Tellemex API.
    /// https://developer.tellemex.com/documents/sdk/en/index.html
    /// </summary>
    public class TellemexPlayerStatsHandler : IPlayerStatsHandler
    {
        /// <summary>
        /// Static, so every stats handler instance shares one readiness flag. Only
        /// OnStatsDownloaded sets it, and it gates every read, write and upload below.
        /// </summary>
        private static bool isStatReady;

        /// <summary>
        /// Readiness is requested here rather than on first use. Until the download callback
        /// reports 0, every getter and setter returns 2 and UpdateDataToServer returns false.
        /// </summary>
        public override void Init()
        {
            // Check player stat upon start to prevent error caused by delayed stat initialization.
            CheckIsPlayerStatAvailable();

        }

        /// <summary>
        /// Returns false without calling the SDK while stats aren't downloaded, or when UploadStats
        /// doesn't return 1. True means only that the request was accepted; the outcome arrives
        /// later in OnStatsUploaded, which only logs it.
        /// </summary>
        public bool UpdateDataToServer()
        {
            // do not allow update Stats before stats finish download
            if (!isStatReady)
            {
                return false;
            }

            // upload user stats
            int vResult = UserStats.UploadStats(OnStatsUploaded);
            if (vResult != 1)
            {
                Debug.LogError("error UpdateDataToServer!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calls IsReady, then DownloadStats, and each must return 1 immediately. If IsReady fails,
        /// the download is skipped and isStatReady stays false. Init ignores the returned bool, so
        /// a failure shows only in the log.
        /// </summary>
        private bool CheckIsPlayerStatAvailable()
        {
            // check stat available or not
            int vResult = UserStats.IsReady(OnStatReady);
            if (vResult != 1)
            {
                Debug.LogError("error CheckIsPlayerStatAvailable! [IsReady]");
                return false;
            }

            // check the player's existing stats in Engagement
            vResult = UserStats.DownloadStats(OnStatsDownloaded);
            if (vResult != 1)
            {
                Debug.LogError("error CheckIsPlayerStatAvailable! [DownloadStats]");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Result 0 is the only success value. Any other value clears isStatReady, so a later
        /// failed download turns stat access off again.
        /// </summary>
        private static void OnStatsDownloaded(int result)
        {
            if (result == 0)
            {
                Debug.Log("StatsDownload Callback is successful.");
                isStatReady = true;
            }
            else
            {
                Debug.LogError("StatsDownload Callback result: " + result.ToString());
                isStatReady = false;
            }
        }

        /// <summary>
        /// Only logs the result; readiness for reads and writes depends on the download callback
        /// alone.
        /// </summary>
        private static void OnStatReady(int result)
        {
            if (result == 0)
            {
                Debug.Log("OnStatReady Callback is successful.");
            }
            else
            {
                Debug.LogError("OnStatReady Callback result: " + result.ToString());
            }
        }

        private static void OnStatsUploaded(int result)
        {
            if (result == 0)
            {
                Debug.Log("OnStatsUploaded() is successful.");
            }
            else
            {
                Debug.LogError("[PlayerStat:OnStatsUploaded] result:" + result);
            }
        }

        #region GetPlayerStat

        /// <summary>
        /// Gets the player stats.
        /// </summary>
        /// <returns><c>True</c>, if player stats was gotten, <c>false</c> otherwise.</returns>
        /// <param name="statID">Stat ID.</param>
        /// <param name="result">Result.</param>
        /// <param name="playerName">Player name.</param>
        public override int GetPlayerStats(string statID, out int result, string playerName = null)
        {
            // When not ready, result is forced to 0 and 2 is returned, so callers must check the
            // return code before trusting a 0 stat.
            if (!isStatReady)
            {
                result = 0;
                Debug.LogWarning("[PlayerStat:GetPlayerStats] stat is not ready... " + statID + " : " + result.ToString());
                return 2;
            }

            // The playerName argument is not used by either getter; only statID and the 0 passed
            // along reach the SDK.
            result = UserStats.GetStat(statID, 0);
            return 1;
        }

        /// <summary>
        /// Float overload of the getter, with the same readiness check and return codes and 0f in
        /// place of 0.
        /// </summary>
        public override int GetPlayerStats(string statID, out float result, string playerName = null)
        {
            if (!isStatReady)
            {
                result = 0f;
                Debug.LogWarning("[PlayerStat:GetPlayerStats] stat is not ready... " + statID + " : " + result.ToString());
                return 2;
            }

            result = UserStats.GetStat(statID, 0f);
            return 1;
        }
        #endregion

        #region SetPlayerState
        /// <summary>
        /// Sets the player stats.
        /// </summary>
        /// <returns><c>True</c>, if player stats was set, <c>false</c> otherwise.</returns>
        /// <param name="statID">Stat ID.</param>
        /// <param name="data">Data.</param>
        /// <param name="playerName">Player name.</param>
        public override int SetPlayerStats(string statID, int data, string playerName = null)
        {
            // Returns 2 before touching the SDK when stats aren't downloaded yet.
            if (!isStatReady)
            {
                Debug.LogWarning("[PlayerStat:SetPlayerFloatStats] Stat is not ready... " + statID + " : " + data.ToString());
                return 2;
            }

            // The value is set and then pushed by an immediate upload, so each call makes one
            // upload request. A 2 returned after this point means SetStat has already run but the
            // upload was refused.
            UserStats.SetStat(statID, data);

            // upload the cached stats
            if (UpdateDataToServer())
                return 1;

            Debug.LogError("update stat to Tellemex failed!");
            return 2;
        }

        /// <summary>
        /// Float overload of the setter, with the same readiness check, upload and return codes as
        /// the int version.
        /// </summary>
        public override int SetPlayerStats(string statID, float data, string playerName = null)
        {
            if (!isStatReady)
            {
                Debug.LogWarning("[PlayerStat:SetPlayerFloatStats] Stat is not ready... " + statID + " : " + data.ToString());
                return 2;
            }

            UserStats.SetStat(statID, data);

            // upload the cached stats
            if (UpdateDataToServer())
                return 1;

            Debug.LogError("update stat to Tellemex failed!");
            return 2;
        }
        #endregion
    }

    /// <summary>
    /// Scene-wide facade over the login, stats and account handlers. All of its handler fields are
    /// created in Init, which runs from Start, so callers must wait until Start has run.
    /// </summary>
    public class SocialManager : MonoBehaviour
    {

        public delegate void AccountChangedCallback(AccountBaseResult accountBaseResult);
        public enum SocialPlatform
        {
            Tellemex,
        }

        /// <summary>
        /// Cache for the instance getter, filled by a scene search on first use.
        /// </summary>
        private static SocialManager socialMgr;

        [SerializeField]
        private SocialPlatform currentSocialPlatform;

        private ILoginHandler loginHandler;
        private IPlayerStatsHandler playerStatsHandler;
        /// <summary>
        /// Account handler created in Init. Nearly every account, token and device method below
        /// forwards to it unchanged.
        /// </summary>
        private IAccountHandler m_accountHanlder = null;

        /// <summary>
        /// Holds the name returned by GetLocalPlayerName while localPlayerNameCached is true. Login
        /// clears both fields.
        /// </summary>
        private string cachedLocalPlayerName = string.Empty;
        private bool localPlayerNameCached = false;

        public event AccountHelperCallBack OnAccountChangedCB = null;

        private ViveVRSHelper m_VRSHelper;

        /// <summary>
        /// Spawned by SpecialOfferAfterTutorialCallback and assigned in the inspector; the
        /// controller field below tracks the spawned instance until it is confirmed.
        /// </summary>
        [SerializeField] private GameObject specialOfferDialoguePrefab = null;
        private ViverseHomeDialog specialOfferDialogueController = null;
        private ViverseHomeDialog accountChangedDialogueController = null;

        /// <summary>
        /// Searches the scene on first access, and again whenever the cached object has been
        /// destroyed, because Unity's bool check treats a destroyed object as false. If no
        /// SocialManager is found, it logs an error and returns null.
        /// </summary>
        public static SocialManager instance
        {
            get
            {
                if (!socialMgr)
                {
                    socialMgr = FindObjectOfType(typeof(SocialManager)) as SocialManager;
                    if (!socialMgr)
                        Debug.LogError("There need to be one active SocialManager script on a GameObject in your scene.");
                }

                return socialMgr;
            }
        }
        public SocialPlatform CurrentSocialPlatform { get { return currentSocialPlatform; } }

        /// <summary>
        /// Gate for the player and stat queries below. It reads loginHandler, so it needs Init to
        /// have run.
        /// </summary>
        public bool IsInitialized()
        {
            return loginHandler.IsInitialized();
        }

        /// <summary>
        /// Login the specified callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void Login(ILoginHandler.LoginCallback callback)
        {
            // Clears the cached name first, so the new login can't return the previous user's
            // name.
            ResetCachedData();
            loginHandler.Login(callback);
        }

        private void Start()
        {
            Init();
        }

        private void OnEnable()
        {
            Debug.Log("[SocialManager]:[OnEnable]");
            // Paired with the removal in OnDisable, so a disabled manager receives no
            // CheckChinaSkuEvent callbacks.
            EventBus.StartListeningEvent<CheckChinaSkuEvent>(OnCheckChinaSkuEvent);
        }

        private void OnDisable()
        {
            Debug.Log("[SocialManager]:[OnDisable]");
            EventBus.StopListeningEvent<CheckChinaSkuEvent>(OnCheckChinaSkuEvent);
        }

        /// <summary>
        /// Makes the account handler reload its data from the local folder. Before Init has created
        /// the handler, this only logs.
        /// </summary>
        private void OnCheckChinaSkuEvent(CheckChinaSkuEvent evt)
        {
            Debug.Log("[SocialManager]:[OnCheckChinaSkuEvent]");
            if (m_accountHanlder != null)
            {
                Debug.Log("[SocialManager]:[OnCheckChinaSkuEvent]: ForceReadDataFromLocalFolder");
                m_accountHanlder.ForceReadDataFromLocalFolder();
            }
            else
            {
                Debug.Log("[SocialManager]:[OnCheckChinaSkuEvent]: m_accountHanlder is null");
            }
        }

        // Init
        private void Init()
        {
            // SocialPlatform has a single member, so this branch selects the whole handler set.
            // The account handler is initialized before the login handler is told whether the
            // environment is local, because that answer comes from the account handler.
            if (currentSocialPlatform == SocialPlatform.Tellemex)
            {
                loginHandler = new TellemexLoginHandler();
                playerStatsHandler = new TellemexPlayerStatsHandler();
                m_accountHanlder = new ViveAccountHandler();
            }
            else
            {
                Debug.LogError("Social Platform Invalid!");
            }

            m_accountHanlder.Init();
            
            bool isLocalEnvironment = m_accountHanlder.IsLocalEnvironment();
            loginHandler.AsLocalEnvironment(isLocalEnvironment);
            
            m_VRSHelper = new ViveVRSHelper();
            m_VRSHelper.Init();

            // VRSChanged runs on each change the helper reports. OnAccountSignOut listens on this
            // manager's own event, so the code-18 notification that VRSChanged raises also opens
            // the sign-in dialog.
            m_VRSHelper.VRSChangedEvent += VRSChanged;

            OnAccountChangedCB += OnAccountSignOut;
        }

        private void OnDestroy()
        {
            Shutdown();
        }

        /// <summary>
        /// Only the login handler is shut down here; the account handler and VRS helper get no
        /// call.
        /// </summary>
        private void Shutdown()
        {
            // Shutdown sdks
            loginHandler.Shutdown();
        }

        private void ResetCachedData()
        {
            cachedLocalPlayerName = string.Empty;
            localPlayerNameCached = false;
        }

        /// <summary>
        /// Sets the stay-signed-in expiry before saving with true. ForceClearSigninDataFromLocal
        /// mirrors this by resetting the expiry before saving with false.
        /// </summary>
        public void ForceSaveSigninDataToLocal()
        {
            Debug.Log("[SocialManager]:[ForceSaveSigninDataToLocal]");

            m_accountHanlder.SetStaySigninExpiredDate();
            m_accountHanlder.ForceSaveSigninDataToLocal(true);
        }

        public void ResetStaySigninExpiredDate()
        {
            Debug.Log("[SocialManager]:[ResetStaySigninExpiredDate]");
            m_accountHanlder.ResetStaySigninExpiredDate();
        }

        public void ForceClearSigninDataFromLocal()
        {
            Debug.Log("[SocialManager]:[ForceClearSigninDataFromLocal]");

            ResetStaySigninExpiredDate();
            m_accountHanlder.ForceSaveSigninDataToLocal(false);
        }


        /// <summary>
        /// Gets the local player I.
        /// </summary>
        /// <returns>The local player I.</returns>
        public int GetLocalPlayerID(out string localPlayerID)
        {
            // When the login handler isn't initialized, returns 3 with an empty id; otherwise
            // returns the login handler's own code.
            if (IsInitialized())
            {
                return loginHandler.GetLocalPlayerID(out localPlayerID);
            }

            localPlayerID = string.Empty;
            return 3;
        }

        /// <summary>
        /// The first initialized call caches the name whatever code the handler returned. Later
        /// calls return 1 with that cached name until Login resets it. When uninitialized, returns
        /// 3 with an empty name.
        /// </summary>
        public int GetLocalPlayerName(out string localPlayerName)
        {
            if (IsInitialized())
            {
                if (localPlayerNameCached)
                {
                    localPlayerName = cachedLocalPlayerName;
                    return 1;
                }

                var result = loginHandler.GetLocalPlayerName(out localPlayerName);

                cachedLocalPlayerName = localPlayerName;
                localPlayerNameCached = true;
                return result;
            }

            localPlayerName = string.Empty;
            return 3;
        }

        /// <summary>
        /// The stat getters and setters add code 3 for an uninitialized login on top of the
        /// handler's 1 and 2, and getters force result to 0 in that case.
        /// </summary>
        public int GetPlayerStats(string statID, out int result, string playerName = null)
        {
            if (IsInitialized())
                return playerStatsHandler.GetPlayerStats(statID, out result, playerName);

            result = 0;
            return 3;
        }

        public int GetPlayerStats(string statID, out float result, string playerName = null)
        {
            if (IsInitialized())
                return playerStatsHandler.GetPlayerStats(statID, out result, playerName);

            result = 0f;
            return 3;
        }

        /// <summary>
        /// Sets the player stats.
        /// </summary>
        /// <returns><c>True</c>, if player stats was set, <c>false</c> otherwise.</returns>
        /// <param name="statID">Stat ID.</param>
        /// <param name="data">Data.</param>
        /// <param name="playerName">Player name.</param>
        public int SetPlayerStats(string statID, int data, string playerName = null)
        {
            if (IsInitialized())
            {
                return playerStatsHandler.SetPlayerStats(statID, data, playerName);
            }
            return 3;
        }

        public int SetPlayerStats(string statID, float data, string playerName = null)
        {
            if (IsInitialized())
                return playerStatsHandler.SetPlayerStats(statID, data, playerName);

            return 3;
        }

        /// <summary>
        /// From here on, the account methods pass their arguments and callbacks straight to the
        /// account handler and return whatever it returns.
        /// </summary>
        public void SigninByMailAsync(string mail, string pwd, AccountHelperCallBack ahCallBack, bool bKeepAccount = false)
        {
            m_accountHanlder.SigninByMailAsync(mail, pwd, ahCallBack, bKeepAccount);
        }

        public void SigninByTellemexUser(AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.SigninByTellemexUser(ahCallBack);
        }

        public void GetPublicIdAsync(AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.GetPublicIdAsync(ahCallBack);
        }

        public void RefreshAccessTokenAsync(AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.RefreshAccessTokenAsync(ahCallBack);
        }

        public string GetAccessToken()
        {
            return m_accountHanlder.GetAccessToken();
        }

        public string GetSyncApiDomain()
        {
            return m_accountHanlder.GetSyncAPIDomain();
        }

        public bool IsLastLoginExpired(out AccountProfile acProfile)
        {
            return m_accountHanlder.IsLastLoginExpired(out acProfile);
        }

        public bool IsLastLoginExpired(out List<AccountProfile> accProfiles, out AccountProfile tellemexLoginUserProfile)
        {
            return m_accountHanlder.IsLastLoginExpired(out accProfiles, out tellemexLoginUserProfile);
        }

        public bool IsLastLoginExpired(out List<AccountProfile> accProfiles, out AccountProfile tellemexLoginUserProfile, out bool bTellemexUserChanged)
        {
            return m_accountHanlder.IsLastLoginExpired(out accProfiles, out tellemexLoginUserProfile, out bTellemexUserChanged);
        }

        public virtual bool IsTokenExpired()
        {
            return m_accountHanlder.IsTokenExpired();
        }

        /// <summary>
        /// Stores the flag under the UserStaySignin key as a string; AccountSignOut writes "false"
        /// here.
        /// </summary>
        public void SetStaySigninPlayerPrefs(string value)
        {
            PlayerPrefs.SetString("UserStaySignin", value);
        }

        /// <summary>
        /// First clears the stay-signed-in flag and the locally saved sign-in data. It then calls
        /// SignOut when bKeepSSOUser is true and SignOutAll otherwise, and finally asks the login
        /// manager to destroy the login menu.
        /// </summary>
        public void AccountSignOut(bool bKeepSSOUser = false)
        {
            Debug.Log("[SocialManager::AccountSignOut]");
            Debug.Log("[SocialManager::AccountSignOut] VFB");

            SetStaySigninPlayerPrefs("false");

            ForceClearSigninDataFromLocal();

            if (bKeepSSOUser)
            {
                Debug.Log("[SocialManager::AccountSignOut] SignOut");
                m_accountHanlder.SignOut();   
            }
            else
            {
                Debug.Log("[SocialManager::AccountSignOut] SignOutAll");
                m_accountHanlder.SignOutAll();
            }

            Debug.Log("[SocialManager::AccountSignOut] DestroyLoginMenu");
            VRMeetingUserLoginManager.instance.DestroyLoginMenu();
        }

        public List<EnterpriseOrgInfo> GetUserOrgList()
        {
            return m_accountHanlder.GetUserOrgList();
        }

        public List<EnterpriseAppInfo> GetUserAppList()
        {
            return m_accountHanlder.GetUserAppList();
        }

        public void GetUserPaidTypeAsync(AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.GetUserPaidTypeAsync(ahCallBack);
        }

        /// <summary>
        /// Logs the current login type before delegating the check.
        /// </summary>
        public virtual bool HasLoggedUser()
        {
            Debug.LogFormat("[SocialManager:HasLoggedUser] Current logged type: {0}", m_accountHanlder.GetLoggedType());
            return m_accountHanlder.HasLoggedUser();
        }

        public string GetLoggedAccountId()
        {
            return m_accountHanlder.GetLoggedAccountId();
        }

        /// <summary>
        /// bIsChina is passed by ref so the handler can set it alongside the returned domain.
        /// </summary>
        public string GetAccountDomain(ref bool bIsChina)
        {
            return m_accountHanlder.GetAccountDomain(ref bIsChina);
        }

        public string GetWebSeviceEnv()
        {
            return m_accountHanlder.GetWebSeviceEnv();
        }

        public eLoginType GetLoggedType()
        {
            return m_accountHanlder.GetLoggedType();
        }

        public void SetLoggedType(eLoginType type)
        {
            Debug.LogFormat("[SocialManager:SetLoggedType] : {0}", type.ToString());
            m_accountHanlder.SetLoggedType(type);
        }

        public void ReNewSSOProcess(AccountHelperCallBack ahCallBack, bool bSingIn)
        {
            m_accountHanlder.ReNewSSOProcess(ahCallBack, bSingIn);
        }
        
        public bool IsInitSSOComplete()
        {
            return m_accountHanlder.IsInitSSOComplete();
        }

        public void CheckEmailValidAsync(string email, AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.CheckEmailValidAsync(email, ahCallBack);
        }

        public void CheckPhoneValidAsync(string phoneNumber, int dialingCode, AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.CheckPhoneValidAsync(phoneNumber, dialingCode, ahCallBack);
        }

        public void RegisterDeviceAsync(RegisterDeviceData regDeviceData, AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.RegisterDeviceAsync(regDeviceData, ahCallBack);
        }

        public void GetRegisterDeviceListAsync(AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.GetRegisterDeviceListAsync(ahCallBack);
        }

        public void IsDeviceValidAsync(string deviceSN, AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.IsDeviceValidAsync(deviceSN, ahCallBack);
        }

        public void DeleteDeviceAsync(string deviceSN, AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.DeleteDeviceAsync(deviceSN, ahCallBack);
        }

        public bool IsSignInAccount(string accountId)
        {
            return m_accountHanlder.IsSignInAccount(accountId);
        }

        public void SetLoginInfoByAuthorizeCode(string authCode, AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.SetLoginInfoByAuthorizeCode(authCode, ahCallBack);
        }

        public void InitVRSLoginByAuthorizeCode(string authCode, AccountHelperCallBack ahCallBack)
        {
            m_VRSHelper.InitVRSLoginByAuthorizeCode(authCode, ahCallBack);
        }

        /// <summary>
        /// Handles only result code 17 and compares the reported id with the logged public id.
        /// Example: an empty reported id while a user is logged in raises a new result with code 18
        /// and the original message, which OnAccountSignOut turns into the can't-sign-in dialog. An
        /// empty id with no logged user does nothing, and so does an id equal to the logged one.
        /// Any other id forwards the original code-17 result unchanged.
        /// </summary>
        protected void VRSChanged(AccountBaseResult abResult)
        {
            string strLog = "[SocialManager:VRSChanged]";
            string szViveID = m_accountHanlder.GetLoggedPublicId();
            if (abResult.nResultCode == 17)
            {
                // A null or non-string result object becomes null under the as cast and takes the
                // empty-id branch.
                var szCurVRSID = abResult.GetResultObject() as string;
                Debug.LogFormat("{0} Account Changed, to id: {1}, current id:{2} ",
                        strLog, szCurVRSID, szViveID);

                if (string.IsNullOrEmpty(szCurVRSID))
                {
                    if (string.IsNullOrEmpty(szViveID))
                    {
                        Debug.LogFormat("{0} VRS id is empty, but no logged user in Viverse/Sync. do nothing... ",
                            strLog);
                    }
                    else
                    {
                        Debug.LogFormat("{0} VRS id is empty, notfiy app signed out.", strLog);
                        // notify app signed out
                        AccountBaseResult abNotify = new AccountBaseResult { szMsg = abResult.szMsg };
                        abNotify.nResultCode = 18;
                        OnAccountChangedCB?.Invoke(abNotify);
                    }
                }
                else if (szCurVRSID.Equals(szViveID))
                {
                    // Reached only on an exact match: string.Equals is ordinal and case-sensitive,
                    // so ids that differ only in case take the next branch.
                    Debug.LogFormat("{0} VRS changed to same id in Viverse/Sync. do nothing", strLog);
                }
                else
                {
                    Debug.LogFormat("{0} VRS user changed to another id. notify app new id.", strLog);

                    // notify that the Vive account in usre changed to another valid account.
                    OnAccountChangedCB?.Invoke(abResult);
                }
            }
        }

        public void GetViverseWorldSSOUrl(string roomId, AccountHelperCallBack ahCallBack, eUriCallee callee = eUriCallee.Browser)
        {
            m_VRSHelper.GetViverseWorldSSOUrl(roomId, ahCallBack, callee);
        }

        public void AssignAppSpecialOffer(AccountHelperCallBack ahCallBack)
        {
            m_VRSHelper.AssignAppSpecialOffer(ahCallBack);
        }

        /// <summary>
        /// The offer request is sent only while the SpecialOfferAfterTutorial_1 PlayerPrefs key is
        /// empty. The callback sets the key, which makes later calls only log its value.
        /// </summary>
        public void AssignAppSpecialOfferAfterTutorial()
        {
            Debug.Log("[SocialManager]::AssignAppSpecialOfferAfterTutorial");
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("SpecialOfferAfterTutorial_1")))
            {
                Debug.Log("[SocialManager]::AssignAppSpecialOfferAfterTutorial : AssignAppSpecialOffer");
                m_VRSHelper.AssignAppSpecialOffer(SpecialOfferAfterTutorialCallback);
            }
            else
            {
                Debug.Log("[SocialManager]::AssignAppSpecialOfferAfterTutorial : " + PlayerPrefs.GetString("SpecialOfferAfterTutorial_1"));
            }
            
        }

        /// <summary>
        /// Codes 1 and 19 both set the key to ON, so the offer isn't requested again, but only code
        /// 1 shows the dialog. Any other result, including null, resets the key to empty so the
        /// next call retries.
        /// </summary>
        private void SpecialOfferAfterTutorialCallback(AccountBaseResult accountBaseResult)
        {
            if (accountBaseResult != null && accountBaseResult.nResultCode == 1)
            {
                Debug.Log("[SocialManager]:SpecialOfferAfterTutorialCallback : Get Gift Success");
                PlayerPrefs.SetString("SpecialOfferAfterTutorial_1", "ON");                
                
                // Needs specialOfferDialoguePrefab assigned in the inspector. The localized
                // greeting gets the address-book user's name as its first format argument.
                GameObject specialOfferDialoguePrefabInstance = Instantiate(specialOfferDialoguePrefab);
                specialOfferDialogueController = specialOfferDialoguePrefabInstance.GetComponent<ViverseHomeDialog>();
                string formatString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viverse_FTUE_SpecialOffer_Hi");
                string userName = VRMeetingAddressBookDataManager.instance.Me.Name;
                string s_content = string.Format(formatString, userName); 
                specialOfferDialogueController.SetSTitleText(s_content);
                specialOfferDialogueController.SetConfirmCallback(OnConfirmSpecialOfferDialogue);
            }
            else
            {
                Debug.Log("[SocialManager]:SpecialOfferAfterTutorialCallback : Get Gift Fail");
                if(accountBaseResult != null && accountBaseResult.nResultCode == 19)
                {
                    PlayerPrefs.SetString("SpecialOfferAfterTutorial_1", "ON");
                }
                else
                {
                    PlayerPrefs.SetString("SpecialOfferAfterTutorial_1", "");
                }
            }
        }
        
        /// <summary>
        /// Destroys the dialog's GameObject and clears the reference, so a repeated confirm does
        /// nothing.
        /// </summary>
        private void OnConfirmSpecialOfferDialogue()
        {
            if (specialOfferDialogueController != null)
            {
                Destroy(specialOfferDialogueController.gameObject);
                specialOfferDialogueController = null;
            }
        }

        public void GetAvatarWebSSOUrl(string langCode, AccountHelperCallBack ahCallBack, eViverseWebPage ePage = eViverseWebPage.createAvatar)
        {
            m_VRSHelper.GetAvatarWebSSOUrl(langCode, ahCallBack, ePage);
        }

        /// <summary>
        /// Reacts only to code 18, the code VRSChanged creates for an emptied id. The controller is
        /// passed by ref so the dialog manager can fill it; when it stays null, no dialog is
        /// configured.
        /// </summary>
        private void OnAccountSignOut(AccountBaseResult abResult)
        {
            if (abResult.nResultCode == 18)
            {
                VRMeetingDialogManager.instance.OpenViverseHomeDialogue(ref accountChangedDialogueController, "");
                if (accountChangedDialogueController != null)
                {
                    accountChangedDialogueController.SetDialogue("STRING_Viverse_MessageMenu_Title_Cant_SignIn",
                        "STRING_Viverse_MessageMenu_Message_Cant_SignIn",
                        "STRING_Viverse_MessageMenu_Btn_GoProfile", "", OnConfirmeVRSProfile, null, true);
                    accountChangedDialogueController.ActiveSkipBtn(false);
                    accountChangedDialogueController.AlignContentToMiddle();
                }
            }
        }

        /// <summary>
        /// Closes the dialog before asking AndroidIntentUtils to launch the DeepLink.Settings
        /// launcher scene.
        /// </summary>
        private void OnConfirmeVRSProfile()
        {
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref accountChangedDialogueController);
            AndroidIntentUtils.LaunchLauncherScene("DeepLink.Settings");
        }

        public void InstallViverseHome(AccountHelperCallBack ahCallBack)
        {
            InstallApp(ViveRegisterApp.TelleMexAppId, ViveRegisterApp.VRHomePackageName, ahCallBack);
        }

        /// <summary>
        /// An empty appId is reported to the callback, when there is one, with code 2, and the
        /// install stops there. Without a callback, the install reports to OnAppStatusChanged,
        /// which only logs.
        /// </summary>
        public void InstallApp(string appId, string packageName, AccountHelperCallBack ahCallBack = null)
        {
            if (string.IsNullOrEmpty(appId))
            {
                AccountBaseResult accountBaseResultInvalidAppId = new AccountBaseResult();
                accountBaseResultInvalidAppId.nResultCode = 2;
                accountBaseResultInvalidAppId.szMsg = "appId is not valid";
                if (ahCallBack != null)
                ahCallBack((accountBaseResultInvalidAppId));
                return;
            }

            if (ahCallBack == null)
            {
                m_VRSHelper.InstallApp(appId,  packageName, OnAppStatusChanged);
            }
            else
            {
                m_VRSHelper.InstallApp(appId,  packageName, ahCallBack);
            }
        }

        protected void OnAppStatusChanged(AccountBaseResult abResult)
        {
            string strLog = "[SocialManager:OnAppStatusChanged]";
            if (abResult.nResultCode == 1)
            {
                var appProperty = abResult.GetResultObject() as VRSAppProperty;
                // A missing result object, or one of another type, ends handling without a log.
                if (appProperty == null) return;

                Debug.LogFormat("{0} pkg: {1}, state:{2} ",
                    strLog, appProperty.PackageName, appProperty.eState);

                if (appProperty.eState == eAppState.DOWNLOADING)
                {
                    // Example: a DownloadedSize of 250 and a FileSize of 1000 give 0.25, logged as
                    // "0.25". The float cast keeps the division from being done on whole numbers.
                    var progress = (float)appProperty.DownloadedSize / appProperty.FileSize;
                    Debug.LogFormat("{0} Download ratio: {1}", strLog, progress.ToString("f2"));
                }
                else if (appProperty.eState == eAppState.DOWNLOADED)
                {
                    var time = appProperty.DownloadCompleteTime - appProperty.StartTime;
                    Debug.LogFormat("{0} Download duration: {1} ms", strLog, time);
                }
            }
            else
            {
                // Any result code other than 1 is only logged with its message; no retry or
                // callback follows.
                Debug.LogFormat("{0} Something wrong, Error msg:{1}, code:{2}",
                    strLog, abResult.szMsg, abResult.nResultCode);
            }
        }

        public void RetrieveServiceTokenAsync(string clientId, string sec_ret, AccountHelperCallBack ahCallBack)
        {
            m_accountHanlder.RetrieveServiceTokenAsync(clientId, sec_ret, ahCallBack);
        }
    }
}
