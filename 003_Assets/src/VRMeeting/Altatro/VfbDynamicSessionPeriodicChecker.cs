/*
 * Keeps the local user's standing in the current space's scheduled dynamic sessions up to date.
 * Once started, a coroutine re-fetches the day's sessions from the parent device every checkPeriod
 * seconds. OnGetSessionsComplete then picks the session running now, stores it in shared session
 * data and asks the web service whether the user is valid for it. Any session starting within
 * aboutEndTime seconds gets its own delayed validity check shortly before it begins. A valid
 * answer may show a one-time about-to-end reminder, and an invalid one schedules a forced leave.
 * Resuming the app restarts the whole cycle, and destroying the component stops it.
 */
using CommonComponent;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Notification;
using VRMeeting.TimeUtils;
using VRMeeting.Users;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.VFB.Events;

namespace VRMeeting.Altatro
{
    public class VfbDynamicSessionPeriodicChecker : MonoBehaviour
    {
        /// <summary>
        /// Source of the cached session list; it must be set through SetParentDevice before
        /// CheckSessionsPeriodically, because the polling coroutine calls it on its first frame.
        /// </summary>
        private ViverseForBusinessDevice parentDevice;
        private Coroutine checkSessionsCoroutine;
        private Coroutine delayCheckNextComingSessionCoroutine;
        private Coroutine delayKickOutCoroutine;
        /// <summary>
        /// Session whose start &lt;= now &lt; end on the last poll; the validation callbacks read
        /// this field when the response arrives, not the session the request was made for.
        /// </summary>
        private DynamicSessionData curDynamicSessionData;
        private DynamicSessionData nextComingDynamicSessionData;
        /// <summary>
        /// Seconds between session fetches.
        /// </summary>
        private readonly int checkPeriod = 180;
        /// <summary>
        /// Seconds used for two windows: how close to its end the current session must be for the
        /// reminder, and how soon a later session must start to get a pre-start check.
        /// </summary>
        private readonly int aboutEndTime = 300;
        /// <summary>
        /// How many seconds before a later session starts its validity check is sent.
        /// </summary>
        private readonly int checkNextComingSessionBeforeSecs = 10;
        /// <summary>
        /// Ids that already got the about-to-end reminder, so each session shows it at most once;
        /// cleared only in OnDestroy.
        /// </summary>
        private List<long> shownAboutEndReminderSessionIds = new List<long>();
        /// <summary>
        /// Last known creator flag, kept so the change event fires only on transitions.
        /// </summary>
        private bool isSelfUserCurDynamicSessionCreator;


        private void Awake()
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][Awake][Enter]");

            // Resuming from pause restarts polling through OnAppPause; the manager instance is
            // used here without a null check, unlike in OnDestroy.
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(
                VRMeetingAppLifeCyclePriority.DynamicSessionInvitedChecker, OnAppPause);

