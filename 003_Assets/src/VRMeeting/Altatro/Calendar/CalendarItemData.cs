/*
 * Wraps one session record on a calendar item and derives from it the start and end times, status
 * flags and title and time labels. Start and end come from second counts since the Unix epoch,
 * converted to local time. The status flags are recomputed against the clock on every read, so
 * titles must be refreshed by calling CheckMeetingTitle as time passes. Hover enter and exit on
 * the item are forwarded to the calendar controller once SetCalendarController has supplied it.
 * Labels are written into child objects named "Title" and "Time" as TextMeshPro rich text.
 */
namespace VRMeeting.Altatro.Calendar
{
    using UnityEngine;
    using VRMeeting.Altatro.DynamicSession;
    using System;
    using CommonComponent;
    using VRMeeting.Altatro;
    using VRMeeting.Altatro.VFB.OMC;
    using UnityEngine.UI;
    using TMPro;
    using VRMeeting.AltatroHomeUI;
    using VRMeeting.Altatro.VFB.UI;
    using VRMeeting.Altatro.VFB.Events;

    public class CalendarItemData : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before any time or status property is read or any title or time method
        /// is called, because all of them dereference it.
        /// </summary>
        public DynamicSessionData dynamicSessionData = null;
        /// <summary>
        /// Recomputed on each read, with no caching.
        /// </summary>
        public DateTime sessionStartTime
        {
            get { return GetSessionStartTime(); }
        }
        public DateTime sessionEndTime 
        {
            get { return GetSessionEndTime(); }
        }
        /// <summary>
        /// An end time equal to now already counts as expired.
        /// </summary>
        public bool IsExpired
        {
            get {return CheckExpired();}
        }
        public bool IsInMeeting
        {
            get { return CheckInMeeting(); }
        }
        public bool IsRemoved
        {
            get { return CheckRemoved(); }
        }
        public bool bArranged = false;

        private string roomName = "";
        public string RoomName
        {
            get { return roomName;  }
        }

        private DateTime GetSessionStartTime()
        {
            DateTime tempTime = ConvertLongToDateTime(this.dynamicSessionData.sessionStartTime);
            return tempTime;
        }

        private DateTime GetSessionEndTime()
        {
            DateTime tempTime = ConvertLongToDateTime(this.dynamicSessionData.sessionEndTime);
            return tempTime;
        }

        /// <summary>
        /// Appending seven zeros multiplies seconds by ten million, the number of 100-nanosecond
        /// ticks per second. For example, 1 becomes 10000000 ticks, one second after the epoch.
        /// Inputs large enough to overflow a long make long.Parse throw.
        /// </summary>
        private DateTime ConvertLongToDateTime(long d)
        {
            String temp = d.ToString() + "0000000";
            long ticks = long.Parse(temp);
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddTicks(ticks).ToLocalTime();
        }

        private bool CheckExpired()
        {
            if(this.sessionEndTime <= System.DateTime.Now)
                return true;
            return false;
        }

        /// <summary>
        /// Removed sessions never count as in meeting. Both bounds are inclusive, so a session
        /// ending exactly now is also in meeting.
        /// </summary>
        private bool CheckInMeeting()
        {
            if (this.dynamicSessionData.removed)
            {
                return false;
            }
            if (this.sessionStartTime <= System.DateTime.Now && this.sessionEndTime >= System.DateTime.Now)
                return true;
            return false;
        }
        private bool CheckRemoved()
        {
            if (this.dynamicSessionData.removed)
                return true;
            return false;
        }

        private AltatroCalendarController calendarController = null;
        public void SetCalendarController(AltatroCalendarController controller)
        {
            calendarController = controller;
        }

        private HoverInteractable hover;
        public bool bHoverForcibly = false;

        /// <summary>
        /// Listeners are added once here and removed in OnDestroy, so repeated enable and disable
        /// does not stack them.
        /// </summary>
        void Start()
        {
            this.hover = this.gameObject.GetComponent<HoverInteractable>();
            if (this.hover != null)
            {
                this.hover.everySingleHandHoverEnterEvents.AddListener(OnItemHoverEnter);
                this.hover.everySingleHandHoverExitEvents.AddListener(OnItemHoverExit);
            }
        }

        /// <summary>
        /// Forwards this item's GameObject. Nothing happens until SetCalendarController has been
        /// called.
        /// </summary>
        private void OnItemHoverEnter(Hand hand, InputInfo info)
        {
            if (calendarController != null)
            {
                calendarController.OnHoverEnterSessionItem(this.gameObject);
            }
        }

