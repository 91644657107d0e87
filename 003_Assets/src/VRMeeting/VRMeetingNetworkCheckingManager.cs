/*
 * Checks network reachability in two stages: a request to one external site chosen by
 * Version.IsChinaSku, and then a health request to the WebRequestManager's MeetingAreaSelectorUrl.
 * Each stage retries on failure until its retry budget runs out. When either stage gives up,
 * OpenNetworkErrorMessage raises a failed NetworkCheckingEvent and builds a warning dialog. A
 * successful health check raises a passing event, closes any dialog, and schedules the next round
 * three seconds later while periodic checking is enabled. StartChecking must run first, because it
 * builds the UrlInformation records that every send, retry and reset reads. A separate coroutine
 * sends a login validation request every 15 seconds and stops itself on an error mentioning 401.
 */
using System.Collections;
using VerseHomeUI;
using VRMeeting.Dialog;
using VRMeeting.NewLobby;
using System;
using UnityEngine;
using VRMeeting.Events.WebRequest;
using VRMeeting.Events.UerLoginEvent;
using CommonComponent;
namespace VRMeeting
{
    public class VRMeetingNetworkCheckingManager : MonoBehaviour
    {
        #region Fields
        // Transform node for messageConfirmView layout
        [SerializeField]
        private Transform MessageConfirmMenuAnchor;
        // The Instance of MessageConfirmView
        private ViverseHomeDialog MessageConfirmMenuController = null;                  // set to private for modifying confirm check network after launcher connected again
        
        // Helper class instances
        private VrMeetingWebServiceHelper vrMeetingWebServiceHelper;

        // Network Information
        private UrlInformation[] extUrlInformations = null;
        private UrlInformation checkHealthInformation = null;

        /// <summary>
        /// True from the moment a failure is reported until a health check succeeds or an Eyra
        /// confirm or cancel handler runs. While it is set, further failure reports only schedule
        /// another round instead of building a second dialog.
        /// </summary>
        private bool isCheckedFailed = false;
        /// <summary>
        /// Shape of every probe request: a success callback and an error callback, each receiving a
        /// string.
        /// </summary>
        public delegate void WebRequestAPI(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb);
        /// <summary>
        /// SendRequest sends while TimeoutCount &lt;= 3, and failure handlers increment the count
        /// only after a send. Trace: the first send at 0, then four retries at counts 0, 1, 2 and
        /// 3. At count 4 the send is refused. That makes five requests before a target is marked
        /// Failed.
        /// </summary>
        private static int nMaxTimeoutRetry = 3;
        /// <summary>
        /// Starts true. StopChecking clears it so CheckNetworkPeriodically schedules no further
        /// rounds.
        /// </summary>
        private bool bCheckNetworkPeriodically = true;

        /// <summary>
        /// Kept so that StartCheckMultipleLogin and StopCheckMultipleLogin can stop the running
        /// loop, which leaves at most one loop started from here.
        /// </summary>
        private Coroutine checkMultipleLoginCoroutine;
        #endregion

        #region Members
        private static VRMeetingNetworkCheckingManager manager = null;

        // Public API
        public static VRMeetingNetworkCheckingManager instance
        {
            get
            {
                // The manager is looked up lazily and cached. If no active component is in the
                // scene, an error is logged and null is returned, so callers of instance must
                // tolerate null.
                if (!manager)
                {
                    manager = FindObjectOfType(typeof(VRMeetingNetworkCheckingManager)) as VRMeetingNetworkCheckingManager;

                    if (!manager)
                    {
                        Debug.LogError("There need to be one active VRMeetingNetworkCheckingManager script on a GameObject in your scene.");
                    }
                }

                return manager;
            }
        }

        public bool IsCheckedFailed()
        {
            return isCheckedFailed;
        }

        #endregion


