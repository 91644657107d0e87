/*
 * Runs while enabled in a meeting room and polls the room's public-space schedule, warning users
 * before it closes and sending non-members back to their personal office. OnEnable starts two
 * asynchronous membership lookups, one for space member or owner and one for building owner, then
 * starts a coroutine. That coroutine waits for both lookups or a timeout and then requests the
 * public-space data by room token about every 120 seconds. Each response goes through
 * CheckAboutClosePublicSpace. Depending on membership and on how many seconds remain before
 * openEndTime, it shows a one-time closing-soon notice, a one-time leave prompt with a countdown,
 * or an immediate kick-out. The two "shown" flags and the coroutine handles are shared state: a
 * change to the schedule resets them, and OnDestroy stops the coroutines.
 */
using System.Collections;

using UnityEngine;

using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Notification;
using VRMeeting.TimeUtils;
using VRMeeting.Users;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Altatro
{
    /// <summary>
    /// Holds no public API. Its behavior starts in OnEnable and ends in OnDestroy.
    /// </summary>
    public class VfbPublicSpacePeriodicChecker : MonoBehaviour
    {
        /// <summary>
        /// Seconds of scaled game time between public-space requests, since Time.deltaTime is added
        /// to the timer and compared with this value.
        /// </summary>
        private readonly int checkPeriod = 120;
        /// <summary>
        /// Seconds before openEndTime at which the closing-soon notice starts; the code converts
        /// remaining seconds to minutes by dividing by 60, so 900 is 15 minutes.
        /// </summary>
        private readonly int aboutToCloseTime = 900;
        /// <summary>
        /// Seconds before openEndTime at which the leave prompt replaces the closing-soon notice,
        /// so 180 is 3 minutes. It must stay below aboutToCloseTime for the closing-soon window to
        /// exist.
        /// </summary>
        private readonly int askToLeaveTime = 180;

        /// <summary>
        /// Handle for the polling loop, kept so a restart or OnDestroy can stop it.
        /// </summary>
        private Coroutine checkPublicSpacesCoroutine;

        /// <summary>
        /// Last successfully parsed schedule. It stays null until a response parses, and a null
        /// value means the room is treated as not public.
        /// </summary>
        private PublicMeetingRoomData curMeetingRoomPublicSpaceData;
        /// <summary>
        /// True if either lookup found membership or ownership. Neither callback sets it back to
        /// false, so the order in which they finish does not matter.
        /// </summary>
        private bool isUserSpaceOrBuildingMember;
        /// <summary>
        /// Set by the space lookup's success callback or by the wait timeout. The polling loop does
        /// not start requesting until this and the building flag are both true.
        /// </summary>
        private bool isCheckedSpaceMember;
        private bool isCheckedBuildingMember;
        /// <summary>
        /// Makes the closing-soon notice fire once per schedule; it is reset when openEndTime or
        /// isOpen changes.
        /// </summary>
        private bool isAboutCloseNotificationShown;
        /// <summary>
        /// Makes the leave prompt fire once per schedule; it is reset under the same conditions as
        /// the closing-soon flag.
        /// </summary>
        private bool isForcedLeaveNotificationShown;
        /// <summary>
        /// Countdown that kicks a non-member out when it ends. A schedule change or OnDestroy stops
        /// it.
        /// </summary>
        private Coroutine countDownToKickoutUserCoroutine;
        private Coroutine delayShowUserCanStayNotificationCoroutine;

        #region Monobehaviour

        /// <summary>
        /// The membership lookups are started before the polling coroutine because that coroutine
        /// waits on their flags.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][OnEnable][Enter]");

            CheckUserIsSpaceOrBuildingMember();

            CheckPublicSpacesPeriodically();

            Debug.Log("[VfbPublicSpacePeriodicChecker][OnEnable][Leave]");
        }

        /// <summary>
        /// Stops all three coroutines so that none can fire a notification or a kick-out after the
        /// object is gone.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][OnDestroy][Enter]");
            if (checkPublicSpacesCoroutine != null)
            {
                StopCoroutine(checkPublicSpacesCoroutine);
                checkPublicSpacesCoroutine = null;
            }

            if (delayShowUserCanStayNotificationCoroutine != null)
            {
                StopCoroutine(delayShowUserCanStayNotificationCoroutine);
                delayShowUserCanStayNotificationCoroutine = null;
            }

            if (countDownToKickoutUserCoroutine != null)
            {
                StopCoroutine(countDownToKickoutUserCoroutine);
                countDownToKickoutUserCoroutine = null;
            }

            Debug.Log("[VfbPublicSpacePeriodicChecker][OnDestroy][Leave]");
        }

        #endregion

        private void CheckUserIsSpaceOrBuildingMember()
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][CheckUserIsSpaceOrBuildingMember][Enter]");

            // Cleared first so that only a positive answer from one of the two callbacks below
            // grants the right to stay.
            isUserSpaceOrBuildingMember = false;

            // check if user is space member
            CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                (VfbSpaceInfo inVfbUserInfos) =>
                {
                    Debug.Log("[VfbPublicSpacePeriodicChecker][CheckUserIsSpaceOrBuildingMember] GetSpaceInfo complete");
                    if (inVfbUserInfos != null &&
                        inVfbUserInfos.space != null)
                    {
                        // Either being a member or being the owner of the space counts. The early
                        // return skips the "not member" log, but both paths mark the space check
                        // as done.
                        if (inVfbUserInfos.space.is_member ||
                            inVfbUserInfos.space.is_owner)
                        {
                            Debug.Log("[VfbPublicSpacePeriodicChecker][CheckUserIsSpaceOrBuildingMember] User is this space member or owner");
                            isUserSpaceOrBuildingMember = true;
                            isCheckedSpaceMember = true;
                            return;
                        }
                    }

                    Debug.Log("[VfbPublicSpacePeriodicChecker][CheckUserIsSpaceOrBuildingMember] User is NOT this space member nor owner");

                    isCheckedSpaceMember = true;

                }, (ErrorResponse inErr) =>
                {
                    // The error path leaves isCheckedSpaceMember false, so only the timeout in the
                    // polling coroutine lets it continue after a failure.
                    Debug.LogError($"[VfbPublicSpacePeriodicChecker][CheckUserIsSpaceOrBuildingMember] GetSpaceInfo failed, err : {inErr.Msg}");

                }, true);

            // check if user is building owner
            CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingInfo(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
               (VfbBuildingInfo inVfbInfo) =>
               {
                   Debug.Log("[VfbPublicSpacePeriodicChecker][CheckUserIsSpaceOrBuildingMember] GetBuildingInfo complete");
                   // Only building ownership counts here; plain building membership is not read.
                   if (inVfbInfo != null &&
                        inVfbInfo.building_info != null &&
                        inVfbInfo.building_info.is_owner)
                   {
                       Debug.Log("[VfbPublicSpacePeriodicChecker][CheckUserIsSpaceOrBuildingMember] User is this building owner");
                       isUserSpaceOrBuildingMember = true;
                   }
                   else
                   {
                       Debug.Log("[VfbPublicSpacePeriodicChecker][CheckUserIsSpaceOrBuildingMember] User is NOT this building owner");
                   }

                   // Set on every success, whether or not the user is the owner. The error
                   // callback below does not set it.
                   isCheckedBuildingMember = true;
               }, (ErrorResponse inErr) =>
               {
                   Debug.LogError($"[VfbPublicSpacePeriodicChecker][CheckUserIsSpaceOrBuildingMember] GetBuildingInfo failed, err : {inErr.Msg}");
               }, true);
        }

        /// <summary>
        /// Stops any running poll before starting a new one, so that re-enabling the component does
        /// not leave two loops polling.
        /// </summary>
        private void CheckPublicSpacesPeriodically()
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][CheckPublicSpacesPeriodically][Enter]");

            if (checkPublicSpacesCoroutine != null)
            {
                StopCoroutine(checkPublicSpacesCoroutine);
                checkPublicSpacesCoroutine = null;
            }

            checkPublicSpacesCoroutine = StartCoroutine(CheckPublicSpacesCoroutine());

            Debug.Log("[VfbPublicSpacePeriodicChecker][CheckPublicSpacesPeriodically][Leave]");
        }

        /// <summary>
        /// Phase one waits for membership to be known so the first evaluation does not treat a
        /// member as a guest. Phase two polls forever until the coroutine is stopped.
        /// </summary>
        private IEnumerator CheckPublicSpacesCoroutine()
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][CheckPublicSpacesCoroutine]");

            // Wait budget of 5.0, reduced by Time.fixedUnscaledDeltaTime once per frame.
            float tempTimeout = 5.0f;
            while (!isCheckedSpaceMember ||
                !isCheckedBuildingMember)
            {
                tempTimeout -= Time.fixedUnscaledDeltaTime;
                if (tempTimeout <= 0.0f)
                {
                    // On timeout both flags are forced true, and membership keeps whatever value
                    // the callbacks have set by then, false if neither answered.
                    isCheckedSpaceMember = true;
                    isCheckedBuildingMember = true;

                    Debug.LogError("[VfbPublicSpacePeriodicChecker][CheckPublicSpacesCoroutine] Wait checking user is space or building member timeout");
                }

                yield return null;
            }

            // ignore first tick
            float tempTimer = checkPeriod;
            // The timer starts at checkPeriod, so the first frame pushes it past 120 and the first
            // request goes out right away instead of after a full period.
            while (true)
            {
                tempTimer += Time.deltaTime;
                if (tempTimer > checkPeriod)
                {
                    Debug.Log("[VfbPublicSpacePeriodicChecker][CheckPublicSpacesCoroutine] Try to get current public space");
                    // A new request object and web-service helper are built for every poll, with
                    // the current room token read fresh each time.
                    var tempInputData = new Data.RetrievePublicSpaceByTokenInputData();
                    tempInputData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                    var tempVrMtWsHelper = new VrMeetingWebServiceHelperForPublicSpace();
                    tempVrMtWsHelper.RetrievePublicSpaceByTokenRequest(
                        tempInputData,
                        OnRetrievePublicSpaceByTokenRequestComplete,
                        OnRetrievePublicSpaceByTokenRequestFailed);

                    // Reset right after sending, so the next request goes out 120 seconds later no
                    // matter when this response arrives.
                    tempTimer = 0.0f;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Parses the response and keeps the new schedule, then runs the closing check. The check
        /// also runs when parsing gives null, in which case the previous schedule, if any, is
        /// evaluated again.
        /// </summary>
        private void OnRetrievePublicSpaceByTokenRequestComplete(string inStr)
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][OnRetrievePublicSpaceByTokenRequestComplete][Enter]");

            var tempModel = JsonUtility.FromJson<PublicMeetingRoomData>(inStr);
            if (tempModel != null)
            {
                // admin changed the openEndTime, we need to rest the flag to make sure does response 3-second notification (isAboutCloseNotificationShown) and one button notification (isForcedLeaveNotificationShown)
                if (curMeetingRoomPublicSpaceData != null)
                {
                    // A new end time starts a fresh notification cycle. Both flags are cleared and
                    // any kick-out countdown is stopped, so a later or earlier closing is
                    // announced again.
                    if (curMeetingRoomPublicSpaceData.openEndTime != tempModel.openEndTime)
                    {
                        Debug.Log("[VfbPublicSpacePeriodicChecker][OnRetrievePublicSpaceByTokenRequestComplete] Admin changed the public space end time, reset the flags");

                        isAboutCloseNotificationShown = false;
                        isForcedLeaveNotificationShown = false;
                        if (countDownToKickoutUserCoroutine != null)
                        {
                            StopCoroutine(countDownToKickoutUserCoroutine);
                            countDownToKickoutUserCoroutine = null;
                        }
                    }

                    // Opening or closing the space from the admin side resets the notifications in
                    // the same way as a change of end time.
                    if (curMeetingRoomPublicSpaceData.isOpen != tempModel.isOpen)
                    {
                        Debug.Log("[VfbPublicSpacePeriodicChecker][OnRetrievePublicSpaceByTokenRequestComplete] Admin changed the public space open status, reset the flags");

                        isAboutCloseNotificationShown = false;
                        isForcedLeaveNotificationShown = false;
                        if (countDownToKickoutUserCoroutine != null)
                        {
                            StopCoroutine(countDownToKickoutUserCoroutine);
                            countDownToKickoutUserCoroutine = null;
                        }
                    }
                }

                // Stored only after the comparisons above, since they need the previous value.
                curMeetingRoomPublicSpaceData = tempModel;
            }

            // check if need to kick out user or not
            CheckAboutClosePublicSpace();

            // The log tag here says "ByTime", but the method handles the by-token response.
            Debug.Log("[VfbPublicSpacePeriodicChecker][OnRetrievePublicSpaceByTimeRequestComplete][Leave]");
        }

        private void OnRetrievePublicSpaceByTokenRequestFailed(string inErr)
        {
            Debug.LogWarning($"[VfbPublicSpacePeriodicChecker][OnRetrievePublicSpaceByTimeRequestFailed] inErr : {inErr}");
        }

        /// <summary>
        /// Decides what to do from the stored schedule and membership. Timestamps are compared as
        /// seconds, the same unit as aboutToCloseTime and askToLeaveTime.
        /// </summary>
        private void CheckAboutClosePublicSpace()
        {
            // space close soon UI behavior

            Debug.Log("[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace][Enter]");

            // A room with no parsed public-space data is left alone; nothing is shown and no one
            // is removed.
            if (curMeetingRoomPublicSpaceData == null)
            {
                Debug.Log("[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace][Leave] curMeetingRoomPublicSpaceData is null, this meeting room is not public space now");
                return;
            }

            long tempCurTime = TimeUtility.GetCurTimeStamp();
            Debug.Log($"[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] User is in public space, check it's in open period or not, and check the space is open or not, start time : {curMeetingRoomPublicSpaceData.openStartTime}, cur time : {tempCurTime}, end time : {curMeetingRoomPublicSpaceData.openEndTime}, isOpen : {curMeetingRoomPublicSpaceData.isOpen}");

            // Closed, not yet started, or already past its end time all count as out of the public
            // period.
            if (!curMeetingRoomPublicSpaceData.isOpen ||
                tempCurTime < curMeetingRoomPublicSpaceData.openStartTime ||
                tempCurTime > curMeetingRoomPublicSpaceData.openEndTime)
            {
                // user is in public space, but space is not open, process kick out logic
                Debug.Log("[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] This space is NOT opened to public, or NOT in public period");

                // Members and owners may stay when the space is not public, and they get no notice
                // from this branch.
                if (isUserSpaceOrBuildingMember)
                {
                    Debug.Log("[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] User is space or building member, so user can stay in space");
                }
                else
                {
                    Debug.Log("[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] User is NOT space nor building member, kick out");
                    // This branch runs on every poll, so a non-member present outside the public
                    // period is sent away on each check.
                    BackToPersonalOffice();
                }
            }
            else
            {
                // user is in public space, and space is opened
                // check if space is about to close
                long tempLeftTime = curMeetingRoomPublicSpaceData.openEndTime - tempCurTime;
                // Clamps to zero; within this branch the current time is not past openEndTime, so
                // the difference is already zero or more.
                if (tempLeftTime < 0)
                {
                    tempLeftTime = 0;
                }

                Debug.Log($"[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] Public space left time : {tempLeftTime}");

                // Example: 600 s left falls in 180 < 600 ≤ 900 and gives closing-soon; exactly 180
                // goes to the leave prompt; 901 or more does nothing.
                if (tempLeftTime <= aboutToCloseTime &&
                    tempLeftTime > askToLeaveTime)
                {
                    // user can stay a bit more, show notification
                    // 15 mins
                    ClosingSoonHandling(tempCurTime);
                }
                else if (tempLeftTime <= askToLeaveTime)
                {
                    // ask user to leave now
                    // between 3 mins and 0
                    AskLeaveHandling(tempLeftTime);
                }
                else
                {
                    // in public space and is in open time, but not the close soon time, do nothing
                    Debug.Log("[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] In public space open period and not near closing time, do nothing");
                }
            }
        }

        /// <summary>
        /// Shows the closing-soon notice once per schedule. Members get a plain warning; others get
        /// a warning with minutes left, plus a dialog if this is a container space where they have
        /// published windows.
        /// </summary>
        private void ClosingSoonHandling(long inCurTime)
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][ClosingSoonHandling] Public space is closing soon");

            if (!isAboutCloseNotificationShown)
            {
                Debug.Log($"[VfbPublicSpacePeriodicChecker][ClosingSoonHandling] isUserSpaceOrBuildingMember : {isUserSpaceOrBuildingMember}");

                // The space name comes from the organization meeting data for this token and falls
                // back to an empty string when that data is missing.
                var tempCurOrgMeetingRoomData = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
                string tempSpaceName = tempCurOrgMeetingRoomData == null ? "" : tempCurOrgMeetingRoomData.name;

                // Members get only the member text with the space name and no minute count, since
                // they are allowed to stay.
                if (isUserSpaceOrBuildingMember)
                {
                    // [Public space] Remind the admin when this space is closing in Space member View window

                    string tempMsg = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_PublicSpace_Close_Soon_SpaceMember"), tempSpaceName);
                    CommonComponent.EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Warning, tempMsg, defaultDisplayDuration:false, null, client:null));
                }
                else
                {
                    // personal office user 3-second notification
                    string tempOrgMeetingType = "";
                    if (tempCurOrgMeetingRoomData != null)
                    {
                        tempOrgMeetingType = tempCurOrgMeetingRoomData.orgMeetingType;
                    }
                    else
                    {
                        Debug.LogWarning("[VfbPublicSpacePeriodicChecker][ClosingSoonHandling] tempCurOrgMeetingRoomData is null");
                    }

                    // The cast applies to the difference before the division, so this is integer
                    // minutes rounded down. For example, 899 s gives 14 and 600 s gives 10.
                    int tempMinuteToClose = (int)(curMeetingRoomPublicSpaceData.openEndTime - inCurTime) / 60;
                    if (tempMinuteToClose < 0)
                    {
                        tempMinuteToClose = 0;
                    }

                    string tempMsg = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_PublicSpace_Close_Soon"), tempSpaceName, tempMinuteToClose);
                    CommonComponent.EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Warning, tempMsg, defaultDisplayDuration: false, null, client: null));

                    // When the meeting data is missing, the type stays an empty string and falls
                    // through to the unexpected-type log below.
                    if (tempOrgMeetingType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
                    {
                        // If the space is a Container and the user has published windows, also show a dialog (so the user realizes all of the published windows will be removed)
                        Debug.Log("[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] It's container, check if user has any self published windows");

                        // The dialog appears only when the user has at least one published window
                        // of their own. Otherwise the notification alone is shown.
                        if (CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetPublishedSelfWindowsNum() > 0)
                        {
                            Debug.Log("[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] It's container, user has published windows, show dialogue");

                            // Any dialog already open under this id is closed before it is opened
                            // again.
                            Dialog.VRMeetingDialogManager.instance.CloseDialog("PublicSpaceIsClosingSoonDialog");
                            Dialog.VRMeetingDialogManager.instance.OpenDialog("PublicSpaceIsClosingSoonDialog",
                                    Dialog.VRMeetingDialogManager.DialogPriority.Error,
                                    Dialog.VRMeetingDialogManager.DialogType.AltatroConfirmCancel,
                                    "STRING_Dialog_PublicSpace_Close_Soon_Title",
                                    "STRING_Dialog_PublicSpace_Close_Soon_Description",
                                    "STRING_Dialog_PublicSpace_Close_Soon_LeaveNow_Btn",
                                    "STRING_MessageMenu_Btn_GotIt",
                                    OnLeaveNowBtnClick,
                                    OnGotItBtnClick,
                                    true,
                                    false);
                        }
                    }
                    else
                    {
                        if (tempOrgMeetingType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
                        {
                            Debug.Log("[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] It's persistent space");
                        }
                        else
                        {
                            Debug.LogError($"[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] Unexpected space type : {tempOrgMeetingType}");
                        }
                    }
                }

                // Set whichever branch ran, so the notice is not repeated on later polls inside
                // the 900 to 180 second window.
                isAboutCloseNotificationShown = true;
            }
            else
            {
                Debug.Log($"[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] isAboutCloseNotificationShown : {isAboutCloseNotificationShown}");
            }
        }

        /// <summary>
        /// Handles the last askToLeaveTime seconds once per schedule. A member gets a notice timed
        /// to the closing moment, and a non-member gets a leave prompt and a forced countdown.
        /// </summary>
        private void AskLeaveHandling(long inLeftTime)
        {
            Debug.Log($"[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] Ask to leave, {inLeftTime} secs left");

            if (!isForcedLeaveNotificationShown)
            {
                if (isUserSpaceOrBuildingMember)
                {
                    // For a member, inLeftTime is used as the delay, so the "space closed" notice
                    // appears about when the space closes.
                    DelayShowUserCanStayNotification(inLeftTime);
                }
                else
                {
                    // no need to stay any longer, ask to leave right away
                    long tempMinutePart = inLeftTime / 60;
                    // Splits the remaining seconds for display. For example, 100 s gives 1 minute
                    // and 40 seconds.
                    long tempSecPart = inLeftTime % 60;

                    // The argument order is minutes and then seconds, matching the format string's
                    // placeholders 0 and 1.
                    string tempDateLeftContent = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_PublicSpace_Closing_In_Time"), tempMinutePart, tempSecPart);
                    string tempBtnHint = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Dialog_PublicSpace_Close_Soon_LeaveNow_Btn");

                    // one button notification with countdown timer
                    CommonComponent.EventBus.TriggerEvent(new CreateOmniCommonButtonNotificationEvent(
                        message: tempDateLeftContent,
                        buttonText: tempBtnHint,
                        closeAction: OnLeaveBtnClick,
                        buttonTextAction: OnCloseBtnClick,
                        param: null,
                        destTime: curMeetingRoomPublicSpaceData.openEndTime,
                        hasPeopleLeft: false,
                        persistant: true));

                    // showing countdown timer
                    CountDownToKickoutUser(inLeftTime);
                }

                // Set after both branches, so neither the member delay nor the non-member prompt
                // and countdown is started twice for the same schedule.
                isForcedLeaveNotificationShown = true;
            }
            else
            {
                Debug.Log($"[VfbPublicSpacePeriodicChecker][CheckAboutClosePublicSpace] isForcedLeaveNotificationShown : {isForcedLeaveNotificationShown}");
            }
        }

        /// <summary>
        /// Replaces any running countdown so that only one kick-out timer exists at a time.
        /// </summary>
        private void CountDownToKickoutUser(long inDelay)
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][CountDownToKickoutUser][Enter]");

            if (countDownToKickoutUserCoroutine != null)
            {
                StopCoroutine(countDownToKickoutUserCoroutine);
                countDownToKickoutUserCoroutine = null;
            }

            countDownToKickoutUserCoroutine = StartCoroutine(CountDownToKickoutUserCoroutine(inDelay));

            Debug.Log("[VfbPublicSpacePeriodicChecker][CountDownToKickoutUser][Leave]");
        }

        /// <summary>
        /// Counts inDelay seconds of scaled time and then kicks the user out. With a delay of 0 the
        /// loop body never runs, so the kick-out happens during the StartCoroutine call itself.
        /// </summary>
        private IEnumerator CountDownToKickoutUserCoroutine(long inDelay)
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][CountDownToKickoutUserCoroutine][Enter]");
            // The delay is the remaining time measured when the poll ran, not a fresh reading of
            // openEndTime, so any delay before this point is not subtracted.
            float tempTimer = inDelay;
            while (tempTimer > 0)
            {
                tempTimer -= Time.deltaTime;
                yield return null;
            }

            BackToPersonalOffice();
            Debug.Log("[VfbPublicSpacePeriodicChecker][CountDownToKickoutUserCoroutine][Leave]");
        }

        /// <summary>
        /// Replaces any pending delayed notice. A schedule change does not stop this coroutine;
        /// only a new call here or OnDestroy does.
        /// </summary>
        private void DelayShowUserCanStayNotification(long inDelay)
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][DelayShowUserCanStayNotification][Enter]");

            if (delayShowUserCanStayNotificationCoroutine != null)
            {
                StopCoroutine(delayShowUserCanStayNotificationCoroutine);
                delayShowUserCanStayNotificationCoroutine = null;
            }

            delayShowUserCanStayNotificationCoroutine = StartCoroutine(DelayShowUserCanStayNotificationCoroutine(inDelay));


            Debug.Log("[VfbPublicSpacePeriodicChecker][DelayShowUserCanStayNotification][Leave]");
        }

        /// <summary>
        /// Waits inDelay seconds of scaled time, then shows the member notice that the space has
        /// closed and the member may stay.
        /// </summary>
        private IEnumerator DelayShowUserCanStayNotificationCoroutine(long inDelay)
        {
            Debug.Log($"[VfbPublicSpacePeriodicChecker][DelayShowUserCanStayNotificationCoroutine][Enter] inDelay : {inDelay}");
            float tempTimer = inDelay;
            while (tempTimer > 0)
            {
                tempTimer -= Time.deltaTime;
                yield return null;
            }

            // The meeting data is fetched after the wait, so the notice uses the space name as it
            // is at that moment.
            var tempCurOrgMeetingRoomData = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
            string tempSpaceName = tempCurOrgMeetingRoomData == null ? "" : tempCurOrgMeetingRoomData.name;

            string tempMsg = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_PublicSpace_Closed_SpaceMember"), tempSpaceName);

            CommonComponent.EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Warning, tempMsg, defaultDisplayDuration: false, null, client: null));

            Debug.Log("[VfbPublicSpacePeriodicChecker][DelayShowUserCanStayNotificationCoroutine][Leave]");
        }

        /// <summary>
        /// The dialog button takes no argument, so it forwards to the notification handler with
        /// null.
        /// </summary>
        private void OnLeaveNowBtnClick()
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][OnLeaveNowBtnClick][Enter]");

            OnLeaveBtnClick(null);

            Debug.Log("[VfbPublicSpacePeriodicChecker][OnLeaveNowBtnClick][Leave]");
        }

        private void OnGotItBtnClick()
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][OnGotItBtnClick]");
            // nothing to do
        }

        /// <summary>
        /// Leave handler shared by the dialog and the countdown notification; the argument is
        /// ignored.
        /// </summary>
        private void OnLeaveBtnClick(object inObj)
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][OnLeaveBtnClick][Enter]");

            BackToPersonalOffice();

            Debug.Log("[VfbPublicSpacePeriodicChecker][OnLeaveBtnClick][Leave]");
        }

        private void OnCloseBtnClick()
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][OnCloseBtnClick]");
            // nothing to do
        }

        /// <summary>
        /// Shared by the kick-out paths and the leave buttons. It sends the user to their personal
        /// office by leaving the current room.
        /// </summary>
        private void BackToPersonalOffice()
        {
            Debug.Log("[VfbPublicSpacePeriodicChecker][BackToPersonalOffice][Enter]");

            // Both flags are set before the events are raised, so they are already in place when
            // the leave and state-change events go out.
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
            CommonComponent.ManagerComponent<VRMeeting.VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
            // The leave cause is reported as the leave button even for the automatic kick-out, and
            // it is raised before the state change.
            CommonComponent.EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
            CommonComponent.EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));

            Debug.Log("[VfbPublicSpacePeriodicChecker][BackToPersonalOffice][Leave]");
        }
    }
}
