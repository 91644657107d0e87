/*
 * Drives one day cell of a monthly calendar grid: it stores the day's date at midnight, shows the
 * day number, and shows up to three meeting marker slots. Markers are set either by a count
 * through EnableDayMeetingItem, or one at a time through EnableMeetingItem, which fills the first
 * hidden slot and returns its number 1–3. EnableSpecifyMeetingItem accepts that same number to
 * reopen a chosen slot. Because slots are picked by their active state, DisableAllMeetingItems has
 * to run before a cell is refilled. A click raises ShowSessionsAgendaEvent when any marker is
 * showing; otherwise, for today or a later day, it opens the create-session panel with a prefilled
 * half-hour slot.
 */
using System;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.AltatroHomeUI.Events;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.UI;

namespace VRMeeting.Altatro.Calendar
{
    /// <summary>
    /// Event payload raised from OnClickItem when the clicked cell shows at least one marker; it
    /// carries the cell's midnight date.
    /// </summary>
    [Serializable]
    public class ShowSessionsAgendaEvent
    {
        public readonly DateTime dateTime;

        public ShowSessionsAgendaEvent(DateTime date)
        {
            dateTime = date;
        }
    }
    
    
    public class AltatroCalendarMonthlyItemView : MonoBehaviour
    {
        /// <summary>
        /// Label that SetDateTime fills with the day number alone, without month or year.
        /// </summary>
        [SerializeField] private TextMeshProUGUI dayText;
        /// <summary>
        /// The three marker slots are always filled in the order 1, 2, 3. EnableMeetingItem and
        /// EnableSpecifyMeetingItem look up a child named "Mark" under each slot, and
        /// transform.Find returns null when that child is missing, so the call throws.
        /// </summary>
        [SerializeField] private GameObject meetingItem1;
        [SerializeField] private GameObject meetingItem2;
        [SerializeField] private GameObject meetingItem3;
        
        public int dayOfWeek;
        public DateTime dateTime;       // 該日期的時間，時間固定為 00:00:00
        
        private AltatroCalendarController theController;
        
        public void SetController(AltatroCalendarController controller)
        {
            Debug.Log("[AltatroCalendarMonthlyItemView]:[SetController]");
            
            theController = controller;
        }
        
        /// <summary>
        /// Drops the time of day so that the &gt;= comparison against today's midnight in
        /// OnClickItem works on whole days; for example, an input of 14:45 on some day becomes
        /// 00:00 on that day.
        /// </summary>
        public void SetDateTime(DateTime inDateTime)
        {
            dateTime = new DateTime(inDateTime.Year, inDateTime.Month, inDateTime.Day, 0, 0, 0);
            dayText.text = dateTime.Day.ToString();
        }

        public void SetDayTextColor(Color color)
        {
            dayText.color = color;
        }

        /// <summary>
        /// Hides all three slots first, then shows the first min(nMeeting, 3) of them: 0 or a
        /// negative value shows none, 2 shows slots 1 and 2, and 5 shows all three. Widths and the
        /// "Mark" child are left untouched.
        /// </summary>
        public void EnableDayMeetingItem(int nMeeting)
        {
            meetingItem1.SetActive(false);
            meetingItem2.SetActive(false);
            meetingItem3.SetActive(false);

            if (nMeeting > 0)
            {
                if (nMeeting == 1)
                {
                    meetingItem1.SetActive(true);
                }
                else if (nMeeting == 2)
                {
                    meetingItem1.SetActive(true);
                    meetingItem2.SetActive(true);
                }
                else
                {
                    meetingItem1.SetActive(true);
                    meetingItem2.SetActive(true);
                    meetingItem3.SetActive(true);
                }
            }
        }
        
