/*
 * Drives a staged start-up of a real-time messaging connection held by a scene singleton: Init
 * starts a coroutine that derives the user and client ids, requests an app id, then an access
 * token, then starts the core with both. Each stage runs in the previous stage's callback, and any
 * failure raises OnInited with success false, which OnInit answers by restarting the chain one
 * frame later. On success, OnInit hands the core to the call helper. The isIniting, isInited and
 * isAlreadyUnInited flags are shared by every stage. UnInit tears everything down, and a
 * web-request recovery event forces a full UnInit then Init while a start-up is still pending.
 */
using UnityEngine;
using System;
using VRMeeting.Data;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.Events;

namespace VRMeeting.AgoraRtm
{
    public class SyncRTMManager : MonoBehaviour
    {
        /// <summary>
        /// Backing field for instance; Awake sets it, otherwise the getter fills it from a scene
        /// search.
        /// </summary>
        private static SyncRTMManager synRtmDevice;

        /////////  Public Functions  ////////
        public static SyncRTMManager instance
        {
            // When the field is empty, the getter searches the scene; if there is still no match,
            // it logs an error and returns null.
            get
            {
                if (!synRtmDevice)
                {
                    synRtmDevice = FindObjectOfType(typeof(SyncRTMManager)) as SyncRTMManager;

                    if (!synRtmDevice)
                        Debug.LogError("There need to be one active SyncRTMManager script on a GameObject in your scene.");
                }

                return synRtmDevice;
            }
        }

        /// <summary>
        /// Raised at the end of each start-up attempt; Init subscribes OnInit, and UnInit sets the
        /// field to null, so any outside subscriber is also dropped and must subscribe again after
        /// UnInit.
        /// </summary>
        public EventHandler<InitArgs> OnInited;

        [Serializable]
        public class InitArgs
        {
            public bool success;
            public string errMsg;

            public InitArgs(bool success, string errMsg)
            {
                this.success = success;
                this.errMsg = errMsg;
            }
        }

        public bool IsInited { get { return isInited; } }

        /// <summary>
        /// Returns null until OnRTMCoreInitSuccess has set isInited, so callers must check IsInited
        /// or handle null.
        /// </summary>
        public SyncRTMCore GetCore()
        {
            if (isInited)
            {
                return rtmCore;
            }
            return null;
        }

        public SyncRTMCallHelper GetCallHelper()
        {
            if (isInited)
            {
                return callHelper;
            }
            return null;
        }

        public string GetUserId() { return userId; }
        public string GetClientId() { return clientId; }

        private bool isInited = false;
        /// <summary>
        /// isIniting is true from the start of the coroutine until a success or failure callback,
        /// and while it is true, Init is ignored.
        /// </summary>
        private bool isIniting = false;
        /// <summary>
        /// Set by UnInit so that web or core callbacks arriving after teardown return without
        /// acting.
        /// </summary>
        private bool isAlreadyUnInited = false;
        private string appId = "";
        private string accessToken = "";
        private string userId = "";
        private string clientId = "";

        [SerializeField] private SyncRTMCore rtmCore;
        [SerializeField] private SyncRTMCallHelper callHelper;

        private void Awake()
        {
            Debug.Log("SyncRTMManager::Awake");
            synRtmDevice = this;
        }

        /// <summary>
        /// Paired with OnDisable so that the recovery handler only runs while this component is
        /// enabled.
        /// </summary>
        private void OnEnable()
        {
            CommonComponent.EventBus.StartListeningEvent
            <VRMeeting.Events.WebRequest.WebRequestCheckWebRequestSuccessEvent>(this.OnWebRequestCheckWebRequestSuccessEvent);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent
            <VRMeeting.Events.WebRequest.WebRequestCheckWebRequestSuccessEvent>(this.OnWebRequestCheckWebRequestSuccessEvent);
        }

        private Coroutine doInitCoroutine = null;

        public void Init()
        {
            Debug.Log("SyncRTMManager::Init");
            // Guards against a second chain while one is pending; after a success or failure,
            // isIniting is false again and Init can proceed.
            if (isIniting == true)
            {
                Debug.LogWarning("SyncRTMManager::Init isIniting true, don't need to do it again");
                return;
            }

            // Cleared here so that the callbacks of the new chain are not rejected by the teardown
            // guard.
            isAlreadyUnInited = false;
            OnInited += OnInit;

            StopInitCoroutine();
            doInitCoroutine = StartCoroutine(DoInitCoroutine());
        }