            Debug.Log("[VfbDynamicSessionPeriodicChecker][Awake][Leave]");
        }

        public void SetParentDevice(ViverseForBusinessDevice inDevice)
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][SetParentDevice][Enter]");

            parentDevice = inDevice;

            Debug.Log("[VfbDynamicSessionPeriodicChecker][SetParentDevice][Leave]");
        }

        void OnDestroy()
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][OnDestroy][Enter]");

            curDynamicSessionData = null;
            nextComingDynamicSessionData = null;

            shownAboutEndReminderSessionIds.Clear();

            // The lifecycle manager may already be gone during teardown, so unregistering is
            // guarded.
            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(
                    VRMeetingAppLifeCyclePriority.DynamicSessionInvitedChecker, OnAppPause);
            }

            StopAndClearCoroutine(checkSessionsCoroutine);
            StopAndClearCoroutine(delayCheckNextComingSessionCoroutine);
            StopAndClearCoroutine(delayKickOutCoroutine);

            Debug.Log("[VfbDynamicSessionPeriodicChecker][OnDestroy][Leave]");
        }

        public void CheckSessionsPeriodically()
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][CheckSessionsPeriodically][Enter]");

            // All three coroutines are stopped first so a restart, such as after an app resume,
            // does not leave an old poll loop, pending pre-start check or kick-out timer running.
            StopAndClearCoroutine(checkSessionsCoroutine);
            StopAndClearCoroutine(delayCheckNextComingSessionCoroutine);
            StopAndClearCoroutine(delayKickOutCoroutine);

            checkSessionsCoroutine = StartCoroutine(CheckSessionsCoroutine());

            Debug.Log("[VfbDynamicSessionPeriodicChecker][CheckSessionsPeriodically][Leave]");
        }

        IEnumerator CheckSessionsCoroutine()
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][CheckSessionsCoroutine]");

            // Starting the timer at checkPeriod makes the first fetch happen on the first frame
            // with a positive deltaTime instead of after a full period.
            float tempTimer = this.checkPeriod;
            while (true)
            {
                // Uses scaled deltaTime, unlike the delay coroutines below, which count unscaled
                // time.
                tempTimer += UnityEngine.Time.deltaTime;
                if (tempTimer > this.checkPeriod)
                {
                    Debug.Log("[VfbDynamicSessionPeriodicChecker][CheckSessionsCoroutine] Try to get dynamic sessions of this space then check user is valid or not");
                    // The fetch is asynchronous; OnGetSessionsComplete reads the refreshed
                    // parentDevice.CacheDynamicSessions when it is called back.
                    parentDevice.GetOneDayDynamicSessionsOfCurDynamicSpace(OnGetSessionsComplete);
                    tempTimer = 0;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Classifies every cached session against one timestamp taken at entry. The reminder
        /// arithmetic treats timestamps as seconds. If several sessions overlap now, each sends its
        /// own validation request and the field keeps the last one seen.
        /// </summary>
        void OnGetSessionsComplete()
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][OnGetSessionsComplete][Enter]");

            long curTime = TimeUtility.GetCurTimeStamp();
            bool isCurDynamicSessionExists = false;
            foreach (var kv in parentDevice.CacheDynamicSessions)
            {
                Debug.Log("[VfbDynamicSessionPeriodicChecker][OnGetSessionsComplete] Check session : " + kv.Value.id +
                    ", start time : " + kv.Value.sessionStartTime + ", end time : " + kv.Value.sessionEndTime + ", cur time : " + curTime);

                // Check for cur
                if (curTime >= kv.Value.sessionStartTime && curTime < kv.Value.sessionEndTime)
                {
                    isCurDynamicSessionExists = true;

                    Debug.Log("[VfbDynamicSessionPeriodicChecker][OnGetSessionsComplete] Current session : " + kv.Value.id + ", check user is invited or not");

                    curDynamicSessionData = kv.Value;
                    VRMeetingDataManager.instance.SessionData.SetVfbDynamicSessionData(this.curDynamicSessionData);

                    // An empty creator id never matches, so the user is treated as not the
                    // creator.
                    if (!string.IsNullOrEmpty(this.curDynamicSessionData.creatorAccountId) &&
                        this.curDynamicSessionData.creatorAccountId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    {
                        SetIsSelfUserCurDynamicSessionCreator(true);
                    }
                    else
                    {
                        SetIsSelfUserCurDynamicSessionCreator(false);
                    }

                    VRMeeting.Data.RetrieveUserValidationStatusInputModel inModel = new VRMeeting.Data.RetrieveUserValidationStatusInputModel();
                    inModel.sessionId = kv.Value.id;
                    VrMeetingWebServiceHelperForVfbDynamicSession webHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
                    webHelper.RetrieveUserValidationOfDynamicSessionRequest(
                        inModel,
                        RetrieveUserValidationOfDynamicSessionComplete,
                        RetrieveUserValidationOfDynamicSessionFailed);
                }

                // Check for later
                if (kv.Value.sessionStartTime - curTime > 0 && kv.Value.sessionStartTime - curTime <= this.aboutEndTime)
                {
                    Debug.Log("[VfbDynamicSessionPeriodicChecker][OnGetSessionsComplete] Next coming session : " + kv.Value.id);

                    CheckNextComingSession(kv.Value);
                }
            }

            // With no running session, the shared data and creator flag are reset and telemetry
            // reports id 0.
            if (!isCurDynamicSessionExists)
            {
                //Send telemetry with no current dynamic sessionId
                EventBus.TriggerEvent(new TelemetryCurrentDynamicSessionIdEvent(0));

                Debug.Log("[VfbDynamicSessionPeriodicChecker][OnGetSessionsComplete] No dynamic session now");
                VRMeetingDataManager.instance.SessionData.SetVfbDynamicSessionData(null);
                SetIsSelfUserCurDynamicSessionCreator(false);
            }

            Debug.Log("[VfbDynamicSessionPeriodicChecker][OnGetSessionsComplete][Leave]");
        }

        /// <summary>
        /// Handles the validity answer for the current session. The body is compared with a
        /// JSON-quoted string, so a bare valid without quotes takes the invalid branch.
        /// </summary>
        void RetrieveUserValidationOfDynamicSessionComplete(string inStr)
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][RetrieveUserValidationOfDynamicSessionComplete][Enter]");

            if (inStr == "\"valid\"")
            {
                Debug.Log("[VfbDynamicSessionPeriodicChecker][RetrieveUserValidationOfDynamicSessionComplete] User is invited, check if the session is about end or not");

                // The reminder fires once per session id and only while 0 to aboutEndTime seconds
                // remain; the remaining time is read fresh for each part of the check.
                if (this.curDynamicSessionData != null &&
                    !shownAboutEndReminderSessionIds.Contains(this.curDynamicSessionData.id) &&
                    this.curDynamicSessionData.sessionEndTime - (TimeUtility.GetCurTimeStamp()) >= 0 &&
                    this.curDynamicSessionData.sessionEndTime - (TimeUtility.GetCurTimeStamp()) <= this.aboutEndTime)
                {
                    shownAboutEndReminderSessionIds.Add(this.curDynamicSessionData.id);

                    Debug.Log("[VfbDynamicSessionPeriodicChecker][RetrieveUserValidationOfDynamicSessionComplete] Session is about end, " +
                        "id : " + this.curDynamicSessionData.id +
                        ", cur time : " + TimeUtility.GetCurTimeStamp() +
                        ", end time : " + this.curDynamicSessionData.sessionEndTime);

                    // Remaining time is floored to whole minutes, for example 250 seconds left
                    // gives floor(250 / 60) = 4.
                    string tempStr = string.Format(
                        LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_AboutEnd"),
                        Mathf.FloorToInt((this.curDynamicSessionData.sessionEndTime - (TimeUtility.GetCurTimeStamp())) / 60.0f).ToString());

                    EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Notice, tempStr, false));
                }

                if (this.curDynamicSessionData != null)
                {
                    //Send telemetry with specific dynamic sessionId
                    EventBus.TriggerEvent(new TelemetryCurrentDynamicSessionIdEvent(this.curDynamicSessionData.id));
                }
            }
            else
            {
                Debug.Log("[VfbDynamicSessionPeriodicChecker][RetrieveUserValidationOfDynamicSessionComplete] User is NOT invited");
                // An invalid user loses the session data and creator flag at once, then gets a
                // fixed 15-second grace period before being forced out.
                VRMeetingDataManager.instance.SessionData.SetVfbDynamicSessionData(null);
                SetIsSelfUserCurDynamicSessionCreator(false);

                StopAndClearCoroutine(delayKickOutCoroutine);
                delayKickOutCoroutine = StartCoroutine(DelayKickOut(15.0f));

                //Send telemetry with no current dynamic sessionId
                EventBus.TriggerEvent(new TelemetryCurrentDynamicSessionIdEvent(0));
            }

            Debug.Log("[VfbDynamicSessionPeriodicChecker][RetrieveUserValidationOfDynamicSessionComplete][Leave]");
        }

        /// <summary>
        /// Also serves as the failure callback for the pre-start check, so a failed check on an
        /// upcoming session clears the current session data too; no kick-out is scheduled.
        /// </summary>
        void RetrieveUserValidationOfDynamicSessionFailed(string inErr)
        {
            Debug.LogError("[VfbDynamicSessionPeriodicChecker][RetrieveUserValidationOfDynamicSessionFailed] Err : " + inErr);
            VRMeetingDataManager.instance.SessionData.SetVfbDynamicSessionData(null);
            SetIsSelfUserCurDynamicSessionCreator(false);
        }

        /// <summary>
        /// Schedules one validity check for an upcoming session, replacing any earlier pending one.
        /// </summary>
        void CheckNextComingSession(DynamicSessionData inData)
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][CheckNextComingSession][Enter] sessioin id : " + inData.id);

            // The check is aimed checkNextComingSessionBeforeSecs before the start, for example a
            // start 120 s away gives 120 - 10 = 110 s of delay.
            float delaySecs = inData.sessionStartTime - (TimeUtility.GetCurTimeStamp()) - this.checkNextComingSessionBeforeSecs;
            // A start closer than the lead time, for example 5 s away giving -5, falls back to a
            // 10-second delay, so that check runs after the session has begun.
            if (delaySecs < 0)
            {
                delaySecs = this.checkNextComingSessionBeforeSecs;
            }

            StopAndClearCoroutine(delayCheckNextComingSessionCoroutine);
            delayCheckNextComingSessionCoroutine = StartCoroutine(DelayCheckNextComingSessionCoroutine(inData, delaySecs));

            Debug.Log("[VfbDynamicSessionPeriodicChecker][CheckNextComingSession][Enter]");
        }

        IEnumerator DelayCheckNextComingSessionCoroutine(DynamicSessionData inData, float inDelay)
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][DelayCheckNextComingSessionCoroutine][Enter] inDelay : " + inDelay);

            float tempTimer = inDelay;
            // Counts down with unscaled time, so a changed time scale does not stretch the wait;
            // the loop always runs at least one frame.
            while (tempTimer >= 0.0f)
            {
                tempTimer -= UnityEngine.Time.unscaledDeltaTime;
                yield return null;
            }

            VRMeeting.Data.RetrieveUserValidationStatusInputModel inModel = new VRMeeting.Data.RetrieveUserValidationStatusInputModel();
            inModel.sessionId = inData.id;
            // Stored so the completion callback can work out the countdown to this session's
            // start.
            nextComingDynamicSessionData = inData;
            VrMeetingWebServiceHelperForVfbDynamicSession webHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            webHelper.RetrieveUserValidationOfDynamicSessionRequest(
                inModel, 
                RetrieveUserValidationOfNextComingDynamicSessionComplete,
                RetrieveUserValidationOfDynamicSessionFailed);

            Debug.Log("[VfbDynamicSessionPeriodicChecker][DelayCheckNextComingSessionCoroutine][Leave]");
        }

        /// <summary>
        /// Handles the answer for the upcoming session. A valid user needs nothing further, while
        /// an invalid one gets a countdown notification and a kick-out timed to the session start.
        /// </summary>
        void RetrieveUserValidationOfNextComingDynamicSessionComplete(string inStr)
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][RetrieveUserValidationOfNextComingDynamicSessionComplete][Enter] inStr : " + inStr);

            if (inStr == "\"valid\"")
            {
                Debug.Log("[VfbDynamicSessionPeriodicChecker][RetrieveUserValidationOfNextComingDynamicSessionComplete] User is valid for the next coming session");
            }
            else
            {
                Debug.Log("[VfbDynamicSessionPeriodicChecker][RetrieveUserValidationOfNextComingDynamicSessionComplete] User is NOT valid for the next coming session, try to leave space");

                // Countdown runs to the session start, clamped at 0; for example a check sent 10 s
                // early yields about 10 s.
                long countDownSecs = this.nextComingDynamicSessionData.sessionStartTime - TimeUtility.GetCurTimeStamp();
                if (countDownSecs < 0)
                {
                    countDownSecs = 0;
                }
                string tempStr = string.Format(LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_NotInvited"), countDownSecs.ToString());
                EventBus.TriggerEvent(new CreateOmniCommonCountdownNotificationEvent(OmniCommonNotificationView.NotificationIcon.Notice, countDownSecs, tempStr, false));
                
                StopAndClearCoroutine(delayKickOutCoroutine);
                delayKickOutCoroutine = StartCoroutine(DelayKickOut(countDownSecs));
            }

            // Cleared after both outcomes.
            this.nextComingDynamicSessionData = null;

            Debug.Log("[VfbDynamicSessionPeriodicChecker][RetrieveUserValidationOfNextComingDynamicSessionComplete][Leave]");
        }

        /// <summary>
        /// Forces the user out of the session after inDelay unscaled seconds; restarting polling
        /// stops a pending kick-out.
        /// </summary>
        IEnumerator DelayKickOut(float inDelay)
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][DelayKickOut][Enter] inDelay : " + inDelay);

            float tempTimer = inDelay;
            while (tempTimer >= 0.0f)
            {
                tempTimer -= UnityEngine.Time.unscaledDeltaTime;
                yield return null;
            }

            // One more frame is waited after the countdown before leaving.
            yield return null;

            DialogUtils.ForceLeaveSessionVFB(false);

            Debug.Log("[VfbDynamicSessionPeriodicChecker][DelayKickOut][Leave]");
        }

        void OnAppPause(bool inPause)
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][OnAppPause] inPause : " + inPause);

            // Only resuming triggers work, and it restarts the full cycle with an immediate fetch.
            if (!inPause)
            {
                CheckSessionsPeriodically();
            }
        }

        /// <summary>
        /// Stops the given coroutine if there is one; the null assignment affects only the
        /// parameter, and the caller's field keeps its value.
        /// </summary>
        void StopAndClearCoroutine(Coroutine inCoroutine)
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][StopAndClearCoroutine][Enter]");

            if (inCoroutine != null)
            {
                StopCoroutine(inCoroutine);
                inCoroutine = null;
            }

            Debug.Log("[VfbDynamicSessionPeriodicChecker][StopAndClearCoroutine][Leave]");
        }

        void SetIsSelfUserCurDynamicSessionCreator(bool isCreator)
        {
            Debug.Log("[VfbDynamicSessionPeriodicChecker][SetIsSelfUserCurDynamicSessionCreator][Enter] isCreator : " + isCreator);

            // The change event fires only when the flag actually flips, so repeated polls with the
            // same result stay quiet.
            if (this.isSelfUserCurDynamicSessionCreator != isCreator)
            {
                EventBus.TriggerEvent(new VfbSelfUserDynamicSessionCreatorChangedEvent());
            }
            this.isSelfUserCurDynamicSessionCreator = isCreator;

            Debug.Log("[VfbDynamicSessionPeriodicChecker][SetIsSelfUserCurDynamicSessionCreator][Leave]");
        }
    }
}