        #region Check MultipleLogin
        /// <summary>
        /// Adds each frame's deltaTime to a timer and sends a validation request once the timer
        /// exceeds 15 seconds, then resets it to zero. The first request therefore goes out after
        /// about 15 seconds, not immediately. The loop never ends on its own; only StopCoroutine
        /// ends it.
        /// </summary>
        IEnumerator CheckMultipleLoginCoroutine()
        {
            float timer = 0;
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            while (true)
            {
                timer += Time.deltaTime;
                if (timer > 15)
                {
                    helper.CheckValidateLoginRequest(
                        OnCheckMultipleLoginComplete,
                        OnCheckMultipleLoginError);

                    timer = 0;
                }
                yield return null;
            }
        }

        void OnCheckMultipleLoginComplete(string inStr)
        {
        }

        void OnCheckMultipleLoginError(string inError)
        {
            Debug.LogError("[VRMeetingNetworkCheckingManager][OnCheckMultipleLoginError] Error : " + inError);
            // This is a substring match on the error text, so any message containing 401 ends the
            // polling. Every other error is logged and polling continues.
            if (inError.Contains("401"))
            {
                StopCheckMultipleLogin();
            }
        }
        #endregion

        #region Public Methods
        public void OpenNetworkErrorMessage(string message)
        {
            // A failure is already being shown, so no new dialog is built; another round is
            // scheduled instead.
            if (isCheckedFailed == true)
            {
                Debug.Log("[VRMeetingNetworkCheckingManager]:OpenNetworkErrorMessage: Dialogue has already opened, check network again");
                CheckNetworkPeriodically();
                return;
            }

            Debug.Log("[VRMeetingNetworkCheckingManager]:OpenNetworkErrorMessage");
            // The failure event is raised before the dialog is created, so listeners are told even
            // if dialog creation fails below.
            EventBus.TriggerEvent(new NetworkCheckingEvent(false, message));

            isCheckedFailed = true;
            // The controller field is passed by ref and filled by the dialog manager. A null
            // result ends the method with isCheckedFailed still true and no further round
            // scheduled from here.
            VRMeetingDialogManager.instance.OpenViverseHomeDialogue(ref MessageConfirmMenuController, "");

            if (MessageConfirmMenuController == null)
            {
                Debug.LogError("[VRMeetingNetworkCheckingManager]:OpenNetworkErrorMessage: Error");
                return;
            }

            Vector3 LobbyCommonMenuAnchorOriEulerAngle = UiGlobal.LobbyCommonMenuEulerAngle;
            Vector3 LobbyCommonMenuAnchorOriPos = UiGlobal.LobbyCommonMenuPos;
            MessageConfirmMenuController.ActiveTtile(false);
            MessageConfirmMenuController.ActiveIcon(VRMeetingDialogManager.DialogIconType.Warning);
            MessageConfirmMenuController.SetTransform(LobbyCommonMenuAnchorOriPos, LobbyCommonMenuAnchorOriEulerAngle);
            MessageConfirmMenuController.SetLayoutWidth(1200);

            // The content key and button key depend on the headset. In both branches the confirm
            // button only destroys the dialog through OnCancelDialogue. It does not clear
            // isCheckedFailed, so later failures keep rescheduling until a health check succeeds.
            if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra)
            {
                Debug.Log("[VRMeetingNetworkCheckingManager]:OpenNetworkErrorMessage: Non Eyra");
                MessageConfirmMenuController.SetContentKey("STRING_DownloadAssets_ConnectError", null);

                MessageConfirmMenuController.SetConfirmBtnKey("STRING_MessageMenu_Btn_OK");
                MessageConfirmMenuController.ActiveSkipBtn(false);
                MessageConfirmMenuController.SetConfirmCallback(() => OnCancelDialogue());
            }
            else
            {
                Debug.Log("[VRMeetingNetworkCheckingManager]:OpenNetworkErrorMessage: AIO/PCVR");
                MessageConfirmMenuController.SetContentKey("STRING_ErrorHandling_Network_Message_UnableToConnectToServer", null);

                MessageConfirmMenuController.SetConfirmBtnKey("STRING_MessageMenu_Btn_GotIt");
                MessageConfirmMenuController.ActiveSkipBtn(false);
                MessageConfirmMenuController.SetConfirmCallback(() => OnCancelDialogue());
            }