        private void OnItemHoverExit(Hand hand, InputInfo info)
        {
            if (calendarController != null)
            {
                calendarController.OnHoverExitSessionItem();
            }
        }

        private void OnDestroy()
        {
            if (this.hover != null)
            {
                this.hover.everySingleHandHoverEnterEvents.RemoveListener(OnItemHoverEnter);
                this.hover.everySingleHandHoverExitEvents.RemoveListener(OnItemHoverExit);
            }
        }

        /// <summary>
        /// Takes the room name straight from the session record, then rewrites the title for the
        /// current meeting state.
        /// </summary>
        public void GetRoomName()
        {
            Debug.Log("[CalendarItemData]:[AltatroCalendarController]:[GetRoomName]");

            this.roomName = this.dynamicSessionData.spaceName;

            if (this.IsInMeeting == true)
            {
                this.SetUiTitleInMeeting();
            }
            else
            {
                this.SetUiTitleNormal();
            }
        }

        private void OnGetSpaceInfoFailed(ErrorResponse errorRes)
        {
            Debug.Log("[CalendarItemData]:[AltatroCalendarController]:[OnGetSpaceInfoFailed]");
        }

        private void OnGetSpaceInfoComplete(VfbSpaceInfo inVfbUserInfos)
        {
            Debug.Log("[CalendarItemData]:[AltatroCalendarController]:[OnGetSpaceInfoComplete]");
            // Changes the room name only when the reply is non-empty and differs, which avoids
            // rewriting the title for no change.
            if (!string.IsNullOrEmpty(inVfbUserInfos.space.name))
            {
                if (this.roomName != inVfbUserInfos.space.name)
                {
                    this.roomName = inVfbUserInfos.space.name;
                    Debug.Log("[CalendarItemData]:[AltatroCalendarController]:[OnGetSpaceInfoComplete]: Set room name: " + this.roomName);

                    if (this.IsInMeeting == true)
                    {
                        this.SetUiTitleInMeeting();
                    }
                    else
                    {
                        this.SetUiTitleNormal();
                    } 
                }
            }
        }

        private void SetUiTitleNormal()
        {
            this.transform.Find("Title").GetComponent<TextMeshProUGUI>().richText = true;

            string finaltext;

            // Removed sessions get an underlined topic. Both branches build three lines: topic,
            // room name and creator name.
            if(this.dynamicSessionData.removed == true)
            {
                finaltext = "<u><size=18><color=#D7E2EE>" + this.dynamicSessionData.topic + "</color></size></u> " + "\n"+ "<size=14><color=#7B90A6>" + roomName + "</color></size> " + "\n" + "<size=14><color=#7B90A6>" + this.dynamicSessionData.creatorName + "</color></size>";
            }
            else
            {
                finaltext = "<size=18><color=#D7E2EE>" + this.dynamicSessionData.topic + "</color></size> " + "\n"+ "<size=14><color=#7B90A6>" + roomName + "</color></size> " + "\n" + "<size=14><color=#7B90A6>" + this.dynamicSessionData.creatorName + "</color></size>";
            }
            this.transform.Find("Title").GetComponent<TextMeshProUGUI>().text = finaltext;
        }

        private void SetUiTitleInMeeting()
        {
            this.transform.Find("Title").GetComponent<TextMeshProUGUI>().richText = true;

            // Same three-line layout as the normal title, with the topic in a different color.
            string finaltext = "<size=18><color=#579BE3>" + this.dynamicSessionData.topic + "</color></size> " + "\n" + "<size=14><color=#7B90A6>" + roomName + "</color></size> " + "\n" + "<size=14><color=#7B90A6>" + this.dynamicSessionData.creatorName + "</color></size>";

            this.transform.Find("Title").GetComponent<TextMeshProUGUI>().text = finaltext;
        }

        /// <summary>
        /// Status is read from the clock each time, so this must be called again for the title to
        /// follow a session into or out of its meeting time.
        /// </summary>
        public void CheckMeetingTitle()
        {
            if (this.IsInMeeting == true)
            {
                this.SetUiTitleInMeeting();
            }
            else
            {
                this.SetUiTitleNormal();
            }
        }

        public void SetTimeText()
        {
            // "HH" is a 24-hour clock, so "tt" adds a designator after it; 14:05 renders as "14:05
            // PM".
            string timeString = this.sessionStartTime.ToString("yyyy/MM/dd HH:mm tt") + " - " + this.sessionEndTime.ToString("yyyy/MM/dd HH:mm tt");

            this.transform.Find("Time").GetComponent<TextMeshProUGUI>().text = timeString;
        }
    }


}
