/*
 * Checks whether the running app's major.minor version is new enough against version strings
 * fetched from web services, and drives the update prompts and maintenance notice that follow.
 * CheckVersion and CheckServerClientVersion store caller callbacks and compare dotted version
 * strings, either choosing a pass or fail callback or recording results in fields.
 * GetViverseVersion fetches version metadata, sets the major and minor validity flags, arms a
 * delayed prompt that Update shows, and restarts a one-minute timer that queries again once the
 * local date changes. The timer thread only raises a volatile flag, which Update consumes on the
 * main thread. RequestViverseBusinessMaintenance shows a maintenance dialog during a server-given
 * time window and resumes its caller once the dialog is confirmed or is not needed.
 */
using System.Timers;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using CommonComponent;
using SmartLocalization;
using VRMeeting.Account;
using VRMeeting.DND;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.Bulletin;
using VRMeeting.Events.Settings;
using VRMeeting.NewLobby;
using VRMeeting.NewLobby.DressingRoom;
using VRMeeting.NewLobby.Events.AssetBundle;
using VRMeeting.NewLobby.Events.LoadingAssetBundle;
using VRMeeting.NewLobby.Events.UI;
using VerseHomeUI;

namespace VRMeeting
{
    /// <summary>
    /// Scene singleton component; state lives in instance fields, and the static accessor finds the
    /// one active instance.
    /// </summary>
    public class VRMeetingVersionControlManager : MonoBehaviour
    {
        /// <summary>
        /// Cached singleton reference, filled lazily by the instance getter.
        /// </summary>
        private static VRMeetingVersionControlManager versionControlManager;

        /// <summary>
        /// Stored by CheckVersion or CheckServerClientVersion and invoked later by the response
        /// handlers; each new request overwrites them, so only the latest caller is notified.
        /// </summary>
        private UnityAction<string> getServerVersionFailCallback;
        private UnityAction checkVersionSuccessCallback;
        private UnityAction checkVersionFailCallback;

        /// <summary>
        /// Results of the two-argument IsVersionValid; CheckServerClientVersion resets both to true
        /// before each request.
        /// </summary>
        private bool isServerVersionValid = true;
        private bool isClientVersionValid = true;

        /// <summary>
        /// Server/Client version number is format of [MajorVersion].[MinorVersion].[BuildVersion]. e.g. 1.2.335
        /// </summary>
        private string releaseNoteVersion = string.Empty;
        /// <summary>
        /// Timer period in milliseconds, one minute, used by CheckVersionPeriodically.
        /// </summary>
        const double timeInterval = 60000;
        /// <summary>
        /// Local date, formatted yyyy/MM/dd, of the latest periodic check; a tick queries again
        /// only when today's string differs from it.
        /// </summary>
        string periodicallyCheckDate = "";
        /// <summary>
        /// Unix epoch in UTC, used by ConvertLongToDateTime to turn server times given in seconds
        /// into DateTime values.
        /// </summary>
        private DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);


        public VRMeetingVersionControlManager() { }

        /// <summary>
        /// Searches the scene once and caches the result.
        /// </summary>
        public static VRMeetingVersionControlManager instance
        {
            get
            {
                // Unity's bool conversion treats a destroyed component as false, so a destroyed
                // instance also triggers a fresh scene search.
                if (!versionControlManager)
                {
                    versionControlManager = FindObjectOfType(typeof(VRMeetingVersionControlManager)) as VRMeetingVersionControlManager;

                    // When no active instance exists the error is logged and null is returned, so
                    // callers must tolerate null.
                    if (!versionControlManager)
                    {
                        Debug.LogError("There need to be one active VRMeetingVersionControlManager script on a GameObject in your scene.");
                    }
                }
                return versionControlManager;
            }
        }


