/*
 * Wraps an admin-console REST API as callback-style calls for user, organization, building, space,
 * e-mail, AI and usage data. Each public method logs, then hands an async lambda to StartAsyncTask
 * or StartAsyncTaskWithRequestIndex. That lambda awaits a private UniTask overload, which
 * serializes an anonymous object with Newtonsoft, posts it through PostJsonRequest, DoJsonRequest
 * and DoWebRequest, and fills a reply object with JsonUtility. HTTP failures surface as
 * ErrorResponseException, and the task starters either retry them or report them to onFailed. The
 * base URL comes from the config file read in Awake, else the production constant, and the private
 * event endpoints reuse that host's domain. Building and space replies are cached by id while
 * cacheData is set, and the capacity checks read those caches before asking the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonComponent;
using TelemetryEvent;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting;
using VRMeeting.Telemetry;
using VRMeeting.Altatro.VFB.DB;
using VRMeeting.Events.UI;

using Cysharp.Threading.Tasks;
using UnityEngine.Scripting;
using Newtonsoft.Json;
using CommonComponent.ExtensionMethods;


namespace VRMeeting.Altatro.VFB.OMC
{
    /// <summary>
    /// Component holding the host choice, service token and caches shared by every request; the
    /// IsBuildingCCUFull overload reaches it through the Instance member of ManagerComponent.
    /// </summary>
    public class VRMeetingVFBOMCManager : ManagerComponent<VRMeetingVFBOMCManager>
    {
        //Cache Info
        private Dictionary<string, VfbBuildingInfo_> buildingCacheData = new Dictionary<string, VfbBuildingInfo_>();
        /// <summary>
        /// Caches of building info (buildingCacheData, declared above) and space info keyed by id.
        /// GetOrgBuildings, GetBuildingInfo, GetBuildingSpaces and GetSpaceInfo upsert them, and
        /// IsBuildingCCUFull and IsSpaceCCUFull read them, all only while cacheData is true. A
        /// later reply replaces the earlier entry for the same id.
        /// </summary>
        private Dictionary<string, _VfbSpaceInfo> spaceCacheData = new Dictionary<string, _VfbSpaceInfo>();

        /// <summary>
        /// Name of the streaming-assets text file that LoadServerLocationConfigFile reads on Awake
        /// to pick a server location.
        /// </summary>
        private const string SERVER_LOCATION_CONFIG = "ServerLocationConfig.txt";
        /// <summary>
        /// API base URL taken from the active entry of the config file; while it is null or empty,
        /// GetOMCHostPath and GetOMCDomain fall back to HostName.
        /// </summary>
        private string hostUrlFromConfigFile;

        /// <summary>
        /// Retries the two task starters allow after the first attempt, so one call is tried at
        /// most 11 times, with a one-second pause before each retry.
        /// </summary>
        private const int maxRetryCount = 10;

        protected const string _DEV_Host = "https://10.23.127.189:3001/";
        protected const string _STG_Host = "https://www-stage.meetportal.example/business/admin_console/api/v1/";
        protected const string _PRD_Host = "https://www.meetportal.example/business/admin_console/api/v1/";
        protected const string _STG_CN_Host = "https://www-stage.meetportal-cn.example/business/admin_console/api/v1/";
        protected const string _PRD_CN_Host = "https://www.meetportal-cn.example/business/admin_console/api/v1/";
        protected const string _PRD_CN_TRIAL_Host = "https://business-trial.meetportal-cn.example/business/admin_console/api/v1/";

        /// <summary>
        /// GetResourceUsageServerConfig compares only the host part of these resource-usage
        /// constants with GetOMCDomain to choose a server config.
        /// </summary>
        protected const string _STG_RESOURCE_USAGE_Host = "https://www-stage.meetportal.example/business/admin_console/priv/v1/";
        protected const string _PRD_RESOURCE_USAGE_Host = "https://www.meetportal.example/business/admin_console/priv/v1/";
        protected const string _PRD_TRIAL_RESOURCE_USAGE_Host = "https://business-trial.meetportal.example/business/admin_console/priv/v1/";
        protected const string _STG_CN_RESOURCE_USAGE_Host = "https://www-stage.meetportal-cn.example/business/admin_console/priv/v1/";
        protected const string _PRD_CN_RESOURCE_USAGE_Host = "https://www.meetportal-cn.example/business/admin_console/priv/v1/";
        protected const string _PRD_CN_TRIAL_RESOURCE_USAGE_Host = "https://business-trial.meetportal-cn.example/business/admin_console/priv/v1/";

        /// <summary>
        /// Appended to the current domain by GetOMCPrivateHostPath to form the base of the private
        /// event and CCU-reporting endpoints.
        /// </summary>
        protected const string _PRIVATE_API_PATH = "/business/admin_console/priv/v1/";

        /// <summary>
        /// Sent as the AuthKey header on private-API requests and by SetSpaceCurrentCCUSync.
        /// SetServiceToken sets it. While it is empty, private requests go out without the header,
        /// and SetSpaceCurrentCCUSync sends nothing.
        /// </summary>
        private string serviceToken;

        /// <summary>
        /// Age in seconds after which IsCCUInfoExpired treats a reported current CCU as stale, so
        /// callers replace it with 0.
        /// </summary>
        private const int ccuExpiredIn = 300;
        /// <summary>
        /// Multiplier that gives buildings 5% headroom over their configured CCU; the product is
        /// rounded up, so a building_ccu of 10 becomes ceil(10.5) = 11.
        /// </summary>
        private const float ccuTolerance = 1.05f;
        /// <summary>
        /// Gate for every cache write and read here; as a bool field it starts false, and while
        /// false the caches stay empty and the capacity checks always fetch the limit from the
        /// server.
        /// </summary>
        private bool cacheData;

        /// <summary>
        /// Production API base used as the fallback host; GetOMCHostPath and GetOMCDomain return or
        /// parse it only when no config-file URL was loaded.
        /// </summary>
        public string HostName
        {
            get
            {
                return _PRD_Host;
            }
        }
        /// <summary>
        /// Prefix for public-space entry links; it starts at the production value and is
        /// overwritten together with the host by the active config entry in
        /// LoadServerLocationConfigFile.
        /// </summary>
        private string omcEnterPublicSpaceUrlPrefix = "https://www.meetportal.example/business/publicspace?";
        public string EnterPublicSpaceUrlPrefix
        {
            get
            {
                return omcEnterPublicSpaceUrlPrefix;
            }
        }

        public class AcceptAllCertificatesSignedWithASpecificKeyPublicKey : CertificateHandler
        {
            protected override bool ValidateCertificate(byte[] certificateData)
            {
                return base.ValidateCertificate(certificateData);
            }
        }

        /// <summary>
        /// Loads the server location config when the component wakes, so later requests can use the
        /// configured host; GetOMCDomain fixes its answer on first use, so domain lookups made
        /// before the config arrives keep the default.
        /// </summary>
        private void Awake()
        {
            LoadServerLocationConfigFile();
        }

        /// <summary>
        /// Fetches the signed-in user's profile; onCompleted runs only after the request succeeds,
        /// while failures reach onFailed once StartAsyncTask stops retrying.
        /// </summary>
        public void GetMe(VfbOmcCompletedCallback<VfbUserInfoMe> onCompleted, VfbOmcFailedCallback onFailed, bool needOrgImage = false)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetMe]");
            StartAsyncTask(async () => {
                VfbUserInfoMe userInfoMe = await GetMe(needOrgImage);
                onCompleted?.Invoke(userInfoMe);
                Debug.Log($"[VRMeetingVFBOMCManager][GetMe] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbUserInfoMe> GetMe(bool needOrgImage = false)
        {
            // bool.ToString gives "True" or "False", so it is lowercased to produce needimage=true
            // or needimage=false in the query string; the other needimage calls do the same.
            string apiUrl = GetOMCHostPath() + "user/me?needimage=" + needOrgImage.ToString().ToLower();
            // An empty body makes DoJsonRequest attach no upload handler, so this POST carries
            // only headers and the server identifies the user from the AuthKey taken from
            // SocialManager.
            string res = await PostJsonRequest(apiUrl, "", true);

            VfbUserInfoMe info = new VfbUserInfoMe();
            // FromJsonOverwrite fills only the fields present in the reply, leaving the others at
            // the defaults of the freshly created object.
            JsonUtility.FromJsonOverwrite(res, info);
            return info;
        }

        /// <summary>
        /// Renames the signed-in user; the reply's generic VfbResponse reaches onCompleted after
        /// the request succeeds.
        /// </summary>
        public void UpdateSelfName(string name, VfbOmcCompletedCallback<VfbResponse> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][UpdateSelfName]");
            StartAsyncTask(async () => {
                VfbResponse userInfoUpdate = await UpdateSelfName(name);
                onCompleted?.Invoke(userInfoUpdate);
                Debug.Log($"[VRMeetingVFBOMCManager][GetMe] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbResponse> UpdateSelfName(string newName)
        {
            string apiUrl = GetOMCHostPath() + "user/update_name/";
            var data = new
            {
                username = newName
            };
            // Indented formatting only adds whitespace; the server receives the same JSON it would
            // get from a compact string, here {"username": newName}.
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbResponse info = new VfbResponse();
            JsonUtility.FromJsonOverwrite(res, info);
            return info;
        }

        public void GetUserSpaces(string acc_id, VfbOmcCompletedCallback<VfbUserSpaceInfos> onCompleted, VfbOmcFailedCallback onFailed)
        {
            // GetHideString masks the id before it is logged; the other calls mask ids, e-mails,
            // subjects and tokens the same way.
            Debug.Log($"[VRMeetingVFBOMCManager][GetUserSpaces] Account id: {SyncStringUtils.GetHideString(acc_id)}");
            StartAsyncTask(async () => {
                VfbUserSpaceInfos userSpaces = await GetUserSpaces(acc_id);
                onCompleted?.Invoke(userSpaces);
                Debug.Log($"[VRMeetingVFBOMCManager][GetUserSpaces] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbUserSpaceInfos> GetUserSpaces(string accId)
        {
            string apiUrl = GetOMCHostPath() + "user/spaces/";
            var data = new
            {
                account_id = accId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbUserSpaceInfos infos = new VfbUserSpaceInfos();
            JsonUtility.FromJsonOverwrite(res, infos);
            return infos;
        }

        /// <summary>
        /// Lists the buildings of an account; the account id is sent in the body rather than the
        /// URL.
        /// </summary>
        public void GetUserBuildings(string acc_id, VfbOmcCompletedCallback<VfbUserBuildingInfos> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetUserBuildings] Account id: {SyncStringUtils.GetHideString(acc_id)}");
            StartAsyncTask(async () => {
                VfbUserBuildingInfos userSpaces = await GetUserBuildings(acc_id);
                onCompleted?.Invoke(userSpaces);
                Debug.Log($"[VRMeetingVFBOMCManager][GetUserBuildings] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbUserBuildingInfos> GetUserBuildings(string accId)
        {
            string apiUrl = GetOMCHostPath() + "user/buildings/";
            var data = new
            {
                account_id = accId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbUserBuildingInfos infos = new VfbUserBuildingInfos();
            JsonUtility.FromJsonOverwrite(res, infos);

            // The count is read straight from the parsed list, so this log line needs the
            // buildings list to exist after parsing.
            Debug.Log($"[VRMeetingVFBOMCManager][GetUserBuildings] building Count: {infos.buildings.Count}");
            return infos;
        }

        /// <summary>
        /// Asks whether an account belongs to a space or a building; is_building decides which kind
        /// of id space_id holds.
        /// </summary>
        public void IsUserSpaceMember(string acc_id, string space_id, bool is_building, VfbOmcCompletedCallback<VfbUserIsSpaceMember> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][IsUserSpaceMember] Account id: {SyncStringUtils.GetHideString(acc_id)}");
            StartAsyncTask(async () => {
                VfbUserIsSpaceMember isMember = await IsUserSpaceMember(acc_id, space_id, is_building);
                onCompleted?.Invoke(isMember);
                Debug.Log($"[VRMeetingVFBOMCManager][IsUserSpaceMember] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbUserIsSpaceMember> IsUserSpaceMember(string accId, string spaceId, bool isBuilding)
        {
            string apiUrl = GetOMCHostPath() + "user/is_space_member/";
            var data = new
            {
                account_id = accId,
                space_id = spaceId,
                is_build = isBuilding
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbUserIsSpaceMember info = new VfbUserIsSpaceMember();
            JsonUtility.FromJsonOverwrite(res, info);
            return info;
        }

        /// <summary>
        /// Looks up one user by e-mail; with activeUserOnly (the default) a found but inactive user
        /// is reported as a failure instead of a result.
        /// </summary>
        public void GetUserInfoByEmail(string email, VfbOmcCompletedCallback<VfbUserInfosByEmail> onCompleted, VfbOmcFailedCallback onFailed, bool needOrgImage = false, bool activeUserOnly = true)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetUserInfoByEmail] Email: {SyncStringUtils.GetHideString(email)}");
            StartAsyncTask(async () =>
            {
                VfbUserInfosByEmail user = await GetUserInfoByEmail(email, needOrgImage);
                // Any status other than "active" sends "User is not active." to onFailed; a null
                // reply or null userinfos skips this check and goes to onCompleted unchanged.
                if  (activeUserOnly && user != null && user.userinfos != null && user.userinfos.status != "active")
                {
                    Debug.Log($"[VRMeetingVFBOMCManager][GetUserInfoByEmail] onCompleted called but user is not active.");
                    onFailed?.Invoke(new ErrorResponse(){Msg = "User is not active."});
                    // The lambda returns normally after onFailed, so StartAsyncTask sees success
                    // and does not retry an inactive user.
                    return;
                }

                onCompleted?.Invoke(user);
                Debug.Log($"[VRMeetingVFBOMCManager][GetUserInfoByEmail] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbUserInfosByEmail> GetUserInfoByEmail(string email, bool needOrgImage = false)
        {
            string apiUrl = GetOMCHostPath() + "user/info_bymail?needimage=" + needOrgImage.ToString().ToLower();
            var data = new
            {
                email = email
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbUserInfosByEmail info = new VfbUserInfosByEmail();
            JsonUtility.FromJsonOverwrite(res, info);
            return info;
        }

        /// <summary>
        /// Phone-number variant of the e-mail lookup, with the same activeUserOnly rule applied
        /// after the reply arrives.
        /// </summary>
        public void GetUserInfoByPhoneNumber(string phoneNumber, VfbOmcCompletedCallback<VfbUserInfosByEmailPhone> onCompleted, VfbOmcFailedCallback onFailed, bool needOrgImage = false, bool activeUserOnly = true)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetUserInfoByPhoneNumber] Phone: {SyncStringUtils.GetHideString(phoneNumber)}");
            StartAsyncTask(async () =>
            {
                VfbUserInfosByEmailPhone user = await GetUserInfoByPhoneNumber(phoneNumber, needOrgImage);
                if (activeUserOnly && user != null && user.userinfos != null && user.userinfos.status != "active")
                {
                    Debug.Log($"[VRMeetingVFBOMCManager][GetUserInfoByPhoneNumber] onCompleted called but user is not active.");
                    onFailed?.Invoke(new ErrorResponse(){Msg = "User is not active."});
                    return;
                }
                onCompleted?.Invoke(user);
                Debug.Log($"[VRMeetingVFBOMCManager][GetUserInfoByPhoneNumber] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbUserInfosByEmailPhone> GetUserInfoByPhoneNumber(string phoneNumber, bool needOrgImage = false)
        {
            // Posts {"phone": phoneNumber} to the phone lookup endpoint; the needimage flag
            // travels in the query string as with the e-mail lookup.
            string apiUrl = GetOMCHostPath() + "user/info_bymail_phone?needimage=" + needOrgImage.ToString().ToLower();
            var data = new
            {
                phone = phoneNumber
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbUserInfosByEmailPhone info = new VfbUserInfosByEmailPhone();
            JsonUtility.FromJsonOverwrite(res, info);
            return info;
        }

        /// <summary>
        /// Resolves several accounts in one request; the whole id array is posted as account_ids
        /// and the reply holds the matching users.
        /// </summary>
        public void GetUserInfoByAccountId(string[] acc_id, VfbOmcCompletedCallback<VfbUserInfos> onCompleted, VfbOmcFailedCallback onFailed, bool needOrgImage = false)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetUserInfoByAccountId]");
            StartAsyncTask(async () => {
                VfbUserInfos user = await GetUserInfoByAccountId(acc_id, needOrgImage);
                onCompleted?.Invoke(user);
                Debug.Log($"[VRMeetingVFBOMCManager][GetUserInfoByAccountId] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbUserInfos> GetUserInfoByAccountId(string[] accIds, bool needOrgImage = false)
        {
            string apiUrl = GetOMCHostPath() + "user/info_byaccid?needimage=" + needOrgImage.ToString().ToLower();
            var data = new
            {
                account_ids = accIds
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbUserInfos info = new VfbUserInfos();
            JsonUtility.FromJsonOverwrite(res, info);
            return info;
        }

        /// <summary>
        /// Records the user's agreement with an empty body; the server identifies the user from the
        /// AuthKey header.
        /// </summary>
        public void SetUserAgreeLegal(VfbOmcCompletedCallback<VfbResponse> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][SetUserAgreeLegal]");
            StartAsyncTask(async () => {
                VfbResponse response = await SetUserAgreeLegal();
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][SetUserAgreeLegal] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbResponse> SetUserAgreeLegal()
        {
            string apiUrl = GetOMCHostPath() + "user/agree_la/";
            string jsonPost = "";
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbResponse response = new VfbResponse();
            JsonUtility.FromJsonOverwrite(res, response);
            return response;
        }

        /// <summary>
        /// Stores the usage-tracking consent; IsAbleSendUserPrivacyData later treats a stored 1 as
        /// consent to send account data.
        /// </summary>
        public void SetUserDataCollect(int agree, VfbOmcCompletedCallback<VfbResponse> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][SetUserDataCollect]");

            // Only 0 and 1 pass; any other value reports "Invalid value" to onFailed
            // synchronously, before any request, and onCompleted is never called.
            if (agree != 0 && agree != 1)
            {
                Debug.LogError($"[VRMeetingVFBOMCManager][SetUserDataCollect] Invalid value.");

                ErrorResponse error = new ErrorResponse();
                error.Msg = "Invalid value";
                onFailed?.Invoke(error);

                return;
            }

            StartAsyncTask(async () => {
                VfbResponse response = await SetUserDataCollect(agree);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][SetUserDataCollect] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbResponse> SetUserDataCollect(int agree)
        {
            string apiUrl = GetOMCHostPath() + "user/set_data_collect/";
            var data = new
            {
                type = "application_usage_tracking",
                agree_value = agree
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);

            // The endpoint takes a list of settings, so the single object is wrapped in brackets;
            // agree = 1 yields [ { "type": "application_usage_tracking", "agree_value": 1 } ].
            jsonPost = "[" + jsonPost + "]";

            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbResponse response = new VfbResponse();
            JsonUtility.FromJsonOverwrite(res, response);
            return response;
        }

        public void GetUserDataCollect(VfbOmcCompletedCallback<VfbUserDataCollectSetting[]> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetUserDataCollect]");
            StartAsyncTask(async () => {
                VfbUserDataCollectSetting[] response = await GetUserDataCollect();
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetUserDataCollect] onCompleted called.");
            }, onFailed);
        }

        /// <summary>
        /// Reads all stored data-collection settings of the signed-in user, sending an empty body.
        /// </summary>
        private async UniTask<VfbUserDataCollectSetting[]> GetUserDataCollect()
        {
            string apiUrl = GetOMCHostPath() + "user/get_data_collect/";
            string jsonPost = "";
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            // The reply is a bare JSON array, which JsonUtility cannot read directly, so
            // GetJsonArray wraps it in an object first.
            VfbUserDataCollectSetting[] response = GetJsonArray<VfbUserDataCollectSetting>(res);

            return response;
        }	

        /// <summary>
        /// Fetches organization details for an org id and passes the parsed VfbOrgInfo on.
        /// </summary>
        public void GetOrgInfo(string org_id, VfbOmcCompletedCallback<VfbOrgInfo> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetOrgInfo] Org id: {SyncStringUtils.GetHideString(org_id)}");
            StartAsyncTask(async () =>  {
                VfbOrgInfo response = await GetOrgInfo(org_id);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetOrgInfo] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbOrgInfo> GetOrgInfo(string orgId)
        {
            string apiUrl = GetOMCHostPath() + "org/info/"; 
            var data = new
            {
                org_id = orgId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbOrgInfo info = new VfbOrgInfo();
            JsonUtility.FromJsonOverwrite(res, info);
            return info;
        }	

        /// <summary>
        /// Lists organization members; with activeUserOnly (the default) inactive members are
        /// dropped before the caller sees the list.
        /// </summary>
        public void GetOrgMembers(string org_id, VfbOmcCompletedCallback<VfbOrgMembers> onCompleted, VfbOmcFailedCallback onFailed, bool activeUserOnly = true)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetOrgMembers] Org id: {SyncStringUtils.GetHideString(org_id)}");
            StartAsyncTask(async () =>  {
                VfbOrgMembers response = await GetOrgMembers(org_id);
                if (activeUserOnly && response != null && response.org_members != null)
                {
                    // RemoveAll keeps only entries whose status is exactly "active", so a list of
                    // five with two other statuses reaches onCompleted with three.
                    response.org_members.RemoveAll(x => x.status != "active");
                }
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetOrgMembers] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbOrgMembers> GetOrgMembers(string orgId)
        {
            string apiUrl = GetOMCHostPath() + "org/members/"; 
            var data = new
            {
                org_id = orgId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbOrgMembers info = new VfbOrgMembers();
            JsonUtility.FromJsonOverwrite(res, info);
            return info;
        }	

        /// <summary>
        /// Fetches one member record, identified by both the org id and the account id.
        /// </summary>
        public void GetOrgMember(string org_id, string acc_id, VfbOmcCompletedCallback<VfbOrgMember> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetOrgMember] Org id: {SyncStringUtils.GetHideString(org_id)} Acc id: {SyncStringUtils.GetHideString(acc_id)}");
            StartAsyncTask(async () => {
                VfbOrgMember response = await GetOrgMember(org_id, acc_id);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetOrgMember] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbOrgMember> GetOrgMember(string orgId, string accId)
        {
            string apiUrl = GetOMCHostPath() + "org/member/"; 
            var data = new
            {
                account_id = accId,
                org_id = orgId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbOrgMember info = new VfbOrgMember();
            JsonUtility.FromJsonOverwrite(res, info);
            return info;
        }	

        /// <summary>
        /// Lists an organization's buildings, optionally with images, and attaches the headroom
        /// limit to each.
        /// </summary>
        public void GetOrgBuildings(string org_id, VfbOmcCompletedCallback<VfbOrgBuildings> onCompleted, VfbOmcFailedCallback onFailed, bool needBuildingImage = false)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetOrgBuildings] Org id: {SyncStringUtils.GetHideString(org_id)}");
            StartAsyncTask(async () => {
                VfbOrgBuildings response = await GetOrgBuildings(org_id, needBuildingImage);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetOrgBuildings] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbOrgBuildings> GetOrgBuildings(string orgId, bool needBuildingImage)
        {
            string apiUrl = GetOMCHostPath() + $"org/buildings?needimage={needBuildingImage.ToString().ToLower()}";
            var data = new
            {
                org_id = orgId,
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbOrgBuildings info = new VfbOrgBuildings();
            JsonUtility.FromJsonOverwrite(res, info);

            //compute ccu tolerance
            foreach(var buildingInfo in info.buildingList)
            {
                if (buildingInfo != null)
                {
                    // Stores the headroom limit on each building so callers can compare against
                    // building_ccu_tolerance directly; building_ccu 40 gives ceil(40 × 1.05) = 42.
                    buildingInfo.building_ccu_tolerance = (int)Mathf.Ceil(buildingInfo.building_ccu * ccuTolerance);
                }
            }

            //cache data
            if (cacheData) {
                // Upserts each building with a non-empty id and skips null entries; the
                // ContainsKey, Add and indexer branches act like one indexer assignment, so the
                // newest reply wins.
                foreach(var buildingInfo in info.buildingList)
                {
                    if (buildingInfo != null && !string.IsNullOrEmpty(buildingInfo.building_id))
                    {
                        if (!buildingCacheData.ContainsKey(buildingInfo.building_id))
                        {
                            buildingCacheData.Add(buildingInfo.building_id, buildingInfo);
                        }else{
                            buildingCacheData[buildingInfo.building_id] = buildingInfo;
                        }
                    }
                }
            }

            return info;
        }	

        /// <summary>
        /// Lists the members of a space and passes the parsed VfbSpaceMembers on.
        /// </summary>
        public void GetSpaceMembers(string space_id, VfbOmcCompletedCallback<VfbSpaceMembers> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetSpaceMembers] space id: {SyncStringUtils.GetHideString(space_id)}");
            StartAsyncTask(async () =>  {
                VfbSpaceMembers response = await GetSpaceMembers(space_id);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetSpaceMembers] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbSpaceMembers> GetSpaceMembers(string spaceId)
        {
            string apiUrl = GetOMCHostPath() + "space/members/"; 
            var data = new
            {
                space_id = spaceId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbSpaceMembers info = new VfbSpaceMembers();
            JsonUtility.FromJsonOverwrite(res, info);
            return info;
        }	

        /// <summary>
        /// autoRetry false gives a single attempt; IsSpaceCCUFull uses it so a capacity check fails
        /// fast instead of waiting through up to ten one-second retries.
        /// </summary>
        public void GetSpaceInfo(string space_id, VfbOmcCompletedCallback<VfbSpaceInfo> onCompleted, VfbOmcFailedCallback onFailed, bool autoRetry = true)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetSpaceInfo] space id: {SyncStringUtils.GetHideString(space_id)}");
            StartAsyncTask(async () => {
                VfbSpaceInfo response = await GetSpaceInfo(space_id);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetSpaceInfo] onCompleted called.");
            }, onFailed, doRetry: autoRetry);
        }

        private async UniTask<VfbSpaceInfo> GetSpaceInfo(string spaceId)
        {
            string apiUrl = GetOMCHostPath() + "space/info/"; 
            var data = new
            {
                space_id = spaceId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);
            
            VfbSpaceInfo info = new VfbSpaceInfo();
            JsonUtility.FromJsonOverwrite(res, info);

            // Caches only the nested space object, keyed by its space_id, and only when that id is
            // non-empty.
            if (cacheData && info != null && info.space != null && !string.IsNullOrEmpty(info.space.space_id))
            {
                if (!spaceCacheData.ContainsKey(info.space.space_id))
                {
                    spaceCacheData.Add(info.space.space_id, info.space);
                }else{
                    spaceCacheData[info.space.space_id] = info.space;
                }
            }

            return info;
        }	

        /// <summary>
        /// Reports a guest's entry for a room token; the raw reply text is passed to onCompleted
        /// without parsing.
        /// </summary>
        public void SetGuestEnterSpace(string inRoomToken, VfbOmcCompletedCallback<string> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][SetGuestEnterSpace] inRoomToken: {SyncStringUtils.GetHideString(inRoomToken)}");
            StartAsyncTask(async () =>  {
                string response = await SetGuestEnterSpace(inRoomToken);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][SetGuestEnterSpace] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<string> SetGuestEnterSpace(string inRoomToken)
        {
            string apiUrl = GetOMCHostPath() + "space/set_guest_entry_time/"; 
            var data = new
            {
                room_token = inRoomToken
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);
            
            return res;
        }	

        /// <summary>
        /// Fetches one building; as with GetSpaceInfo, autoRetry false limits it to a single
        /// attempt.
        /// </summary>
        public void GetBuildingInfo(string building_id, VfbOmcCompletedCallback<VfbBuildingInfo> onCompleted, VfbOmcFailedCallback onFailed, bool autoRetry = true)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetBuildingInfo] Building id: {SyncStringUtils.GetHideString(building_id)}");
            StartAsyncTask(async () => { 
                VfbBuildingInfo response = await GetBuildingInfo(building_id);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetBuildingInfo] onCompleted called.");
            }, onFailed, doRetry: autoRetry);
        }

        private async UniTask<VfbBuildingInfo> GetBuildingInfo(string buildingId)
        {
            string apiUrl = GetOMCHostPath() + "building/info/"; 
            var data = new
            {
                building_id = buildingId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbBuildingInfo info = new VfbBuildingInfo();
            JsonUtility.FromJsonOverwrite(res, info);

            //compute ccu tolerance
            if (info != null && info.building_info != null)
            {
                // Computes the same 5% headroom as GetOrgBuildings; building_ccu 20 gives
                // ceil(21.0) = 21.
                info.building_info.building_ccu_tolerance = (int)Mathf.Ceil(info.building_info.building_ccu * ccuTolerance);
            }
            else{
                // The reply is still returned after this log, so callers reading building_info
                // must expect it to be null.
                Debug.LogError($"[VRMeetingVFBOMCManager][GetBuildingInfo] info or info.building_info is null");
            }
            
            // Caches the building_info object after its tolerance is set, so cached entries carry
            // building_ccu_tolerance.
            if (cacheData && info != null && info.building_info != null && !string.IsNullOrEmpty(info.building_info.building_id))
            {
                if (!buildingCacheData.ContainsKey(info.building_info.building_id))
                {
                    buildingCacheData.Add(info.building_info.building_id, info.building_info);
                }else{
                    buildingCacheData[info.building_info.building_id] = info.building_info;
                }
            }

            return info;
        }	

        /// <summary>
        /// Lists the members of a building and passes the parsed VfbBuildingMembers on.
        /// </summary>
        public void GetBuildingMembers(string building_id, VfbOmcCompletedCallback<VfbBuildingMembers> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetBuildingMembers] Building id: {SyncStringUtils.GetHideString(building_id)}");
            StartAsyncTask(async () => {
                VfbBuildingMembers response = await GetBuildingMembers(building_id);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetBuildingMembers] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbBuildingMembers> GetBuildingMembers(string buildingId)
        {
            string apiUrl = GetOMCHostPath() + "building/members/"; 
            var data = new
            {
                building_id = buildingId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbBuildingMembers info = new VfbBuildingMembers();
            JsonUtility.FromJsonOverwrite(res, info);
            return info;
        }	

        /// <summary>
        /// Lists the spaces of a building, optionally with images, and caches each space when
        /// cacheData is set.
        /// </summary>
        public void GetBuildingSpaces(string building_id, VfbOmcCompletedCallback<VfbBuildingSpaces> onCompleted, VfbOmcFailedCallback onFailed, bool needSpaceImage = false)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetBuildingSpaces] Building id: {SyncStringUtils.GetHideString(building_id)}");
            StartAsyncTask(async () =>  {
                VfbBuildingSpaces response = await GetBuildingSpaces(building_id, needSpaceImage);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetBuildingSpaces] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<VfbBuildingSpaces> GetBuildingSpaces(string buildingId, bool needSpaceImage)
        {
            string apiUrl = GetOMCHostPath() + "building/spaces?needimage=" + needSpaceImage.ToString().ToLower(); 
            var data = new
            {
                building_id = buildingId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            VfbBuildingSpaces info = new VfbBuildingSpaces();
            JsonUtility.FromJsonOverwrite(res, info);

            //cache data
            if (cacheData) {
                // Upserts each listed space by space_id so IsSpaceCCUFull can later read
                // photon_ccu without another request; entries with null or empty ids are skipped.
                foreach(var spaceInfo in info.spaceList)
                {
                    if (spaceInfo != null && !string.IsNullOrEmpty(spaceInfo.space_id))
                    {
                        if (!spaceCacheData.ContainsKey(spaceInfo.space_id))
                        {
                            spaceCacheData.Add(spaceInfo.space_id, spaceInfo);
                        }else{
                            spaceCacheData[spaceInfo.space_id] = spaceInfo;
                        }
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Sends a free-form e-mail; the raw reply text is passed to onCompleted.
        /// </summary>
        public void SendEmail(string inSubject, string inTextBody, string inHtmlBody, string[] inToMails, string[] inCcMails, string[] inBccMails, VfbOmcCompletedCallback<string> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][SendEmail] subject : {SyncStringUtils.GetHideString(inSubject)}");
            StartAsyncTask(async () =>  {
                string response = await SendEmail(inSubject, inTextBody, inHtmlBody, inToMails, inCcMails, inBccMails);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][SendEmail] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<string> SendEmail(string inSubject, string inTextBody, string inHtmlBody, string[] inToMails, string[] inCcMails, string[] inBccMails)
        {
            string apiUrl = GetOMCHostPath() + "user/send_mail";
            // Newtonsoft writes null recipient arrays as JSON null, so callers may leave cc or bcc
            // empty this way.
            var data = new
            {
                subject = inSubject,
                text_body = inTextBody,
                html_body = inHtmlBody,
                bcc = inBccMails,
                to = inToMails,
                cc = inCcMails
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            return res;
        }	

        /// <summary>
        /// Builds the user-language and user-time-zone headers before the task starts;
        /// DoJsonRequest drops a pair whose value is null or empty, so a missing time zone simply
        /// omits that header.
        /// </summary>
        public void SendEmailTemplate(string inSessionId, string[] inEmails, string inActionType, string inCreatorAccId, VfbOmcCompletedCallback<string> onCompleted, VfbOmcFailedCallback onFailed, string inTimeZone, string inClientLangCode)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][SendEmailTemplate]");
            List<string> tempHeaderKeys = new List<string>();
            tempHeaderKeys.Add("user-language");
            tempHeaderKeys.Add("user-time-zone");
            List<string> tempHeaderValues = new List<string>();
            // The client code is reduced to the server's form, e.g. "ja-JP" becomes "ja", and
            // unknown codes become "en".
            tempHeaderValues.Add(LanguageCodeConverterForOmc(inClientLangCode));
            tempHeaderValues.Add(inTimeZone);
            
            StartAsyncTask(async () =>  {
                string response = await SendEmailTemplate(inSessionId, inEmails, inActionType, inCreatorAccId, tempHeaderKeys.ToArray(), tempHeaderValues.ToArray());
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][SendEmailTemplate] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<string> SendEmailTemplate(string inSessionId, string[] inEmails, string inActionType, string inCreatorAccId, string[] inExtraHeaderKeys, string[] inExtraHeaderValues)
        {
            string apiUrl = GetOMCHostPath() + "user/send_mail_template";
            var data = new
            {
                session_id = inSessionId,
                action_type = inActionType,
                emails = inEmails,
                account_id = inCreatorAccId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            // privApi false keeps the user's access token as AuthKey; the header arrays are
            // forwarded as extra headers.
            string res = await PostJsonRequest(apiUrl, jsonPost, true, false, inExtraHeaderKeys, inExtraHeaderValues);

            return res;
        }	

        /// <summary>
        /// Sends public-space invitations to the given addresses, with the same language and
        /// time-zone headers as SendEmailTemplate.
        /// </summary>
        public void SendEmailInvitePublicSpace(string spaceId, string[] receiverEmails, string inTimeZone, string inClientLangCode, VfbOmcCompletedCallback<string> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][SendEmailInvitePublicSpace] space id : {SyncStringUtils.GetHideString(spaceId)}");
            List<string> tempHeaderKeys = new List<string>();
            tempHeaderKeys.Add("user-language");
            tempHeaderKeys.Add("user-time-zone");
            List<string> tempHeaderValues = new List<string>();
            tempHeaderValues.Add(LanguageCodeConverterForOmc(inClientLangCode));
            tempHeaderValues.Add(inTimeZone);
            
            StartAsyncTask(async () =>  {
                string response = await SendEmailInvitePublicSpace(spaceId, receiverEmails, tempHeaderKeys.ToArray(), tempHeaderValues.ToArray());
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][SendEmailInvitePublicSpace] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<string> SendEmailInvitePublicSpace(string spaceId, string[] receiverEmails, string[] inExtraHeaderKeys, string[] inExtraHeaderValues)
        {
            string apiUrl = GetOMCHostPath() + "user/send_mail_invite_public_space";
            var data = new
            {
                space_id = spaceId,
                receiver_emails = receiverEmails
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true, false, inExtraHeaderKeys, inExtraHeaderValues);

            return res;
        }	

        /// <summary>
        /// Reports that a room was joined; LastJoinRoomRecord posts the room token to the last-used
        /// endpoint and the raw reply is passed on.
        /// </summary>
        public void LastJoinRoom(string inRoomToken, VfbOmcCompletedCallback<string> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][LastJoinRoom] token : {SyncStringUtils.GetHideString(inRoomToken)}");
            StartAsyncTask(async () =>  {
                string response = await LastJoinRoomRecord(inRoomToken);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][LastJoinRoom] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<string> LastJoinRoomRecord(string inRoomToken)
        {
            string apiUrl = GetOMCHostPath() + "space/update_last_used";
            var data = new
            {
                room_token = inRoomToken
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            return res;
        }

        /// <summary>
        /// Replaces the token used as AuthKey by every later private-API request; calls made before
        /// it is set go out without that header.
        /// </summary>
        public void SetServiceToken(string newToken)
        {
            serviceToken = newToken;
        }

        /// <summary>
        /// Maps the headset enum to the integer sent as device_type in usage events; listed
        /// headsets give 1 or 2, the two desktop values 3, Android 4, iOS 5, and any other value 0.
        /// </summary>
        private int GetDeviceType(VRHeadSetDevice device) {
            switch (device) {
                case VRHeadSetDevice.Vive:
                case VRHeadSetDevice.VivePro:
                case VRHeadSetDevice.Horus:
                case VRHeadSetDevice.Index:
                case VRHeadSetDevice.VivePro2:
                    return 2;

                case VRHeadSetDevice.Focus:
                case VRHeadSetDevice.Oculus:
                case VRHeadSetDevice.OculusQuest:
                case VRHeadSetDevice.Sunrise:
                case VRHeadSetDevice.Hubble:
                case VRHeadSetDevice.Eyra:
                case VRHeadSetDevice.Sunrise15:
                    return 1;

                case VRHeadSetDevice.PurePc:
                case VRHeadSetDevice.PureMacOS:
                    return 3;

                case VRHeadSetDevice.PureAndroid:
                    return 4;

                case VRHeadSetDevice.PureIos:
                    return 5;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns true for exactly the combinations TelemetryContentTypeToOMCContentType maps to
        /// something other than Unknown: any web content, the virtual desktop, and a VideoStream
        /// carrying a Video or PowerPoint file.
        /// </summary>
        public bool IsTargetContent(TelemetryContentCategory telemetryContentCategory, FileType fileType) {
            if (telemetryContentCategory is TelemetryContentCategory.WebNonVideo or TelemetryContentCategory.WebVideo) {
                return true;
            }

            if (telemetryContentCategory == TelemetryContentCategory.VirtualDesktop) {
                return true;
            }

            // Video
            if (telemetryContentCategory == TelemetryContentCategory.VideoStream 
            && fileType == FileType.Video) {
                return true;
            }

            // PPT
            if (telemetryContentCategory == TelemetryContentCategory.VideoStream 
            && fileType == FileType.PowerPoint) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same checks in the same order as IsTargetContent; VideoStream with
        /// FileType.PowerPoint gives PPT, while VideoStream with any other file type stays Unknown.
        /// </summary>
        public int TelemetryContentTypeToOMCContentType(TelemetryContentCategory telemetryContentCategory, FileType fileType) {
            ContentType contentType = ContentType.Unknown;

            if (telemetryContentCategory is TelemetryContentCategory.WebNonVideo or TelemetryContentCategory.WebVideo) {
                contentType = ContentType.Web;
            }

            else if (telemetryContentCategory == TelemetryContentCategory.VirtualDesktop) {
                contentType = ContentType.Desktop;
            }

            // Video
            else if (telemetryContentCategory == TelemetryContentCategory.VideoStream 
            && fileType == FileType.Video) {
                contentType = ContentType.Video;
            }

            // PPT
            else if (telemetryContentCategory == TelemetryContentCategory.VideoStream 
            && fileType == FileType.PowerPoint) {
                contentType = ContentType.PPT;
            }

            Debug.Log($"[VRMeetingVFBOMCManager][TelemetryContentTypeToOMCContentType] Content type: {contentType}");
            // The enum is returned as its integer value because the usage event sends content_type
            // as a number.
            return (int)contentType;
        }

        /// <summary>
        /// Sends one content-usage event to the private endpoint; reqIndex is handed back to both
        /// callbacks so the caller can match results to pending requests.
        /// </summary>
        public void SendUsage(string accountId, TelemetryContentCategory telemetryContentCategory, FileType fileType, string roomId, VRHeadSetDevice device, long usedTime, long inTimestamp, long reqIndex, Action<long> onCompleted, VfbOmcFailedWithRequestIndexCallback onFailed)
        {
            var contentType = TelemetryContentTypeToOMCContentType(telemetryContentCategory, fileType);

            Debug.Log($"[VRMeetingVFBOMCManager][SendUsage] Content type: {contentType}, used time: {usedTime}");
            
            UsageEvent usageEvent = new UsageEvent("event/usage");

            // Without consent the event is still sent, but account_id goes out as an empty string.
            if (!IsAbleSendUserPrivacyData())
            {
                Debug.Log($"[VRMeetingVFBOMCManager][SendUsage] User does not agree application usage tracking, do not send account id.");
                accountId = "";
            }

            int deviceType = GetDeviceType(device);

            
            var d = new { account_id = accountId, content_type = contentType, room_id = roomId, 
                device_type = deviceType, used_time = usedTime, event_time = inTimestamp };
            
            usageEvent.JsonString = JsonConvert.SerializeObject(d, Newtonsoft.Json.Formatting.Indented);

            // The request-index starter retries like StartAsyncTask and also stops at once on an
            // "Invalid auth key" reply.
            StartAsyncTaskWithRequestIndex(async () => {
                await DoSendEvent(usageEvent);
                onCompleted?.Invoke(reqIndex);
                Debug.Log($"[VRMeetingVFBOMCManager][SendUsage] onCompleted called.");
            }, onFailed, reqIndex);
        }

        /// <summary>
        /// Sends a room-entry event; without consent nothing is sent, yet onCompleted still
        /// receives reqIndex so a caller tracking pending requests treats it as done.
        /// </summary>
        public void SendEnterRoom(string accountId, string roomId, long inTimestamp, long reqIndex, Action<long> onCompleted, VfbOmcFailedWithRequestIndexCallback onFailed)
        {
            if (!IsAbleSendUserPrivacyData())
            {
                Debug.Log($"[VRMeetingVFBOMCManager][SendEnterRoom] User does not agree application usage tracking, do not send enterroom.");
                onCompleted?.Invoke(reqIndex);
                return;
            }

            Debug.Log($"[VRMeetingVFBOMCManager][SendEnterRoom] {SyncStringUtils.GetHideString(roomId)}");

            UsageEvent usageEvent = new UsageEvent("event/enterroom");

            var d = new { account_id = accountId, room_id = roomId, timestamp = inTimestamp };
            usageEvent.JsonString = JsonConvert.SerializeObject(d, Newtonsoft.Json.Formatting.Indented);

            StartAsyncTaskWithRequestIndex(async () => {

                await DoSendEvent(usageEvent);
                onCompleted?.Invoke(reqIndex);

                Debug.Log($"[VRMeetingVFBOMCManager][SendEnterRoom] onCompleted called.");
            }, onFailed, reqIndex);   
        }

        /// <summary>
        /// Sends an AI-usage event with start and end times; as in SendUsage, a missing consent
        /// only blanks account_id.
        /// </summary>
        public void SendAIUsage(string accountId, string roomId, string orgId, int inType, long inStartTimestamp, long inEndTimestamp, Action onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][SendAIUsage] room id: {SyncStringUtils.GetHideString(roomId)}, org id: {SyncStringUtils.GetHideString(orgId)}");

            if (!IsAbleSendUserPrivacyData())
            {
                Debug.Log($"[VRMeetingVFBOMCManager][SendAIUsage] User does not agree application usage tracking, do not send account id.");
                accountId = "";
            }

            UsageEvent usageEvent = new UsageEvent("event/ai_usage");

            var dataToSend = new { account_id = accountId, room_id = roomId, org_id = orgId, ai_type = inType, start_time = inStartTimestamp, end_time = inEndTimestamp };
            
            usageEvent.JsonString = JsonConvert.SerializeObject(dataToSend, Newtonsoft.Json.Formatting.Indented);

            // Uses the plain starter, so there is no request index and no early stop on an
            // auth-key reply; onCompleted takes no arguments.
            StartAsyncTask(async () => {
                await DoSendEvent(usageEvent);
                onCompleted?.Invoke();
                Debug.Log($"[VRMeetingVFBOMCManager][SendAIUsage] onCompleted called.");
            }, onFailed);
        }

        /// <summary>
        /// Posts a prepared event to the private base plus its EventApi path, with privApi true so
        /// the service token is the AuthKey; the reply is only logged.
        /// </summary>
        private async UniTask DoSendEvent(UsageEvent usageEvent)
        {
            string apiUrl = GetOMCPrivateHostPath() + usageEvent.EventApi;

            string res = await PostJsonRequest(apiUrl, usageEvent.JsonString, true, true);

            Debug.Log($"[VRMeetingVFBOMCManager][DoSendEvent] Result: {res}.");
        }


        /// <summary>
        /// Asks whether an AI feature type is switched on for an organization; the private helper
        /// carries the name QueryAISwtich.
        /// </summary>
        public void QueryAISwitch(string orgId, int type, VfbOmcCompletedCallback<QueryAISwitchResponse> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][QueryAISwitch] Org id: {SyncStringUtils.GetHideString(orgId)}, type: {type}");

            StartAsyncTask(async () => {
                QueryAISwitchResponse response = await QueryAISwtich(orgId, type);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][QueryAISwitch] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<QueryAISwitchResponse> QueryAISwtich(string orgId, int inType)
        {
            string apiUrl = GetOMCHostPath() + "org/ai_switch";
            var data = new
            {
                org_id = orgId, 
                ai_type = inType
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            QueryAISwitchResponse response = new QueryAISwitchResponse();
            JsonUtility.FromJsonOverwrite(res, response);

            return response;
        }	

        /// <summary>
        /// Queries one AI type's usage for an organization between two timestamps, sent as
        /// start_time and end_time.
        /// </summary>
        public void QueryAIUsage(string orgId, int type, long startTime, long endTime, VfbOmcCompletedCallback<QueryAIUsageResponse> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][QueryAIUsage] Org id: {SyncStringUtils.GetHideString(orgId)}, type: {type}, start: {startTime}, end: {endTime}");

            StartAsyncTask(async () => {
                QueryAIUsageResponse response = await QueryAIUsage(orgId, type, startTime, endTime);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][QueryAIUsage] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<QueryAIUsageResponse> QueryAIUsage(string orgId, int inType, long inStartTime, long inEndTime)
        {
            string apiUrl = GetOMCHostPath() + "org/ai_usage";
            var data = new
            {
                org_id = orgId, 
                ai_type = inType,
                start_time = inStartTime,
                end_time = inEndTime,
            };

            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            QueryAIUsageResponse response = new QueryAIUsageResponse();
            JsonUtility.FromJsonOverwrite(res, response);

            return response;
        }	

        /// <summary>
        /// Same endpoint as QueryAIUsage but without ai_type, so the server returns an array with
        /// one entry per type.
        /// </summary>
        public void QueryAIUsages(string orgId, long startTime, long endTime, VfbOmcCompletedCallback<QueryAIUsageResponse[]> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][QueryAIUsages] Org id: {SyncStringUtils.GetHideString(orgId)}, start: {startTime}, end: {endTime}");

            StartAsyncTask(async () => {
                QueryAIUsageResponse[] response = await QueryAIUsages(orgId, startTime, endTime);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][QueryAIUsages] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<QueryAIUsageResponse[]> QueryAIUsages(string orgId, long inStartTime, long inEndTime)
        {
            string apiUrl = GetOMCHostPath() + "org/ai_usage";
            var data = new
            {
                org_id = orgId, 
                start_time = inStartTime,
                end_time = inEndTime,
            };

            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            // The reply is a bare array, read through GetJsonArray like the data-collect settings.
            QueryAIUsageResponse[] response = GetJsonArray<QueryAIUsageResponse>(res);

            return response;
        }

        /// <summary>
        /// Decides whether a space is at capacity in two steps: fetch the current count, which is
        /// already zeroed when stale, then take the limit from the cache or from GetSpaceInfo. The
        /// space counts as full when current &gt;= photon_ccu, with no headroom; a limit of 8 with
        /// 8 present gives true. Both nested calls use autoRetry false.
        /// </summary>
        public void IsSpaceCCUFull(
            string spaceId,
            VfbOmcCompletedCallback<bool> onCompleted,
            VfbOmcFailedCallback onFailed
            )
        {
            // An empty id fails at once with an empty message and sends no request.
            if (string.IsNullOrEmpty(spaceId))
            {
                Debug.LogError($"[VRMeetingVFBOMCManager][IsSpaceCCUFull] Empty space id.");
                ErrorResponse error = new ErrorResponse();
                error.Msg = "";
                onFailed?.Invoke(error);
                return;
            }
            
            GetSpaceCurrentCCU(spaceId: spaceId, onCompleted: (res) => {
                int currentCCU = res.current_ccu;
                int ccuLimit = 0;

                bool foundCache = false;

                // Uses the cached photon_ccu only while caching is on and a non-null entry exists
                // for this id.
                if (cacheData && spaceCacheData.ContainsKey(spaceId) && spaceCacheData[spaceId] != null)
                {
                    Debug.Log($"[VRMeetingVFBOMCManager][IsSpaceCCUFull][OnGetCurrentSpaceCCUComplete] Found cache data");
                    ccuLimit = spaceCacheData[spaceId].photon_ccu;
                    foundCache = true;
                }

                if (!foundCache)
                {
                    // When cacheData is true, this fetch also stores the space, so the next check
                    // for the same id finds it in the cache.
                    GetSpaceInfo(spaceId, onCompleted: (sInfo) => {
                        int foundCCULimit = sInfo.space.photon_ccu;

                        Debug.Log($"[VRMeetingVFBOMCManager][IsSpaceCCUFull][OnGetCurrentSpaceCCUComplete][OnGetSpaceInfoComplete] CCU limit: {foundCCULimit}, current: {currentCCU}");
                        onCompleted?.Invoke(currentCCU >= foundCCULimit);
                    }, onFailed: (error) => {
                        Debug.LogError($"[VRMeetingVFBOMCManager][IsSpaceCCUFull][OnGetCurrentSpaceCCUComplete][OnGetSpaceInfoFail] {error.Msg}");
                        onFailed?.Invoke(error);
                    }, autoRetry: false);

                    // Returning here leaves the nested callback as the only one that answers, so
                    // onCompleted runs once.
                    return;
                }

                Debug.Log($"[VRMeetingVFBOMCManager][IsSpaceCCUFull] CCU limit: {ccuLimit}, current: {currentCCU}");
                onCompleted?.Invoke(currentCCU >= ccuLimit);

            }, onFailed: (error) => {
                Debug.LogError($"[VRMeetingVFBOMCManager][IsSpaceCCUFull][GetCurrentSpaceCCUFail] {error.Msg}");
                onFailed?.Invoke(error);
            }, autoRetry: false);


        }

        /// <summary>
        /// Building counterpart of IsSpaceCCUFull, using the 5% headroom: building_ccu 10 gives a
        /// limit of 11, so 11 present is full and 10 is not. Unlike the space count, the building's
        /// current count is not zeroed when stale.
        /// </summary>
        public void IsBuildingCCUFull(
            string buildingId,
            VfbOmcCompletedCallback<bool> onCompleted,
            VfbOmcFailedCallback onFailed
            )
        {
            if (string.IsNullOrEmpty(buildingId))
            {
                Debug.LogError($"[VRMeetingVFBOMCManager][IsBuildingCCUFull] Empty building id.");
                ErrorResponse error = new ErrorResponse();
                error.Msg = "";
                onFailed?.Invoke(error);
                return;
            }

            GetBuildingCurrentCCU(buildingId: buildingId, onCompleted: (res) => {
                int currentCCU = res.current_ccu;
                int ccuLimit = 0;

                bool foundCache = false;

                if (cacheData && buildingCacheData.ContainsKey(buildingId) && buildingCacheData[buildingId] != null)
                {
                    // Recomputes the headroom from building_ccu instead of reading the stored
                    // building_ccu_tolerance; both come from the same formula, so the values
                    // agree.
                    ccuLimit = (int)Mathf.Ceil(buildingCacheData[buildingId].building_ccu * ccuTolerance);
                    Debug.Log($"[VRMeetingVFBOMCManager][IsBuildingCCUFull][OnGetCurrentBuildingCCUComplete] Found cache data. CCU limit: {buildingCacheData[buildingId].building_ccu}, CCU tolerance limit: {ccuLimit}");
                    foundCache = true;
                }

                if (!foundCache)
                {
                    GetBuildingInfo(buildingId, onCompleted: (bInfo) => {
                        int foundCCULimit = bInfo.building_info.building_ccu;
                        // Ceil already yields a whole number, so comparing the int count with this
                        // float gives the same result as an int limit.
                        float toleranceCCULimit = Mathf.Ceil(foundCCULimit * ccuTolerance);

                        Debug.Log($"[VRMeetingVFBOMCManager][IsBuildingCCUFull][OnGetCurrentBuildingCCUComplete][OnGetBuildingInfoComplete] CCU limit: {foundCCULimit}, CCU tolerance limit: {toleranceCCULimit}, current: {currentCCU}");

                        onCompleted?.Invoke(currentCCU >= toleranceCCULimit);
                    }, onFailed: (error) => {
                        Debug.LogError($"[VRMeetingVFBOMCManager][IsBuildingCCUFull][OnGetCurrentBuildingCCUComplete][OnGetBuildingInfoFail] {error.Msg}");
                        onFailed?.Invoke(error);   
                    }, autoRetry: false);
                    return;
                }

                Debug.Log($"[VRMeetingVFBOMCManager][IsBuildingCCUFull][OnGetCurrentBuildingCCUComplete] CCU limit: {ccuLimit}, current: {currentCCU}");
                onCompleted?.Invoke(currentCCU >= ccuLimit);

            }, onFailed: (error) => {
                Debug.LogError($"[VRMeetingVFBOMCManager][IsBuildingCCUFull][OnGetCurrentBuildingInfoFail] {error.Msg}");
                onFailed?.Invoke(error);
            }, autoRetry: false);
        }

        /// <summary>
        /// Forwards to the instance's plain IsBuildingCCUFull and passes timeStamp back unchanged
        /// to both callbacks, so a caller with several checks in flight can tell the answers apart.
        /// </summary>
        public void IsBuildingCCUFull(string buildingId, long timeStamp, VfbOmcCompletedWithRequestIndexCallback<bool> onCompleted, VfbOmcFailedWithRequestIndexCallback onFailed)
        {
            VRMeetingVFBOMCManager.Instance.IsBuildingCCUFull(buildingId, (inIsBuildingFull) =>
                    {
                        Debug.Log($"[VRMeetingVFBOMCManager][IsBuildingCCUFull] Query building is full complete, inIsBuildingFull :{inIsBuildingFull}, timeStamp: {timeStamp}");

                        onCompleted?.Invoke(inIsBuildingFull, timeStamp);
                    }, (inQueryBuildingErr) =>
                    {
                        Debug.LogError($"[VRMeetingVFBOMCManager][IsBuildingCCUFull] Query building is full failed. timeStamp: {timeStamp}");

                        onFailed?.Invoke(inQueryBuildingErr, timeStamp);
                    });
        }

        /// <summary>
        /// Reports a space's current count through the private endpoint, authenticated with the
        /// service token.
        /// </summary>
        public void SetSpaceCurrentCCU(string spaceId, int currentCCU, VfbOmcCompletedCallback<SpaceCurrentCCUResponse> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][SetSpaceCurrentCCU] space id: {SyncStringUtils.GetHideString(spaceId)}, ccu: {currentCCU}");
            StartAsyncTask(async () =>  {
                SpaceCurrentCCUResponse response = await SetSpaceCurrentCCU(spaceId, currentCCU);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][SetSpaceCurrentCCU] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<SpaceCurrentCCUResponse> SetSpaceCurrentCCU(string inSpaceId, int inCurrentCCU)
        {
            string apiUrl = GetOMCPrivateHostPath() + "event/set_space_current_ccu/"; 
            var data = new
            {
                space_id = inSpaceId,
                current_ccu = inCurrentCCU
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true, true);

            SpaceCurrentCCUResponse response = new SpaceCurrentCCUResponse();
            JsonUtility.FromJsonOverwrite(res, response);
            return response;
        }

        /// <summary>
        /// Sends the same report as SetSpaceCurrentCCU but without UniTask, retry or reply parsing,
        /// and returns only after the request ends.
        /// </summary>
        public void SetSpaceCurrentCCUSync(string spaceId, int currentCCU)
        {
            //fire and forget
            Debug.Log($"[VRMeetingVFBOMCManager][SetSpaceCurrentCCUSync] space id: {SyncStringUtils.GetHideString(spaceId)}, ccu: {currentCCU}");
            
            string apiUrl = GetOMCPrivateHostPath() + "event/set_space_current_ccu/"; 
            var data = new
            {
                space_id = spaceId,
                current_ccu = currentCCU
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);

            using (var uwr = new UnityWebRequest(apiUrl, UnityWebRequest.kHttpVerbPOST))
            {
                // jsonPost comes from serializing an object, so it is never empty and this branch
                // always runs.
                if (!string.IsNullOrEmpty(jsonPost))
                {
                    //Custom
                    byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonPost);
                    uwr.uploadHandler = new UploadHandlerRaw(bodyRaw);
                    uwr.SetRequestHeader("Content-Type", "application/json");
                    uwr.SetRequestHeader("accept", "application/json");

                    // Without a service token the method returns before sending; the using block
                    // still disposes the request.
                    if (string.IsNullOrEmpty(serviceToken))
                    {
                        Debug.Log($"[VRMeetingVFBOMCManager][SetSpaceCurrentCCUSync] Service token is null.");
                        //error setting apikey
                        return;
                    }
                    uwr.SetRequestHeader("AuthKey", serviceToken);

                    // A two-second timeout bounds how long the wait below can last.
                    uwr.timeout = 2;
                    
                    Debug.Log($"[VRMeetingVFBOMCManager][SetSpaceCurrentCCUSync] DoWebRequest: method: POST, apiUrl: {SyncStringUtils.GetHideString(apiUrl)}");
                    uwr.SendWebRequest();

                    // Polls isDone until the request completes or times out, so the response code
                    // is known when it is logged.
                    do {} while (!uwr.isDone);

                    Debug.Log($"[VRMeetingVFBOMCManager][SetSpaceCurrentCCUSync] DoWebRequest: res code: {uwr.responseCode}");
                }
            }
            
        }

        /// <summary>
        /// Fetches a space's current count and zeroes it when its timestamp is stale, so a count
        /// that is no longer updated does not block entry.
        /// </summary>
        public void GetSpaceCurrentCCU(string spaceId, VfbOmcCompletedCallback<SpaceCurrentCCUResponse> onCompleted, VfbOmcFailedCallback onFailed, bool autoRetry = true)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetSpaceCurrentCCU] space id: {SyncStringUtils.GetHideString(spaceId)}");
            StartAsyncTask(async () => {
                SpaceCurrentCCUResponse response = await GetSpaceCurrentCCU(spaceId);

                // Older than 300 seconds counts as stale: a timestamp of 1000 read at 1301 is
                // zeroed, while at 1300 it is kept.
                if (IsCCUInfoExpired(response.current_ccu_timestamp))
                {
                    response.current_ccu = 0;
                }

                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetSpaceCurrentCCU] onCompleted called.");
            }, onFailed, doRetry: autoRetry);
        }

        private async UniTask<SpaceCurrentCCUResponse> GetSpaceCurrentCCU(string inSpaceId)
        {
            string apiUrl = GetOMCHostPath() + "space/get_space_current_ccu/"; 
            var data = new
            {
                space_id = inSpaceId,
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            SpaceCurrentCCUResponse response = new SpaceCurrentCCUResponse();
            JsonUtility.FromJsonOverwrite(res, response);
            return response;
        }

        /// <summary>
        /// Fetches a building's current count; unlike the space version, the count is passed
        /// through even when stale.
        /// </summary>
        public void GetBuildingCurrentCCU(string buildingId, VfbOmcCompletedCallback<BuildingCurrentCCUResponse> onCompleted, VfbOmcFailedCallback onFailed, bool autoRetry = true)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetBuildingCurrentCCU] space id: {SyncStringUtils.GetHideString(buildingId)}");
            StartAsyncTask(async () => {
                BuildingCurrentCCUResponse response = await GetBuildingCurrentCCU(buildingId);
                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetBuildingCurrentCCU] onCompleted called.");
            }, onFailed, doRetry: autoRetry);
        }

        private async UniTask<BuildingCurrentCCUResponse> GetBuildingCurrentCCU(string inBuildingId)
        {
            string apiUrl = GetOMCHostPath() + "building/get_building_current_ccu/"; 
            var data = new
            {
                building_id = inBuildingId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            BuildingCurrentCCUResponse response = new BuildingCurrentCCUResponse();
            JsonUtility.FromJsonOverwrite(res, response);
            return response;
        }

        /// <summary>
        /// Fetches counts for every building and space of an organization in one request, then
        /// zeroes each stale space count.
        /// </summary>
        public void GetBuildingsAndSpacesCurrentCCU(string orgId, VfbOmcCompletedCallback<BuildingsSpacesCurrentCCUResponse> onCompleted, VfbOmcFailedCallback onFailed)
        {
            Debug.Log($"[VRMeetingVFBOMCManager][GetBuildingsAndSpacesCurrentCCU] Org id: {SyncStringUtils.GetHideString(orgId)}");
            StartAsyncTask(async () => {
                BuildingsSpacesCurrentCCUResponse response = await GetBuildingsAndSpacesCurrentCCU(orgId);

                // Only the nested space entries are checked for staleness; each building's own
                // count is left as received.
                foreach(var building in response.buildingCurrentCCUList)
                {
                    foreach(var space in building.spaces)
                    {
                        if (IsCCUInfoExpired(space.current_ccu_timestamp))
                        {
                            space.current_ccu = 0;
                        }
                    }
                }

                onCompleted?.Invoke(response);
                Debug.Log($"[VRMeetingVFBOMCManager][GetBuildingsAndSpacesCurrentCCU] onCompleted called.");
            }, onFailed);
        }

        private async UniTask<BuildingsSpacesCurrentCCUResponse> GetBuildingsAndSpacesCurrentCCU(string orgId)
        {
            string apiUrl = GetOMCHostPath() + "org/get_current_ccu/"; 
            var data = new
            {
                org_id = orgId
            };
            string jsonPost = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            string res = await PostJsonRequest(apiUrl, jsonPost, true);

            //server return building_get_building_current_ccu_resp[], not buildings_get_building_current_ccu_resp[], so parsing fail
            BuildingSpacesCurrentCCUResponse[] arrayResponse = GetJsonArray<BuildingSpacesCurrentCCUResponse>(res);
            // When the array does not parse, buildingCurrentCCUList keeps the response object's
            // default value.
            BuildingsSpacesCurrentCCUResponse response = new BuildingsSpacesCurrentCCUResponse();
            if (arrayResponse != null) {
                response.buildingCurrentCCUList = arrayResponse.ToList();
            }
            return response;
        }

        //Helper Functions
        private bool IsCCUInfoExpired(long inTimestamp)
        {
            // Both values are Unix seconds in UTC, and the comparison is strictly greater, so a
            // count exactly 300 seconds old is still valid; a timestamp of 0 always counts as
            // expired.
            long timestampNow = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            return (timestampNow - inTimestamp) > ccuExpiredIn;
        }

        /// <summary>
        /// The private base always uses https and the domain from GetOMCDomain, so it follows a
        /// config-file host just as the public base does.
        /// </summary>
        public string GetOMCPrivateHostPath()
        {
            return $"https://{GetOMCDomain()}{_PRIVATE_API_PATH}";
        }

        /// <summary>
        /// JsonUtility cannot parse a top-level array, so the text is wrapped as {"array": ...} and
        /// read through Wrapper&lt;T&gt;'s array field; "[1,2]" becomes { "array": [1,2]}.
        /// </summary>
        private static T[] GetJsonArray<T>(string json)
        {
            var wrapperJson = "{ \"array\": " + json + "}";
            return JsonUtility.FromJson<Wrapper<T>>(wrapperJson).array;
        }

        /// <summary>
        /// Runs a request lambda with retries. The method is async void, so the caller gets control
        /// back at the first await and learns the outcome only through the callbacks.
        /// </summary>
        private async void StartAsyncTask(Func<UniTask> task, VfbOmcFailedCallback onFailed, bool doRetry = true)
        {
            int retryCount = 0;
            while(true)
            {
                try
                {   
                    // UniTask.Create runs the lambda anew on every attempt, so a retry repeats the
                    // request, the parsing and the callback steps after the await.
                    await UniTask.Create(task);
                    break;
                }
                catch (ErrorResponseException e)
                {
                    Debug.LogError($"[VRMeetingVFBOMCManager][StartAsyncTask] Error: {e.ErrorResponse.Msg} ({e.ErrorResponse.Code})");

                    // Code holds the status as text; "400" is reported to onFailed at once,
                    // without retry.
                    if (e.ErrorResponse.Code == "400")
                    {
                        onFailed?.Invoke(e.ErrorResponse);
                        break;
                    }

                    // A 500 reply only stops early when its message is exactly "user not found";
                    // other 500 replies are retried.
                    if (e.ErrorResponse.Code == "500" && e.ErrorResponse.Msg == "user not found")
                    {
                        onFailed?.Invoke(e.ErrorResponse);
                        break;
                    }

                    // With doRetry false the first failure is final; otherwise the tenth retry's
                    // failure is the last one reported.
                    if (!doRetry || retryCount >= maxRetryCount)
                    {
                        onFailed?.Invoke(e.ErrorResponse);
                        break;
                    }else{
                        retryCount++;
                        Debug.LogError($"[VRMeetingVFBOMCManager][StartAsyncTask] Retry {retryCount}.");
                        // The one-second pause runs before the loop's continue starts the next
                        // attempt.
                        await DelayForNextRetry();
                    }

                    continue;
                }
            }
        }

        /// <summary>
        /// Same retry loop as StartAsyncTask, but passes reqIndex with every failure so the caller
        /// can match it to its request.
        /// </summary>
        private async void StartAsyncTaskWithRequestIndex(Func<UniTask> task, VfbOmcFailedWithRequestIndexCallback onFailed, long reqIndex, bool doRetry = true)
        {
            int retryCount = 0;
            while(true)
            {
                try
                {   
                    await UniTask.Create(task);
                    break;
                }
                catch (ErrorResponseException e)
                {
                    Debug.LogError($"[VRMeetingVFBOMCManager][StartAsyncTask] Error: {e.ErrorResponse.Msg} ({e.ErrorResponse.Code})");

                    // This exact code and message pair is reported at once without retry; only
                    // this starter checks it.
                    if (e.ErrorResponse.Code == "200" && e.ErrorResponse.Msg == "Invalid auth key")
                    {
                        onFailed?.Invoke(e.ErrorResponse, reqIndex);
                        break;
                    }

                    if (e.ErrorResponse.Code == "400")
                    {
                        onFailed?.Invoke(e.ErrorResponse, reqIndex);
                        break;
                    }

                    if (e.ErrorResponse.Code == "500" && e.ErrorResponse.Msg == "user not found")
                    {
                        onFailed?.Invoke(e.ErrorResponse, reqIndex);
                        break;
                    }

                    if (!doRetry || retryCount >= maxRetryCount)
                    {
                        onFailed?.Invoke(e.ErrorResponse, reqIndex);
                        break;
                    }else{
                        retryCount++;
                        Debug.LogError($"[VRMeetingVFBOMCManager][StartAsyncTask] Retry {retryCount}.");
                        await DelayForNextRetry();
                    }

                    continue;
                }
            }
        }

        /// <summary>
        /// Fixed one-second pause between attempts, so ten retries add about ten seconds before the
        /// final failure.
        /// </summary>
        private static UniTask DelayForNextRetry()
        {
            return UniTask.Delay(1000);
        }

        /// <summary>
        /// Uses the signed-in user's access token; when it is empty the header is left off and the
        /// request is still sent, so the server rejects it.
        /// </summary>
        private void ConfigRequestAuthHeader(UnityWebRequest req)
        {
            string authToken = SocialManager.instance.GetAccessToken();
            if (string.IsNullOrEmpty(authToken))
            {
                Debug.Log($"[VRMeetingVFBOMCManager][ConfigRequestAuthHeader] Auth token is null.");
                //error setting apikey
                return;
            }
            req.SetRequestHeader("AuthKey", authToken);
        }

        /// <summary>
        /// Same as the user header, but with the service token set by SetServiceToken.
        /// </summary>
        private void ConfigRequestAuthHeaderForPrivApi(UnityWebRequest req)
        {

            if (string.IsNullOrEmpty(serviceToken))
            {
                Debug.Log($"[VRMeetingVFBOMCManager][ConfigRequestAuthHeaderForPrivApi] Service token is null.");
                //error setting apikey
                return;
            }
            req.SetRequestHeader("AuthKey", serviceToken);
        }


        /// <summary>
        /// Every call in this class goes through this POST helper; jsonRes adds the accept header
        /// and privApi switches to the service token.
        /// </summary>
        private async UniTask<string> PostJsonRequest(string apiUrl, string jsonPost, bool jsonRes = false, bool privApi = false, string[] inExtraHeaderKeys = null, string[] inExtraHeaderValues = null)
        {
            return await DoJsonRequest("POST", apiUrl, jsonPost, jsonRes, privApi, inExtraHeaderKeys, inExtraHeaderValues);
        }

        private async UniTask<string> DoJsonRequest(string method, string apiUrl, string jsonPost, bool jsonRes = false, bool privApi = false, string[] inExtraHeaderKeys = null, string[] inExtraHeaderValues = null)
        {
            // Yielding first lets the request continue on the next player-loop tick, not
            // synchronously inside the caller's frame.
            await UniTask.Yield();//start a new frame

            Debug.Log($"[VRMeetingVFBOMCManager][DoJsonRequest] method: {method}\napiUrl: {SyncStringUtils.GetHideString(apiUrl)}");
            return await DoWebRequest(method, apiUrl, (req) => {
                // With an empty jsonPost no upload handler is attached and the POST has no body.
                if (!string.IsNullOrEmpty(jsonPost))
                {
                    //Custom
                    byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonPost);
                    req.uploadHandler = new UploadHandlerRaw(bodyRaw);
                }

                req.SetRequestHeader("Content-Type", "application/json");

                // Extra headers apply only when both arrays exist and have equal lengths; within
                // them, a pair with an empty key or value is skipped on its own.
                if (inExtraHeaderKeys != null && inExtraHeaderValues != null && inExtraHeaderKeys.Length == inExtraHeaderValues.Length)
                {
                    for (int i = 0; i< inExtraHeaderKeys.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(inExtraHeaderKeys[i]) && !string.IsNullOrEmpty(inExtraHeaderValues[i]))
                        {
                            req.SetRequestHeader(inExtraHeaderKeys[i], inExtraHeaderValues[i]);
                        }
                    }
                }

                if (jsonRes) {
                    req.SetRequestHeader("accept", "application/json");
                }

                // Private endpoints authenticate with the service token and all others with the
                // user's access token; both set the same AuthKey header.
                if (privApi){
                    ConfigRequestAuthHeaderForPrivApi(req);
                }else{
                    ConfigRequestAuthHeader(req);
                }
            });
        }

        /// <summary>
        /// Sends the request configured by configRequest and returns the response text, or throws
        /// ErrorResponseException for any failure so the task starters see one exception type.
        /// </summary>
        private async UniTask<string> DoWebRequest(string method, string apiUrl, Action<UnityWebRequest> configRequest)
        {
            using (var uwr = new UnityWebRequest(apiUrl, method))
            {
                // A buffered download handler keeps the body so handler.text can be read for both
                // success and error replies.
                uwr.downloadHandler = new DownloadHandlerBuffer();

                configRequest?.Invoke(uwr);

                try
                {
                    // UniTask's awaiter throws UnityWebRequestException when the request does not
                    // succeed; the catch below converts it.
                    await uwr.SendWebRequest();

                    var handler = uwr.downloadHandler;

                    Debug.Log($"[{nameof(VRMeetingVFBOMCManager)}] DoWebRequest: method: {method}, apiUrl: {SyncStringUtils.GetHideString(apiUrl)}");
                    Debug.Log($"[{nameof(VRMeetingVFBOMCManager)}] DoWebRequest: res code: {uwr.responseCode}");
                    
                    // Any code above 200, 201 or 204 included, counts as failure; code and result
                    // are set first, then fields of the body that match ErrorResponse overwrite
                    // them.
                    if (uwr.responseCode > 200)
                    {
                        ErrorResponse error = new ErrorResponse();
                        string str = handler.text;
                        try{
                            error.Code = uwr.responseCode.ToString();
                            error.Result = uwr.result;
                            JsonUtility.FromJsonOverwrite(str, error);
                        }
                        catch (Exception)
                        {
                            // Reached when the body is not parseable JSON; the message falls back
                            // to the request's own error text.
                            error.Msg = uwr.error;
                            error.Code = uwr.responseCode.ToString();
                            error.Result = uwr.result;
                        }       
                        // Only UnityWebRequestException is caught below, so this exception passes
                        // straight out to the task starter.
                        throw new ErrorResponseException(error);
                    }                
                    
                    string result = handler.text;
                    return result;
                }
                catch (UnityWebRequestException e)
                {
                    Debug.LogError($"[{nameof(VRMeetingVFBOMCManager)}][DoWebRequest] Got exception: \nurl: {SyncStringUtils.GetHideString(apiUrl)}\nmethod: {method}\nResult: {e.Result}\nText: {e.Text}");
                    throw HandleUnityWebRequestException(e);
                }
            }
        }

        /// <summary>
        /// Turns a failed-request exception into ErrorResponseException; fields from the error
        /// body, when it parses, take precedence over the exception's message and code.
        /// </summary>
        private ErrorResponseException HandleUnityWebRequestException(UnityWebRequestException e)
        {
            ErrorResponse error = new ErrorResponse();
            try{
                error.Msg = e.Message;
                error.Code = e.ResponseCode.ToString();
                error.Result = e.Result;
                JsonUtility.FromJsonOverwrite(e.Text, error);
            }
            catch (Exception)
            {
                error.Msg = e.Message;
                error.Code = e.ResponseCode.ToString();
                error.Result = e.Result;
            }

            return new ErrorResponseException(error);
        }

        /// <summary>
        /// Base for the user-facing endpoints: the config-file URL when loaded, else HostName, read
        /// afresh on every call.
        /// </summary>
        public string GetOMCHostPath()
        {
            if (string.IsNullOrEmpty(hostUrlFromConfigFile))
            {
                return HostName;
            }else{
                return hostUrlFromConfigFile;
            }
        }

        private string currentOMCDomain;
        /// <summary>
        /// Returns the host part of the chosen base URL; Uri.Host drops the scheme, port and path.
        /// </summary>
        public string GetOMCDomain()
        {
            //Determining different servers by domain
            if (string.IsNullOrEmpty(currentOMCDomain))
            {
                if (string.IsNullOrEmpty(hostUrlFromConfigFile))
                {
                    Uri myUri = new Uri(HostName);
                    string sHost = myUri.Host;

                    Debug.Log($"[VRMeetingVFBOMCManager][GetOMCDomain] {sHost}");

                    currentOMCDomain = sHost;
                    return sHost;
                }
                else{
                    Uri myUri = new Uri(hostUrlFromConfigFile);
                    string sHost = myUri.Host;

                    Debug.Log($"[VRMeetingVFBOMCManager][GetOMCDomain] From config file: {sHost}");

                    currentOMCDomain = sHost;
                    return sHost;
                }
            }else{
                return currentOMCDomain;
            }
        }

        /// <summary>
        /// Maps the current domain to a resource-usage server config by matching it against the
        /// host of each resource constant, global first, then China; no match gives none.
        /// </summary>
        public ResourceUsageDataLogService.ResourceUsageServerConfig GetResourceUsageServerConfig()
        {
            //Determining different servers by domain

            //Global
            if (GetOMCDomain().Equals(new Uri(_STG_RESOURCE_USAGE_Host).Host))
            {
                return ResourceUsageDataLogService.ResourceUsageServerConfig.stg_global;
            }else if (GetOMCDomain().Equals(new Uri(_PRD_RESOURCE_USAGE_Host).Host))
            {
                return ResourceUsageDataLogService.ResourceUsageServerConfig.prd_global;
            }else if (GetOMCDomain().Equals(new Uri(_PRD_TRIAL_RESOURCE_USAGE_Host).Host))
            {
                return ResourceUsageDataLogService.ResourceUsageServerConfig.prd_trial_global;
            }
            //China
            else if (GetOMCDomain().Equals(new Uri(_STG_CN_RESOURCE_USAGE_Host).Host))
            {
                return ResourceUsageDataLogService.ResourceUsageServerConfig.stg_china;
            }else if (GetOMCDomain().Equals(new Uri(_PRD_CN_RESOURCE_USAGE_Host).Host))
            {
                return ResourceUsageDataLogService.ResourceUsageServerConfig.prd_china;
            }else if (GetOMCDomain().Equals(new Uri(_PRD_CN_TRIAL_RESOURCE_USAGE_Host).Host))
            {
                return ResourceUsageDataLogService.ResourceUsageServerConfig.prd_trial_china;
            }
            else{
                return ResourceUsageDataLogService.ResourceUsageServerConfig.none;
            }
            
        }

        //Load ServerLocationConfig.txt
        private void LoadServerLocationConfigFile()
        {
            Debug.Log($"[VRMeetingVFBOMCManager][LoadServerLocationConfigFile][Enter]");

            // The callback applies a config only when the text is non-empty, the force-ignore flag
            // is off, the JSON parses, and an active location is named; otherwise the defaults
            // stay.
            VRMeetingDataManager.instance.LoadStreamingAssetsTextConfig(SERVER_LOCATION_CONFIG, (string inStr) =>
                    {
                        if (!string.IsNullOrEmpty(inStr))
                        {
                            if (PDSSettingsUtils.ForceIgnoreChinaServerLocationConfig)
                            {
                                Debug.Log($"[VRMeetingVFBOMCManager][LoadServerLocationConfigFile] Detect force ignore server location config.");
                                return;
                            }

                            Debug.Log($"[VRMeetingVFBOMCManager][LoadServerLocationConfigFile] Server location config loaded");

                            ServerLocationConfigSets tServerLocationConfigSets = null;
                            try{
                                // A parse failure is logged and leaves the default host and prefix
                                // unchanged.
                                tServerLocationConfigSets = JsonUtility.FromJson<ServerLocationConfigSets>(inStr);
                            }catch(Exception e)
                            {
                                Debug.LogError($"[VRMeetingVFBOMCManager][LoadServerLocationConfigFile] e : {e.Message}");
                                return;
                            }

                            if (tServerLocationConfigSets != null)
                            {
                                if (!string.IsNullOrEmpty(tServerLocationConfigSets.active))
                                {
                                    Debug.Log($"[VRMeetingVFBOMCManager][LoadServerLocationConfigFile] Server location active : {tServerLocationConfigSets.active}");


                                    // The first entry whose location equals active wins; if no
                                    // entry matches, both defaults remain.
                                    for (int i=0; i< tServerLocationConfigSets.serverSets.Length; i++)
                                    {
                                        ServerLocationConfig tCurrentServerLocationConfig = tServerLocationConfigSets.serverSets[i];
                                        if (tCurrentServerLocationConfig.location == tServerLocationConfigSets.active)
                                        {
                                            Debug.Log($"[VRMeetingVFBOMCManager][LoadServerLocationConfigFile] Overwrited server locations");
                                            // Host and public-space prefix are replaced together,
                                            // even when the matching entry leaves one of them
                                            // empty.
                                            hostUrlFromConfigFile = tCurrentServerLocationConfig.omcUrl;
                                            omcEnterPublicSpaceUrlPrefix = tCurrentServerLocationConfig.omcEnterPublicSpaceUrlPrefix;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    });

            Debug.Log($"[VRMeetingVFBOMCManager][LoadServerLocationConfigFile][Leave]");
            return;
        }

        /// <summary>
        /// Reduces a client language code to the form sent in the user-language header; Chinese
        /// keeps its region, several others drop it ("fr-FR" becomes "fr"), and every listed or
        /// unlisted remaining code becomes "en".
        /// </summary>
        private string LanguageCodeConverterForOmc(string inLangCode)
        {
            switch (inLangCode)
            {
                case "zh-CN":
                    return "zh-CN";
                    
                case "zh-TW":
                    return "zh-TW";
                    
                case "de-DE":
                    return "de";
                    
                case "fr-FR":
                    return "fr";
                    
                case "ja-JP":
                    return "ja";

                case "ko-KR":
                    return "ko";

                case "es":
                case "es-ES":
                    return "es";

                case "cs-CZ":
                case "da-DK":
                case "nl-NL":
                case "en-US":
                case "fl-FL":
                case "it-IT":
                case "no":
                case "pl-PL":
                case "ru-RU":
                case "sv-SE":
                default:
                    return "en";
            }
        }

        /// <summary>
        /// Consent gate for usage events: false when the user data is not loaded, otherwise true
        /// only when ApplicationUsageTrackingSetting is exactly 1, the value SetUserDataCollect
        /// sends for agreement.
        /// </summary>
        private bool IsAbleSendUserPrivacyData()
        {
            // Do not send the data if can not get the user data
            if (VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.UsersData == null || VRMeetingDataManager.instance.UsersData.Me == null)
            {
                return false;
            }
            
            //Default is don't allow sending privacy data, unless user explicitly agree.
            return VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting == 1;
        }

    }
}