            // Open, the title and the dialog type are set here only when IsNonVRMode is true.
            if (VRSystem.instance.IsNonVRMode)
            {
                MessageConfirmMenuController.SetTitleKey("STRING_Viverse_BtnHint_Menu_Wifi_NoInternet", null);
                MessageConfirmMenuController.SetDialogType(VRMeetingDialogManager.DialogType.ViverseConfirm);
                MessageConfirmMenuController.Open();
            }

            // After any dialog branch, another round is scheduled so that recovery can close the
            // dialog automatically.
            CheckNetworkPeriodically();
        }

        /// <summary>
        /// Destroys the dialog if one exists and raises ResetTellemexLoginUiEvent. It then clears
        /// the failure flag and launches the launcher scene with the WifiSettings deep link name.
        /// </summary>
        private void OnEyraNoInternetConfirm()
        {
            if (MessageConfirmMenuController != null)
            {
                Debug.Log("[VRMeetingNetworkCheckingManager]:OnEyraNoInternetConfirm");
                VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref MessageConfirmMenuController);
                EventBus.TriggerEvent(new ResetTellemexLoginUiEvent());
            }

            isCheckedFailed = false;
            AndroidIntentUtils.LaunchLauncherScene("DeepLink.WifiSettings");
        }

        /// <summary>
        /// Same teardown as the confirm handler, but it launches the launcher scene with the
        /// Library deep link name.
        /// </summary>
        private void OnEyraNoInternetCancel()
        {
            if (MessageConfirmMenuController != null)
            {
                Debug.Log("[VRMeetingNetworkCheckingManager]:OnEyraNoInternetCancel");
                VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref MessageConfirmMenuController);
                EventBus.TriggerEvent(new ResetTellemexLoginUiEvent());
            }

            isCheckedFailed = false;
            AndroidIntentUtils.LaunchLauncherScene("DeepLink.Library");
        }

        private void OnExitApp()
        {
            Debug.Log("[VRMeetingNetworkCheckingManager]:OnExitApp");
            Application.Quit();
        }

        /// <summary>
        /// Destroys the dialog and nulls the field through ref, while isCheckedFailed stays set.
        /// </summary>
        private void OnCancelDialogue()
        {
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref MessageConfirmMenuController);
        }

        //For common network healthy check
        public void StartChecking()
        {
            Debug.Log("[VRMeetingNetworkCheckingManager]:StartChecking");
            // Rebuilds both records, which resets their counts and states to Init. This must come
            // before SendExternalWebrequests, because a foreach over a null extUrlInformations
            // throws a NullReferenceException.
            prepareUrlInformation();
            SendExternalWebrequests();
            bCheckNetworkPeriodically = true;
        }

        public void StopChecking()
        {
            // Only blocks new scheduling. A DelayToCheckNetworkAgain coroutine that is already
            // waiting still runs its round.
            bCheckNetworkPeriodically = false;
        }

        private void CheckNetworkPeriodically()
        {
            if (bCheckNetworkPeriodically == false)
            {
                Debug.Log("[VRMeetingNetworkCheckingManager]:CheckNetworkPeriodically: Has logined, stop checking");
                return;
            }
            Debug.Log("[VRMeetingNetworkCheckingManager]:CheckNetworkPeriodically");
            // Each call starts its own coroutine with no deduplication, so several calls in a row
            // lead to several rounds.
            StartCoroutine(DelayToCheckNetworkAgain());
        }

        IEnumerator DelayToCheckNetworkAgain()
        {
            // Waits 3 seconds, then resets states so the health request can be sent again this
            // round, and resends the external probes. This requires StartChecking to have run,
            // since ResetCheck reads checkHealthInformation without a null check.
            yield return new WaitForSeconds(3.0f);
            Debug.Log("[VRMeetingNetworkCheckingManager]:DelayToCheckNetworkAgain: " + System.DateTime.Now.ToString("G"));
            ResetCheck();
            SendExternalWebrequests();
        }

        private void ResetCheck()
        {
            if (extUrlInformations != null)
            {
                for (int a = 0; a < extUrlInformations.Length; a++)
                {
                    // Setting the count back to zero gives every round the full retry budget.
                    extUrlInformations[a].TimeoutCount = 0;
                    extUrlInformations[a].checkingState = UrlInformation.CheckingState.Init;
                }
            }
            checkHealthInformation.TimeoutCount = 0;
            // Returning the health record to Init matters because both SendCheckHealthRequest and
            // OnCheckExtFailed act only while it is in Init.
            checkHealthInformation.checkingState = UrlInformation.CheckingState.Init;
        }
        #endregion

        #region CheckMultipleLogin
        public void StartCheckMultipleLogin()
        {
            Debug.Log("[VRMeetingNetworkCheckingManager][StartCheckMultipleLogin]");

            // Any loop that is already running is stopped first, so a restart never leaves two
            // timers sending requests.
            if (checkMultipleLoginCoroutine != null)
            {
                StopCoroutine(checkMultipleLoginCoroutine);
                checkMultipleLoginCoroutine = null;
            }

            checkMultipleLoginCoroutine = StartCoroutine(CheckMultipleLoginCoroutine());
        }

        public void StopCheckMultipleLogin()
        {
            Debug.Log("[VRMeetingNetworkCheckingManager][StopCheckMultipleLogin]");

            if (checkMultipleLoginCoroutine != null)
            {
                StopCoroutine(checkMultipleLoginCoroutine);
                checkMultipleLoginCoroutine = null;
            }
        }
        #endregion

        /// <summary>
        /// Binds one probe's request function to its callbacks, together with a per-target retry
        /// count and state. The url field is used only in log output here; the request is decided
        /// by the bound helper method.
        /// </summary>
        private class UrlInformation
        {
            public string url;
            public WebRequestAPI webRequestAPI;
            public CallbackDefs.StringDelegate inCb;
            public CallbackDefs.StringDelegate inErrorCb;
            public int TimeoutCount;

            /// <summary>
            /// A target moves from Init to Checking on send, and then to Success or, once retries
            /// are exhausted, to Failed.
            /// </summary>
            public enum CheckingState
            {
                Init,
                Checking,
                Success,
                Failed
            }
            public CheckingState checkingState;
        }

        #region "Functions for external network check"
        private void prepareUrlInformation()
        {
            vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            // Either branch builds a one-element array, so the callbacks that hard-code index 0
            // always address the current target.
            if (Version.IsChinaSku)
            {
                Debug.Log("[VRMeetingNetworkCheckingManager][prepareUrlInformation] it's china sku");
                extUrlInformations = new UrlInformation[1];
                extUrlInformations[0] = new UrlInformation();
                extUrlInformations[0].TimeoutCount = 0;
                extUrlInformations[0].url = "https://www.baidu.com";
                extUrlInformations[0].webRequestAPI = new WebRequestAPI(vrMeetingWebServiceHelper.CheckBaiduRequest);
                extUrlInformations[0].inCb = new CallbackDefs.StringDelegate(OnCheckBaiduSuccess);
                extUrlInformations[0].inErrorCb = new CallbackDefs.StringDelegate(OnCheckBaiduFailed);
                extUrlInformations[0].checkingState = UrlInformation.CheckingState.Init;
            }
            else
            {
                extUrlInformations = new UrlInformation[1];
                extUrlInformations[0] = new UrlInformation();
                extUrlInformations[0].TimeoutCount = 0;
                extUrlInformations[0].url = "https://www.google.com";
                extUrlInformations[0].webRequestAPI = new WebRequestAPI(vrMeetingWebServiceHelper.CheckGoogleRequest);
                extUrlInformations[0].inCb = new CallbackDefs.StringDelegate(OnCheckGoogleSuccess);
                extUrlInformations[0].inErrorCb = new CallbackDefs.StringDelegate(OnCheckGoogleFailed);
                extUrlInformations[0].checkingState = UrlInformation.CheckingState.Init;
            }

            checkHealthInformation = new UrlInformation();
            checkHealthInformation.TimeoutCount = 0;
            // The health target's URL is read from WebRequestManager at preparation time, so a
            // later change to that setting takes effect only on the next StartChecking.
            checkHealthInformation.url = ManagerComponent<WebRequestManager>.Instance.MeetingAreaSelectorUrl;
            checkHealthInformation.webRequestAPI = new WebRequestAPI(vrMeetingWebServiceHelper.CheckHealthRequest);
            checkHealthInformation.inCb = new CallbackDefs.StringDelegate(OnCheckHealthSuccess);
            checkHealthInformation.inErrorCb = new CallbackDefs.StringDelegate(OnCheckHealthFailed);
            checkHealthInformation.checkingState = UrlInformation.CheckingState.Init;
        }

        private void SendExternalWebrequests()
        {
            // Marks each target as Checking and sends it without incrementing its count;
            // increments happen only on retries.
            foreach (UrlInformation urlInfo in extUrlInformations)
            {
                urlInfo.checkingState = UrlInformation.CheckingState.Checking;
                SendRequest(urlInfo);
            }
        }

        /// <summary>
        /// Returns whether a request was actually sent, so callers know whether to count a retry or
        /// mark the target Failed.
        /// </summary>
        private bool SendRequest(UrlInformation urlInfo)
        {
            Debug.LogFormat("[VRMeetingNetworkCheckingManager:SendRequest] Url:{0} TimeoutCount:{1}", urlInfo.url, urlInfo.TimeoutCount);

            if (urlInfo.TimeoutCount <= nMaxTimeoutRetry)
            {
                urlInfo.webRequestAPI(urlInfo.inCb, urlInfo.inErrorCb);
                return true;
            }
            else
            {
                Debug.LogWarningFormat("[VRMeetingNetworkCheckingManager:SendRequest] TimeoutCount({0}) over {1} times", urlInfo.TimeoutCount, nMaxTimeoutRetry);
                return false;
            }
        }

        private void OnCheckGoogleSuccess(string inData)
        {
            Debug.LogFormat("[VRMeetingNetworkCheckingManager:OnCheckGoogleSuccess] Response:{0}", inData);
            // Every external success leads to the health stage through OnCheckExtSuccess.
            OnCheckExtSuccess(inData, extUrlInformations[0]);
        }

        private void OnCheckGoogleFailed(string inData)
        {
            Debug.LogWarningFormat("[VRMeetingNetworkCheckingManager:OnCheckGoogleFailed] Response:{0}", inData);
            // The retry is delayed by 0.3 seconds, which spaces external retries by that much plus
            // the request's own duration.
            StartCoroutine(DelayExecute(0.3f, () => {
                OnCheckExtFailed(inData, extUrlInformations[0]);
            }));
        }

        private void OnCheckBaiduSuccess(string inData)
        {
            Debug.LogFormat("[VRMeetingNetworkCheckingManager:OnCheckBaiduSuccess] Response:{0}", inData);
            OnCheckExtSuccess(inData, extUrlInformations[0]);
        }

        private void OnCheckBaiduFailed(string inData)
        {
            Debug.LogWarningFormat("[VRMeetingNetworkCheckingManager:OnCheckBaiduFailed] Response:{0}", inData);
            StartCoroutine(DelayExecute(0.3f, () => {
                OnCheckExtFailed(inData, extUrlInformations[0]);
            }));
        }

        private void OnCheckExtSuccess(string inData, UrlInformation urlInfo)
        {
            Debug.LogFormat("[VRMeetingNetworkCheckingManager:OnCheckExtSuccess] Url:{0} Response:{1}", urlInfo.url, inData);
            urlInfo.checkingState = UrlInformation.CheckingState.Success;
            // External reachability confirmed, the server health request follows. If it is already
            // past Init, SendCheckHealthRequest only logs.
            SendCheckHealthRequest();
        }

        private void OnCheckExtFailed(string inData, UrlInformation urlInfo)
        {
            Debug.LogFormat("[VRMeetingNetworkCheckingManager:OnCheckExtFailed] Url:{0} Response:{1}", urlInfo.url, inData);
            if (checkHealthInformation.checkingState != UrlInformation.CheckingState.Init)
            {
                // Due to sometimes only one request is sent. Return when checkHealthInformation has sent request.
                return;
            }

            if (SendRequest(urlInfo))
            {
                // The count rises only when a request was sent, so the logged TimeoutCount trails
                // the real attempt number by one.
                urlInfo.TimeoutCount++;
            }
            else
            {
                urlInfo.checkingState = UrlInformation.CheckingState.Failed;
                // With a single target this is true as soon as that target fails. With more
                // targets it waits until every one is Failed.
                if (CheckExtUrlAllFailed())
                {
                    OpenNetworkErrorMessage("Connect external network failed");
                }
                    
            }
        }

        /// <summary>
        /// Returns false at the first target not in Failed. An empty array returns true.
        /// </summary>
        private bool CheckExtUrlAllFailed()
        {
            foreach(UrlInformation urlinfo in extUrlInformations)
            {
                if (urlinfo.checkingState != UrlInformation.CheckingState.Failed)
                {
                    return false;
                }
            }
            return true;
        }

        private void SendCheckHealthRequest()
        {
            Debug.LogFormat("[VRMeetingNetworkCheckingManager:SendCheckHealthRequest] checkHealthState:{0}", checkHealthInformation.checkingState);
            // Gating on Init lets only one health request start per round, even if several
            // external successes arrive.
            if (checkHealthInformation.checkingState == UrlInformation.CheckingState.Init)
            {
                checkHealthInformation.checkingState = UrlInformation.CheckingState.Checking;
                SendRequest(checkHealthInformation);
            }
            else
            {
                Debug.LogFormat("[VRMeetingNetworkCheckingManager:SendCheckHealthRequest] Already checking");
            }

        }

        private void OnCheckHealthSuccess(string inData)
        {
            Debug.LogFormat("[VRMeetingNetworkCheckingManager:OnCheckHealthSuccess] Response:{0}", inData);
            // A success raises a passing event, closes any error dialog, clears the failure flag
            // and schedules the next round. Together these keep polling roughly every three
            // seconds while enabled.
            checkHealthInformation.checkingState = UrlInformation.CheckingState.Success;
            EventBus.TriggerEvent(new NetworkCheckingEvent(true, null));

            if (MessageConfirmMenuController != null)
            {
                Debug.Log("[VRMeetingNetworkCheckingManager]:OnEyraNoInternetConfirm");
                VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref MessageConfirmMenuController);
            }
            isCheckedFailed = false;

            CheckNetworkPeriodically();
        }

        private void OnCheckHealthFailed(string inData)
        {
            Debug.LogWarningFormat("[VRMeetingNetworkCheckingManager:OnCheckHealthFailed] Response:{0}", inData);
            // Unlike external failures, health failures retry at once, with no delay. They use the
            // same budget of five requests in total.
            if (SendRequest(checkHealthInformation))
            {
                checkHealthInformation.TimeoutCount++;
            }
            else
            {
                checkHealthInformation.checkingState = UrlInformation.CheckingState.Failed;
                Debug.LogError("[VRMeetingNetworkCheckingManager:OnCheckHealthFailed] Connect to sync server error");

                OpenNetworkErrorMessage("Connect SYNC server failed");
            }
            // Sent on every health failure, both after a retry and after the final give-up.
            AndroidIntentUtils.SendStopTransitionIntent();
        }

        /// <summary>
        /// A negative delay is clamped to zero and a null callback is skipped. A zero delay still
        /// yields once through WaitForSeconds before the callback runs.
        /// </summary>
        private IEnumerator DelayExecute(float inDelay, CallbackDefs.VoidDelegate inCb)
        {
            if (inDelay < 0)
            {
                inDelay = 0;
            }

            Debug.LogFormat("[VRMeetingNetworkCheckingManager:DelayExecute] inDelay : {0}", inDelay);

            yield return new WaitForSeconds(inDelay);

            if (inCb != null)
            {
                inCb();
            }
        }
        #endregion
    }
}