        private void StopInitCoroutine()
        {
            if (doInitCoroutine == null) return;
            StopCoroutine(doInitCoroutine);
            doInitCoroutine = null;
        }

        /// <summary>
        /// Sets isIniting before the first yield, so an Init in the same frame is already rejected.
        /// </summary>
        private IEnumerator DoInitCoroutine()
        {
            isIniting = true;
            // The request chain starts at the end of the frame, not synchronously inside Init or a
            // retry.
            yield return new WaitForEndOfFrame();

            Debug.Log("SyncRTMManager::DoInitCoroutine");

            InitInternal();
        }

        private void InitInternal()
        {
            Debug.Log("SyncRTMManager::InitInternal");

            isInited = false;

            // Precondition: the profile id must have at least 30 characters, or Substring throws
            // and the chain stops with isIniting still true.
            userId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId.Substring(0,30);
            // For example, a 30-character userId on a Windows player gives
            // "<userId>-WindowsPlayer-client-" followed by the first five characters of the device
            // identifier.
            clientId = userId + "-" + Application.platform.ToString() + "-client-" + SystemInfo.deviceUniqueIdentifier.Substring(0, 5);

            VrMeetingWebServiceHelperForAgoraToken webServiceHelper = new VrMeetingWebServiceHelperForAgoraToken();

            AgoraRequestAppIdInputData appIdInputData = new AgoraRequestAppIdInputData();
            appIdInputData.token = "";

            webServiceHelper.GetAppIdRequest(appIdInputData,
                new CallbackDefs.StringDelegate(OnGetAppIdRequestComplete),
                new CallbackDefs.StringDelegate(OnGetAppIdRequestRequestFailed));
        }

        /// <summary>
        /// A failed attempt restarts the whole chain from the id derivation, with no limit on
        /// retries.
        /// </summary>
        void OnInit(System.Object sender, InitArgs args)
        {
            Debug.Log("SyncRTMManager::OnInit " + args.success + ", " + args.errMsg);
            if (args.success == false)
            {
                Debug.LogError("SyncRTMManager::OnInit fail " + args.success + ", " + args.errMsg);
                StopInitCoroutine();
                StartCoroutine(DoInitCoroutine());
                return;
            }
            Debug.Log("SyncRTMManager::OnInit succcess, init call helper");
            // The call helper is only given the core after the core reports a successful start.
            callHelper.Init(rtmCore);
        }

        void OnDestroy()
        {
            Debug.Log("SyncRTMManager::OnDestroy");
            UnInit();
        }

        /// <summary>
        /// Safe to call at any stage: it stops a pending coroutine, tears down the helper and the
        /// core, and resets all flags.
        /// </summary>
        public void UnInit()
        {
            Debug.Log("SyncRTMManager::UnInit " + IsInited);

            if (isIniting == true)
            {
                StopInitCoroutine();
            }

            callHelper.UnInit();
            rtmCore.UnInit();
            isInited = false;
            isIniting = false;
            isAlreadyUnInited = true;
            // Clearing the event removes OnInit as well, which Init subscribes again.
            OnInited = null;
        }

        void OnGetAppIdRequestComplete(string inStr)
        {
            if (isAlreadyUnInited)
            {
                Debug.LogError("[SyncRTMManager][OnGetAppIdRequestComplete] isAlreadyUnInited false,return");
                return;
            }

            // The response is expected to be JSON with an appId field, and the value is masked to
            // three characters in the log.
            AppIdData dataV2 = JsonUtility.FromJson<AppIdData>(inStr);

            Debug.Log("SyncRTMManager::OnGetAppIdRequestComplete " + SyncStringUtils.GetHideString(dataV2.appId,3));

            appId = dataV2.appId;
            GetRTMAccessToken();

            Debug.Log("[SyncRTMManager][OnGetAppIdRequestComplete][Leave]");
        }

        void OnGetAppIdRequestRequestFailed(string inErr)
        {
            Debug.LogError("[SyncRTMManager][OnGetAppIdRequestRequestFailed] Err : " + inErr);

            // isIniting is cleared before the teardown check, so even a rejected failure leaves
            // Init callable.
            isIniting = false;

            if (isAlreadyUnInited)
            {
                Debug.LogError("[SyncRTMManager][OnGetAppIdRequestRequestFailed] isAlreadyUnInited false,return");
                return;
            }

            // This reaches OnInit, which schedules a retry.
            if (OnInited != null) OnInited(this, new InitArgs(false, inErr));

        }