        /// <summary>
        /// Hides every slot and sets each width to 0 while keeping its height. After this,
        /// EnableMeetingItem starts again from slot 1.
        /// </summary>
        public void DisableAllMeetingItems()
        {
            meetingItem1.SetActive(false);
            meetingItem2.SetActive(false);
            meetingItem3.SetActive(false);

            meetingItem1.GetComponent<RectTransform>().sizeDelta = new Vector2(0, meetingItem1.GetComponent<RectTransform>().sizeDelta.y);
            meetingItem2.GetComponent<RectTransform>().sizeDelta = new Vector2(0, meetingItem2.GetComponent<RectTransform>().sizeDelta.y);
            meetingItem3.GetComponent<RectTransform>().sizeDelta = new Vector2(0, meetingItem3.GetComponent<RectTransform>().sizeDelta.y);
        }

        /// <summary>
        /// Returns the number of the slot it used, or 0 when all three are already active. For
        /// example, if slot 1 is active and slots 2 and 3 are hidden, slot 2 is filled and 2 is
        /// returned. A multi-day session gets width 10 and any other session gets width 0, and the
        /// "Mark" child follows bShowHeadMark.
        /// </summary>
        public int EnableMeetingItem(bool isMultiDaySession, bool bShowHeadMark)
        {
            if (meetingItem1.activeSelf == true && meetingItem2.activeSelf == true &&  meetingItem3.activeSelf == true)
            {
                return 0;
            }
            
            GameObject targetGameObj = null;
            if (meetingItem1.activeSelf == false)
            {
                targetGameObj = meetingItem1;
            }
            else if (meetingItem2.activeSelf == false)
            {
                targetGameObj = meetingItem2;
            }
            else if (meetingItem3.activeSelf == false)
            {
                targetGameObj = meetingItem3;
            }

            if (targetGameObj != null)
            {
                if (isMultiDaySession == true)
                {
                    targetGameObj.GetComponent<RectTransform>().sizeDelta = new Vector2(10, targetGameObj.GetComponent<RectTransform>().sizeDelta.y);
                }
                else
                {
                    targetGameObj.GetComponent<RectTransform>().sizeDelta = new Vector2(0, targetGameObj.GetComponent<RectTransform>().sizeDelta.y);
                }
                
                targetGameObj.transform.Find("Mark").gameObject.SetActive(bShowHeadMark);
                targetGameObj.SetActive(true);
                
                if (targetGameObj == meetingItem1)
                {
                    return 1;
                }
                else if (targetGameObj == meetingItem2)
                {
                    return 2;
                }
                else if (targetGameObj == meetingItem3)
                {
                    return 3;
                }
                else
                {
                    return 0;    
                }
            }
            return 0;
        }
        
        /// <summary>
        /// nIndex uses the same 1–3 numbering that EnableMeetingItem returns; any other value does
        /// nothing. The slot is shown with its "Mark" hidden, and it gets width 10 unless isEnd is
        /// set, in which case the width is 0.
        /// </summary>
        public void EnableSpecifyMeetingItem(int nIndex, bool isEnd)
        {
            GameObject targetGameObj = null;
            if (nIndex == 1)
            {
                targetGameObj = meetingItem1;
            }
            else if (nIndex == 2)
            {
                targetGameObj = meetingItem2;
            }
            else if (nIndex == 3)
            {
                targetGameObj = meetingItem3;
            }

            if (targetGameObj != null)
            {
                int nWidthValue = 0;
                if (isEnd == false)
                {
                    nWidthValue = 10;
                }
                targetGameObj.GetComponent<RectTransform>().sizeDelta = new Vector2(nWidthValue, targetGameObj.GetComponent<RectTransform>().sizeDelta.y);
                targetGameObj.transform.Find("Mark").gameObject.SetActive(false);
                targetGameObj.SetActive(true);
            }
        }

