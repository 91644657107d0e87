using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Data;
using VRMeeting.TimeUtils;

namespace VRMeeting.Altatro.Calendar
{
    // Loads the user's dynamic sessions of a time range for the calendar ui, split in one-day and multi-day sessions.
    public class CalendarDevice : MonoBehaviour
    {
        private List<DynamicSessionData> listSession = new List<DynamicSessionData>();
        private List<DynamicSessionData> listMultiDaySession = new List<DynamicSessionData>();
        private bool isRefreshing = false;

        public List<DynamicSessionData> ListSession
        {
            get { return listSession; }
        }

        public List<DynamicSessionData> ListMultiDaySession
        {
            get { return listMultiDaySession; }
        }

        public void RefreshCalendar(DateTime inStartDate, DateTime inEndDate, Action<bool> inCb)
        {
            Debug.Log("[CalendarDevice][RefreshCalendar] start : " + inStartDate + ", end : " + inEndDate);
            if (isRefreshing)
            {
                Debug.LogWarning("[CalendarDevice][RefreshCalendar] Still refreshing, refresh again");
            }
            isRefreshing = true;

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