        /// <summary>
        /// The token is requested for clientId, not userId, and the same clientId is later passed
        /// to InitCore.
        /// </summary>
        protected virtual void GetRTMAccessToken()
        {
            Debug.Log("SyncRTMManager::GetRTMAccessToken");

            if (isAlreadyUnInited)
            {
                Debug.LogError("[SyncRTMManager][GetRTMAccessToken] isAlreadyUnInited false,return");
                return;
            }

            VrMeetingWebServiceHelperForAgoraToken webServiceHelper = new VrMeetingWebServiceHelperForAgoraToken();

            AgoraRTMRequestAccessTokenInputData agoraRTMRequestAccessTokenInputData = new AgoraRTMRequestAccessTokenInputData();

            agoraRTMRequestAccessTokenInputData.uid = clientId;
            agoraRTMRequestAccessTokenInputData.token = "";

            webServiceHelper.GetRTMAccessTokenRequest(agoraRTMRequestAccessTokenInputData,
                new CallbackDefs.StringDelegate(OnGetAccessTokenRequestComplete),
                new CallbackDefs.StringDelegate(OnGetAccessTokenRequestFailed));
        }

        void OnGetAccessTokenRequestComplete(string inStr)
        {
            Debug.Log("SyncRTMManager::OnGetAccessTokenRequestComplete");

            if (isAlreadyUnInited)
            {
                Debug.LogError("[SyncRTMManager][OnGetAccessTokenRequestComplete] isAlreadyUnInited false,return");
                return;
            }

            AccessTokenData accessTokenData = JsonUtility.FromJson<AccessTokenData>(inStr);
            // When parsing yields null, no OnInited is raised and isIniting stays true, so only
            // UnInit or the recovery handler can restart the chain.
            if (accessTokenData != null)
            {
                accessToken = accessTokenData.token;
            }
            else
            {
                Debug.LogError("[SyncRTMManager][OnGetAccessTokenRequestComplete] accessTokenData NULL, return");
                return;
            }

            Debug.Log("SyncRTMManager::OnGetAccessTokenRequestComplete " + SyncStringUtils.GetHideString(accessTokenData.token,3)
                + " " + SyncStringUtils.GetHideString(userId,3));

            // Start-up ends in exactly one of the two callbacks below, and each feeds OnInited.
            rtmCore.InitCore(clientId, appId, accessTokenData.token, OnRTMCoreInitSuccess, OnRTMCoreInitFail);
        }

        void OnGetAccessTokenRequestFailed(string inErr)
        {
            Debug.LogError("[SyncRTMManager][OnGetAccessTokenRequestFailed] Err : " + inErr);

            isIniting = false;

            if (isAlreadyUnInited)
            {
                Debug.LogError("[SyncRTMManager][OnGetAccessTokenRequestFailed] isAlreadyUnInited false,return");
                return;
            }

            if (OnInited != null) OnInited(this, new InitArgs(false, inErr));

        }

        void OnRTMCoreInitSuccess()
        {
            Debug.Log("[SyncRTMManager][OnRTMCoreInitSuccess]");

            if (isAlreadyUnInited)
            {
                Debug.LogError("[SyncRTMManager][OnRTMCoreInitSuccess] isAlreadyUnInited false,return");
                return;
            }

            // isInited is set before OnInited is raised, so handlers already see GetCore and
            // GetCallHelper return non-null.
            isInited = true;
            isIniting = false;
            if (OnInited != null) OnInited(this, new InitArgs(true, string.Empty));
        }

        void OnRTMCoreInitFail()
        {
            Debug.Log("[SyncRTMManager][OnRTMCoreInitFail]");

            if (isAlreadyUnInited)
            {
                Debug.LogError("[SyncRTMManager][OnRTMCoreInitFail] isAlreadyUnInited false,return");
                return;
            }

            isIniting = false;

            if (OnInited != null) OnInited(this, new InitArgs(false, "OnRTMCoreInitFail"));
        }

        private void OnWebRequestCheckWebRequestSuccessEvent(VRMeeting.Events.WebRequest.WebRequestCheckWebRequestSuccessEvent inEvent)
        {
            Debug.Log(String.Format("[SyncRTMManager][OnWebRequestCheckWebRequestSuccessEvent] isIniting: {0}", isIniting));

            // Recovery only restarts a pending start-up; an established or idle connection is left
            // alone.
            if (isIniting == true)
            {
                Debug.Log("[SyncRTMManager][OnWebRequestCheckWebRequestSuccessEvent] Init again because recover from offline mode.");
                // UnInit must come first because it clears isIniting; otherwise Init would return
                // at its guard.
                UnInit();
                Init();
            }
        }
    }
}