        /// <summary>
        /// Any visible marker sends the agenda event. An empty cell opens the create panel only
        /// when its date is today or later, so an empty past day does nothing but log.
        /// </summary>
        public void OnClickItem()
        {
            Debug.Log("[AltatroCalendarMonthlyItemView]:[OnClickItem]");
            Debug.Log("[AltatroCalendarMonthlyItemView]:[OnClickItem]: Date: " + dateTime.ToString("yyyy/MM/dd"));
            
            if (meetingItem1.activeSelf == true || meetingItem2.activeSelf == true || meetingItem3.activeSelf == true)
            {
                Debug.Log("[AltatroCalendarMonthlyItemView]:[OnClickItem]: ShowSessionsAgendaEvent");
                EventBus.TriggerEvent(new ShowSessionsAgendaEvent(dateTime));
            }
            else
            {
                Debug.Log("[AltatroCalendarMonthlyItemView]:[OnClickItem]: Show create session panel");
                
                // Midnight of today. Because dateTime is also midnight, today's own cell passes
                // the >= check.
                DateTime currentTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                // allow the create when the date is today or later
                if (dateTime >= currentTime)
                {
                    ShowCreateSessionPanel();
                }
            }
        }

        /// <summary>
        /// Builds the create-session model so that the start and end date are this cell's day. The
        /// start time is this day at the current hour, rounded down to :00 or :30, and the end is
        /// 30 minutes later. For example, at 14:45 the slot is 14:30–15:00, and at 14:10 it is
        /// 14:00–14:30. At 23:30 or later, AddMinutes moves the end to 00:00 of the next day.
        /// </summary>
        private void ShowCreateSessionPanel()
        {
            Debug.Log("[AltatroCalendarMonthlyItemView]:[ShowCreateSessionPanel]");
            
            VfbDynamicSessionUiModel vfbDynamicSessionUiModel = new VfbDynamicSessionUiModel();
            vfbDynamicSessionUiModel.MultiDaySelectedDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
            vfbDynamicSessionUiModel.MultiDaySelectedEndDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
            
            
            DateTime tmpDateTime = DateTime.Now;
            DateTime tmpEndDateTime = DateTime.Now;
            if (DateTime.Now.Minute >= 30)
            {
                tmpDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, DateTime.Now.Hour, 30, 0);
                tmpEndDateTime = tmpDateTime.AddMinutes(30);
            }
            else
            {
                tmpDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, DateTime.Now.Hour, 0, 0);
                tmpEndDateTime = tmpDateTime.AddMinutes(30);
            }
            Debug.Log("[AltatroCalendarMonthlyItemView]:[ShowCreateSessionPanel]: startDateTime: " + tmpDateTime.ToString("yyyy/MM/dd/HH mm ss"));
            Debug.Log("[AltatroCalendarMonthlyItemView]:[ShowCreateSessionPanel]: endDateTime: " + tmpEndDateTime.ToString("yyyy/MM/dd/HH mm ss"));
            
            vfbDynamicSessionUiModel.MultiDaySelectedStartTime = tmpDateTime;
            vfbDynamicSessionUiModel.MultiDaySelectedEndTime = tmpEndDateTime;
            vfbDynamicSessionUiModel.ReminderTime = 900;

            Vector3 tmpPosition = Vector3.zero;
            Vector3 tmpRotation = Vector3.zero;
            // When a controller was given through SetController, the panel takes that controller's
            // pose. Otherwise it is placed from the front menu manager, with only the headset
            // camera's yaw used, so the panel stays upright.
            if (theController != null)
            {
                tmpPosition = theController.transform.position;
                tmpRotation = theController.transform.eulerAngles;
            }
            else
            {
                tmpPosition = VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(1);
                tmpRotation = new Vector3(0, VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation.eulerAngles.y, 0);
            }
            
            // Hides the agenda before asking for the create-session UI, passing the position,
            // rotation and model built above.
            EventBus.TriggerEvent(new HideAgendaEvent());
            EventBus.TriggerEvent(
                new VfbShowCreateSessionUiEvent(tmpPosition, tmpRotation, vfbDynamicSessionUiModel, false));
        }
    }
}