        /// <summary>
        /// Subscribes to the confirm event that closes the maintenance dialog; OnDisable removes
        /// the same handler.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<BulletinBoardConfirmEvent>(OnBulletinBoardConfirmEvent);
        }

        private void OnDisable()
        {
            // Stopping the timer keeps it from raising the elapsed flag while disabled; OnEnable
            // does not restart it, and a new timer comes only from CheckVersionPeriodically.
            if (timerCheckVersion != null)
            {
                timerCheckVersion.Stop();
            }

            EventBus.StopListeningEvent<BulletinBoardConfirmEvent>(OnBulletinBoardConfirmEvent);
        }

        private void Update()
        {
            // The timer's Elapsed event runs on a thread-pool thread and only sets this flag; the
            // check itself runs here on the main thread, where the web request and Unity calls are
            // made.
            if (isCheckVersionTimerElapsed)
            {
                isCheckVersionTimerElapsed = false;
                OnCheckVersionPeriodically(null, null);
            }

            if (waitToShowCheckVersionDialog)
            {
                // Only frames spent in the MyHome room outside the dressing room add to the delay;
                // elsewhere the accumulated time is kept but not advanced, so the prompt waits
                // until the user is back there.
                if (VRMeetingJoinRoomManager.CurrentRoomType == JoinRoomType.MyHome && !DressingRoomController.IsUserInDressingRoom)
                {
                    waitToShowCheckVersionDialogTime += Time.deltaTime;

                    // Once more than 1.5 s has accumulated, the flag is cleared first so the
                    // prompt appears once; a failed major check takes precedence over a failed
                    // minor one.
                    if (waitToShowCheckVersionDialogTime > 1.5f)
                    {
                        waitToShowCheckVersionDialog = false;

                        if (!isMajorVersionValid)
                        {
                            CheckToShowMajorDialog();
                        }
                        else if (!isMinorVersionValid)
                        {
                            CheckToShowMinorDialog();
                        }
                    }
                }
            }
        }


        #region Check Version
        public bool IsServerVersionValid
        {
            get
            {
                return true;
            }
        }


        public bool IsClientVersionValid
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Empty until a combined check succeeds; after that it holds the server major and minor
        /// numbers joined together.
        /// </summary>
        public string ReleaseNoteVersion
        {
            get
            {
                return releaseNoteVersion;
            }
        }


        /// <summary>
        /// Stores all three callbacks, resets the server URL, then requests the server version;
        /// OnGetServerVersionSuccess runs either the success or the fail callback depending on the
        /// comparison.
        /// </summary>
        public void CheckVersion(UnityAction checkVersionSuccessCallback, UnityAction checkVersionFailCallback, UnityAction<string> getServerVersionFailCallback)
        {
            this.checkVersionSuccessCallback = checkVersionSuccessCallback;
            this.checkVersionFailCallback = checkVersionFailCallback;
            this.getServerVersionFailCallback = getServerVersionFailCallback;

            //  Reset server url.
            WebRequestManager.Instance.ResetServerUrl();

            // A new helper is created per request; the answer arrives through
            // OnGetServerVersionSuccess or OnGetServerVersionFail, which use the callbacks stored
            // above.
            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            vrMeetingWebServiceHelper.GetServerVersion(OnGetServerVersionSuccess, OnGetServerVersionFail);
        }


        /// <summary>
        /// Requests the server version and the latest client version together; the outcome is
        /// recorded in the validity fields and releaseNoteVersion rather than reported through a
        /// fail callback.
        /// </summary>
        public void CheckServerClientVersion(UnityAction checkVersionSuccessCallback, UnityAction<string> getServerVersionFailCallback)
        {
            this.checkVersionSuccessCallback = checkVersionSuccessCallback;
            this.getServerVersionFailCallback = getServerVersionFailCallback;

            // Resetting to true keeps a false left by an earlier check from persisting when this
            // request fails before any comparison runs.
            isClientVersionValid = true;
            isServerVersionValid = true;

            //  Reset server url.
            WebRequestManager.Instance.ResetServerUrl();

            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            vrMeetingWebServiceHelper.GetServerAndLatestClientVersions(OnGetServerClientVersionSuccess, OnGetServerVersionFail);
        }


        private void OnGetServerClientVersionSuccess(string inStr)
        {
            // Both values start as the raw body, so they can fall back to it if JSON parsing
            // throws.
            string tempServerVersion = inStr;
            string tempClientVersion = inStr;

            PackedServerAndClientVersionModel packedServerAndClientVersionModel = null;
            try
            {
                // The expected shape nests both strings under data; if parsing throws, the error
                // is logged and the model stays null.
                packedServerAndClientVersionModel = JsonUtility.FromJson<PackedServerAndClientVersionModel>(inStr);
            }
            catch (Exception ex)
            {
                Debug.LogError("[VRMeetingVersionControlManager] OnGetServerVersionSuccess exception : " + ex.Message);
            }


            if (packedServerAndClientVersionModel != null)
            {
                tempServerVersion = packedServerAndClientVersionModel.data.serverVersion;
                tempClientVersion = packedServerAndClientVersionModel.data.clientLatestVersion;
                Debug.Log("[VRMeetingVersionControlManager] tempServerVersion : " + tempServerVersion + ", latest client ver : " + tempClientVersion);
            }
            else
            {
                // The fallback treats the body as a bare JSON string: quotes are stripped and the
                // same value serves as both versions, so a body of "1.2.335" in quotes becomes
                // 1.2.335 for each.
                tempServerVersion = tempServerVersion.Replace("\"", "");
                tempClientVersion = tempClientVersion.Replace("\"", "");
            }

            Debug.Log("[VRMeetingVersionControlManager] Get server version succeed: " + tempServerVersion);
            Debug.Log("[VRMeetingVersionControlManager] Get client version succeed: " + tempClientVersion);
            // The outcome is recorded only in the fields; the success callback below runs whether
            // or not the versions passed.
            IsVersionValid(tempServerVersion, tempClientVersion);

            checkVersionSuccessCallback();
        }


        private void OnGetServerVersionSuccess(string inStr)
        {
            string tempServerVersion = inStr;
            ServerAndClientVersionModel serverAndClientVersionModel = null;
            try
            {
                serverAndClientVersionModel = JsonUtility.FromJson<ServerAndClientVersionModel>(inStr);
            }
            catch (Exception ex)
            {
                Debug.LogError("[VRMeetingVersionControlManager] OnGetServerVersionSuccess exception : " + ex.Message);
            }
            

            // Only serverVersion drives the comparison; clientLatestVersion is just logged.
            if (serverAndClientVersionModel != null)
            {
                tempServerVersion = serverAndClientVersionModel.serverVersion;
                Debug.Log("[VRMeetingVersionControlManager] tempServerVersion : " + tempServerVersion + ", latest client ver : " + serverAndClientVersionModel.clientLatestVersion);
            }
            else
            {
                tempServerVersion = tempServerVersion.Replace("\"", "");
            }

            Debug.Log("[VRMeetingVersionControlManager] Get server version succeed: " + tempServerVersion);
            // Unlike the combined path, the comparison result picks which stored callback runs.
            if (IsVersionValid(tempServerVersion))
            {
                checkVersionSuccessCallback();
            }
            else
            {
                checkVersionFailCallback();
            }
        }

        /// <summary>
        /// Both request paths share this failure handler, which passes the message on to the stored
        /// failure callback.
        /// </summary>
        private void OnGetServerVersionFail(string errorMsg)
        {
            Debug.LogError("[VRMeetingVersionControlManager] Get server version error: " + errorMsg);
            getServerVersionFailCallback(errorMsg);
        }


        /// <summary>
        /// Compares only the first two dot-separated fields, ignoring any build field. The app
        /// passes if its major is higher, or equal with a minor at least the server's: against
        /// server 1.2.335, app 1.3 passes, 1.1 fails and 2.0 passes. A string without a dot throws
        /// IndexOutOfRangeException and a non-numeric field throws FormatException, and either
        /// exception leaves the response handler.
        /// </summary>
        private bool IsVersionValid(string serverVersionString)
        {
            string[] serverVersionArray = serverVersionString.Split('.');
            // Each field is parsed as int and then cast, so in the default unchecked context a
            // negative field would wrap to a large uint.
            uint serverMajorVersion = (uint)Int32.Parse(serverVersionArray[0]);
            uint serverMinorVersion = (uint)Int32.Parse(serverVersionArray[1]);

            uint appMajorVersion = Version.majorVersion;
            uint appMinorVersion = Version.minorVersion;

            Debug.Log("[VRMeetingVersionControlManager] Server Major Version: " + serverMajorVersion.ToString());
            Debug.Log("[VRMeetingVersionControlManager] Server Minor Version: " + serverMinorVersion.ToString());
            Debug.Log("[VRMeetingVersionControlManager] App Full Version: " + Version.GetFullVersion());
            Debug.Log("[VRMeetingVersionControlManager] App Major Version: " + appMajorVersion.ToString());
            Debug.Log("[VRMeetingVersionControlManager] App Minor Version: " + appMinorVersion.ToString());

            if (appMajorVersion > serverMajorVersion)
            {
                Debug.Log("[VRMeetingVersionControlManager] App version is valid!");
                return true;
            }
            else if (appMajorVersion == serverMajorVersion)
            {
                if (appMinorVersion >= serverMinorVersion)
                {
                    Debug.Log("[VRMeetingVersionControlManager] App version is valid!");
                    return true;
                }
                else
                {
                    Debug.LogError("[VRMeetingVersionControlManager] App version is not valid!");
                    return false;
                }
            }
            else
            {
                Debug.LogError("[VRMeetingVersionControlManager] App version is not valid!");
                return false;
            }
        }


        /// <summary>
        /// Applies the same major.minor rule twice, once against the server version and once
        /// against the latest client version, and stores both results in fields instead of
        /// returning them.
        /// </summary>
        private void IsVersionValid(string serverVersionString, string clientVersionString)
        {
            string[] serverVersionArray = serverVersionString.Split('.');
            string[] clientVersionArray = clientVersionString.Split('.');

            uint serverMajorVersion = (uint)Int32.Parse(serverVersionArray[0]);
            uint serverMinorVersion = (uint)Int32.Parse(serverVersionArray[1]);

            uint clientMajorVersion = (uint)Int32.Parse(clientVersionArray[0]);
            uint clientMinorVersion = (uint)Int32.Parse(clientVersionArray[1]);            
            

            uint appMajorVersion = Version.majorVersion;
            uint appMinorVersion = Version.minorVersion;

            // Major and minor are joined with no separator, so server 1.2.335 gives 12, while 1.12
            // and 11.2 would both give 112.
            releaseNoteVersion = serverMajorVersion.ToString() + serverMinorVersion.ToString();

            Debug.Log("[VRMeetingVersionControlManager] Server Major Version: " + serverMajorVersion.ToString());
            Debug.Log("[VRMeetingVersionControlManager] Server Minor Version: " + serverMinorVersion.ToString());

            Debug.Log("[VRMeetingVersionControlManager] Client Major Version: " + clientMajorVersion.ToString());
            Debug.Log("[VRMeetingVersionControlManager] Client Minor Version: " + clientMinorVersion.ToString());

            Debug.Log("[VRMeetingVersionControlManager] App Full Version: " + Version.GetFullVersion());
            Debug.Log("[VRMeetingVersionControlManager] App Major Version: " + appMajorVersion.ToString());
            Debug.Log("[VRMeetingVersionControlManager] App Minor Version: " + appMinorVersion.ToString());

            if (appMajorVersion > serverMajorVersion)
            {
                Debug.Log("[VRMeetingVersionControlManager] App Server version is valid!");
                isServerVersionValid = true;
            }
            else if (appMajorVersion == serverMajorVersion)
            {
                if (appMinorVersion >= serverMinorVersion)
                {
                    Debug.Log("[VRMeetingVersionControlManager] App Server version is valid!");
                    isServerVersionValid = true;
                }
                else
                {
                    Debug.LogError("[VRMeetingVersionControlManager] App Server version is not valid!");
                    isServerVersionValid = false;
                }
            }
            else
            {
                Debug.LogError("[VRMeetingVersionControlManager] App Server version is not valid!");
                isServerVersionValid = false;
            }


            // Same rule against the latest client version: the check fails when that version is
            // newer than the app's major.minor.
            if (appMajorVersion > clientMajorVersion)
            {
                Debug.Log("[VRMeetingVersionControlManager] App Client version is valid!");
                isClientVersionValid = true;
            }
            else if (appMajorVersion == clientMajorVersion)
            {
                if (appMinorVersion >= clientMinorVersion)
                {
                    Debug.Log("[VRMeetingVersionControlManager] App Client version is valid!");
                    isClientVersionValid = true;
                }
                else
                {
                    Debug.LogError("[VRMeetingVersionControlManager] App Client version is not valid!");
                    isClientVersionValid = false;
                }
            }
            else
            {
                Debug.LogError("[VRMeetingVersionControlManager] App Client version is not valid!");
                isClientVersionValid = false;
            }

        }
        #endregion Check Version


        #region VRMeetingDailog
        /// <summary>
        /// The one dialog shared by all update prompts. ShowUpdateDialogue opens into it, and the
        /// handlers that replace or close it destroy it by reference.
        /// </summary>
        private ViverseHomeDialog versionConfirmDialogue;
        #endregion VRMeetingDailog


        #region Check Viverse Home Version
        /// <summary>
        /// Set by CheckMajorVersion and CheckMinorVersion. Both start false and change only on a
        /// successful metadata response.
        /// </summary>
        private bool isMajorVersionValid = false;
        private Timer timerCheckVersion = null;
        /// <summary>
        /// Written by the timer thread and read in Update; volatile makes the write visible across
        /// threads without a lock.
        /// </summary>
        private volatile bool isCheckVersionTimerElapsed = false;
        /// <summary>
        /// Download fraction from 0 to 1; a value of 0 marks the first DOWNLOADING report, which
        /// opens the progress dialog.
        /// </summary>
        private float updateProgress = 0.0f;


        public bool IsMajorVersionValid
        {
            get
            {
                return isMajorVersionValid;
            }
        }


        private bool isMinorVersionValid = false;
        public bool IsMinorVersionValid
        {
            get
            {
                return isMinorVersionValid;
            }
        }


        /// <summary>
        /// True only when both checks passed in the latest successful metadata response.
        /// </summary>
        public bool IsViverseHomeVersionVaild
        {
            get
            {
                return isMajorVersionValid && isMinorVersionValid;
            }
        }


        /// <summary>
        /// Set by GetViverseVersion. It is cleared when both checks pass, when the minor prompt is
        /// skipped or postponed, or when the user chooses not now. A failed response or a shown
        /// major prompt leaves it set.
        /// </summary>
        private bool isCheckingVersion = false;
        public bool IsCheckingVersion
        {
            get
            {
                return isCheckingVersion;
            }
        }


        /// <summary>
        /// Set on any response, including failures, and cleared when a new request starts.
        /// </summary>
        private bool isGotVersion = false;
        public bool IsGotVersion
        {
            get
            {
                return isGotVersion;
            }
        }


        private BasicVersionMetaInfo metaVersionInfo = null;
        /// <summary>
        /// ServerVersion from the latest successful metadata, or empty when none has arrived or the
        /// last request failed.
        /// </summary>
        public string LatestVersion
        {
            get
            {
                if (metaVersionInfo != null)
                    return metaVersionInfo.ServerVersion;
                else
                    return "";
            }
        }


        /// <summary>
        /// Armed by a failed check; Update then shows the prompt after 1.5 s spent in MyHome.
        /// </summary>
        private bool waitToShowCheckVersionDialog = false;
        private float waitToShowCheckVersionDialogTime = 0.0f;
        #endregion


        #region Check Business Version
        /// <summary>
        /// Caller continuation for the maintenance check, kept so it can run after the dialog is
        /// confirmed.
        /// </summary>
        private Action tempViverseBusinessMaintenceCallBack;
        /// <summary>
        /// Stores the continuation and requests maintenance metadata; the continuation always runs
        /// later from the callback path, either at once or after the notice is confirmed.
        /// </summary>
        public void RequestViverseBusinessMaintenance(Action callback)
        {
            tempViverseBusinessMaintenceCallBack = callback;
            Debug.Log("[VRMeetingVersionControlManager]:[GetViverseBusinessMaintenance]");
            WebServiceBulletinHelper webServiceBulletinHelper = new WebServiceBulletinHelper();
            webServiceBulletinHelper.GetViverseBusinessMaintenceMetaInfo(OnGetViverseBusinessMaintainMetaInfoCallback);
        }

        /// <summary>
        /// Runs the continuation immediately on an error result, outside the maintenance window, or
        /// when the dialog cannot be opened. Inside the window it opens the notice and defers the
        /// continuation to OnBulletinBoardConfirmEvent.
        /// </summary>
        private void OnGetViverseBusinessMaintainMetaInfoCallback(AccountBaseResult resultCallBack)
        {
            if (resultCallBack.nResultCode != 1)
            {
                Debug.LogError("[VRMeetingVersionControlManager]:[OnGetViverseBusinessMaintainMetaInfoCallback]: Error Result");
                tempViverseBusinessMaintenceCallBack?.Invoke();
            }
            else
            {
                // Start and end arrive as seconds since the Unix epoch and are converted to local
                // time so they compare directly with DateTime.Now.
                ViverseBusinessMaintenceMetaInfo metaInfo = (ViverseBusinessMaintenceMetaInfo)resultCallBack.GetResultObject();
                DateTime viderseStartDttm = ConvertLongToDateTime(metaInfo.startTime);
                DateTime viderseEndDttm = ConvertLongToDateTime(metaInfo.endTime);
                Debug.Log("[VRMeetingVersionControlManager]:[OnGetViverseBusinessMaintainMetaInfoCallback]: startTime = " + viderseStartDttm.ToString());
                Debug.Log("[VRMeetingVersionControlManager]:[OnGetViverseBusinessMaintainMetaInfoCallback]: endTime = " + viderseEndDttm.ToString());
                Debug.Log("[VRMeetingVersionControlManager]:[OnGetViverseBusinessMaintainMetaInfoCallback]: Now = " + DateTime.Now.ToString());

                // The window is half-open: the notice shows from startTime up to, but not at,
                // endTime.
                if (DateTime.Now >= viderseStartDttm && DateTime.Now < viderseEndDttm)
                {
                    Debug.Log("[VRMeetingVersionControlManager]:[OnGetViverseBusinessMaintainMetaInfoCallback]: Show maintenance dialogue");

                    // The dialog manager fills the field by reference; it stays null when the
                    // dialog could not be created.
                    VRMeetingDialogManager.instance.OpenViverseHomeDialogue(ref viverseBusinessMaintainDialogueController, "");
                    if (viverseBusinessMaintainDialogueController != null)
                    {
                        Vector3 position = UiGlobal.LobbyCommonMenuPos;
                        Vector3 eulerAngle = UiGlobal.LobbyCommonMenuEulerAngle;
                        viverseBusinessMaintainDialogueController.SetTransform(position, eulerAngle);

                        viverseBusinessMaintainDialogueController.SetTitleText(metaInfo.title);
                        viverseBusinessMaintainDialogueController.SetContentText(metaInfo.content);
                        viverseBusinessMaintainDialogueController.SetConfirmBtnText("Got it");
                        viverseBusinessMaintainDialogueController.SetConfirmCallback(OnConfirmViverseBusinessServerMaintain);
                        viverseBusinessMaintainDialogueController.ActiveSkipBtn(false);

                        // Closes the settings menu and broadcasts the notice title and content to
                        // other listeners.
                        EventBus.TriggerEvent(new PDSForceCloseSettingsMenuEvent(false));
                        EventBus.TriggerEvent(new ReceiveBulletinBoardInfoEvent(true, metaInfo.title, metaInfo.content));
                    }
                    else
                    {
                        Debug.Log("[VRMeetingVersionControlManager]:[OnGetViverseBusinessMaintainMetaInfoCallback]: Error dialogue");
                        tempViverseBusinessMaintenceCallBack?.Invoke();
                    }
                }
                else
                {
                    Debug.Log("[VRMeetingVersionControlManager]:[OnGetViverseBusinessMaintainMetaInfoCallback]: Not in time, don't show maintenance dialogue");
                    tempViverseBusinessMaintenceCallBack?.Invoke();
                }
            }
        }


        private ViverseHomeDialog viverseBusinessMaintainDialogueController; // 確認公告
        /// <summary>
        /// Confirm only raises the event; OnBulletinBoardConfirmEvent, subscribed in OnEnable,
        /// closes the dialog and resumes the caller.
        /// </summary>
        private void OnConfirmViverseBusinessServerMaintain()
        {
            Debug.Log("[VRMeetingVersionControlManager]:[OnConfirmViverseBusinessServerMaintain]");

            EventBus.TriggerEvent(new BulletinBoardConfirmEvent());
        }


        /// <summary>
        /// Appending seven zeros multiplies the seconds by 10,000,000 ticks per second, so 90
        /// becomes 900000000 ticks, 90 s after the epoch. Values above roughly 922 billion seconds
        /// make Int64.Parse throw OverflowException. The UTC result is converted to local time.
        /// </summary>
        private DateTime ConvertLongToDateTime(long d)
        {
            long tempTicks = Int64.Parse(d.ToString() + "0000000");
            TimeSpan tempTimeSpan = new TimeSpan(tempTicks);
            DateTime tempDateTime = UnixEpoch.AddTicks(tempTicks).ToLocalTime();
            return tempDateTime;
        }
        #endregion Check Business Version


        #region Check Viverse Version
        /// <summary>
        /// Marks a check in progress and requests version metadata;
        /// OnGetViverseVersionMetaInfoCallback handles the answer.
        /// </summary>
        public void GetViverseVersion()
        {
            Debug.Log("[VRMeetingVersionControlManager]:[GetViverseVersion]");

            isCheckingVersion = true;
            isGotVersion = false;


            WebServiceBulletinHelper webServiceBulletinHelper = new WebServiceBulletinHelper();
            webServiceBulletinHelper.GetVersionMetaInfo(OnGetViverseVersionMetaInfoCallback);
        }


        private void OnGetViverseVersionMetaInfoCallback(AccountBaseResult resultCallBack)
        {
            isGotVersion = true;
            if (resultCallBack.nResultCode != 1)
            {
                Debug.LogError("[VRMeetingVersionControlManager]:[OnGetViverseVersionMetaInfoCallback]: Fail");
                // On failure the validity flags keep their previous values, any running timer is
                // left as it is, and isCheckingVersion stays true.
                metaVersionInfo = null;
            }
            else
            {
                // The major check reads the metadata's client version and the minor check reads
                // its server version; see CheckMajorVersion and CheckMinorVersion.
                metaVersionInfo = (BasicVersionMetaInfo)resultCallBack.GetResultObject();
                isMajorVersionValid = CheckMajorVersion();
                isMinorVersionValid = CheckMinorVersion();

                if (isMajorVersionValid && isMinorVersionValid)
                {
                    Debug.Log("[VRMeetingVersionControlManager]:[OnGetViverseVersionMetaInfoCallback]: Success : MajorVersionValid && MinorVersionValid");

                    // Start Check Version
                    Debug.Log("[VRMeetingVersionControlManager]:[OnGetViverseVersionMetaInfoCallback]: CheckVersionPeriodically");

                    isCheckingVersion = false;
                }
                else
                {
                    Debug.Log("[VRMeetingVersionControlManager]:[OnGetViverseVersionMetaInfoCallback]: MajorVersionInvalid || MinorVersionInvalid");

                    // Arms the delayed prompt in Update, resetting the time so the 1.5 s delay
                    // starts again.
                    waitToShowCheckVersionDialogTime = 0.0f;
                    waitToShowCheckVersionDialog = true;
                }

                // Restarting the timer also records today's date, so the next automatic query
                // waits until the local date string changes.
                CheckVersionPeriodically();
                // Raised on every successful response, whether the checks passed or not.
                EventBus.TriggerEvent(new ViverseBusinessVersionCheckedEvent(metaVersionInfo));
            }
        }


        /// <summary>
        /// Returns false when the metadata's ClinetVersion is newer than the app in major.minor
        /// terms, e.g. 2.0 against app 1.9, or 1.6 against 1.5. Missing metadata or an empty value
        /// counts as passing. A failure here leads to the blocking prompt.
        /// </summary>
        private bool CheckMajorVersion()
        {
            if (metaVersionInfo == null)
            {
                Debug.LogWarning("[VRMeetingVersionControlManager]:[CheckMajorVersion] : Error: metaVersionInfo == null, return true");
                return true;
            }

            if (string.IsNullOrEmpty(metaVersionInfo.ClinetVersion))
            {
                Debug.LogWarning("[VRMeetingVersionControlManager]:[CheckMajorVersion] : Error: metaVersionInfo.ClinetVersion == null, return true");
                return true;
            }

            Debug.Log("[VRMeetingVersionControlManager]:[CheckMajorVersion]: from server: " + metaVersionInfo.ClinetVersion);

            {
                string[] serverVersionArray = metaVersionInfo.ClinetVersion.Split('.');

                Debug.Log("[VRMeetingVersionControlManager]:[CheckMajorVersion]: from client: " + Version.majorVersion.ToString() + "." + Version.minorVersion.ToString());

                //  Major
                if (Int32.Parse(serverVersionArray[0]) > Version.majorVersion)
                {
                    Debug.Log("[VRMeetingVersionControlManager]:[CheckMajorVersion]: server major version > client major version");
                    return false;
                }
                else
                {
                    //  Major == Major
                    if (Int32.Parse(serverVersionArray[0]) == Version.majorVersion)
                    {
                        //  Minor
                        if (Int32.Parse(serverVersionArray[1]) > Version.minorVersion)
                        {
                            Debug.Log("[VRMeetingVersionControlManager]:[CheckMajorVersion]: server major version = client major version, but server minor version > client minor version");
                            return false;
                        }
                    }
                }
            }

            Debug.Log("[VRMeetingVersionControlManager]:[CheckMajorVersion]: Pass");
            return true;
        }


        /// <summary>
        /// Same comparison applied to the metadata's ServerVersion, and an empty value again
        /// passes. A failure here leads to the dismissible prompt rather than the blocking one.
        /// </summary>
        private bool CheckMinorVersion()
        {
            if (metaVersionInfo == null)
            {
                Debug.LogWarning("[VRMeetingVersionControlManager]:[CheckMinorVersion] : metaVersionInfo == null, return true");
                return true;
            }

            if (string.IsNullOrEmpty(metaVersionInfo.ServerVersion))
            {
                Debug.LogWarning("[VRMeetingVersionControlManager]:[CheckMinorVersion] : metaVersionInfo.ServerVersion == null, return true");
                return true;
            }

            Debug.Log("[VRMeetingVersionControlManager]:[CheckMinorVersion]: from server: " + metaVersionInfo.ServerVersion);

            {
                string[] serverVersionArray = metaVersionInfo.ServerVersion.Split('.');

                Debug.Log("[VRMeetingVersionControlManager]:[CheckMinorVersion]: from client: " + Version.majorVersion.ToString() + "." + Version.minorVersion.ToString());

                //  Major
                if (Int32.Parse(serverVersionArray[0]) > Version.majorVersion)
                {
                    Debug.Log("[VRMeetingVersionControlManager]:[CheckMinorVersion]: server major version > client major version");
                    return false;
                }
                else
                {
                    //  Major == Major
                    if (Int32.Parse(serverVersionArray[0]) == Version.majorVersion)
                    {
                        //  Minor
                        if (Int32.Parse(serverVersionArray[1]) > Version.minorVersion)
                        {
                            Debug.Log("[VRMeetingVersionControlManager]:[CheckMinorVersion]: server major version = client major version, but server minor version > client minor version");
                            return false;
                        }
                    }
                }
            }

            Debug.Log("[VRMeetingVersionControlManager]:[CheckMinorVersion]: Pass");
            return true;
        }


        /// <summary>
        /// Starts the delayed prompt coroutine in response to the version-dialog event.
        /// </summary>
        private void OnViverseHomeVersionDialogEvent(ViverseHomeVersionDialogEvent evt)
        {
            StartCoroutine(DelayToShowInvalidVersionDialogue());
        }

        /// <summary>
        /// Waits one second of scaled game time and then reads the flags, so a result that changed
        /// during the wait is the one used; a failed major check takes precedence.
        /// </summary>
        IEnumerator DelayToShowInvalidVersionDialogue()
        {
            yield return new WaitForSeconds(1.0f);

            if (!isMajorVersionValid)
            {
                CheckToShowMajorDialog();
            }
            else if (!isMinorVersionValid)
            {
                CheckToShowMinorDialog();
            }
        }


        /// <summary>
        /// Closes the maintenance notice when both the manager and the dialog exist, then runs the
        /// stored continuation, which runs even if nothing was open.
        /// </summary>
        private void OnBulletinBoardConfirmEvent(BulletinBoardConfirmEvent theEvent)
        {
            Debug.Log("[VRMeetingVersionControlManager::OnBulletinBoardConfirmEvent]");

            if (VRMeetingDialogManager.instance != null && viverseBusinessMaintainDialogueController != null)
                VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref viverseBusinessMaintainDialogueController);

            tempViverseBusinessMaintenceCallBack?.Invoke();

        }


        /// <summary>
        /// Opens the shared dialog using localization keys. A cancel button appears only when both
        /// its key and callback are given, and the same holds for the link; empty keys with null
        /// callbacks give a single-button dialog, which the major prompts use to block. If opening
        /// fails, it logs and returns with no dialog.
        /// </summary>
        private void ShowUpdateDialogue(string sTitleKey, string sContentKey, string sConfirmBtnKey, Action confirmCallback, string sCancelBtnKey, Action cancelCallback, string sUrlKey, Action urlCallback)
        {
            VRMeetingDialogManager.instance.OpenViverseHomeDialogue(ref versionConfirmDialogue, sTitleKey);
            if (versionConfirmDialogue == null)
            {
                Debug.LogError("[VRMeetingVersionControlManager]:ShowUpdateDialogue: Error");
                return;
            }
            // Keeps the dialog in front of the player as they move; the call is repeated after the
            // buttons are configured.
            versionConfirmDialogue.SetAlwaysMoveInFrontOfPlayer(true);

            versionConfirmDialogue.SetTitleKey(sTitleKey);
            versionConfirmDialogue.SetContentKey(sContentKey);

            versionConfirmDialogue.SetConfirmBtnKey(sConfirmBtnKey);
            versionConfirmDialogue.SetConfirmCallback(confirmCallback);

            if (string.IsNullOrEmpty(sCancelBtnKey) || cancelCallback == null)
            {
                versionConfirmDialogue.ActiveSkipBtn(false);
            }
            else
            {
                versionConfirmDialogue.ActiveSkipBtn(true);
                versionConfirmDialogue.SetCancelBtnKey(sCancelBtnKey);
                versionConfirmDialogue.SetCancelCallback(cancelCallback);
            }

            if (string.IsNullOrEmpty(sUrlKey) || urlCallback == null)
            {
                versionConfirmDialogue.ActiveURL(false);
            }
            else
            {
                versionConfirmDialogue.ActiveURL(true);
                versionConfirmDialogue.SetUrlKey(sUrlKey);
                versionConfirmDialogue.SetUrlCallback(urlCallback);
            }
            versionConfirmDialogue.SetAlwaysMoveInFrontOfPlayer(true);
        }


        /// <summary>
        /// Blocking prompt: on the Eyra headset, Update installs in place through OnGoToUpdate; on
        /// other devices it opens the download page.
        /// </summary>
        private void ShowAutoMajorVersionDialog()
        {
            if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra)
            {
                ShowUpdateDialogue(  //  強制更新 使用手機版的何按更新按鈕
                    "STRING_MessageMenu_VersionCheck_Title_Block",
                    "STRING_Viverse_MessageMenu_Message_VersionCheck_Block_Eyra",
                    "STRING_MessageMenu_Btn_VersionCheck_Update",
                    OnGoToUpdate,
                    "",
                    null,
                    "",
                    null);
            }
            else
            {
                ShowUpdateDialogue(  //  強制更新
                    "STRING_MessageMenu_VersionCheck_Title_Block",
                    "STRING_Viverse_MessageMenu_Message_VersionCheck_Block_PCVR",
                    "STRING_MessageMenu_Btn_VersionCheck_Update",
                    OnConfirmPCUpdate,
                    "",
                    null,
                    "",
                    null);
            }
        }


        /// <summary>
        /// Blocking prompt used in VR mode: the only button quits the app, and the link opens the
        /// download site without closing the dialog.
        /// </summary>
        private void ShowManualMajorVersionDialog()
        {
            ShowUpdateDialogue(     //  強制更新-未允許自動下載
                "STRING_MessageMenu_VersionCheck_Title_Block",                           //  強制更新
                "STRING_Viverse_MessageMenu_Message_VersionCheck_Block_PCVR",
                "STRING_BtnHint_QuitApp",                                               //  退出
                OnQuitAPP,
                "",
                null,
                "STRING_Viverse_MessageMenu_Link_GoWebsite",
                OnClickGotoWebsite);
        }


        /// <summary>
        /// Dismissible prompt: update opens the download page, while not now postpones the prompt
        /// for the rest of the day through OnCancelUpdate.
        /// </summary>
        private void ShowMinorVersionDialog()
        {
            ShowUpdateDialogue(     //  檢查更新
                "STRING_MessageMenu_VersionCheck_Title_NonBlock",
                "STRING_Viverse_MessageMenu_Message_VersionCheck_NonBlock_PCVR",
                "STRING_MessageMenu_Btn_VersionCheck_Update",
                OnConfirmPCUpdate,
                "STRING_MessageMenu_Btn_NotNow",
                OnCancelUpdate,
                "",
                null);
        }


        private void OnGoToUpdate()
        {
            Debug.Log("[VRMeetingVersionControlManager]::[OnGoToUpdate]");
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref versionConfirmDialogue);

            // Reset so that the first DOWNLOADING report opens the progress dialog.
            updateProgress = 0.0f;

            // update Viverse Home
            SocialManager.instance.InstallViverseHome(OnAppUpdateStatusChanged);
        }


        /// <summary>
        /// Receives install progress reports; only DOWNLOADING changes the UI, while DOWNLOADED and
        /// INSTALLED are just logged.
        /// </summary>
        private void OnAppUpdateStatusChanged(AccountBaseResult abResult)
        {
            if (abResult.nResultCode == 1)
            {
                VRSAppProperty app = abResult.GetResultObject() as VRSAppProperty;
                if (app == null)
                {
                    Debug.Log("[VRMeetingVersionControlManager]::[OnAppUpdateStatusChanged]: Fail");
                    return;
                }

                // APP更新狀態
                if (app.eState == eAppState.DOWNLOADING)
                {
                    if (updateProgress == 0.0f)
                    {
                        ShowUpdateDialogue(     //  Downloading...
                            "STRING_MessageMenu_Title_VersionCheck_Restart",
                            "STRING_MessageMenu_Message_VersionCheck_Restart",
                            "STRING_MessageMenu_Btn_GotIt",
                            ()
                            => { VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref versionConfirmDialogue); },
                            "",
                            null,
                            "",
                            null);
                    }

                    // For example, 25 of 100 bytes gives 0.25, shown as 25% above the localized
                    // text; the int cast truncates, so 0.999 shows 99%.
                    updateProgress = app.DownloadedSize / (float)app.FileSize;

                    if (versionConfirmDialogue != null)
                    {
                        // The base text is re-read from the localization table on each report, so
                        // the percentage prefix replaces the previous one instead of piling up.
                        string contentLine = LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_VersionCheck_Restart");
                        contentLine = ((int)(updateProgress * 100)).ToString() + "%" + "\n" + contentLine;
                        versionConfirmDialogue.SetContentText(contentLine);
                    }
                }
                else if (app.eState == eAppState.DOWNLOADED)
                {
                    Debug.Log("[VRMeetingVersionControlManager]::[OnAppUpdateStatusChanged]: DOWNLOADED");
                }
                else if (app.eState == eAppState.INSTALLED)
                {
                    Debug.Log("[VRMeetingVersionControlManager]::[OnAppUpdateStatusChanged]: INSTALLED");
                }
            }
            else
            {
                Debug.Log("[VRMeetingVersionControlManager]::[OnAppUpdateStatusChanged]: Fail");
            }
        }


        /// <summary>
        /// Closes the dialog and opens the launcher's library scene through an Android deep link.
        /// </summary>
        private void OnConfirmToVRS()
        {
            Debug.Log("[VRMeetingVersionControlManager]::[OnConfirmToVRS]");

            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref versionConfirmDialogue);
            AndroidIntentUtils.LaunchLauncherScene("DeepLink.Library");
        }


        private void OnConfirmPCUpdate()
        {
            Debug.Log("[VRMeetingVersionControlManager]::[OnConfirmPCUpdate]");

            // China SKU builds use a separate download link.
            if (Version.IsChinaSku)
            {
                Debug.Log("[VRMeetingVersionControlManager]::[OnConfirmPCUpdate] : CN");
                Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFBCN);
            }
            else 
            {
                Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFB);
            }

            // Replaces the prompt with a notice whose only button quits the app.
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref versionConfirmDialogue);
            ShowUpdateDialogue(     //  下載進行中
                "STRING_MessageMenu_Title_VersionCheck_DesktopUpdate",
                "STRING_MessageMenu_Message_VersionCheck_DesktopUpdate",
                "STRING_MessageMenu_Btn_OK",
                OnQuitAPP,
                "",
                null,
                "",
                null);
        }


        /// <summary>
        /// Closes the prompt, saves today's date as the postponement when saved data exists, and
        /// ends the check.
        /// </summary>
        private void OnCancelUpdate()
        {
            Debug.Log("[VRMeetingVersionControlManager]::[OnCancelUpdate]");
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref versionConfirmDialogue);

            if (VRMeetingDataManager.instance.PersonalSavedData != null)
            {
                if (VRMeetingDataManager.instance.PersonalSavedData.TotalData != null)
                {
                    // Stored in the same yyyy/MM/dd format that CheckToShowMinorDialog compares,
                    // which suppresses the minor prompt until the date changes. The '/' becomes
                    // the current culture's date separator, so the writer and the reader must use
                    // the same culture.
                    VRMeetingDataManager.instance.PersonalSavedData.TotalData.VersionCheckLaterDate = DateTime.Now.ToString("yyyy/MM/dd");
                    VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
                }
            }

            isCheckingVersion = false;
        }


        /// <summary>
        /// Opens the download site but leaves the dialog up, so a blocking prompt stays in place.
        /// </summary>
        private void OnClickGotoWebsite()
        {
            Debug.Log("[VRMeetingVersionControlManager]::[OnClickGotoWebsite]");
            if (Version.IsChinaSku)
            {
                Debug.Log("[VRMeetingVersionControlManager]::[OnConfirmPCUpdate] : CN");
                Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFBCN);
            }
            else
            {
                Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFB);
            }
        }


        /// <summary>
        /// Exits through the error-handling manager.
        /// </summary>
        private void OnQuitAPP()
        {
            VRMeetingErrorHandlingManager.instance.StopApplication();
        }


        /// <summary>
        /// Records today's date and replaces any running timer with a new one-minute timer.
        /// </summary>
        private void CheckVersionPeriodically()
        {
            periodicallyCheckDate = DateTime.Now.ToString("yyyy/MM/dd");
            Debug.Log("[VRMeetingVersionControlManager]::[CheckVersionPeriodically] : Start : Date : " + periodicallyCheckDate);

            // Any earlier timer is stopped and dropped, so only one keeps ticking.
            if (timerCheckVersion != null)
            {
                timerCheckVersion.Stop();
                timerCheckVersion.Enabled = false;
                timerCheckVersion = null;
            }

            timerCheckVersion = new Timer();
            timerCheckVersion.Enabled = true;
            // AutoReset keeps its default, so the timer fires every minute until it is stopped.
            timerCheckVersion.Interval = timeInterval; // 60000 ms = 1 min
            timerCheckVersion.Start();
            // The handler only raises the flag; attaching it after Start still comes before the
            // first tick, which arrives a full interval later.
            timerCheckVersion.Elapsed += (source, e) => { isCheckVersionTimerElapsed = true; };
        }


        /// <summary>
        /// Runs from Update each minute and queries again only when the local date differs from the
        /// stored one: a date stored at 23:59:30 and a tick at 00:00:30 trigger a query. The date
        /// is updated first so later ticks do nothing until the response restarts the timer. The
        /// parameters are unused, and Update passes null.
        /// </summary>
        private void OnCheckVersionPeriodically(System.Object source, ElapsedEventArgs e)
        {
            if (DateTime.Now.ToString("yyyy/MM/dd") != periodicallyCheckDate)
            {
                Debug.Log("[VRMeetingVersionControlManager]::[OnCheckVersionPeriodically] : Check Version Again");
                periodicallyCheckDate = DateTime.Now.ToString("yyyy/MM/dd");
                GetViverseVersion();
            }
        }


        /// <summary>
        /// Does nothing when the major check passed. Non-VR viewer mode raises an overlay event for
        /// the client version, while VR mode shows the blocking dialog. isCheckingVersion is left
        /// set.
        /// </summary>
        public void CheckToShowMajorDialog()
        {
            if (!isMajorVersionValid)
            {
                if (VRSystem.instance.IsNonVRMode)
                {
                    EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.ClientVersion, VersionCheckOverlayDisplayMethod.Open, VersionCheckOverlayTarget.ViewerOnly));
                }
                else
                {
                    ShowManualMajorVersionDialog();
                }
            }
        }


        /// <summary>
        /// Checks three gates in order: a valid minor version, a disabled always-ask setting, and a
        /// postponement saved today. Each one ends the check and clears isCheckingVersion.
        /// Otherwise viewer mode raises an overlay event and VR mode shows the dismissible dialog.
        /// </summary>
        public void CheckToShowMinorDialog()
        {
            if (isMinorVersionValid)
            {
                Debug.Log("[VRMeetingVersionControlManager]:CheckToShowMinorDialog: Minor version is valid");
                isCheckingVersion = false;
                return;
            }

            if (!PDSSettingsUtils.GetAlwaysAskVersionCheck())
            {
                Debug.Log("[VRMeetingVersionControlManager]:CheckToShowMinorDialog: PDSSettingsUtils.GetAlwaysAskVersionCheck() == false, return");
                isCheckingVersion = false;
                return;
            }

            // True only when the saved postponement date equals today's string; missing saved data
            // counts as not postponed and is logged as an error.
            bool maybeLater = false;

            if (VRMeetingDataManager.instance.PersonalSavedData != null)
            {
                if (VRMeetingDataManager.instance.PersonalSavedData.TotalData != null)
                {
                    if (!string.IsNullOrEmpty(VRMeetingDataManager.instance.PersonalSavedData.TotalData.VersionCheckLaterDate))
                    {
                        string savedDate = VRMeetingDataManager.instance.PersonalSavedData.TotalData.VersionCheckLaterDate;
                        Debug.Log("[VRMeetingVersionControlManager]:CheckToShowMinorDialog: Last Date: " + savedDate);
                        if (savedDate == DateTime.Now.ToString("yyyy/MM/dd"))
                        {
                            Debug.Log("[VRMeetingVersionControlManager]:CheckToShowMinorDialog: maybeLater = true");
                            maybeLater = true;
                        }
                    }
                }
                else
                {
                    Debug.LogError("[VRMeetingVersionControlManager]:CheckToShowMinorDialog: Maybe later: False: TotalData == null");
                }
            }
            else
            {
                if (VRMeetingDataManager.instance.PersonalSavedData == null)
                {
                    Debug.LogError("[VRMeetingVersionControlManager]:CheckToShowMinorDialog: Maybe later: False: PersonalSavedData == null");
                }
                else if (VRMeetingDataManager.instance.PersonalSavedData.TotalData == null)
                {
                    Debug.LogError("[VRMeetingVersionControlManager]:CheckToShowMinorDialog: Maybe later: False: TotalData == null");
                }
            }


            if (!maybeLater)
            {
                if (VRSystem.instance.IsNonVRMode)
                {
                    // Note : 這裡只有 viewer 會跑到
                    Debug.Log("[VRMeetingVersionControlManager]:CheckToShowMinorDialog: Need notify user in viewer mode. ");
                    // On macOS the overlay waits until the update manager reports the disk image
                    // ready; otherwise nothing is shown this time.
                    if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
                    {
                        // Mac 下載器要完成才會通知玩家
                        if (VRMeetingMacUpdateManager.instance != null && VRMeetingMacUpdateManager.instance.IsTargetDmgReady)
                        {
                            EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.ServerVersion,
                                                                                VersionCheckOverlayDisplayMethod.Open,
                                                                                VersionCheckOverlayTarget.ViewerOnly));
                        }
                        else
                        {
                            Debug.Log("[VRMeetingVersionControlManager]:CheckToShowMinorDialog: File not ready.");
                        }
                    }
                    else
                    {
                        EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.ServerVersion,
                                                                            VersionCheckOverlayDisplayMethod.Open,
                                                                            VersionCheckOverlayTarget.ViewerOnly));
                    }
                }
                else
                {
                    ShowMinorVersionDialog();
                }
            }
            else
            {
                Debug.Log("[VRMeetingVersionControlManager]:CheckToShowMinorDialog: Don't show minor dialogue because of maybe later");
                isCheckingVersion = false;
            }
        }


        /// <summary>
        /// Shows the minor prompt directly, skipping the setting and postponement gates of
        /// CheckToShowMinorDialog, and leaves isCheckingVersion unchanged.
        /// </summary>
        public void CheckMinorVersionDialog()
        {
            if (!isMinorVersionValid)
            {
                Debug.Log("[VRMeetingVersionControlManager]::[CheckMinorVersionDialog] : Show Minor Version Invalid Dialog");

                if (VRSystem.instance.IsNonVRMode)
                {
                    EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.ServerVersion, VersionCheckOverlayDisplayMethod.Open, VersionCheckOverlayTarget.ViewerOnly));
                }
                else
                {
                    ShowMinorVersionDialog();
                }
            }
        }
        #endregion Check Viverse Version
    }
}
