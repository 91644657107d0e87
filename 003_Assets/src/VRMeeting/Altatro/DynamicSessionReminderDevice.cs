/*
 * Polls a web service for the user's dynamic-session reminders and turns them into in-app
 * notifications, but only while enabled in a room whose org type is container, persistent or
 * dynamic. A polling coroutine refetches every 300 seconds of unscaled time. Before each request
 * it clears the reminder map and stops the checking coroutine. The success callback refills the
 * map, adds shown-status entries for new ids and starts a checking coroutine that calls
 * ShowReminder for every reminder every 10 seconds. ShowReminder chooses between deleting expired
 * reminders, announcing owner updates, a "starts soon" notice and a "started" notice with join and
 * close buttons; the shown-status map is never cleared on refetch, so it keeps each notice to once
 * per reminder id.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.TimeUtils;
using VRMeeting.Altatro;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.VFB.Events;

namespace VRMeeting.Altatro
{
    public class DynamicSessionReminderDevice : MonoBehaviour
    {
        /// <summary>
        /// Handle of the polling coroutine, kept so StopPollingGetReminder can stop it; null when
        /// no polling runs.
        /// </summary>
        private Coroutine pollingGetSelfDynamicSessionReminder = null;
        /// <summary>
        /// Seconds between reminder fetches, counted with Time.unscaledDeltaTime so pausing or
        /// scaling game time does not stretch the period.
        /// </summary>
        private const float GET_REMINDER_PERIOD = 300f;
        /// <summary>
        /// Seconds between checking passes over the reminder map.
        /// </summary>
        private const float CHECK_TO_SHOW_REMINDER_PERIOD = 10f;
        /// <summary>
        /// Starts at 0, so the first polling frame fetches at once; it is not reset on disable, so
        /// after re-enabling, the next fetch waits out whatever countdown was left.
        /// </summary>
        private float getReminderTimer = 0f;
        /// <summary>
        /// Starts at 0 and is not reset when the checking coroutine restarts, so a new coroutine
        /// continues the countdown left by the old one.
        /// </summary>
        private float checkToShowReminderTimer = 0f;
        /// <summary>
        /// Reminders by reminder id; emptied before every fetch, refilled from the response, and
        /// entries dropped when a server-side removal succeeds.
        /// </summary>
        private Dictionary<long, DynamicSessionReminderData> reminders = new Dictionary<long, DynamicSessionReminderData>();
        /// <summary>
        /// Shown flags by reminder id; they survive refetches, so a reminder already announced is
        /// not announced again after the map of reminders is rebuilt. Entries are dropped only
        /// together with a successful removal.
        /// </summary>
        private Dictionary<long, DynamicSessionReminderShownStatusData> reminderShownDatas = new Dictionary<long, DynamicSessionReminderShownStatusData>();
        /// <summary>
        /// Reminder id recorded by a notification's close button and read by
        /// OnClickCloseBtnOnReminder; -1 means no removal is pending.
        /// </summary>
        private long userTryToRemoveReminderId = -1;

        private void OnEnable()
        {
            Debug.Log("[DynamicSessionReminderDevice][OnEnable][Enter]");
            // Polling starts only when the current room token's org type is one of these three;
            // otherwise the component stays idle.
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)
                || ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)
                || ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                // Stops any earlier polling coroutine first, so repeated enables never leave two
                // fetch loops running.
                StopPollingGetReminder();
                pollingGetSelfDynamicSessionReminder = StartCoroutine(PollingGetSelfDynamicSessionReminder());
            }
            Debug.Log("[DynamicSessionReminderDevice][OnEnable][Leave]");
        }

        private IEnumerator PollingGetSelfDynamicSessionReminder()
        {
            Debug.Log("[DynamicSessionReminderDevice][PollingGetSelfDynamicSessionReminder][Enter]");
            while (true)
            {
                // Counts down every frame; when it reaches zero, a fetch is issued and the timer
                // is set back to 300 seconds.
                getReminderTimer -= Time.unscaledDeltaTime;
                if (getReminderTimer <= 0)
                {
                    // Checking is stopped before the map is cleared so no pass runs against an
                    // empty map; only a successful parse restarts it, so after a failed request no
                    // reminders are checked until the next fetch.
                    StopCheckingToShowReminder();
                    reminders.Clear();
                    VrMeetingWebServiceHelperForDynamicSessionReminder webHelper = new VrMeetingWebServiceHelperForDynamicSessionReminder();
                    webHelper.RetrieveMyRemindersRequest(OnRetrieveMyRemindersComplete, OnRetrieveMyRemindersFailed);
                    // The period runs from the moment the request is sent, not from when its
                    // response arrives.
                    getReminderTimer = GET_REMINDER_PERIOD;
                }
                yield return null;
            }
        }

        private void OnRetrieveMyRemindersComplete(string inStr)
        {
            Debug.Log("[DynamicSessionReminderDevice][OnRetrieveMyRemindersComplete][Enter]");
            DynamicSessionRemindersData data = null;
            // A parse exception is caught and logged, leaving data null so the else branch logs it
            // and checking stays stopped.
            try
            {
                data = JsonUtility.FromJson<DynamicSessionRemindersData>(inStr);
            }
            catch (Exception e)
            {
                Debug.LogError("[DynamicSessionReminderDevice][OnRetrieveMyRemindersComplete] Exception : " + e.Message + ", raw string : " + inStr);
            }
            if (data != null)
            {
                for (int i = 0; i < data.reminders.Length; i++)
                {
                    // If the same id appears twice in one response, the later entry replaces the
                    // earlier one.
                    if (reminders.ContainsKey(data.reminders[i].id))
                    {
                        reminders.Remove(data.reminders[i].id);
                    }
                    reminders.Add(data.reminders[i].id, data.reminders[i]);
                    // An existing shown-status entry is kept as is, so its flags carry over from
                    // earlier fetches.
                    if (!reminderShownDatas.ContainsKey(data.reminders[i].id))
                    {
                        DynamicSessionReminderShownStatusData shownData = new DynamicSessionReminderShownStatusData();
                        shownData.id = data.reminders[i].id;
                        shownData.hasShownBefore = false;
                        shownData.hasShownStart = false;
                        reminderShownDatas.Add(shownData.id, shownData);
                    }
                    Debug.Log("[DynamicSessionReminderDevice][OnRetrieveMyRemindersComplete] Add reminder : " + data.reminders[i].id + ", session id : " + data.reminders[i].sessionId);
                }
                // Restarts the checking loop only after the map has been refilled from this
                // response.
                checkToShowReminderCoroutine = StartCoroutine(CheckToShowReminderCoroutine());
            }
            else
            {
                Debug.LogError("[DynamicSessionReminderDevice][OnRetrieveMyRemindersComplete] Data is null");
            }
        }

        private void OnRetrieveMyRemindersFailed(string inErr)
        {
            Debug.LogError("[DynamicSessionReminderDevice][OnRetrieveMyRemindersFailed] inErr : " + inErr);
        }

        private Coroutine checkToShowReminderCoroutine = null;

        private IEnumerator CheckToShowReminderCoroutine()
        {
            Debug.Log("[DynamicSessionReminderDevice][CheckToShowReminderCoroutine]");
            while (true)
            {
                // One pass every 10 seconds; in between, the coroutine only yields a frame at a
                // time.
                checkToShowReminderTimer -= Time.unscaledDeltaTime;
                if(checkToShowReminderTimer <= 0)
                {
                    checkToShowReminderTimer = CHECK_TO_SHOW_REMINDER_PERIOD;
                    foreach (KeyValuePair<long, DynamicSessionReminderData> item in reminders)
                    {
                        // Null entries are skipped; ShowReminder indexes the map entry directly
                        // and relies on it.
                        if(item.Value != null)
                        {
                            ShowReminder(item.Key);
                        }
                    }
                }
                yield return null;
            }
        }

        private void ShowReminder(long inId)
        {
            Debug.Log("[DynamicSessionReminderDevice][ShowReminder] inId : " + inId);
            // Both flags default to false when the id has no shown-status entry.
            bool hasShownStart = false;
            bool hasShownReminder = false;
            if (reminderShownDatas.ContainsKey(inId))
            {
                hasShownStart = reminderShownDatas[inId].hasShownStart;
                hasShownReminder = reminderShownDatas[inId].hasShownBefore;
                // Only when both the "before" and the "started" notices have been shown is the
                // reminder skipped; a reminder that got only one of them is still evaluated.
                if(hasShownStart && hasShownReminder)
                {
                    Debug.Log("[DynamicSessionReminderDevice][ShowReminder] reminder id : " + inId + " has shown, no need to show it again");
                    return;
                }
            }
            // A negative remindBeforeStart turns this reminder off entirely, including the expiry
            // removal and update notices below.
            if(reminders.ContainsKey(inId) && reminders[inId].remindBeforeStart < 0)
            {
                Debug.Log("[DynamicSessionReminderDevice][ShowReminder] remindBeforeStart < 0, no need to show the reminder");
                return;
            }
            // The division by 60 in ShowNotificationBySessionId treats these timestamps as
            // seconds.
            long timeStamp = TimeUtility.GetCurTimeStamp();
            // Past the session end, the server is asked to delete the reminder; local entries go
            // only when that succeeds, so after a failure the next pass tries again.
            if(timeStamp > reminders[inId].sessionEndTime)
            {
                Debug.Log("[DynamicSessionReminderDevice][ShowReminder] The session is expired, no need to show it, id : " + inId + ", end time : " + reminders[inId].sessionEndTime + ", cur time : " + timeStamp);
                RemoveMyReminderRequestInputData data = new RemoveMyReminderRequestInputData();
                data.reminderId = inId;
                VrMeetingWebServiceHelperForDynamicSessionReminder webHelper = new VrMeetingWebServiceHelperForDynamicSessionReminder();
                webHelper.RemoveMyReminderRequest(data, 
                (string inStr) => { 
                    // OnRemoveMyReminderComplete
                    if (reminders.ContainsKey(inId))
                    {
                        reminders.Remove(inId);
                    }
                    if (reminderShownDatas.ContainsKey(inId))
                    {
                        reminderShownDatas.Remove(inId);
                    }
                }, 
                (string inErr) => { 
                    // OnRemoveMyReminderFailed
                    Debug.LogError("[DynamicSessionReminderDevice][ShowReminder] Remove reminder failed");
                });
                return;
            }
            // A positive update time means the owner changed the session. The notice is shown, the
            // server is asked to reset the value, and the local copy is zeroed so the next pass
            // does not repeat it. Returning here postpones the start checks to the next pass.
            if (reminders[inId].sessionUpdateTime > 0)
            {
                Debug.Log("[DynamicSessionReminderDevice][ShowReminder] The session owner updated the session, show reminder id : " + inId + ", update time : " + reminders[inId].sessionUpdateTime);
                ShowSessionUpdateNotification(reminders[inId]);
                ResetReminderUpdateTime(reminders[inId]);
                reminders[inId].sessionUpdateTime = 0;
                return;
            }

            // Started window: start ≤ now ≤ end.
            if (timeStamp >= reminders[inId].sessionStartTime && timeStamp <= reminders[inId].sessionEndTime)
            {
                // Session start time
                if (!hasShownStart)
                {
                    Debug.Log("[DynamicSessionReminderDevice][ShowReminder] Session is started, session id : " + reminders[inId].sessionId + ", try to show a notification");
                    // The flag is set before the asynchronous session request, so later passes do
                    // not re-send it while the request is in flight; if the request fails, this
                    // notice is not retried.
                    reminderShownDatas[inId].hasShownStart = true;
                    ShowNotificationBySessionId(reminders[inId].sessionId, false, inId);
                }
                else
                {
                    Debug.Log("[DynamicSessionReminderDevice][ShowReminder] The reminder has shown before, no need to show it again");
                }
            }
            else if (timeStamp < reminders[inId].sessionStartTime && timeStamp >= (reminders[inId].sessionStartTime - reminders[inId].remindBeforeStart))
            {
                // Session will start soon
                if (!hasShownReminder)
                {
                    Debug.Log("[DynamicSessionReminderDevice][ShowReminder] Session will start soon, show a reminder");
                    // Set before the request for the same reason as hasShownStart above.
                    reminderShownDatas[inId].hasShownBefore = true;
                    ShowNotificationBySessionId(reminders[inId].sessionId, true, inId);
                }
                else
                {
                    Debug.Log("[DynamicSessionReminderDevice][ShowReminder] The reminder has shown before, no need to show it again");
                }
            }
            else
            {
                // Reached only when now is earlier than the reminder window, because expired
                // sessions returned above; nothing changes, and a later pass re-evaluates.
                Debug.Log("[DynamicSessionReminderDevice][ShowReminder] The session is expired, remove the reminder, session id : " + inId);
            }
        }

        private void ShowNotificationBySessionId(long inId, bool inIsBefore, long inReminderId)
        {
            Debug.Log("[DynamicSessionReminderDevice][ShowNotificationBySessionId][Enter] inId : " + inId + ", inIsBefore : " + inIsBefore);
            RetrieveDynamicSessionByIdInputModel data = new RetrieveDynamicSessionByIdInputModel();
            data.id = inId;
            VrMeetingWebServiceHelperForVfbDynamicSession webHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            // Fetches the session afresh, so the text and time checks use the server's current
            // times rather than the reminder's copy.
            webHelper.RetrieveDynamicSessionByIdRequest(data,
                (string inStr) => {
                    Debug.Log("[DynamicSessionReminderDevice][ShowNotificationBySessionId] get session info complete");
                    DynamicSessionDataArray sessionData = JsonUtility.FromJson<DynamicSessionDataArray>(inStr);
                    if(sessionData != null && sessionData.sessions != null && sessionData.sessions.Length > 0)
                    {
                        Debug.Log("[DynamicSessionReminderDevice][ShowNotificationBySessionId] Try to show notification of session : " + sessionData.sessions[0].id);
                        string text = "";
                        if (inIsBefore)
                        {
                            long timeDiff = sessionData.sessions[0].sessionStartTime - TimeUtility.GetCurTimeStamp();
                            // Minutes are rounded up: a 61-second gap gives 2, and exactly 120
                            // seconds also gives 2.
                            int minute = Mathf.CeilToInt(timeDiff / (float)60);
                            // If the start was moved to now or earlier, the flag is cleared so the
                            // code below handles it as a started session instead.
                            if(timeDiff <= 0)
                            {
                                Debug.LogError("[DynamicSessionReminderDevice][ShowNotificationBySessionId] User update the start time to earlier time");
                                inIsBefore = false;
                            }
                            else
                            {
                                text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Will_Start"), sessionData.sessions[0].topic, minute.ToString());
                                CreateOmniCommonNotificationEvent eventData = new CreateOmniCommonNotificationEvent(VRMeeting.Notification.OmniCommonNotificationView.NotificationIcon.Notice,
                                    text,
                                    false);
                                CommonComponent.EventBus.TriggerEvent(eventData);
                            }
                        }
                        if (!inIsBefore)
                        {
                            // No notice when the user is already in the session's dynamic room.
                            if(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token == sessionData.sessions[0].dynamicRoomToken)
                            {
                                Debug.Log("[DynamicSessionReminderDevice][ShowNotificationBySessionId] User is already in the dynamic space, no need to show reminder");
                            }
                            else if(PDSSettingsUtils.GetMeetingStartedNotification())
                            {
                                // Rechecks the started window against the freshly fetched start
                                // and end times.
                                if (TimeUtility.GetCurTimeStamp() >= sessionData.sessions[0].sessionStartTime && TimeUtility.GetCurTimeStamp() <= sessionData.sessions[0].sessionEndTime)
                                {
                                    text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Started"), sessionData.sessions[0].topic);
                                    string btnText = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_Join");
                                    // The close action records this reminder id before calling the
                                    // close handler, because that handler reads the id from the
                                    // field.
                                    CreateOmniCommonButtonNotificationEvent eventData = new CreateOmniCommonButtonNotificationEvent(text, btnText, OnClickJoinBtnOnReminder, () => { 
                                        userTryToRemoveReminderId = inReminderId;
                                        OnClickCloseBtnOnReminder();
                                    }, sessionData.sessions[0], sessionData.sessions[0].sessionEndTime, false, isDynamicSessionNotification: true);
                                    CommonComponent.EventBus.TriggerEvent(eventData);
                                }
                                else
                                {
                                    Debug.LogError("[DynamicSessionReminderDevice][ShowNotificationBySessionId] Session is expired, end time : " + sessionData.sessions[0].sessionEndTime);
                                }
                            }
                            else
                            {
                                Debug.Log("[DynamicSessionReminderDevice][ShowNotificationBySessionId] Do not trigger notification according to setting.");
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("[DynamicSessionReminderDevice][ShowNotificationBySessionId] Retrieve session data but returned empty");
                    }
                },
                (string inErr) => {
                    Debug.LogError("[DynamicSessionReminderDevice][ShowNotificationBySessionId] get session info failed");
                });
            Debug.Log("[DynamicSessionReminderDevice][ShowNotificationBySessionId][Leave]");
        }

        private void ShowSessionUpdateNotification(DynamicSessionReminderData inReminderData)
        {
            Debug.Log("[DynamicSessionReminderDevice][ShowSessionUpdateNotification][Enter]");
            RetrieveDynamicSessionByIdInputModel data = new RetrieveDynamicSessionByIdInputModel();
            data.id = inReminderData.sessionId;
            VrMeetingWebServiceHelperForVfbDynamicSession webHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            webHelper.RetrieveDynamicSessionByIdRequest(data,
                (string inStr) => {
                    Debug.Log("[DynamicSessionReminderDevice][ShowSessionUpdateNotification] Get dynamic session data complete");
                    DynamicSessionDataArray sessionData = JsonUtility.FromJson<DynamicSessionDataArray>(inStr);
                    if (sessionData != null && sessionData.sessions != null && sessionData.sessions.Length > 0)
                    {
                        // The start timestamp is converted to local time for the date and HH:mm
                        // parts of the text.
                        DateTime dateTime = TimeUtility.GetDateTimeFromTimeStamp(sessionData.sessions[0].sessionStartTime).ToLocalTime();
                        OrgMeetingAndTypeModel orgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(sessionData.sessions[0].dynamicRoomToken);
                        // The space name is empty when no org meeting data is found for the room
                        // token.
                        string spaceName = orgMeetingData == null ? "" : orgMeetingData.name;
                        string text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_Session_Updated"), 
                            inReminderData.creatorName, sessionData.sessions[0].topic, dateTime.ToString("yyyy/MM/dd"), dateTime.ToString("HH:mm"), spaceName);
                        CreateOmniCommonNotificationEvent eventData = new CreateOmniCommonNotificationEvent(VRMeeting.Notification.OmniCommonNotificationView.NotificationIcon.Notice,
                            text,
                            false);
                        // If the fetched result has no sessions, no notice is shown and nothing is
                        // logged.
                        CommonComponent.EventBus.TriggerEvent(eventData);
                    }
                },
                (string inErr) => {
                    Debug.LogError("[DynamicSessionReminderDevice][ShowSessionUpdateNotification] Get dynamic session data failed, err : " + inErr);
                });
            Debug.Log("[DynamicSessionReminderDevice][ShowSessionUpdateNotification][Leave]");
        }

        private void ResetReminderUpdateTime(DynamicSessionReminderData inReminderData)
        {
            Debug.Log("[DynamicSessionReminderDevice][ResetReminderUpdateTime][Enter]");
            RemoveMyReminderRequestInputData data = new RemoveMyReminderRequestInputData();
            data.reminderId = inReminderData.id;
            VrMeetingWebServiceHelperForDynamicSessionReminder webHelper = new VrMeetingWebServiceHelperForDynamicSessionReminder();
            // No callbacks are passed and the result is ignored; the caller zeroes the local
            // update time itself. The removal input model only carries the reminder id.
            webHelper.ResetMyReminderUpdateTimeRequest(data, null, null);
            Debug.Log("[DynamicSessionReminderDevice][ResetReminderUpdateTime][Leave]");
        }

        private void OnDisable()
        {
            Debug.Log("[DynamicSessionReminderDevice][OnDisable][Enter]");
            // Both loops stop, but the maps and timers are kept for the next enable.
            StopPollingGetReminder();
            StopCheckingToShowReminder();
            Debug.Log("[DynamicSessionReminderDevice][OnDisable][Leave]");
        }

        private void OnDestroy()
        {
            Debug.Log("[DynamicSessionReminderDevice][OnDestroy]");
        }

        private void StopPollingGetReminder()
        {
            Debug.Log("[DynamicSessionReminderDevice][StopPollingGetReminder][Enter]");
            if(pollingGetSelfDynamicSessionReminder != null)
            {
                StopCoroutine(pollingGetSelfDynamicSessionReminder);
                pollingGetSelfDynamicSessionReminder = null;
            }
            Debug.Log("[DynamicSessionReminderDevice][StopPollingGetReminder][Leave]");
        }

        private void StopCheckingToShowReminder()
        {
            Debug.Log("[DynamicSessionReminderDevice][StopCheckingToShowReminder][Enter]");
            if(checkToShowReminderCoroutine != null)
            {
                StopCoroutine(checkToShowReminderCoroutine);
                checkToShowReminderCoroutine = null;
            }
            Debug.Log("[DynamicSessionReminderDevice][StopCheckingToShowReminder][Leave]");
        }

        private void OnClickJoinBtnOnReminder(object inObj)
        {
            Debug.Log("[DynamicSessionReminderDevice][OnClickJoinBtnOnReminder][Enter]");
            // A null argument returns early; an object of another type makes the cast throw.
            DynamicSessionData sessionData = (DynamicSessionData)inObj;
            if(sessionData == null)
            {
                Debug.LogError("[DynamicSessionReminderDevice][OnClickJoinBtnOnReminder] tempJoinSessionData is null");
                return;
            }
            Debug.Log("[DynamicSessionReminderDevice][OnClickJoinBtnOnReminder] Try to join session : " + sessionData.id + ", room token : " + sessionData.dynamicRoomToken);
            // The portal takes the session's room id, token, part code and scene.
            ViverseSuperAppPortalModel superAppPortalModel = new ViverseSuperAppPortalModel();
            superAppPortalModel.RoomId = sessionData.dynamicRoomId;
            superAppPortalModel.RoomToken = sessionData.dynamicRoomToken;
            superAppPortalModel.Password = sessionData.dynamicRoomPartCode;
            superAppPortalModel.sceneKey = sessionData.customScene;
            // Floor height comes from the camera rig; horizontal position comes from the head.
            float floorY = VRSystem.instance.CameraRigRoot.transform.position.y;
            Transform hmdHeadTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            Vector3 headingDir = hmdHeadTransform.forward;
            // Flattening before normalizing keeps the portal level; looking straight up or down
            // makes Unity's Normalize return a zero vector, so the portal lands directly above the
            // head position.
            headingDir.y = 0;
            headingDir.Normalize();
            Vector3 headPos = hmdHeadTransform.position;
            Vector3 headRotInEuler = hmdHeadTransform.rotation.eulerAngles;
            // The portal sits 1.5 units above the floor and 1.5 units ahead. For example, a head
            // at (2, 1.7, 3) facing +z with the rig at y 0 gives (2, 1.5, 4.5).
            superAppPortalModel.OpenOnPosition = new Vector3(headPos.x, floorY, headPos.z) + new Vector3(0, 1.5f, 0) + (headingDir * 1.5f);
            // Only the head's yaw is used, so the portal stands upright.
            superAppPortalModel.OpenOnRotation = new Vector3(0, headRotInEuler.y, 0);
            Debug.Log("[DynamicSessionReminderDevice][OnClickJoinBtnOnReminder] Show portal on pos : " + superAppPortalModel.OpenOnPosition + ", rot : " + superAppPortalModel.OpenOnRotation);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Altatro.Events.ViverseUseSuperAppPortalTransitToOtherRoomEvent(superAppPortalModel));
            Debug.Log("[DynamicSessionReminderDevice][OnClickJoinBtnOnReminder][Leave]");
        }

        private void OnClickCloseBtnOnReminder()
        {
            Debug.Log("[DynamicSessionReminderDevice][OnClickCloseBtnOnReminder][Enter]");
            // A negative id means no close was recorded, so nothing is sent.
            if (userTryToRemoveReminderId >= 0)
            {
                Debug.Log("[DynamicSessionReminderDevice][OnClickCloseBtnOnReminder] userTryToRemoveReminderId : " + userTryToRemoveReminderId);
                RemoveMyReminderRequestInputData data = new RemoveMyReminderRequestInputData();
                data.reminderId = userTryToRemoveReminderId;
                VrMeetingWebServiceHelperForDynamicSessionReminder webHelper = new VrMeetingWebServiceHelperForDynamicSessionReminder();
                // Both callbacks read the field when they run, not the value at request time.
                webHelper.RemoveMyReminderRequest(data,
                (string inStr) => {
                    // OnRemoveMyReminderComplete
                    if (reminders.ContainsKey(userTryToRemoveReminderId))
                    {
                        reminders.Remove(userTryToRemoveReminderId);
                    }
                    if (reminderShownDatas.ContainsKey(userTryToRemoveReminderId))
                    {
                        reminderShownDatas.Remove(userTryToRemoveReminderId);
                    }
                    // The pending id is cleared after either outcome, so the next close starts
                    // clean.
                    userTryToRemoveReminderId = -1;
                },
                (string inErr) => {
                    // OnRemoveMyReminderFailed
                    Debug.LogError("[DynamicSessionReminderDevice][OnClickCloseBtnOnReminder] Remove reminder failed");
                    userTryToRemoveReminderId = -1;
                });
            }
            Debug.Log("[DynamicSessionReminderDevice][OnClickCloseBtnOnReminder][Leave]");
        }
    }
}
