/*
 * Drives a month-view calendar grid of 42 day cells for two separate modes, and marks the days
 * that have meetings. currentIndicatesType picks the mode: 0 for the calendar and booking buttons,
 * 1 for picking a meeting start date. Each mode keeps its own slot in the displayed-month,
 * selected-day and UTC-offset arrays. Button events from the event bus switch the mode, show or
 * hide the grid and redraw it through UpdateCalendar. Every change of selected day is broadcast as
 * a NewLobbySelectDateEvent at midnight of that date. In mode 0, each redraw also requests the
 * meetings covering the visible grid and flags the cells whose days contain a meeting start.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VRMeeting.Altatro.DynamicSession;
using UnityEngine;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.Events.UI;
using VRMeeting.ViverseHomeUI.Events;

namespace VRMeeting.NewLobby
{
    public class NewLobbyCalendarController : Menu.MenuController
    {
        /// <summary>
        /// Grid cells in row order, Sunday first; the cell for day d of the displayed month is
        /// index dayOffset + d - 1. Filled in the inspector or by SetDayTimeController.
        /// </summary>
        [SerializeField] private List<CalendarDayTimeController> dayTimeControllers = new List<CalendarDayTimeController>();
        [SerializeField] private GameObject calendarRoot;
        [SerializeField] private GameObject calendarDayTimePrefab;
        private NewLobbyCalendarView newLobbyCalendarView;
        /// <summary>
        /// Epoch for the seconds values made by ConvertDataTimeToLong and read by
        /// ConvertLongToDateTime: 1970-01-01 passed through the current time zone's ToLocalTime.
        /// </summary>
        private readonly DateTime refBasicDateTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        private DateTime startTime;
        private DateTime endTime;
        /// <summary>
        /// Six rows of seven days. This is the grid length used for the meeting query window and
        /// the upper bound on cells that can be flagged.
        /// </summary>
        private readonly int dayObjSize = 42;
        /// <summary>
        /// 8 * 60 * 60 = 28,800 seconds; a meeting whose end minus start exceeds this is left out
        /// of day marking.
        /// </summary>
        private readonly int specialRoomLimitSecond = 8 * 60 * 60;
        /// <summary>
        /// Cell index reached while walking the sorted meetings; it only grows during one result
        /// list and is reset to 0 before each list.
        /// </summary>
        private int currentDaysOffset;
        /// <summary>
        /// Index into the two-slot arrays below; 1 also turns on disabling of days before today.
        /// </summary>
        private int currentIndicatesType = 0;
        private TimeObj currentTime;
        /// <summary>
        /// Local UTC offset in seconds last seen by each mode; Update compares against it to detect
        /// a time zone or daylight-saving change.
        /// </summary>
        private double[] timeZoneOffset = new double[2];
        /// <summary>
        /// dayOffset is the grid index of the month's first day when filled by the setters; for a
        /// selected date, UpdateCalendar and OnSelectDayClicked overwrite it with the selected
        /// cell's index.
        /// </summary>
        public struct TimeObj
        {
            public int year; // The specific year
            public int month; // The specific month
            public int day;
            public int totalDays; // Total days of Month
            public string dayOfWeek; // Day of week
            public int dayOffset;

            public TimeObj(int _year, int _month, int _day, int _totalDays, string _dayOfWeek, int _dayOffset)
            {
                year = _year;
                month = _month;
                day = _day;
                totalDays = _totalDays;
                dayOffset = _dayOffset;
                dayOfWeek = _dayOfWeek;
            }

            public void print()
            {
                Debug.Log("Year:" + year.ToString()
                          + " Month:" + month.ToString()
                          + " Day:" + day.ToString()
                          + " Day of Week:" + dayOfWeek + "Day offset:" + dayOffset.ToString());
            }
        }

        /// <summary>
        /// Month shown in the grid, one entry per mode.
        /// </summary>
        private TimeObj[] currentDisplayTime = new TimeObj[2];
        /// <summary>
        /// Selected date, one entry per mode; it can lie in a month other than the displayed one.
        /// </summary>
        private TimeObj[] currentSelectTime = new TimeObj[2];

        protected override void SetMenuView(Menu.MenuView view) {
            newLobbyCalendarView = view as NewLobbyCalendarView;
        }

        protected override void CreateMenuModel() {
        }
        /// <summary>
        /// Subscriptions are paired with the removals in OnDisable so a disabled object gets no
        /// events.
        /// </summary>
        private void OnEnable()
        {
            CommonComponent.EventBus.StartListeningEvent<NewLobbyInitialUIEvent>(OnNewlobbyInitialUI);
            CommonComponent.EventBus.StartListeningEvent<NewLobbyBtnClickedEvent>(OnBtnClickedEvent);
            CommonComponent.EventBus.StartListeningEvent<ViverseRefershAgendaEvent>(OnViverseRefershAgendaEvent);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<NewLobbyInitialUIEvent>(OnNewlobbyInitialUI);
            CommonComponent.EventBus.StopListeningEvent<NewLobbyBtnClickedEvent>(OnBtnClickedEvent);
            CommonComponent.EventBus.StopListeningEvent<ViverseRefershAgendaEvent>(OnViverseRefershAgendaEvent);
        }

        /// <summary>
        /// Polled every frame. When the local UTC offset differs from the value stored for the
        /// active mode, the mode is reset to today, which also reselects today and broadcasts it.
        /// </summary>
        private void Update()
        {
            double currentUtcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
            if (timeZoneOffset[currentIndicatesType] != currentUtcOffset)
            {
                timeZoneOffset[currentIndicatesType] = currentUtcOffset;
                OnGoBackTodayBtbPressed();
            }
        }

        /// <summary>
        /// Each case sets the mode before any redraw, because UpdateCalendar and the navigation
        /// handlers read currentIndicatesType.
        /// </summary>
        private void OnBtnClickedEvent(NewLobbyBtnClickedEvent theEvent)
        {
            switch (theEvent.btnType)
            {
                case NewLobbyLandingBtnType.CalendarBtn:
                    currentIndicatesType = 0;
                    // currentBtnStatus true means the button was already active, so the click
                    // hides the grid and skips the redraw.
                    if (theEvent.currentBtnStatus)
                    {
                        calendarRoot.SetActive(false);
                        return;
                    }
                    
                    calendarRoot.SetActive(true);
                    newLobbyCalendarView.SetCalendarInteractionEnable(true);
                    UpdateCalendar();
                    break;

                case NewLobbyLandingBtnType.LoginRoomBtn:
                    // Leaving the login-room state locks the grid. Entering it unlocks the grid
                    // only when the grid is visible, so a hidden grid is not made interactive.
                    if (!theEvent.currentBtnStatus)
                    {
                        newLobbyCalendarView.SetCalendarInteractionEnable(false);
                        return;
                    }
                    else if (calendarRoot.activeInHierarchy )
                    {                            
                        newLobbyCalendarView.SetCalendarInteractionEnable(true);
                    }
                    break;

                case NewLobbyLandingBtnType.BookMeetingBtn:
                    currentIndicatesType = 0; 
                    break;
                case NewLobbyLandingBtnType.CancelBookingMeetingBtn:
                    currentIndicatesType = 0;
                    break;

                // Resets mode 1 to today and broadcasts that date without showing or redrawing the
                // grid; the redraw happens when the start-date button opens it.
                case NewLobbyLandingBtnType.CreateMeetingBtn:
                    currentIndicatesType = 1;
                    setCurrentTime();
                    setCurrentDisplayTime(currentTime.year, currentTime.month, currentTime.day, currentIndicatesType);
                    setCurrentSelectTime(currentTime.year, currentTime.month, currentTime.day, currentIndicatesType);

                    CommonComponent.EventBus.TriggerEvent(
                        new NewLobbySelectDateEvent(new DateTime(currentSelectTime[currentIndicatesType].year, currentSelectTime[currentIndicatesType].month, currentSelectTime[currentIndicatesType].day, 0, 0, 0))
                    );
                    break;

                case NewLobbyLandingBtnType.CreateMeetingStartDateBtn:
                    currentIndicatesType = 1;
                    if (theEvent.currentBtnStatus)
                    {
                        calendarRoot.SetActive(false);
                        return;
                    }
                    calendarRoot.SetActive(true);
                    newLobbyCalendarView.SetCalendarInteractionEnable(true);
                    UpdateCalendar();
                    break;

                case NewLobbyLandingBtnType.AgendaBackToTodayBtn:
                case NewLobbyLandingBtnType.BookMeetingBackToTodayBtn:                    
                    break;
            }
            
        }

        /// <summary>
        /// Initial setup has to run before any redraw, since it seeds both modes with today. It
        /// then broadcasts mode 0's selected date and starts with the grid hidden.
        /// </summary>
        private void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent)
        {
            InitialCalendar();
            CommonComponent.EventBus.TriggerEvent(
                    new NewLobbySelectDateEvent(new DateTime(currentSelectTime[0].year, currentSelectTime[0].month, currentSelectTime[0].day, 0, 0, 0))
            );
            calendarRoot.SetActive(false);
        }

        /// <summary>
        /// Rebroadcasts mode 0's selected date so listeners reload the agenda; nothing is redrawn
        /// here.
        /// </summary>
        private void OnViverseRefershAgendaEvent(ViverseRefershAgendaEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(
                    new NewLobbySelectDateEvent(new DateTime(currentSelectTime[0].year, currentSelectTime[0].month, currentSelectTime[0].day, 0, 0, 0))
            );
        }

        /// <summary>
        /// Both modes start from the same current offset, so Update does not trigger a reset on the
        /// first frame.
        /// </summary>
        private void InitialCalendar()
        {
            timeZoneOffset[0] = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
            timeZoneOffset[1] = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;

            CreateDayTime();
        }

        /// <summary>
        /// Navigation stops at 12 months before the current month. For example, today in May 2024
        /// and display at May 2023 gives (2023*12+5) - (2024*12+5) = -12, so the click is ignored.
        /// </summary>
        public void OnPreviousMonthBtnPressed()
        {
            if (currentDisplayTime[currentIndicatesType].year * 12 + currentDisplayTime[currentIndicatesType].month - currentTime.year * 12 - currentTime.month <= -12)
            {
                return;
            }

            if (currentDisplayTime[currentIndicatesType].month != 1)
            {
                // Today's day is stored as the display day. Mode 1 compares it against each cell
                // to disable past days of the current month.
                setCurrentDisplayTime(currentDisplayTime[currentIndicatesType].year, currentDisplayTime[currentIndicatesType].month - 1, currentTime.day, currentIndicatesType);
            }
            else
            {
                setCurrentDisplayTime(currentDisplayTime[currentIndicatesType].year - 1, 12, currentTime.day, currentIndicatesType);
            }

            UpdateCalendar();
        }

        public void OnNextMonthBtnPressed()
        {
            // Mirrors the backward limit: a display 12 or more months ahead of today blocks
            // further moves.
            if (currentDisplayTime[currentIndicatesType].year * 12 + currentDisplayTime[currentIndicatesType].month - currentTime.year * 12 - currentTime.month >= 12)
            {
                return;
            }

            if (currentDisplayTime[currentIndicatesType].month != 12)
            {
                setCurrentDisplayTime(currentDisplayTime[currentIndicatesType].year, currentDisplayTime[currentIndicatesType].month + 1, currentTime.day, currentIndicatesType);
            }
            else
            {
                setCurrentDisplayTime(currentDisplayTime[currentIndicatesType].year + 1, 1, currentTime.day, currentIndicatesType);
            }

            UpdateCalendar();
        }

        /// <summary>
        /// Refreshes today, moves both display and selection of the active mode to it, redraws,
        /// then broadcasts the new selection.
        /// </summary>
        public void OnGoBackTodayBtbPressed()
        {
            setCurrentTime();
            setCurrentDisplayTime(currentTime.year, currentTime.month, currentTime.day, currentIndicatesType);
            setCurrentSelectTime(currentTime.year, currentTime.month, currentTime.day, currentIndicatesType);

            UpdateCalendar();

            CommonComponent.EventBus.TriggerEvent(
                new NewLobbySelectDateEvent(new DateTime(currentSelectTime[currentIndicatesType].year, currentSelectTime[currentIndicatesType].month, currentSelectTime[currentIndicatesType].day, 0, 0, 0))
                );
        }

        /// <summary>
        /// Callback from every day cell with its label text; a label that does not parse as an
        /// integer is ignored.
        /// </summary>
        public void OnSelectDayClicked(string day)
        {
            int dayInt = 0;
            bool isValidRes = int.TryParse(day, out dayInt);
            if (isValidRes == true)
            {
                // Re-clicking the already selected day of the displayed month does nothing, so no
                // duplicate event is raised.
                if (currentSelectTime[currentIndicatesType].day != dayInt || currentSelectTime[currentIndicatesType].month != currentDisplayTime[currentIndicatesType].month)
                {
                    // The old circle is found through the stored cell index, which has to be
                    // cleared before that index is replaced below.
                    dayTimeControllers[currentSelectTime[currentIndicatesType].dayOffset].SetSelectedDayCircleActive(false);
                    currentSelectTime[currentIndicatesType].day = dayInt;
                    currentSelectTime[currentIndicatesType].month = currentDisplayTime[currentIndicatesType].month;
                    currentSelectTime[currentIndicatesType].year = currentDisplayTime[currentIndicatesType].year;
                    // The new cell index is the label plus the month's first-day slot minus one;
                    // for example, day 10 with a first-day slot of 5 lands on cell 14.
                    dayTimeControllers[currentSelectTime[currentIndicatesType].day + currentDisplayTime[currentIndicatesType].dayOffset - 1].SetSelectedDayCircleActive(true);
                    currentSelectTime[currentIndicatesType].dayOffset = currentSelectTime[currentIndicatesType].day + currentDisplayTime[currentIndicatesType].dayOffset - 1;
                    CommonComponent.EventBus.TriggerEvent(
                        new NewLobbySelectDateEvent(new DateTime(currentSelectTime[currentIndicatesType].year, currentSelectTime[currentIndicatesType].month, currentSelectTime[currentIndicatesType].day, 0, 0, 0))
                    );
                }
            }
        }

        /// <summary>
        /// Collects the cells under the view's DayTimeRoot and appends them to any already assigned
        /// in the inspector.
        /// </summary>
        public void SetDayTimeController()
        {
            newLobbyCalendarView = GetComponent<NewLobbyCalendarView>();
            CalendarDayTimeController[] controllers = newLobbyCalendarView.DayTimeRoot.GetComponentsInChildren<CalendarDayTimeController>();
            foreach (var controller in controllers)
            {
                dayTimeControllers.Add(controller);
            }
        }

        /// <summary>
        /// Hooks every cell's click to OnSelectDayClicked, then fills both modes with today for
        /// display and selection.
        /// </summary>
        public void CreateDayTime()
        {
            for (int dayObjectIndex = 0; dayObjectIndex < dayTimeControllers.Count; ++dayObjectIndex)
            {
                dayTimeControllers[dayObjectIndex].DaySelectBtnClickedCallback += OnSelectDayClicked;
            }


            // Placeholder values only; the setters below overwrite every field that the grid
            // reads.
            currentTime = new TimeObj(1, 1, 1, 1, "", 1);
            currentDisplayTime[0] = new TimeObj(1, 1, 1, 1, "", 1);
            currentDisplayTime[1] = new TimeObj(1, 1, 1, 1, "", 1);
            setCurrentTime();

            setCurrentDisplayTime(currentTime.year, currentTime.month, currentTime.day, 0);
            setCurrentSelectTime(currentTime.year, currentTime.month, currentTime.day, 0);
            setCurrentDisplayTime(currentTime.year, currentTime.month, currentTime.day, 1);
            setCurrentSelectTime(currentTime.year, currentTime.month, currentTime.day, 1);


        }

        /// <summary>
        /// Rebuilds every cell of the active mode from its displayed month. Each cell gets a label,
        /// the today flag, the selected flag and validity, then the header month is set. In mode 0
        /// a meeting query follows.
        /// </summary>
        public void UpdateCalendar()
        {
            bool bIsDayValid = false;
            bool bIsCurrentDay = false;
            bool bIsSelectedDay = false;
            string text = "1";

            for (int dayObjectIndex = 0; dayObjectIndex < dayTimeControllers.Count; ++dayObjectIndex)
            {
                bIsDayValid = false;
                bIsCurrentDay = false;
                bIsSelectedDay = false;
                text = "1";

                // Cells before the month's first-day slot show the last days of the previous
                // month. They stay invalid whatever their number.
                if (dayObjectIndex < currentDisplayTime[currentIndicatesType].dayOffset)
                {                    
                    // For example, March 2024 has a first-day slot of 5 and February has 29 days:
                    // cell 0 shows 29 - 5 + 0 + 1 = 25 and cell 4 shows 29.
                    int days = GetTotalDays(currentDisplayTime[currentIndicatesType].year, currentDisplayTime[currentIndicatesType].month - 1) - currentDisplayTime[currentIndicatesType].dayOffset + dayObjectIndex + 1;
                    text = days.ToString();
                    if (days == 0)
                    {
                        if (currentDisplayTime[currentIndicatesType].month - 1 == 0)
                        {
                            bIsSelectedDay = isSelectedDay(currentDisplayTime[currentIndicatesType].year - 1, 12, days);
                        }
                        bIsSelectedDay = isSelectedDay(currentDisplayTime[currentIndicatesType].year, currentDisplayTime[currentIndicatesType].month - 1, days);
                    }
                    else
                    {
                        if (currentDisplayTime[currentIndicatesType].month - 1 == 0)
                        {
                            bIsSelectedDay = isSelectedDay(currentDisplayTime[currentIndicatesType].year - 1, 12, days);
                        }
                        bIsSelectedDay = isSelectedDay(currentDisplayTime[currentIndicatesType].year, currentDisplayTime[currentIndicatesType].month - 1, days);
                    }
                    

                }
                else
                {
                    // For example, with a first-day slot of 5, cell 5 is day 1 and cell 35 is day
                    // 31.
                    int days = dayObjectIndex - currentDisplayTime[currentIndicatesType].dayOffset + 1;
                    text = days.ToString();
                    bIsSelectedDay = isSelectedDay(currentDisplayTime[currentIndicatesType].year, currentDisplayTime[currentIndicatesType].month, days);
                    // Only labels within the month's length count as valid days; higher values
                    // fall through to the next-month branch.
                    if (days <= currentDisplayTime[currentIndicatesType].totalDays)
                    {
                        bIsDayValid = true;
                        text = days.ToString();
                        if (currentIndicatesType == 1)
                        {
                            //Day before today is invalid
                            if (currentTime.month * 31 + currentTime.year * 365 == currentDisplayTime[currentIndicatesType].year * 365 + currentDisplayTime[currentIndicatesType].month * 31)
                            {
                                if (currentDisplayTime[currentIndicatesType].day > days)
                                {
                                    bIsDayValid = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Trailing cells restart numbering for the next month; for example, day 33
                        // of a 31-day month shows 2.
                        text = (days - currentDisplayTime[currentIndicatesType].totalDays).ToString();
                        if (currentDisplayTime[currentIndicatesType].month + 1 == 13)
                        {
                            bIsSelectedDay = isSelectedDay(currentDisplayTime[currentIndicatesType].year + 1, 1, days);
                        }
                        bIsSelectedDay = isSelectedDay(currentDisplayTime[currentIndicatesType].year, currentDisplayTime[currentIndicatesType].month + 1, days);
                    }

                    if (currentTime.month == currentDisplayTime[currentIndicatesType].month &&
                        days == currentTime.day && currentTime.year == currentDisplayTime[currentIndicatesType].year)
                    {
                        bIsCurrentDay = true;
                    }
                }

                // Records where the selection was drawn, so the next click in OnSelectDayClicked
                // can clear that cell.
                if (bIsSelectedDay == true)
                {
                    currentSelectTime[currentIndicatesType].dayOffset = dayObjectIndex;
                }

                // In mode 1, every cell of a month before the current month is disabled, using the
                // same month key as above.
                if (currentIndicatesType == 1)
                {
                    int currentDisplayTimeSecondNum = currentDisplayTime[currentIndicatesType].year * 365 + currentDisplayTime[currentIndicatesType].month * 31;
                    int currentTimeSecondNum = currentTime.month * 31 + currentTime.year * 365;
                    if (currentTimeSecondNum > currentDisplayTimeSecondNum)
                    {
                        bIsDayValid = false;
                    }
                }

                dayTimeControllers[dayObjectIndex].Initialize(false, bIsCurrentDay, bIsSelectedDay, text, bIsDayValid);
            }
            newLobbyCalendarView.SetCurrentDate(currentDisplayTime[currentIndicatesType].year, currentDisplayTime[currentIndicatesType].month);
            UpdateMeetingEvent();
        }

        private bool isSelectedDay(int year, int month, int day)
        {
            if (year == currentSelectTime[currentIndicatesType].year && month == currentSelectTime[currentIndicatesType].month && day == currentSelectTime[currentIndicatesType].day)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only mode 0 queries meetings. The window starts at the date in the grid's first cell.
        /// </summary>
        private void UpdateMeetingEvent()
        {
            if (currentIndicatesType != 0)
            {
                return;
            }
            // For example, a March 2024 display with a first-day slot of 5 and a 29-day February
            // gives day 25, so the window starts on February 25. A first-day slot of 0 gives a
            // value above the previous month's length, so the window starts on the 1st of the
            // displayed month.
            int day = GetTotalDays(currentDisplayTime[0].year, currentDisplayTime[0].month - 1) - currentDisplayTime[0].dayOffset + 1;
            if (day > GetTotalDays(currentDisplayTime[0].year, currentDisplayTime[0].month - 1))
            {
                startTime = new DateTime(currentDisplayTime[0].year, currentDisplayTime[0].month, 1);
            }
            else
            {
                if (currentDisplayTime[0].month - 1 == 0)
                {
                    startTime = new DateTime(currentDisplayTime[0].year - 1, 12, day);
                }
                else
                {
                    startTime = new DateTime(currentDisplayTime[0].year, currentDisplayTime[0].month - 1, day);
                }

            }
            WebServiceRoomManagementHelper helper = new WebServiceRoomManagementHelper();
            // The end is start + 42 days + 23:59:59; meetings are fetched with both ends converted
            // to epoch seconds.
            endTime = startTime.AddDays(dayObjSize).AddHours(23).AddMinutes(59).AddSeconds(59);
            helper.GetMeetingRoomList(ConvertDataTimeToLong(startTime), ConvertDataTimeToLong(endTime), OnGetMeetingListCallback);
        }

        private void OnRetrieveDynamicSessionError(string msg)
        {
            Debug.LogError("[NewLobbyCalendarController]:[OnRetrieveDynamicSessionError]: " + msg);
        }

        /// <summary>
        /// Turns a JSON session array into MeetingRoomInfo records, then applies the same filtering
        /// and day marking as OnGetMeetingListCallback.
        /// </summary>
        private void OnRetrieveDynamicSessionComplete(string msg)
        {
            DynamicSessionDataArray dataArray = JsonUtility.FromJson<DynamicSessionDataArray>(msg);
            List<MeetingRoomInfo> meetingRoomInfos = new List<MeetingRoomInfo>();

            for (int i = 0; i < dataArray.sessions.Length; i++)
            {
                DynamicSessionData data = dataArray.sessions[i];
                MeetingRoomInfo meetingRoomInfo = new MeetingRoomInfo();
                meetingRoomInfo.id = data.id;
                meetingRoomInfo.token = data.dynamicRoomToken;
                meetingRoomInfo.roomId = data.dynamicRoomId;
                meetingRoomInfo.hostCode = data.dynamicRoomHostCode;
                meetingRoomInfo.partCode = data.dynamicRoomPartCode;
                meetingRoomInfo.startTime = data.sessionStartTime;
                meetingRoomInfo.endTime = data.sessionEndTime;
                meetingRoomInfo.creator = data.creatorAccountId;
                meetingRoomInfo.description = data.topic;
                meetingRoomInfo.isRecurring = false;
                meetingRoomInfo.isPersonalOffice = false;
                meetingRoomInfo.customScene = data.customScene;
                meetingRoomInfo.ownerName= data.creatorName;
                meetingRoomInfos.Add(meetingRoomInfo);
            }
            // Meetings are kept if they last at most 8 hours and end after the window start,
            // sorted by start. The sort matters because the day cursor only moves forward.
            var orderMeetingData = meetingRoomInfos.Where(roomInfo => { return roomInfo.endTime - roomInfo.startTime <= specialRoomLimitSecond; }).Where(roomInfo => roomInfo.endTime > ConvertDataTimeToLong(startTime)).OrderBy(roomInfo => roomInfo.startTime);
            currentDaysOffset = 0;
            foreach (MeetingRoomInfo roomInfoObject in orderMeetingData)
            {
                long orderMeetingStartTime = roomInfoObject.startTime;
                DateTime dt = startTime.AddDays(currentDaysOffset).AddHours(23).AddMinutes(59).AddSeconds(59);
                CheckMeetingTime(orderMeetingStartTime, ConvertDataTimeToLong(dt));
                if (currentDaysOffset < dayObjSize)
                {
                    dayTimeControllers[currentDaysOffset].SetExistEvent(true);
                }
            }
        }

        /// <summary>
        /// A result code other than 1 is logged and nothing is marked. The result object is cast to
        /// a MeetingRoomInfo list.
        /// </summary>
        private void OnGetMeetingListCallback(CommonComponent.AccountBaseResult accountBaseResult)
        {
            if (accountBaseResult.nResultCode != 1)
            {
                Debug.LogError("[NewLobbyMeetingListController] Fail Download MeetingList, Error code is " + accountBaseResult.nResultCode);
                return;
            }

            List<MeetingRoomInfo> meetingRoomInfos = (List<MeetingRoomInfo>)accountBaseResult.GetResultObject();
            var orderMeetingData = from roomInfo in meetingRoomInfos
                                   where roomInfo.endTime - roomInfo.startTime <= specialRoomLimitSecond
                                   where roomInfo.endTime > ConvertDataTimeToLong(startTime)
                                   orderby roomInfo.startTime select roomInfo;
            // Meetings that began before the window but end inside it stay at cursor 0, so they
            // mark the first cell.
            currentDaysOffset = 0;
            foreach (MeetingRoomInfo roomInfoObject in orderMeetingData)
            {
                long orderMeetingStartTime = roomInfoObject.startTime;
                // The reference is the last second of the cursor's day, so CheckMeetingTime
                // advances the cursor until the meeting start falls on or before the end of a day.
                DateTime dt = startTime.AddDays(currentDaysOffset).AddHours(23).AddMinutes(59).AddSeconds(59);
                CheckMeetingTime(orderMeetingStartTime, ConvertDataTimeToLong(dt));
                // Once the cursor passes the grid, later meetings are not marked.
                if (currentDaysOffset < dayObjSize)
                {
                    dayTimeControllers[currentDaysOffset].SetExistEvent(true);
                }
            }
        }

        /// <summary>
        /// Advances currentDaysOffset by one day per 86,400-second step until startTime is no
        /// longer past refTime, stopping at 42. For example, a meeting at 10:00 on window day 3
        /// moves the cursor from 0 to 3.
        /// </summary>
        private void CheckMeetingTime(long startTime, long refTime)
        {
            if (startTime > refTime)
            {
                currentDaysOffset++;
                if (currentDaysOffset >= dayObjSize)
                {
                    return;
                }

                CheckMeetingTime(startTime, refTime + 60 * 60 * 24);
            }
        }

        /// <summary>
        /// Whole seconds since the epoch. Ticks are 100 ns, so dropping the last four digits
        /// divides by 10,000 to give milliseconds, and / 1000 gives seconds. For example, one day
        /// of 864,000,000,000 ticks becomes 86,400,000 and then 86,400.
        /// </summary>
        private long ConvertDataTimeToLong(DateTime dt)
        {
            DateTime basic = refBasicDateTime;
            TimeSpan ts = dt.Subtract(basic);
            long dts = ts.Ticks;
            dts = long.Parse(dts.ToString().Substring(0, dts.ToString().Length - 4)) / 1000;
            return dts;
        }

        private DateTime ConvertLongToDateTime(long d)
        {
            DateTime basic = refBasicDateTime;
            // Appending seven zeros multiplies the seconds by 10,000,000 to get ticks; for
            // example, 86,400 becomes 864,000,000,000 ticks, which is one day.
            long lTime = long.Parse(d + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return basic.Add(toNow);
        }

        /// <summary>
        /// Fills today's fields from the local clock, including the month length and the grid slot
        /// of the month's first day.
        /// </summary>
        private void setCurrentTime()
        {
            currentTime.year = DateTime.Now.Year;
            currentTime.month = DateTime.Now.Month;
            currentTime.day = DateTime.Now.Day;
            currentTime.dayOfWeek = DateTime.Now.DayOfWeek.ToString();
            currentTime.totalDays = DateTime.DaysInMonth(currentTime.year, currentTime.month);
            currentTime.dayOffset = getIndexOfFirstSlotInMonth(currentTime.year, currentTime.month);
        }

        /// <summary>
        /// dayOffset here is the month's first-day slot, which UpdateCalendar uses to place day 1.
        /// </summary>
        private void setCurrentDisplayTime(int year, int month, int day, int type)
        {
            currentDisplayTime[type].year = year;
            currentDisplayTime[type].month = month;
            currentDisplayTime[type].day = day;
            currentDisplayTime[type].totalDays = DateTime.DaysInMonth(year, month);
            currentDisplayTime[type].dayOffset = getIndexOfFirstSlotInMonth(year, month);
        }

        private void setCurrentSelectTime(int year, int month, int day, int type)
        {
            currentSelectTime[type].year = year;
            currentSelectTime[type].month = month;
            currentSelectTime[type].day = day;
            currentSelectTime[type].totalDays = DateTime.DaysInMonth(year, month);
            // Set to the month's first-day slot for now; UpdateCalendar replaces it with the
            // selected cell's index when it draws that cell.
            currentSelectTime[type].dayOffset = getIndexOfFirstSlotInMonth(year, month);
        }

        /// <summary>
        /// Maps the weekday of the 1st to a Sunday-first column from 0 to 6; for example, March 1,
        /// 2024 is a Friday, which gives 5.
        /// </summary>
        private int getIndexOfFirstSlotInMonth(int year, int month)
        {
            int dayOffset = 0;

            DateTime dt = new DateTime(year, month, 1);
            string day = dt.DayOfWeek.ToString();
            if (day == "Sunday")
            {
                dayOffset = 0;
            }
            if (day == "Monday")
            {
                dayOffset = 1;
            }
            if (day == "Tuesday")
            {
                dayOffset = 2;
            }
            if (day == "Wednesday")
            {
                dayOffset = 3;
            }
            if (day == "Thursday")
            {
                dayOffset = 4;
            }
            if (day == "Friday")
            {
                dayOffset = 5;
            }
            if (day == "Saturday")
            {
                dayOffset = 6;
            }
            return dayOffset;
        }

        /// <summary>
        /// Accepts month 0 and 13 so callers can pass month - 1 or month + 1 without wrapping; for
        /// example, (2024, 0) returns 31 for December 2023.
        /// </summary>
        private int GetTotalDays(int year, int month)
        {
            if (month == 0)
            {
                return DateTime.DaysInMonth(year - 1, 12);
            }
            if (month == 13)
            {
                return DateTime.DaysInMonth(year + 1, 1);
            }
            return DateTime.DaysInMonth(year, month);
        }
    }
}
