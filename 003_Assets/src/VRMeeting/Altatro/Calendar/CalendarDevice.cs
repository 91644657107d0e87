using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.TimeUtils;
using VRMeeting.ViverseHomeUI.Events;

namespace VRMeeting.Altatro.Calendar
{
    // Loads the user's dynamic sessions of a time range for the calendar ui, split in one-day and multi-day sessions. It is the
    // agenda's side of the room: asked to show the agenda (the control bar's calendar button, the sync menu's guide in an org's
    // space) it opens its calendar, and the calendar's close hides it.
    public class CalendarDevice : MonoBehaviour
    {
        private List<DynamicSessionData> listSession = new List<DynamicSessionData>();
        private List<DynamicSessionData> listMultiDaySession = new List<DynamicSessionData>();
        private bool isRefreshing = false;

        /// <summary>
        /// Returns the same list instance that every refresh clears and refills.
        /// </summary>
        public List<DynamicSessionData> ListSession
        {
            get { return listSession; }
        }

        public List<DynamicSessionData> ListMultiDaySession
        {
            get { return listMultiDaySession; }
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<ShowOrHideAgendaEvent>(OnShowOrHideAgenda);
            EventBus.StartListeningEvent<HideAgendaEvent>(OnHideAgenda);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<ShowOrHideAgendaEvent>(OnShowOrHideAgenda);
            EventBus.StopListeningEvent<HideAgendaEvent>(OnHideAgenda);
        }

        private void OnShowOrHideAgenda(ShowOrHideAgendaEvent inEvent)
        {
            // Includes inactive children so the calendar is found while it is hidden.
            AltatroCalendarController calendar = GetComponentInChildren<AltatroCalendarController>(true);
            if (inEvent.bShow)
            {
                calendar.OpenCalendar(this);
                EventBus.TriggerEvent(new AgendaOpenedEvent(gameObject));
            }
            else
            {
                calendar.SetCalendarHide();
                EventBus.TriggerEvent(new AgendaClosedEvent(gameObject));
            }
        }

        private void OnHideAgenda(HideAgendaEvent inEvent)
        {
            // Routes through the show/hide path so AgendaClosedEvent is still raised.
            EventBus.TriggerEvent(new ShowOrHideAgendaEvent(false));
        }

        public void RefreshCalendar(DateTime inStartDate, DateTime inEndDate, Action<bool> inCb)
        {
            Debug.Log("[CalendarDevice][RefreshCalendar] start : " + inStartDate + ", end : " + inEndDate);
            // Only warns. The new request is still sent, and each response that arrives replaces
            // the lists.
            if (isRefreshing)
            {
                Debug.LogWarning("[CalendarDevice][RefreshCalendar] Still refreshing, refresh again");
            }
            isRefreshing = true;

            // Widens the range to whole local days, from midnight to 23:59:59.
            DateTime tempStart = new DateTime(inStartDate.Year, inStartDate.Month, inStartDate.Day, 0, 0, 0, DateTimeKind.Local);
            DateTime tempEnd = new DateTime(inEndDate.Year, inEndDate.Month, inEndDate.Day, 23, 59, 59, DateTimeKind.Local);

            RetrieveDynamicSessionTimePreiodWithouTokenInputModel inputModel = new RetrieveDynamicSessionTimePreiodWithouTokenInputModel();
            inputModel.startTimestamp = TimeUtility.DateTimeToTimestamp(tempStart);
            inputModel.endTimestamp = TimeUtility.DateTimeToTimestamp(tempEnd);

            VrMeetingWebServiceHelperForVfbDynamicSession helper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            helper.RetrieveDynamicSessionTimePeriodWithoutTokenRequest(inputModel,
                (string inStr) =>
                {
                    isRefreshing = false;
                    DynamicSessionDataArray tempData = null;
                    try
                    {
                        tempData = JsonUtility.FromJson<DynamicSessionDataArray>(inStr);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[CalendarDevice][RefreshCalendar] Exception : " + e.Message + ", raw string : " + inStr);
                    }
                    // A parse failure or empty body reports false and leaves the previous lists
                    // untouched.
                    if (null == tempData)
                    {
                        inCb?.Invoke(false);
                        return;
                    }
                    SetSessions(tempData.sessions);
                    inCb?.Invoke(true);
                },
                (string inErr) =>
                {
                    isRefreshing = false;
                    Debug.LogError("[CalendarDevice][RefreshCalendar] Retrieve sessions failed : " + inErr);
                    inCb?.Invoke(false);
                });
        }

        /// <summary>
        /// Clears both lists first, so a null array leaves them empty. Null and removed sessions
        /// are skipped.
        /// </summary>
        private void SetSessions(DynamicSessionData[] inSessions)
        {
            listSession.Clear();
            listMultiDaySession.Clear();
            if (null == inSessions)
            {
                return;
            }
            for (int i = 0; i < inSessions.Length; i++)
            {
                DynamicSessionData tempSession = inSessions[i];
                if (null == tempSession || tempSession.removed)
                {
                    continue;
                }
                DateTime tempStart = TimeUtility.GetDateTimeFromTimeStamp(tempSession.sessionStartTime).ToLocalTime();
                DateTime tempEnd = TimeUtility.GetDateTimeFromTimeStamp(tempSession.sessionEndTime).ToLocalTime();
                // Sorts by local calendar date, so a session from 23:00 to 01:00 the next day
                // counts as multi-day.
                if (tempStart.Date == tempEnd.Date)
                {
                    listSession.Add(tempSession);
                }
                else
                {
                    listMultiDaySession.Add(tempSession);
                }
            }
            Debug.Log("[CalendarDevice][SetSessions] one day sessions : " + listSession.Count + ", multi day sessions : " + listMultiDaySession.Count);
        }
    }
}
