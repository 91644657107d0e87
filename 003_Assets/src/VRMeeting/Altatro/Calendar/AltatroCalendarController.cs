/*
 * Drives a calendar panel that shows sessions from a CalendarDevice in one of four layouts: five
 * columns, three columns, one column or a month grid. InitCalendar and OpenCalendarForTutorial
 * reset the layout to the current week. OpenCalendar, the navigation buttons and the view buttons
 * set nowStartDate and nowEndDate, then ask the device to RefreshCalendar for that range.
 * RefreshCalendarCallback then runs SetCalendar, which rebuilds headers, the time line and all
 * session GameObjects. Single-day sessions become items in per-day columns at 100 units per hour,
 * split sideways where their times overlap; multi-day sessions go into a collapsible strip or onto
 * month cells. While enabled, EventBus handlers react to language changes, tutorial highlights,
 * agenda open and close, and refresh requests, and clicks save the grid scroll so a later refresh
 * can restore it.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.AltatroHomeUI.Events;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.Calendar;
using VRMeeting.Events.PDS;

namespace VRMeeting.Altatro.Calendar
{
    /// <summary>
    /// Holds the current view type, the displayed date range and the live session GameObjects. It
    /// never updates an item in place: every successful fetch destroys the items and builds them
    /// again through SetCalendar.
    /// </summary>
    public class AltatroCalendarController : MonoBehaviour
    {
        /// <summary>
        /// Board whose own layer, and the layers of its direct children, are set to 9 by
        /// DelayToChangeLayer.
        /// </summary>
        [SerializeField] private Transform uiBackBoard;
        /// <summary>
        /// Root of the hour-grid layout. Each Show...View method activates either this root or the
        /// month root and deactivates the other.
        /// </summary>
        [SerializeField] private GameObject viewDayRoot;
        [SerializeField] private GameObject viewMonthRoot;
        /// <summary>
        /// Strip that holds the multi-day session rows. Its LayoutElement minHeight is the value
        /// that SetMultiDaySessionItems, expand and collapse resize.
        /// </summary>
        [SerializeField] private GameObject multiDayRoot;
        /// <summary>
        /// Five column headers. The week view shows all five, the three-day view the first three
        /// and the one-day view only the first.
        /// </summary>
        [SerializeField] private GameObject titleDay1;
        [SerializeField] private GameObject titleDay2;
        [SerializeField] private GameObject titleDay3;
        [SerializeField] private GameObject titleDay4;
        [SerializeField] private GameObject titleDay5;
        /// <summary>
        /// Per-day column parents. SetItemParent moves each single-day item under the root whose
        /// header date number matches the session's start day.
        /// </summary>
        [SerializeField] private GameObject day1Root;
        [SerializeField] private GameObject day2Root;
        [SerializeField] private GameObject day3Root;
        [SerializeField] private GameObject day4Root;
        [SerializeField] private GameObject day5Root;
        /// <summary>
        /// Containers whose AltatroCalendarBgItem children are cached in Start into dayBgItem1 to
        /// dayBgItem5.
        /// </summary>
        [SerializeField] private GameObject day1HourBackGround;
        [SerializeField] private GameObject day2HourBackGround;
        [SerializeField] private GameObject day3HourBackGround;
        [SerializeField] private GameObject day4HourBackGround;
        [SerializeField] private GameObject day5HourBackGround;
        /// <summary>
        /// Hidden by every Show...View method; nothing in this class shows it.
        /// </summary>
        [SerializeField] private GameObject rightSideCalendar;
        /// <summary>
        /// Template cloned for each single-day session. CalendarItemData is added to each clone at
        /// runtime, not taken from the template.
        /// </summary>
        [SerializeField] private GameObject sessionItem;
        /// <summary>
        /// Template for multi-day rows. Clones are put under the template's own parent, so they sit
        /// beside it in the strip.
        /// </summary>
        [SerializeField] private GameObject multiDaySessionItem;
        /// <summary>
        /// The expand and collapse handlers switch these two so that only one of them is visible at
        /// a time.
        /// </summary>
        [SerializeField] private GameObject multiDayExpandBtn;
        [SerializeField] private GameObject multiDayCollapseBtn;
        /// <summary>
        /// OnEnable shows the VR close button and hides the VM one. The VR button is also disabled
        /// while the small agenda is open.
        /// </summary>
        [SerializeField] private GameObject closeBtnVR;
        [SerializeField] private GameObject closeBtnVM;
        /// <summary>
        /// OpenCalendar shows this button only when the business manager lists at least one
        /// building. OpenCalendarForTutorial always shows it.
        /// </summary>
        [SerializeField] private GameObject createSessionBtn;
        /// <summary>
        /// Scroll area and content for the expanded multi-day list. The content gets the full
        /// height of all rows, while the strip itself is capped at 160 units.
        /// </summary>
        [SerializeField] private GameObject multiSessionScrollArea;
        [SerializeField] private GameObject multiSessionScrollContent;

        /// <summary>
        /// Title text, formatted with the "Y" year-month pattern in the culture of the loaded
        /// language.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI yearMonth;
        /// <summary>
        /// Header date numbers for the five columns. SetItemParent and SetWeekDayLineUI read these
        /// texts back to find a column by its day number, so they must be filled before items are
        /// placed.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI dateDay1;
        [SerializeField] private TMPro.TextMeshProUGUI dateDay2;
        [SerializeField] private TMPro.TextMeshProUGUI dateDay3;
        [SerializeField] private TMPro.TextMeshProUGUI dateDay4;
        [SerializeField] private TMPro.TextMeshProUGUI dateDay5;
        /// <summary>
        /// Weekday names shown under the header date numbers. Today's column is blue and the others
        /// light gray-blue.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI day1;
        [SerializeField] private TMPro.TextMeshProUGUI day2;
        [SerializeField] private TMPro.TextMeshProUGUI day3;
        [SerializeField] private TMPro.TextMeshProUGUI day4;
        [SerializeField] private TMPro.TextMeshProUGUI day5;
        /// <summary>
        /// Label of the current view. The four filter texts below it label the dropdown entries.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI viewTypeText;
        [SerializeField] private TMPro.TextMeshProUGUI viewTypeDayFilterText;
        [SerializeField] private TMPro.TextMeshProUGUI viewType3DaysFilterText;
        [SerializeField] private TMPro.TextMeshProUGUI viewTypeWeekDaysFilterText;
        [SerializeField] private TMPro.TextMeshProUGUI viewTypeMonthFilterText;
        /// <summary>
        /// Weekday headings of the month grid, Sunday first, which matches the Sunday start of the
        /// month range.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI monthlySundayText;
        [SerializeField] private TMPro.TextMeshProUGUI monthlyMondayText;
        [SerializeField] private TMPro.TextMeshProUGUI monthlyTuesdayText;
        [SerializeField] private TMPro.TextMeshProUGUI monthlyWednesdayText;
        [SerializeField] private TMPro.TextMeshProUGUI monthlyThursdayText;
        [SerializeField] private TMPro.TextMeshProUGUI monthlyFridayText;
        [SerializeField] private TMPro.TextMeshProUGUI monthlySaturdayText;
        /// <summary>
        /// Localized labels for the Today button and the join-session button, rewritten by
        /// LocalizationText.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI todayText;
        [SerializeField] private TMPro.TextMeshProUGUI joinSessionBtnText;

        /// <summary>
        /// Horizontal marker for the current time. SetTimeLinePositionToNowTime moves it, and it is
        /// hidden in month view.
        /// </summary>
        [SerializeField] private GameObject lineRoot;
        /// <summary>
        /// Per-column time-line segments, resized to the column width. Each has a child named
        /// "Line" that is shown only on today's column.
        /// </summary>
        [SerializeField] private GameObject lineDay1;
        [SerializeField] private GameObject lineDay2;
        [SerializeField] private GameObject lineDay3;
        [SerializeField] private GameObject lineDay4;
        [SerializeField] private GameObject lineDay5;
        /// <summary>
        /// Vertical scroll of the hour grid. SetSessionItems fixes the content height at 2420, and
        /// the content's anchored y is the scroll value that is saved and restored.
        /// </summary>
        [SerializeField] private GameObject scrollView;
        [SerializeField] private GameObject scrollContent;

        /// <summary>
        /// Spinner shown before each RefreshCalendar request. It is hidden when SetCalendar
        /// finishes or when the callback reports failure.
        /// </summary>
        [SerializeField] private GameObject loadingCycle;

        /// <summary>
        /// Tutorial overlay and its three highlights. CloseDefaultDisablePanel and
        /// CloseCalendarForTutorial hide all of them.
        /// </summary>
        [SerializeField] private GameObject tutorialMask;
        [SerializeField] private GameObject tutorialJoinSessionBtnLight;
        [SerializeField] private GameObject tutorialCreateSessionBtnLight;
        [SerializeField] private GameObject tutorialSessionItem;

        /// <summary>
        /// View-type dropdown and its four entries. CloseDefaultDisablePanel and
        /// OnClickFilterTypeDropDown put the entries back to their normal state.
        /// </summary>
        [SerializeField] private GameObject typeDropDownMenu;
        [SerializeField] private InteractButton typeTodayBtn;
        [SerializeField] private InteractButton typeThreeDayBtn;
        [SerializeField] private InteractButton typeWeeklyBtn;
        [SerializeField] private InteractButton typeMonthlyBtn;

        /// <summary>
        /// Secondary panels for joining a session, picking a month and listing sessions.
        /// CloseDefaultDisablePanel closes all three whenever the calendar is opened or hidden.
        /// </summary>
        [SerializeField] private AltatroCalendarInputJoinSessionController joinSessionInputController;
        [SerializeField] private AltatroCalendarMonthlySmallController smallMonthlyCalendarController;
        [SerializeField] private AltatroCalendarSmallAgendaController smallAgendaController;
        /// <summary>
        /// Month grid cells in display order, Sunday first. ShowMonthlyView gives them consecutive
        /// dates from nowStartDate, so the list length decides how many days the grid covers.
        /// </summary>
        [SerializeField] private List<AltatroCalendarMonthlyItemView> listMonthlyItem;

        /// <summary>
        /// First day of the displayed range. It is midnight in the day views, and the Sunday on or
        /// before the 1st in month view.
        /// </summary>
        public DateTime NowStartDate
        {
            get
            {
                return nowStartDate;
            }
        }
        /// <summary>
        /// Last moment of the range, normally 23:59:59 on its final day. This is the end value
        /// passed to RefreshCalendar.
        /// </summary>
        public DateTime NowEndDate
        {
            get
            {
                return nowEndDate;
            }
        }
        /// <summary>
        /// Date the title was built from: today if it lies in the visible columns, the day-15 cell
        /// in month view, and otherwise the range start.
        /// </summary>
        public DateTime NowTitleDateTime
        {
            get
            {
                return nowTitleDateTime;
            }
        }
        /// <summary>
        /// Current layout. It changes only through the four view click handlers, InitCalendar and
        /// OpenCalendarForTutorial.
        /// </summary>
        public ViewType CalendarViewType
        {
            get
            {
                return viewType;
            }
        }

        /// <summary>
        /// Week is the five-column layout and is also the layout InitCalendar and
        /// OpenCalendarForTutorial return to.
        /// </summary>
        private ViewType viewType = ViewType.Week;
        /// <summary>
        /// Session source set by OpenCalendar. Its ListSession and ListMultiDaySession are read
        /// after every refresh, so every fetch and rebuild path needs it to be set first.
        /// </summary>
        private CalendarDevice calendarDevice;
        /// <summary>
        /// These start as the current instant, not a proper range, until a Set... method or a
        /// navigation step assigns one.
        /// </summary>
        private DateTime nowStartDate = DateTime.Now;
        private DateTime nowEndDate = DateTime.Now;
        private DateTime nowTitleDateTime = DateTime.Now;
        /// <summary>
        /// Live clones built by SetSessionItems and SetMultiDaySessionItems. They are destroyed and
        /// the lists cleared before each rebuild, so the lists own these objects.
        /// </summary>
        private List<GameObject> listSessionItem = new List<GameObject>();
        private List<GameObject> listMultiDaySessionItem = new List<GameObject>();
        /// <summary>
        /// Column width per layout: five columns of 172, three of 290 or one of 880. maxWidth holds
        /// the width of the current view and sizes background cells, time-line segments and item
        /// widths.
        /// </summary>
        private const float weekWorkViewMaxWidth = 172f;
        private const float threeDaysViewMaxWidth = 290f;
        private const float oneDayViewMaxWidth = 880f;
        private float maxWidth = weekWorkViewMaxWidth;
        /// <summary>
        /// Height of one multi-day row. It is also the strip height in the collapsed state.
        /// </summary>
        private float multiDaySessionItemMinHeight = 32f;
        /// <summary>
        /// Hour background cells of each column, cached once in Start. They stay null until Start
        /// has run, and SetDayBgItem only logs a warning for a null array.
        /// </summary>
        private AltatroCalendarBgItem[] dayBgItem1;
        private AltatroCalendarBgItem[] dayBgItem2;
        private AltatroCalendarBgItem[] dayBgItem3;
        private AltatroCalendarBgItem[] dayBgItem4;
        private AltatroCalendarBgItem[] dayBgItem5;
        /// <summary>
        /// Saved scroll y of the hour grid. SetCalendar restores it only when scrollToTempPosition
        /// is set, and clears that flag at the same time.
        /// </summary>
        private float tempScrollPosition;
        private bool scrollToTempPosition;
        /// <summary>
        /// Left offset used for item placement inside a column. Both the equal split and the gap
        /// filling measure from it.
        /// </summary>
        private float initX;
        /// <summary>
        /// True between OpenCalendar and SetCalendarHide. It makes sure MenuFocusEvent and
        /// MenuLeaveFocusEvent are each sent once, and it gates the once-a-minute update in Update.
        /// </summary>
        private bool isShowing = false;
        /// <summary>
        /// Seconds counted toward the next 60-second update of the time line and item titles.
        /// </summary>
        private float fCheckTime = 0;

        /// <summary>
        /// Caches the background cells of all five columns once. The parameterless
        /// GetComponentsInChildren skips inactive children, so cells inactive at this point are not
        /// in the arrays.
        /// </summary>
        void Start()
        {
            dayBgItem1 = day1HourBackGround.transform.GetComponentsInChildren<AltatroCalendarBgItem>();
            dayBgItem2 = day2HourBackGround.transform.GetComponentsInChildren<AltatroCalendarBgItem>();
            dayBgItem3 = day3HourBackGround.transform.GetComponentsInChildren<AltatroCalendarBgItem>();
            dayBgItem4 = day4HourBackGround.transform.GetComponentsInChildren<AltatroCalendarBgItem>();
            dayBgItem5 = day5HourBackGround.transform.GetComponentsInChildren<AltatroCalendarBgItem>();
        }
        /// <summary>
        /// Subscribes nine EventBus handlers. OnDisable removes the same nine, so no handler runs
        /// while the object is disabled. It also resets which close button is visible.
        /// </summary>
        void OnEnable()
        {
            closeBtnVR.SetActive(true);
            closeBtnVM.SetActive(false);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<ShowTutorialSessionItemLightEvent>(OnShowTutorialSessionItemLightEvent);
            EventBus.StartListeningEvent<ShowTutorialJoinSessionLightEvent>(OnShowTutorialJoinSessionLightEvent);
            EventBus.StartListeningEvent<ShowTutorialCreateSessionLightEvent>(OnShowTutorialCreateSessionLightEvent);
            EventBus.StartListeningEvent<ShowSessionsAgendaEvent>(OnShowSessionsAgendaEvent);
            EventBus.StartListeningEvent<CalendarAgendaOpenedEvent>(OnCalendarAgendaOpenedEvent);
            EventBus.StartListeningEvent<CalendarAgendaClosedEvent>(OnCalendarAgendaClosedEvent);
            EventBus.StartListeningEvent<RefreshCalendarEvent>(OnRefreshCalendarEvent);
            EventBus.StartListeningEvent<SetCalendarTempScrollPositionEvent>(OnSetCalendarTempScrollPositionEvent);

        }
        void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<ShowTutorialSessionItemLightEvent>(OnShowTutorialSessionItemLightEvent);
            EventBus.StopListeningEvent<ShowTutorialJoinSessionLightEvent>(OnShowTutorialJoinSessionLightEvent);
            EventBus.StopListeningEvent<ShowTutorialCreateSessionLightEvent>(OnShowTutorialCreateSessionLightEvent);
            EventBus.StopListeningEvent<ShowSessionsAgendaEvent>(OnShowSessionsAgendaEvent);
            EventBus.StopListeningEvent<CalendarAgendaOpenedEvent>(OnCalendarAgendaOpenedEvent);
            EventBus.StopListeningEvent<CalendarAgendaClosedEvent>(OnCalendarAgendaClosedEvent);
            EventBus.StopListeningEvent<RefreshCalendarEvent>(OnRefreshCalendarEvent);
            EventBus.StopListeningEvent<SetCalendarTempScrollPositionEvent>(OnSetCalendarTempScrollPositionEvent);
        }
        /// <summary>
        /// Stores the current grid scroll so that a later OnRefreshCalendarEvent can return to it
        /// instead of jumping to the current time.
        /// </summary>
        void OnSetCalendarTempScrollPositionEvent(SetCalendarTempScrollPositionEvent evt)
        {
            Debug.Log("[AltatroCalendarController]:[OnSetCalendarTempScrollPositionEvent]");
            tempScrollPosition = scrollContent.GetComponent<RectTransform>().anchoredPosition.y;
        }
        /// <summary>
        /// Only a Language change has an effect. It rereads the localized labels, rebuilds the
        /// title in the new culture and rewrites the weekday headers, without fetching sessions
        /// again.
        /// </summary>
        void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            Debug.Log("[AltatroCalendarController]:[OnPDSSettingsChangedEvent]");

            if (inEvent != null)
            {
                if (inEvent.settingItemId == SettingsItemId.Language)
                {
                    Debug.Log("[AltatroCalendarController]:[OnPDSSettingsChangedEvent]: UpdateLocalization");
                    LocalizationText();
                    SetYearMonthTitle();
                    SetWeekDaysText();
                }
            }
        }
        /// <summary>
        /// Collects the sessions of one selected day and opens the small agenda with them; nothing
        /// opens when the day has none. The device must already be set by OpenCalendar.
        /// </summary>
        void OnShowSessionsAgendaEvent(ShowSessionsAgendaEvent evt)
        {
            Debug.Log("[AltatroCalendarController]:[OnShowSessionsAgendaEvent]: " + evt.dateTime.Year.ToString() + "/" + evt.dateTime.Month.ToString() + "/" + evt.dateTime.Day.ToString());
            List<CalendarItemData> listItem = new List<CalendarItemData>();
            //check sessions
            for (int i = 0; i < calendarDevice.ListSession.Count; i++)
            {
                // Single-day sessions match on the year, month and day of their local start time;
                // their end time is not checked.
                DateTime time = ConvertLongToDateTime(calendarDevice.ListSession[i].sessionStartTime);
                if (time.Year == evt.dateTime.Year)
                {
                    if (time.Month == evt.dateTime.Month)
                    {
                        if (time.Day == evt.dateTime.Day)
                        {
                            CalendarItemData data = new CalendarItemData();
                            data.dynamicSessionData = calendarDevice.ListSession[i];
                            listItem.Add(data);
                        }
                    }
                }
            }
            //check multi day sessions
            int normalDaySessionCount = listItem.Count;
            Debug.Log("[AltatroCalendarController]:[OnShowSessionsAgendaEvent]: sessions count: " + normalDaySessionCount.ToString());
            // Both the selected day and each multi-day session are widened to whole days. A
            // session counts when its first day is on or before the selected day and its last day
            // is on or after it. Example: a session from the 3rd 15:00 to the 5th 09:00 appears
            // for the 3rd, 4th and 5th.
            DateTime selectedStartTime = new DateTime(evt.dateTime.Year, evt.dateTime.Month, evt.dateTime.Day, 0, 0, 0);
            DateTime selectedEndTime = new DateTime(evt.dateTime.Year, evt.dateTime.Month, evt.dateTime.Day, 23, 59, 59);
            for (int i = 0; i < calendarDevice.ListMultiDaySession.Count; i++)
            {
                DateTime time = ConvertLongToDateTime(calendarDevice.ListMultiDaySession[i].sessionStartTime);
                DateTime endtime = ConvertLongToDateTime(calendarDevice.ListMultiDaySession[i].sessionEndTime);
                DateTime time1 = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
                DateTime endtime1 = new DateTime(endtime.Year, endtime.Month, endtime.Day, 23, 59, 59);
                if (time1 <= selectedStartTime && endtime1 >= selectedEndTime)
                {
                    CalendarItemData data = new CalendarItemData();
                    data.dynamicSessionData = calendarDevice.ListMultiDaySession[i];
                    listItem.Add(data);
                }
            }
            Debug.Log("[AltatroCalendarController]:[OnShowSessionsAgendaEvent]: multi day sessions count: " + (listItem.Count - normalDaySessionCount).ToString());

            // An empty list is not passed on, so selecting a day with no sessions leaves any
            // current panel as it is.
            if (listItem.Count > 0)
            {
                Debug.Log("[AltatroCalendarController]:[OnShowSessionsAgendaEvent]: OpenAgenda");
                smallAgendaController.OpenAgenda(listItem);
            }
        }
        /// <summary>
        /// The VR close button is disabled while the small agenda is open and enabled again when
        /// the agenda closes.
        /// </summary>
        void OnCalendarAgendaOpenedEvent(CalendarAgendaOpenedEvent evt)
        {
            Debug.Log("[AltatroCalendarController]:[OnCalendarAgendaOpenedEvent]");
            closeBtnVR.GetComponent<InteractButton>().SetBtnEnable(false);
        }
        void OnCalendarAgendaClosedEvent(CalendarAgendaClosedEvent evt)
        {
            Debug.Log("[AltatroCalendarController]:[OnCalendarAgendaClosedEvent]");
            closeBtnVR.GetComponent<InteractButton>().SetBtnEnable(true);
        }
        /// <summary>
        /// Fetches the current range again and sets scrollToTempPosition, so SetCalendar restores
        /// the scroll saved earlier. The request is ignored until OpenCalendar has supplied a
        /// device.
        /// </summary>
        void OnRefreshCalendarEvent(RefreshCalendarEvent evt)
        {
            Debug.Log("[AltatroCalendarController]:[OnRefreshCalendarEvent]");
            if (calendarDevice != null)
            {
                if (loadingCycle != null)
                {
                    // The spinner is guarded for null here, unlike on the other fetch paths.
                    loadingCycle.SetActive(true);
                }
                scrollToTempPosition = true;
                calendarDevice.RefreshCalendar(nowStartDate, nowEndDate, RefreshCalendarCallback);
            }
        }
        /// <summary>
        /// Turns the child named "Image" of the tutorial session item on or off, as the event
        /// requests.
        /// </summary>
        void OnShowTutorialSessionItemLightEvent(ShowTutorialSessionItemLightEvent evt)
        {
            Debug.Log("[AltatroCalendarController]:[OnShowTutorialSessionItemLightEvent]: " + evt.bShow.ToString());
            tutorialSessionItem.transform.Find("Image").gameObject.SetActive(evt.bShow);

        }
        /// <summary>
        /// Shows or hides the join-button highlight; a missing highlight is skipped.
        /// </summary>
        void OnShowTutorialJoinSessionLightEvent(ShowTutorialJoinSessionLightEvent evt)
        {
            Debug.Log("[AltatroCalendarController]:[OnShowTutorialJoinSessionLightEvent]");
            if (tutorialJoinSessionBtnLight != null)
            {
                Debug.Log("[AltatroCalendarController]:[OnShowTutorialJoinSessionLightEvent]: " + evt.bShow.ToString());
                tutorialJoinSessionBtnLight.SetActive(evt.bShow);
            }
        }
        /// <summary>
        /// Shows or hides the create-button highlight; a missing highlight is skipped.
        /// </summary>
        void OnShowTutorialCreateSessionLightEvent(ShowTutorialCreateSessionLightEvent evt)
        {
            Debug.Log("[AltatroCalendarController]:[OnShowTutorialCreateSessionLightEvent]");
            if (tutorialCreateSessionBtnLight != null)
            {
                Debug.Log("[AltatroCalendarController]:[OnShowTutorialCreateSessionLightEvent]: " + evt.bShow.ToString());
                tutorialCreateSessionBtnLight.SetActive(evt.bShow);
            }
        }
        /// <summary>
        /// Every 60 seconds while the calendar is shown in a non-month view, moves the time line to
        /// the current time and lets each single-day item check its title again. The counter resets
        /// whenever the calendar is hidden or in month view, so the first update after reopening
        /// waits a full minute.
        /// </summary>
        void Update()
        {
            if (isShowing && CalendarViewType != ViewType.Month)
            {
                fCheckTime += Time.deltaTime;
                if (fCheckTime >= 60f)
                {
                    SetTimeLinePositionToNowTime();
                    for (int i = 0; i < listSessionItem.Count; i++)
                    {
                        // Items without CalendarItemData are skipped instead of failing.
                        CalendarItemData data = listSessionItem[i].GetComponent<CalendarItemData>();
                        if (data != null)
                        {
                            data.CheckMeetingTitle();
                        }
                    }
                    fCheckTime = 0;
                }
            }
            else
            {
                if (fCheckTime != 0f)
                {
                    fCheckTime = 0;
                }
            }

        }
        /// <summary>
        /// Does nothing unless the calendar is showing. It closes the secondary panels, sends
        /// MenuLeaveFocusEvent with this object's name and destroys the single-day items; the next
        /// SetCalendar rebuilds all items anyway.
        /// </summary>
        public void SetCalendarHide()
        {
            Debug.Log("[AltatroCalendarController]:[SetCalendarHide]");
            if (isShowing)
            {
                isShowing = false;
                CloseDefaultDisablePanel();
                EventBus.TriggerEvent(new MenuLeaveFocusEvent(this.gameObject.name));
                for (int i = 0; i < listSessionItem.Count; i++)
                {
                    Destroy(listSessionItem[i]);
                }
                listSessionItem.Clear();
            }
        }
        /// <summary>
        /// Lays out the current work week without asking the device for sessions. It then shows the
        /// tutorial mask and the tutorial session item at the current time.
        /// </summary>
        public void OpenCalendarForTutorial()
        {
            Debug.Log("[AltatroCalendarController]:[OpenCalendarForTutorial]");
            CloseDefaultDisablePanel();
            createSessionBtn.SetActive(true);
            if (tutorialMask != null)
            {
                tutorialMask.SetActive(true);
            }
            // Single-day items from an earlier fetch are destroyed first, so only the tutorial
            // item is visible in the columns.
            for (int i = 0; i < listSessionItem.Count; i++)
            {
                Destroy(listSessionItem[i]);
            }
            listSessionItem.Clear();
            viewType = ViewType.Week;
            SetStartDateAndEndDateForThisWeek();
            maxWidth = weekWorkViewMaxWidth;
            ShowWeekWorkingDaysView();
            SetYearMonthTitle();
            SetWeekDaysText();
            SetWeekDayLineUI();
            SetTimeLinePositionToNowTime();
            SetAutoScrollPositionToNowTime();
            LocalizationText();
            tutorialSessionItem.SetActive(true);
            // Places the tutorial item at the next half-hour mark on the 100-units-per-hour scale.
            // Example: 10:10 gives -1000 - 50 = -1050, which is 10:30, and 10:40 gives -1000 - 100
            // = -1100, which is 11:00.
            int h = DateTime.Now.Hour;
            int m = DateTime.Now.Minute;
            float posY = 0 - (h * 100);
            posY -= m >= 30 ? 100 : 50;
            tutorialSessionItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(tutorialSessionItem.GetComponent<RectTransform>().anchoredPosition.x, posY);

        }
        /// <summary>
        /// Hides the tutorial mask, both button highlights and the tutorial item; the calendar
        /// layout is left as it is.
        /// </summary>
        public void CloseCalendarForTutorial()
        {
            Debug.Log("[AltatroCalendarController]:[CloseCalendarForTutorial]");
            if (tutorialMask != null)
            {
                tutorialMask.SetActive(false);
            }
            if (tutorialJoinSessionBtnLight != null)
            {
                tutorialJoinSessionBtnLight.SetActive(false);
            }
            if (tutorialCreateSessionBtnLight != null)
            {
                tutorialCreateSessionBtnLight.SetActive(false);
            }
            tutorialSessionItem.SetActive(false);
        }
        /// <summary>
        /// Resets to the work-week layout for the current week and draws headers, the time line and
        /// the scroll position. Sessions appear only after a later fetch, such as the one
        /// OpenCalendar starts.
        /// </summary>
        public void InitCalendar()
        {
            Debug.Log("[AltatroCalendarController]:[InitCalendar]");
            CloseDefaultDisablePanel();
            viewType = ViewType.Week;
            maxWidth = weekWorkViewMaxWidth;
            // The layer swap is done only on this path, not in OpenCalendarForTutorial.
            ChangeLayerToEnableScroll();
            SetStartDateAndEndDateForThisWeek();
            ShowWeekWorkingDaysView();
            SetYearMonthTitle();
            SetWeekDaysText();
            SetWeekDayLineUI();
            SetTimeLinePositionToNowTime();
            SetAutoScrollPositionToNowTime();
            LocalizationText();
        }
        /// <summary>
        /// Puts every secondary UI back into its closed state: the three panels, the tutorial
        /// visuals, the dropdown, its four buttons and the multi-day strip. Each reference is
        /// null-checked, so a missing scene binding is skipped.
        /// </summary>
        private void CloseDefaultDisablePanel()
        {
            if (joinSessionInputController != null)
            {
                joinSessionInputController.ClosePanel();
            }
            if (smallMonthlyCalendarController != null)
            {
                smallMonthlyCalendarController.ClosePanel();
            }
            if (smallAgendaController != null)
            {
                smallAgendaController.OnClosePanel();
            }
            if (tutorialMask != null)
            {
                tutorialMask.SetActive(false);
            }
            if (tutorialJoinSessionBtnLight != null)
            {
                tutorialJoinSessionBtnLight.SetActive(false);
            }
            if (tutorialCreateSessionBtnLight != null)
            {
                tutorialCreateSessionBtnLight.SetActive(false);
            }
            if (tutorialSessionItem != null)
            {
                tutorialSessionItem.SetActive(false);
            }
            if (typeDropDownMenu != null)
            {
                typeDropDownMenu.SetActive(false);
            }
            if (typeTodayBtn != null)
            {
                typeTodayBtn.SetBtnToNormal();
            }
            if (typeThreeDayBtn != null)
            {
                typeThreeDayBtn.SetBtnToNormal();
            }
            if (typeWeeklyBtn != null)
            {
                typeWeeklyBtn.SetBtnToNormal();
            }
            if (typeMonthlyBtn != null)
            {
                typeMonthlyBtn.SetBtnToNormal();
            }
            if (multiDayRoot != null)
            {
                multiDayRoot.SetActive(false);
            }
        }
        /// <summary>
        /// Stores the device, shows the create button depending on the building count and fetches
        /// the range already held. Only on the first open does it mark the calendar as shown and
        /// send MenuFocusEvent. The range must be set beforehand, for example by InitCalendar.
        /// </summary>
        public void OpenCalendar(CalendarDevice theDevice)
        {
            Debug.Log("[AltatroCalendarController]:[OpenCalendar]");
            if (theDevice == null)
            {
                Debug.LogWarning("[AltatroCalendarController]:[OpenCalendar]: theDevice == null");
            }
            calendarDevice = theDevice;
            // The create button needs at least one entry in OmcBuildings; both a null list and an
            // empty list hide it.
            if (VRMeetingViverseForBusinessManager.Instance.OmcBuildings == null || VRMeetingViverseForBusinessManager.Instance.OmcBuildings.Count == 0)
            {
                createSessionBtn.SetActive(false);
            }
            else
            {
                createSessionBtn.SetActive(true);
            }
            loadingCycle.SetActive(true);
            calendarDevice.RefreshCalendar(nowStartDate, nowEndDate, RefreshCalendarCallback);

            if (!isShowing)
            {
                isShowing = true;
                EventBus.TriggerEvent(new MenuFocusEvent(this.gameObject.name));
            }
        }
        /// <summary>
        /// Puts the scroll view's direct children on layer 9 at once. DelayToChangeLayer moves them
        /// back to layer 5, Unity's built-in UI layer, after the next physics step.
        /// </summary>
        private void ChangeLayerToEnableScroll()
        {
            Debug.Log("[AltatroCalendarController]:[ChangeLayerToEnableScroll]");
            foreach (Transform trans in scrollView.transform)
            {
                trans.gameObject.layer = 9;
            }
            StartCoroutine(DelayToChangeLayer());
        }
        /// <summary>
        /// After one WaitForFixedUpdate, moves the scroll children back to layer 5 and puts the
        /// back board and its children on layer 9. Iterating a Transform yields only its immediate
        /// children, so deeper descendants keep their layers.
        /// </summary>
        IEnumerator DelayToChangeLayer()
        {
            yield return new WaitForFixedUpdate();
            foreach (Transform trans in scrollView.transform)
            {
                trans.gameObject.layer = 5;
            }
            uiBackBoard.gameObject.layer = 9;
            foreach (Transform trans in uiBackBoard)
            {
                trans.gameObject.layer = 9;
            }
        }
        /// <summary>
        /// Sets the range to Monday through Friday of this week. DayOfWeek counts Sunday as 0, so
        /// Wednesday gives AddDays(-2) and Saturday AddDays(-5), both landing on the Monday before,
        /// while Sunday gives AddDays(1), the following Monday.
        /// </summary>
        private void SetStartDateAndEndDateForThisWeek()
        {
            DateTime now = DateTime.Now;
            nowStartDate = now.AddDays(1 - (int)DateTime.Now.DayOfWeek);
            // Rebuilds the date at midnight, because AddDays keeps the current time of day.
            nowStartDate = new DateTime(nowStartDate.Year, nowStartDate.Month, nowStartDate.Day, 0, 0, 0);
            nowEndDate = nowStartDate.AddDays(4);
            nowEndDate = new DateTime(nowEndDate.Year, nowEndDate.Month, nowEndDate.Day, 23, 59, 59);
            Debug.Log("[AltatroCalendarController]:[SetStartDateAndEndDateForThisWeek]: Start Date: " + nowStartDate.ToString("yyyy/MM/dd HH:mm:ss"));
            Debug.Log("[AltatroCalendarController]:[SetStartDateAndEndDateForThisWeek]: End Date: " + nowEndDate.ToString("yyyy/MM/dd HH:mm:ss"));
        }
        /// <summary>
        /// Sets the range from today at midnight through 23:59:59 two days later.
        /// </summary>
        private void SetStartDateAndEndDateForThreeDays()
        {
            nowStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            nowEndDate = nowStartDate.AddDays(2);
            nowEndDate = new DateTime(nowEndDate.Year, nowEndDate.Month, nowEndDate.Day, 23, 59, 59);
            Debug.Log("[AltatroCalendarController]:[SetStartDateAndEndDateForThreeDays]: Start Date: " + nowStartDate.ToString("yyyy/MM/dd HH:mm:ss"));
            Debug.Log("[AltatroCalendarController]:[SetStartDateAndEndDateForThreeDays]: End Date: " + nowEndDate.ToString("yyyy/MM/dd HH:mm:ss"));
        }
        /// <summary>
        /// Sets the range to today, from midnight to 23:59:59.
        /// </summary>
        private void SetStartDateAndEndDateForOneDay()
        {
            nowStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            nowEndDate = new DateTime(nowStartDate.Year, nowStartDate.Month, nowStartDate.Day, 23, 59, 59);
            Debug.Log("[AltatroCalendarController]:[SetStartDateAndEndDateForOneDay]: Start Date: " + nowStartDate.ToString("yyyy/MM/dd HH:mm:ss"));
            Debug.Log("[AltatroCalendarController]:[SetStartDateAndEndDateForOneDay]: End Date: " + nowEndDate.ToString("yyyy/MM/dd HH:mm:ss"));
        }
        /// <summary>
        /// Stores the value without rebuilding or fetching. The new range takes effect at the next
        /// RefreshCalendar call, which may be triggered from elsewhere.
        /// </summary>
        public void SetStartDate(DateTime date)
        {
            nowStartDate = date;
        }
        public void SetEndDate(DateTime date)
        {
            nowEndDate = date;
        }
        /// <summary>
        /// Rebuilds the whole view after a successful fetch. maxWidth is set before each Show...
        /// call because the background cells take it as their width. SetWeekDaysText must run
        /// before SetSessionItems, because SetItemParent finds columns by reading the header date
        /// texts.
        /// </summary>
        private void SetCalendar()
        {
            Debug.Log("[AltatroCalendarController]:[SetCalendar]");
            if (CalendarViewType == ViewType.Week)
            {
                maxWidth = weekWorkViewMaxWidth;
                ShowWeekWorkingDaysView();
            }
            else if (CalendarViewType == ViewType.ThreeDays)
            {
                maxWidth = threeDaysViewMaxWidth;
                ShowThreeDaysView();
            }
            else if (CalendarViewType == ViewType.OneDay)
            {
                maxWidth = oneDayViewMaxWidth;
                ShowOneDayView();
            }
            else if (CalendarViewType == ViewType.Month)
            {
                ShowMonthlyView();
            }
            SetYearMonthTitle();
            SetWeekDaysText();
            SetWeekDayLineUI();
            SetTimeLinePositionToNowTime();
            LocalizationText();
            //remove sessions
            for (int i = 0; i < listMultiDaySessionItem.Count; i++)
            {
                Destroy(listMultiDaySessionItem[i]);
            }
            listMultiDaySessionItem.Clear();
            for (int i = 0; i < listSessionItem.Count; i++)
            {
                Destroy(listSessionItem[i]);
            }
            listSessionItem.Clear();
            if (CalendarViewType == ViewType.Month)
            {
                SetMonthlyMeetingItems();
            }
            else
            {
                SetSessionItems();
                SetMultiDaySessionItems();
                // A requested restore wins once and then clears its flag; otherwise the grid
                // scrolls to the current time. Month view neither restores nor scrolls.
                if (scrollToTempPosition)
                {
                    scrollToTempPosition = false;
                    scrollContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, tempScrollPosition);
                }
                else
                {
                    SetAutoScrollPositionToNowTime();
                }
            }
            // The spinner is hidden last, after all items exist.
            loadingCycle.SetActive(false);
        }
        /// <summary>
        /// Writes the fixed labels from the localization table and the label for the current view.
        /// It runs after every rebuild and after a language change.
        /// </summary>
        private void LocalizationText()
        {
            todayText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today");
            joinSessionBtnText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_Title");
            viewTypeDayFilterText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_Day");
            viewType3DaysFilterText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_3Days");
            viewTypeWeekDaysFilterText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_WorkWeek");
            viewTypeMonthFilterText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_Month");
            monthlySundayText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Sunday");
            monthlyMondayText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Monday");
            monthlyTuesdayText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Tuesday");
            monthlyWednesdayText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Wednesday");
            monthlyThursdayText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Thursday");
            monthlyFridayText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Friday");
            monthlySaturdayText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Saturday");
            if (CalendarViewType == ViewType.OneDay)
            {
                viewTypeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_Day");
            }
            else if (CalendarViewType == ViewType.ThreeDays)
            {
                viewTypeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_3Days");
            }
            else if (CalendarViewType == ViewType.Week)
            {
                viewTypeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_WorkWeek");
            }
            else if (CalendarViewType == ViewType.Month)
            {
                viewTypeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_Month");
            }
        }
        /// <summary>
        /// Moves the range one page forward or back. The week view steps 7 days but shows 5, the
        /// three-day view steps 3, the one-day view steps 1, and the month view goes through
        /// SetMonthlyStartDateAndEndDate. Example: from Monday the 6th, next gives Monday the 13th
        /// to Friday the 17th at 23:59:59.
        /// </summary>
        private void UpdateStartDateAndEndDateByViewType(bool bNext)
        {
            if (CalendarViewType == ViewType.Week)
            {
                if (bNext)
                {
                    nowStartDate = nowStartDate.AddDays(7);
                }
                else
                {
                    nowStartDate = nowStartDate.AddDays(-7);
                }
                nowEndDate = nowStartDate.AddDays(4);
                nowEndDate = new DateTime(nowEndDate.Year, nowEndDate.Month, nowEndDate.Day, 23, 59, 59);
            }
            else if (CalendarViewType == ViewType.ThreeDays)
            {
                if (bNext)
                {
                    nowStartDate = nowStartDate.AddDays(3);
                }
                else
                {
                    nowStartDate = nowStartDate.AddDays(-3);
                }
                nowEndDate = nowStartDate.AddDays(2);
                nowEndDate = new DateTime(nowEndDate.Year, nowEndDate.Month, nowEndDate.Day, 23, 59, 59);
            }
            else if (CalendarViewType == ViewType.OneDay)
            {
                if (bNext)
                {
                    nowStartDate = nowStartDate.AddDays(1);
                }
                else
                {
                    nowStartDate = nowStartDate.AddDays(-1);
                }
                nowEndDate = new DateTime(nowStartDate.Year, nowStartDate.Month, nowStartDate.Day, 23, 59, 59);
            }
            else if (CalendarViewType == ViewType.Month)
            {
                if (bNext)
                {
                    SetMonthlyStartDateAndEndDate(1);
                }
                else
                {
                    SetMonthlyStartDateAndEndDate(-1);
                }
            }
            Debug.Log("[AltatroCalendarController]:[UpdateStartDateAndEndDateByViewType]: Start Date: " + nowStartDate.ToString("yyyy/MM/dd HH:mm:ss"));
            Debug.Log("[AltatroCalendarController]:[UpdateStartDateAndEndDateByViewType]: End Date: " + nowEndDate.ToString("yyyy/MM/dd HH:mm:ss"));
        }
        /// <summary>
        /// Reads the year of the first grid cell dated the 15th. The cells begin at most six days
        /// before the 1st, so the first day-15 cell belongs to the displayed month. Returns 0 when
        /// no cell has day 15, as before the grid was ever filled.
        /// </summary>
        public int GetMonthlyViewYear()
        {
            for (int i = 0; i < listMonthlyItem.Count; i++)
            {
                if (listMonthlyItem[i].dateTime.Day == 15)
                {
                    return listMonthlyItem[i].dateTime.Year;
                }
            }
            return 0;
        }
        /// <summary>
        /// Same lookup as GetMonthlyViewYear, returning the month of the first day-15 cell, or 0
        /// when there is none.
        /// </summary>
        public int GetMonthlyViewMonth()
        {
            for (int i = 0; i < listMonthlyItem.Count; i++)
            {
                if (listMonthlyItem[i].dateTime.Day == 15)
                {
                    return listMonthlyItem[i].dateTime.Month;
                }
            }
            return 0;
        }
        /// <summary>
        /// With 0, uses the month containing today. With any other value, takes the month from the
        /// day-15 cell currently shown and shifts it by that many months, so the grid must already
        /// hold a month layout.
        /// </summary>
        private void SetMonthlyStartDateAndEndDate(int nAddMonth)
        {
            DateTime nowMonthStartDate = DateTime.Now;
            if (nAddMonth == 0)
            {
                nowMonthStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1, 0, 0, 0);
            }
            else
            {
                nowMonthStartDate = new DateTime(GetMonthlyViewYear(), GetMonthlyViewMonth(), 1, 0, 0, 0);
                nowMonthStartDate = nowMonthStartDate.AddMonths(nAddMonth);
            }
            // DayOfWeek counts Sunday as 0, so nowStartDate backs up to the Sunday on or before
            // the 1st; a month that begins on a Wednesday starts the grid three days early.
            var nowDayOfWeek = (Int32)nowMonthStartDate.DayOfWeek;
            int nAddDays = 0;
            if (nowDayOfWeek != 7)
            {
                nAddDays = nowDayOfWeek;
                nowStartDate = nowMonthStartDate.AddDays(-nAddDays);
            }
            else
            {
                nowStartDate = nowMonthStartDate;
            }
            nowEndDate = new DateTime(nowMonthStartDate.Year, nowMonthStartDate.Month, DateTime.DaysInMonth(nowMonthStartDate.Year, nowMonthStartDate.Month), 23, 59, 59);
            // Fills the grid to 35 days when the leading days plus the month fit in five weeks,
            // and otherwise extends it to the Saturday after the last day, six weeks in all.
            // Example: a 30-day month starting Wednesday gives 35 - (3 + 30) = 2 and ends on
            // Saturday the 2nd of the next month. A 31-day month starting Friday gives -1, so its
            // last day, a Sunday, is extended by 6 - 0 = 6 days.
            int nAddEndDays = 35 - (nAddDays + nowEndDate.Day);
            if (nAddEndDays < 0)
            {
                nAddEndDays = 6 - (int)nowEndDate.DayOfWeek;
            }
            nowEndDate = nowEndDate.AddDays(nAddEndDays);
            Debug.Log("[AltatroCalendarController]:[SetMonthlyStartDateAndEndDate]: Start Date: " + nowStartDate.ToString("yyyy/MM/dd HH:mm:ss"));
            Debug.Log("[AltatroCalendarController]:[SetMonthlyStartDateAndEndDate]: End Date: " + nowEndDate.ToString("yyyy/MM/dd HH:mm:ss"));
        }
        /// <summary>
        /// Shows all five headers and columns, and stamps each column's hour cells with the dates
        /// nowStartDate to nowStartDate + 4.
        /// </summary>
        private void ShowWeekWorkingDaysView()
        {
            Debug.Log("[AltatroCalendarController]:[ShowWeekWorkingDaysView]");
            viewDayRoot.SetActive(true);
            viewMonthRoot.SetActive(false);
            titleDay1.SetActive(true);
            titleDay2.SetActive(true);
            titleDay3.SetActive(true);
            titleDay4.SetActive(true);
            titleDay5.SetActive(true);
            day1Root.SetActive(true);
            day2Root.SetActive(true);
            day3Root.SetActive(true);
            day4Root.SetActive(true);
            day5Root.SetActive(true);
            SetDayBgItem(dayBgItem1, 0);
            SetDayBgItem(dayBgItem2, 1);
            SetDayBgItem(dayBgItem3, 2);
            SetDayBgItem(dayBgItem4, 3);
            SetDayBgItem(dayBgItem5, 4);
            rightSideCalendar.SetActive(false);
        }
        /// <summary>
        /// Gives every hour cell of a column the column's date and a size of maxWidth by 100. This
        /// is the same 100 units per hour used to place items.
        /// </summary>
        private void SetDayBgItem(AltatroCalendarBgItem[] calendarBgItem, int addDay)
        {
            Debug.Log("[AltatroCalendarController]:[SetDayBgItem]");
            if (calendarBgItem != null)
            {
                for (int i = 0; i < calendarBgItem.Length; i++)
                {
                    calendarBgItem[i].SetDateTime(nowStartDate.AddDays(addDay));
                    calendarBgItem[i].SetSize(maxWidth, 100f);
                }
            }
            else
            {
                Debug.LogWarning("[AltatroCalendarController]:[SetDayBgItem]: the item is null");
            }
        }
        /// <summary>
        /// Shows the first three headers and columns, hides the other two, and stamps the hour
        /// cells of the visible three.
        /// </summary>
        private void ShowThreeDaysView()
        {
            Debug.Log("[AltatroCalendarController]:[ShowThreeDaysView]");
            viewDayRoot.SetActive(true);
            viewMonthRoot.SetActive(false);
            titleDay1.SetActive(true);
            titleDay2.SetActive(true);
            titleDay3.SetActive(true);
            titleDay4.SetActive(false);
            titleDay5.SetActive(false);
            day1Root.SetActive(true);
            day2Root.SetActive(true);
            day3Root.SetActive(true);
            day4Root.SetActive(false);
            day5Root.SetActive(false);
            SetDayBgItem(dayBgItem1, 0);
            SetDayBgItem(dayBgItem2, 1);
            SetDayBgItem(dayBgItem3, 2);
            rightSideCalendar.SetActive(false);
        }
        /// <summary>
        /// Shows only the first header and column, and stamps that column's hour cells with
        /// nowStartDate.
        /// </summary>
        private void ShowOneDayView()
        {
            Debug.Log("[AltatroCalendarController]:[ShowOneDayView]");
            viewDayRoot.SetActive(true);
            viewMonthRoot.SetActive(false);
            titleDay1.SetActive(true);
            titleDay2.SetActive(false);
            titleDay3.SetActive(false);
            titleDay4.SetActive(false);
            titleDay5.SetActive(false);
            day1Root.SetActive(true);
            day2Root.SetActive(false);
            day3Root.SetActive(false);
            day4Root.SetActive(false);
            day5Root.SetActive(false);
            SetDayBgItem(dayBgItem1, 0);
            rightSideCalendar.SetActive(false);
        }
        /// <summary>
        /// Switches to the month root and gives the cells consecutive dates from nowStartDate, then
        /// colors the day numbers. Without cells it logs an error and stops after switching the
        /// roots.
        /// </summary>
        private void ShowMonthlyView()
        {
            Debug.Log("[AltatroCalendarController]:[ShowMonthlyView]");
            viewDayRoot.SetActive(false);
            viewMonthRoot.SetActive(true);
            rightSideCalendar.SetActive(false);
            if (listMonthlyItem == null || listMonthlyItem.Count == 0)
            {
                Debug.LogError("[AltatroCalendarController]:[ShowMonthlyView]: the day items need to be attached");
                return;
            }
            // The counter starts at 7 and wraps through 1 to 7, so the first column, a Sunday
            // under the month range, is numbered 7 and Monday 1.
            int dayOfWeek = 7;
            for (int i = 0; i < listMonthlyItem.Count; i++)
            {
                listMonthlyItem[i].dayOfWeek = dayOfWeek;
                dayOfWeek ++;
                if (dayOfWeek > 7)
                {
                    dayOfWeek = 1;
                }
                DateTime tempDate = nowStartDate.AddDays(i);
                // The last cell carries 23:59:59, so its date marks the end of the grid's final
                // day.
                if (i == listMonthlyItem.Count - 1)
                {
                    tempDate = new DateTime(tempDate.Year, tempDate.Month, tempDate.Day, 23, 59, 59);
                }
                listMonthlyItem[i].SetDateTime(tempDate);
                Debug.Log("[AltatroCalendarController]:[ShowMonthlyView]: " + tempDate.ToString("yyyy/MM/dd/HH:mm"));
            }
            // Day numbers outside the month of the day-15 cell are gray. Today inside the
            // displayed month is blue, and every other day is light gray-blue.
            int nowMonth = GetMonthlyViewMonth();
            for (int i = 0; i < listMonthlyItem.Count; i++)
            {
                if (listMonthlyItem[i].dateTime.Month != nowMonth)
                {
                    listMonthlyItem[i].SetDayTextColor(Color.gray);
                }
                else
                {
                    if (listMonthlyItem[i].dateTime.Year == DateTime.Now.Year)
                    {
                        if (listMonthlyItem[i].dateTime.Month == DateTime.Now.Month)
                        {
                            if (listMonthlyItem[i].dateTime.Day == DateTime.Now.Day)
                            {
                                listMonthlyItem[i].SetDayTextColor(new Color(87f/255f, 155f/255f, 227f/255f));
                                continue;
                            }
                        }
                    }
                    listMonthlyItem[i].SetDayTextColor(new Color(182f / 255f, 195f / 255f, 214f / 255f));
                }
            }
        }
        /// <summary>
        /// Picks the date for the title and stores it in nowTitleDateTime. Month view uses the
        /// day-15 cell; the day views use today if one of their columns is today, and nowStartDate
        /// otherwise.
        /// </summary>
        private void SetYearMonthTitle()
        {
            Debug.Log("[AltatroCalendarController]:[SetYearMonthTitle]");
            DateTime date = nowStartDate;
            if (viewType == ViewType.Month)
            {
                for (int i = 0; i< listMonthlyItem.Count; i++)
                {
                    if (listMonthlyItem[i].dateTime.Day == 15)
                    {
                        date = listMonthlyItem[i].dateTime;
                        break;
                    }
                }
            }
            else if (viewType == ViewType.Week)
            {
                DateTime date1 = nowStartDate;
                DateTime date2 = nowStartDate.AddDays(1);
                DateTime date3 = nowStartDate.AddDays(2);
                DateTime date4 = nowStartDate.AddDays(3);
                DateTime date5 = nowStartDate.AddDays(4);
                if (IsToday(date1))
                {
                    date = date1;
                }
                else if (IsToday(date2))
                {
                    date = date2;
                }
                else if (IsToday(date3))
                {
                    date = date3;
                }
                else if (IsToday(date4))
                {
                    date = date4;
                }
                else if (IsToday(date5))
                {
                    date = date5;
                }
            }
            else if (viewType == ViewType.ThreeDays)
            {
                DateTime date1 = nowStartDate;
                DateTime date2 = nowStartDate.AddDays(1);
                DateTime date3 = nowStartDate.AddDays(2);
                if (IsToday(date1))
                {
                    date = date1;
                }
                else if (IsToday(date2))
                {
                    date = date2;
                }
                else if (IsToday(date3))
                {
                    date = date3;
                }
            }
            else if (viewType == ViewType.OneDay)
            {
                if (IsToday(nowStartDate))
                {
                    date = nowStartDate;
                }
            }
            nowTitleDateTime = date;
            // The culture is built from the loaded language code, so calling this again after a
            // language change reformats the title.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            yearMonth.text = date.ToString("Y", culture);
            // Compares the calendar year, month and day with DateTime.Now and ignores the time of
            // day.
            bool IsToday(DateTime checkDate)
            {
                if (checkDate.Year == DateTime.Now.Year)
                {
                    if (checkDate.Month == DateTime.Now.Month)
                    {
                        if (checkDate.Day == DateTime.Now.Day)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Fills all five headers from nowStartDate even in the three- and one-day views, where the
        /// extra headers are hidden. Month view leaves the headers untouched.
        /// </summary>
        private void SetWeekDaysText()
        {
            Debug.Log("[AltatroCalendarController]:[SetWeekDaysText]");
            if (CalendarViewType == ViewType.Month)
            {
                return;
            }
            SetDayAndDate(nowStartDate, dateDay1, day1);
            SetDayAndDate(nowStartDate.AddDays(1), dateDay2, day2);
            SetDayAndDate(nowStartDate.AddDays(2), dateDay3, day3);
            SetDayAndDate(nowStartDate.AddDays(3), dateDay4, day4);
            SetDayAndDate(nowStartDate.AddDays(4), dateDay5, day5);
            void SetDayAndDate(DateTime dateTime, TMPro.TextMeshProUGUI date, TMPro.TextMeshProUGUI day)
            {
                // The date number and weekday of today's column are blue; every other column is
                // light gray-blue.
                bool bToday = false;
                date.text = dateTime.Day.ToString();
                if (dateTime.Year == DateTime.Now.Year)
                {
                    if (dateTime.Month == DateTime.Now.Month)
                    {
                        if (dateTime.Day == DateTime.Now.Day)
                        {
                            bToday = true;
                            date.color = new Color(87f/255f, 155f / 255f, 227f / 255f);
                        }
                        else
                        {
                            date.color = new Color(182f / 255f, 195f / 255f, 214f / 255f);
                        }
                    }
                    else
                    {
                        date.color = new Color(182f / 255f, 195f / 255f, 214f / 255f);
                    }
                }
                else
                {
                    date.color = new Color(182f / 255f, 195f / 255f, 214f / 255f);
                }
                // Weekday names come from the same localization keys as the month headings, so
                // both change together on a language switch.
                switch (dateTime.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        day.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Monday");
                        break;
                    case DayOfWeek.Tuesday:
                        day.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Tuesday");
                        break;
                    case DayOfWeek.Wednesday:
                        day.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Wednesday");
                        break;
                    case DayOfWeek.Thursday:
                        day.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Thursday");
                        break;
                    case DayOfWeek.Friday:
                        day.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Friday");
                        break;
                    case DayOfWeek.Saturday:
                        day.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Saturday");
                        break;
                    case DayOfWeek.Sunday:
                        day.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Sunday");
                        break;
                    default:
                        break;
                }
                if (bToday)
                {
                    day.color = new Color(87f / 255f, 155f / 255f, 227f / 255f);
                }
                else
                {
                    day.color = new Color(182f / 255f, 195f / 255f, 214f / 255f);
                }
            }
        }
        /// <summary>
        /// Shows one time-line segment per visible column and sizes each to maxWidth + 8. Column 1
        /// starts at x 50 and each later one maxWidth further; at the week width of 172 the five
        /// start at 50, 222, 394, 566 and 738.
        /// </summary>
        private void SetWeekDayLineUI()
        {
            Debug.Log("[AltatroCalendarController]:[SetWeekDayLine]");
            if (CalendarViewType == ViewType.OneDay)
            {
                lineDay1.SetActive(true);
                lineDay2.SetActive(false);
                lineDay3.SetActive(false);
                lineDay4.SetActive(false);
                lineDay5.SetActive(false);
            }
            else if (CalendarViewType == ViewType.ThreeDays)
            {
                lineDay1.SetActive(true);
                lineDay2.SetActive(true);
                lineDay3.SetActive(true);
                lineDay4.SetActive(false);
                lineDay5.SetActive(false);
            }
            else if (CalendarViewType == ViewType.Week)
            {
                lineDay1.SetActive(true);
                lineDay2.SetActive(true);
                lineDay3.SetActive(true);
                lineDay4.SetActive(true);
                lineDay5.SetActive(true);
            }
            else if (CalendarViewType == ViewType.Month)
            {
                lineDay1.SetActive(false);
                lineDay2.SetActive(false);
                lineDay3.SetActive(false);
                lineDay4.SetActive(false);
                lineDay5.SetActive(false);
                return;
            }

            lineDay1.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth + 8f, 1);
            lineDay2.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth + 8f, 1);
            lineDay3.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth + 8f, 1);
            lineDay4.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth + 8f, 1);
            lineDay5.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth + 8f, 1);
            lineDay1.GetComponent<RectTransform>().anchoredPosition = new Vector2(50f, 0);
            lineDay2.GetComponent<RectTransform>().anchoredPosition = new Vector2(50f + maxWidth, 0);
            lineDay3.GetComponent<RectTransform>().anchoredPosition = new Vector2(50f + maxWidth * 2, 0);
            lineDay4.GetComponent<RectTransform>().anchoredPosition = new Vector2(50f + maxWidth * 3, 0);
            lineDay5.GetComponent<RectTransform>().anchoredPosition = new Vector2(50f + maxWidth * 4, 0);

            // All "Line" markers are hidden before one is turned back on, so at most one column
            // shows the marker.
            lineDay1.transform.Find("Line").gameObject.SetActive(false);
            lineDay2.transform.Find("Line").gameObject.SetActive(false);
            lineDay3.transform.Find("Line").gameObject.SetActive(false);
            lineDay4.transform.Find("Line").gameObject.SetActive(false);
            lineDay5.transform.Find("Line").gameObject.SetActive(false);
            // Today's column is found by comparing each header text with today's day number only.
            // The first header that matches gets its "Line" child shown.
            int a = DateTime.Now.Day;

            if (dateDay1.text == a.ToString())
            {
                lineDay1.transform.Find("Line").gameObject.SetActive(true);
            }
            else if (dateDay2.text == a.ToString())
            {
                lineDay2.transform.Find("Line").gameObject.SetActive(true);
            }
            else if (dateDay3.text == a.ToString())
            {
                lineDay3.transform.Find("Line").gameObject.SetActive(true);
            }
            else if (dateDay4.text == a.ToString())
            {
                lineDay4.transform.Find("Line").gameObject.SetActive(true);
            }
            else if (dateDay5.text == a.ToString())
            {
                lineDay5.transform.Find("Line").gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Moves the current-time marker; month view hides it instead.
        /// </summary>
        private void SetTimeLinePositionToNowTime()
        {
            Debug.Log("[AltatroCalendarController]:[SetTimeLinePositionToNowTime]");
            if (CalendarViewType == ViewType.Month)
            {
                lineRoot.SetActive(false);
                return;
            }
            // 840 × 2 / 1008 equals 100 / 60, so one minute is about 1.667 units and one hour 100,
            // the same scale as the items. Example: at 09:30, 570 minutes give y -950.
            float defaultPosition = 840f * 2 / 1008;
            DateTime today1 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            TimeSpan todayFromNow1 = DateTime.Now - today1;
            float currentPos = (float)todayFromNow1.TotalMinutes * defaultPosition;
            lineRoot.GetComponent<RectTransform>().anchoredPosition = new Vector2(lineRoot.GetComponent<RectTransform>().anchoredPosition.x, -currentPos);
            lineRoot.SetActive(true);
        }
        /// <summary>
        /// Scrolls the grid to just above the current half-hour slot.
        /// </summary>
        private void SetAutoScrollPositionToNowTime()
        {
            Debug.Log("[AltatroCalendarController]:[SetScrollPositionToThisTime]");
            float scrollPosition = 0;
            string hour = DateTime.Now.ToString("HH");
            string m = DateTime.Now.ToString("mm");
            float currentTime = float.Parse(hour);
            if (int.Parse(m) >= 30)
            {
                currentTime += 0.5f;
            }
            // (t - 0.5) / 0.5 × 50 is 100 per hour less 50. At 09:40, t is 9.5 and the result is
            // 900, so 09:00 is at the top. Just after midnight the result of -50 is clamped to 0.
            scrollPosition = (currentTime - 0.5f) / 0.5f * 50;
            if (scrollPosition < 0)
            {
                scrollPosition = 0;
            }
            scrollContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, scrollPosition);
        }
        /// <summary>
        /// Asks the next SetCalendar to restore tempScrollPosition instead of scrolling to the
        /// current time.
        /// </summary>
        public void SetScrollToTempPosition()
        {
            Debug.Log("[AltatroCalendarController]:[SetScrollToTempPosition]");
            scrollToTempPosition = true;
        }
        /// <summary>
        /// Builds one row per multi-day session that overlaps the range, sorts the rows and shows
        /// the strip collapsed to its first row. The strip is hidden when the device has no
        /// multi-day list, the list is empty, or no session overlaps the range.
        /// </summary>
        private void SetMultiDaySessionItems()
        {
            Debug.Log("[AltatroCalendarController]:[SetMultiDaySessionItems]");
            for (int i = 0; i < listMultiDaySessionItem.Count; i++)
            {
                Destroy(listMultiDaySessionItem[i]);
            }
            listMultiDaySessionItem.Clear();
            if (calendarDevice.ListMultiDaySession != null)
            {
                if (calendarDevice.ListMultiDaySession.Count > 0)
                {
                    DateTime start = new DateTime(nowStartDate.Year, nowStartDate.Month, nowStartDate.Day, 0, 0, 0);
                    DateTime end = new DateTime(nowEndDate.Year, nowEndDate.Month, nowEndDate.Day, 23, 59, 59);
                    for (int index = 0; index < calendarDevice.ListMultiDaySession.Count; index++)
                    {
                        DateTime multiDayStartDate = ConvertLongToDateTime(calendarDevice.ListMultiDaySession[index].sessionStartTime);
                        DateTime multiDayEndDate = ConvertLongToDateTime(calendarDevice.ListMultiDaySession[index].sessionEndTime);
                        // A session is kept when it starts no later than the range's last moment
                        // and ends after its first midnight; one that ends exactly at that
                        // midnight is left out.
                        if (multiDayStartDate <= end && multiDayEndDate > start)
                        {
                            // Clones go under the template's parent with their local transform
                            // reset, and get CalendarItemData, the controller reference and the
                            // room name before activation.
                            GameObject item = Instantiate(multiDaySessionItem);
                            item.transform.parent = multiDaySessionItem.transform.parent;
                            item.transform.localScale = new Vector3(1f, 1f, 1f);
                            item.transform.localPosition = Vector3.zero;
                            item.transform.localRotation = new Quaternion(0, 0, 0, 0);
                            item.AddComponent<CalendarItemData>();
                            item.GetComponent<CalendarItemData>().dynamicSessionData = calendarDevice.ListMultiDaySession[index];
                            item.GetComponent<CalendarItemData>().SetCalendarController(this);
                            item.GetComponent<CalendarItemData>().GetRoomName();
                            item.SetActive(true);
                            listMultiDaySessionItem.Add(item);
                        }
                    }
                    if (listMultiDaySessionItem.Count > 0)
                    {
                        Debug.Log("[AltatroCalendarController]:[SetMultiDaySessionItems]: Count: " + listMultiDaySessionItem.Count.ToString());
                        // Rows are sorted with CompareByStartingTime before positions are given,
                        // because each row's y comes from its index in the list.
                        listMultiDaySessionItem.Sort(new CompareByStartingTime());
                        SetMultiDaySessionItemsTransform();
                        listMultiDaySessionItem[0].SetActive(true);
                        for (int i = 1; i < listMultiDaySessionItem.Count; i++)
                        {
                            listMultiDaySessionItem[i].SetActive(false);
                        }
                        // Content of one row and no scroll area is the collapsed state, the same
                        // state OnClickMultiDaySessionCollapseBtn restores.
                        multiSessionScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(multiSessionScrollContent.GetComponent<RectTransform>().sizeDelta.x, multiDaySessionItemMinHeight);
                        multiDayRoot.GetComponent<LayoutElement>().minHeight = multiDaySessionItemMinHeight;
                        multiDayRoot.SetActive(true);
                        multiSessionScrollArea.SetActive(false);
                        multiDayCollapseBtn.SetActive(false);
                        // The expand button depends on how many multi-day sessions the device
                        // lists in total, not on how many rows were kept for this range.
                        if (calendarDevice.ListMultiDaySession.Count > 1)
                        {
                            multiDayExpandBtn.SetActive(true);
                        }
                        else
                        {
                            multiDayExpandBtn.SetActive(false);
                        }
                    }
                    else
                    {
                        multiDayRoot.SetActive(false);
                    }
                }
                else
                {
                    multiDayRoot.SetActive(false);
                }
            }
            else
            {
                multiDayRoot.SetActive(false);
            }
        }
        /// <summary>
        /// Gives each multi-day row an x and width that span the columns the session covers, a y
        /// from its index, and a matching collider. Start and end columns are matched by day number
        /// alone.
        /// </summary>
        private void SetMultiDaySessionItemsTransform()
        {
            Debug.Log("[AltatroCalendarController]:[SetMultiDaySessionItemTransform]");
            DateTime viewTitleStart = new DateTime(nowStartDate.Year, nowStartDate.Month, nowStartDate.Day, 0, 0, 0);
            for (int i = 0; i < listMultiDaySessionItem.Count; i++)
            {
                CalendarItemData itemData = listMultiDaySessionItem[i].GetComponent<CalendarItemData>();
                if (itemData == null)
                {
                    Debug.LogError("[AltatroCalendarController]:[SetMultiDaySessionItemTransform]: error: the session data is null: n = " + i.ToString());
                    continue;
                }
                else
                {
                    DateTime sessionStartTime = itemData.sessionStartTime;
                    DateTime sessionEndTime = itemData.sessionEndTime;
                    // The row's "HeadMark" child is shown only when the session starts on or after
                    // the first column's midnight.
                    GameObject headMark = listMultiDaySessionItem[i].transform.Find("HeadMark").gameObject;
                    if (sessionStartTime < viewTitleStart)
                    {
                        headMark.SetActive(false);
                    }
                    else
                    {
                        headMark.SetActive(true);
                    }
                    //x
                    float oneDayViewBaseX = 47f;
                    float oneDayViewWidth = oneDayViewMaxWidth;
                    float startX = oneDayViewBaseX;
                    float width = oneDayViewWidth;
                    if (viewType == ViewType.OneDay)
                    {
                        startX = oneDayViewBaseX;
                        width = oneDayViewWidth;
                    }
                    else if (viewType == ViewType.ThreeDays)
                    {
                        float threeDaysViewBaseX1 = 292f;
                        float threeDaysViewBaseX2 = 584f;
                        float threeDaysViewWidth = oneDayViewWidth;
                        // A session starting on or before the first column begins at x 47 and
                        // spans 292, 584 or 880 as it ends on the first, the second or a later
                        // column. One starting on the second column gets x 342 and width 584; any
                        // other start gets x 636 and width 292.
                        if (sessionStartTime < viewTitleStart || sessionStartTime.Day == viewTitleStart.Day)
                        {
                            startX = oneDayViewBaseX;
                            if (sessionEndTime.Day == viewTitleStart.Day)
                            {
                                width = threeDaysViewBaseX1;
                            }
                            else if (sessionEndTime.Day == viewTitleStart.AddDays(1).Day)
                            {
                                width = threeDaysViewBaseX2;
                            }
                            else
                            {
                                width = threeDaysViewWidth;
                            }
                        }
                        else if (sessionStartTime.Day == viewTitleStart.AddDays(1).Day)
                        {
                            startX = 342f;
                            width = threeDaysViewBaseX2;
                        }
                        else
                        {
                            startX = 636f;
                            width = threeDaysViewBaseX1;
                        }
                    }
                    else if (viewType == ViewType.Week)
                    {
                        float weekWorkViewBaseWidth = 175f;
                        float weekWorkViewBaseWidth1 = 352f;
                        float weekWorkViewBaseWidth2 = 528f;
                        float weekWorkViewBaseWidth3 = 705f;
                        float weekWorkViewWidth = oneDayViewWidth;
                        // From the first column, or earlier, the widths 175, 352, 528, 705 or 880
                        // cover one to five columns according to the end day. Starting on the
                        // second, third, fourth or fifth column gives x 224, 400, 576 or 754.
                        // Example: a session from the second to the fourth column gets x 224 and
                        // width 528.
                        if (sessionStartTime < viewTitleStart || sessionStartTime.Day == viewTitleStart.Day)
                        {
                            startX = oneDayViewBaseX;
                            if (sessionEndTime.Day == viewTitleStart.Day)
                            {
                                width = weekWorkViewBaseWidth;
                            }
                            else if (sessionEndTime.Day == viewTitleStart.AddDays(1).Day)
                            {
                                width = weekWorkViewBaseWidth1;
                            }
                            else if (sessionEndTime.Day == viewTitleStart.AddDays(2).Day)
                            {
                                width = weekWorkViewBaseWidth2;
                            }
                            else if (sessionEndTime.Day == viewTitleStart.AddDays(3).Day)
                            {
                                width = weekWorkViewBaseWidth3;
                            }
                            else
                            {
                                width = weekWorkViewWidth;
                            }
                        }
                        else if (sessionStartTime.Day == viewTitleStart.AddDays(1).Day)
                        {
                            startX = 224f;
                            if (sessionEndTime.Day == viewTitleStart.AddDays(2).Day)
                            {
                                width = weekWorkViewBaseWidth1;
                            }
                            else if (sessionEndTime.Day == viewTitleStart.AddDays(3).Day)
                            {
                                width = weekWorkViewBaseWidth2;
                            }
                            else
                            {
                                width = weekWorkViewBaseWidth3;
                            }
                        }
                        else if (sessionStartTime.Day == viewTitleStart.AddDays(2).Day)
                        {
                            startX = 400f;
                            if (sessionEndTime.Day == viewTitleStart.AddDays(3).Day)
                            {
                                width = weekWorkViewBaseWidth1;
                            }
                            else
                            {
                                width = weekWorkViewBaseWidth2;
                            }
                        }
                        else if (sessionStartTime.Day == viewTitleStart.AddDays(3).Day)
                        {
                            startX = 576f;
                            width = weekWorkViewBaseWidth1;
                        }
                        else
                        {
                            startX = 754f;
                            width = weekWorkViewBaseWidth;
                        }
                    }
                    // Rows stack downward 32 units apart in list order: the first sits at y 0, the
                    // third at -64.
                    float itemHeight = 32f;
                    float startY = itemHeight * i;
                    listMultiDaySessionItem[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(startX, -startY);
                    listMultiDaySessionItem[i].GetComponent<RectTransform>().sizeDelta = new Vector2(width, itemHeight);
                    // The collider is 24 high and 4 deep, centered halfway across the row and 15
                    // units down.
                    listMultiDaySessionItem[i].GetComponent<BoxCollider>().size = new Vector3(width, 24f, 4f);
                    listMultiDaySessionItem[i].GetComponent<BoxCollider>().center = new Vector3(width / 2, -15f, 0);
                }
            }
        }
        /// <summary>
        /// Returns 0 while the strip is hidden; otherwise 32 per row, counting rows hidden by the
        /// collapsed state.
        /// </summary>
        public float GetMultiDayContentHeight()
        {
            if (!multiDayRoot.activeSelf)
            {
                return 0;
            }
            return listMultiDaySessionItem.Count * 32;
        }
        /// <summary>
        /// Shows every row and grows the strip to fit them. Above 160 units, that is more than five
        /// rows, the content takes the full height while the strip stays at 160 and the scroll area
        /// appears. Example: 7 rows give content 224 and a strip of 160.
        /// </summary>
        public void OnClickMultiDaySessionExpandBtn()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickMultiDaySessionExpandBtn]");
            for (int i = 1; i < listMultiDaySessionItem.Count; i++)
            {
                listMultiDaySessionItem[i].SetActive(true);
            }
            float height = multiDaySessionItemMinHeight * listMultiDaySessionItem.Count;
            if (height > 160)
            {
                multiSessionScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(multiSessionScrollContent.GetComponent<RectTransform>().sizeDelta.x, height);
                height = 160;
                multiSessionScrollArea.SetActive(true);
            }
            multiDayRoot.GetComponent<LayoutElement>().minHeight = height;
            multiDayCollapseBtn.SetActive(true);
            multiDayExpandBtn.SetActive(false);
        }
        /// <summary>
        /// Hides every row but the first, and returns content, strip height and buttons to the
        /// one-row collapsed state.
        /// </summary>
        public void OnClickMultiDaySessionCollapseBtn()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickMultiDaySessionCollapseBtn]");
            for (int i = 1; i < listMultiDaySessionItem.Count; i++)
            {
                listMultiDaySessionItem[i].SetActive(false);
            }
            multiSessionScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(multiSessionScrollContent.GetComponent<RectTransform>().sizeDelta.x, multiDaySessionItemMinHeight);
            multiDayRoot.GetComponent<LayoutElement>().minHeight = multiDaySessionItemMinHeight;
            multiSessionScrollArea.SetActive(false);
            multiDayCollapseBtn.SetActive(false);
            multiDayExpandBtn.SetActive(true);
        }
        /// <summary>
        /// Creates an item for each single-day session that starts within the range, puts it in its
        /// column, then sets its height, y, width and x.
        /// </summary>
        private void SetSessionItems()
        {
            Debug.Log("[AltatroCalendarController]:[SetSessionItems]");
            //remove sessions
            for (int i = 0; i < listSessionItem.Count; i++)
            {
                Destroy(listSessionItem[i]);
            }
            listSessionItem.Clear();
            //set scroll height
            scrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollContent.GetComponent<RectTransform>().sizeDelta.x, 2420f);
            //add sessions
            DateTime start = new DateTime(nowStartDate.Year, nowStartDate.Month, nowStartDate.Day, 0, 0, 0);
            // A session is kept when its start falls between the first midnight and the last
            // 23:59:59, both included; its end time is not checked here.
            DateTime end = new DateTime(nowEndDate.Year, nowEndDate.Month, nowEndDate.Day, 23, 59, 59);
            for (int i = 0; i < calendarDevice.ListSession.Count; i++)
            {
                DateTime time = ConvertLongToDateTime(calendarDevice.ListSession[i].sessionStartTime);
                if (time >= start && time <= end)
                {
                    GameObject go = Instantiate(sessionItem);
                    go.AddComponent<CalendarItemData>();
                    go.GetComponent<CalendarItemData>().dynamicSessionData = calendarDevice.ListSession[i];
                    go.GetComponent<CalendarItemData>().SetCalendarController(this);
                    go.GetComponent<CalendarItemData>().GetRoomName();
                    go.SetActive(true);
                    listSessionItem.Add(go);
                }
            }
            //set session items' parent and position
            for (int i = 0; i < listSessionItem.Count; i++)
            {
                SetItemParent(listSessionItem[i]);
                SetItemRectTransformY(listSessionItem[i]);
            }
            // The x layout runs only after every item has its height and y, since it compares all
            // items of a day with each other.
            SetItemsRectTransformX();
        }
        /// <summary>
        /// Marks month cells for multi-day and single-day sessions. It works on a copy of the
        /// multi-day list, so removing placed sessions does not change the device's list.
        /// </summary>
        private void SetMonthlyMeetingItems()
        {
            Debug.Log("[AltatroCalendarController]:[SetMonthlyMeetingItems]");
            List<DynamicSessionData> listData = new List<DynamicSessionData>();
            for (int index = 0; index < calendarDevice.ListMultiDaySession.Count; index++)
            {
                DynamicSessionData data = new DynamicSessionData(calendarDevice.ListMultiDaySession[index]);
                listData.Add(data);
            }
            // All cells are cleared first, so marks from an earlier month never remain.
            for (int i = 0; i < listMonthlyItem.Count; i++)
            {
                listMonthlyItem[i].DisableAllMeetingItems();
            }
            for (int i = 0; i < listMonthlyItem.Count; i++)
            {
                DateTime currentDate = listMonthlyItem[i].dateTime;
                DateTime currentStart = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 0, 0, 0);
                DateTime currentEnd = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 23, 59, 59);
                Debug.Log("[AltatroCalendarController]:[SetMonthlyMeetingItems]: Date: " + currentDate.Month.ToString() + "/" + currentDate.Day.ToString());
                for (int index = 0; index < listData.Count; index++)
                {
                    DateTime multiDayStartDate = ConvertLongToDateTime(listData[index].sessionStartTime);
                    DateTime multiDayEndDate = ConvertLongToDateTime(listData[index].sessionEndTime);
                    DateTime multiDayStart = new DateTime(multiDayStartDate.Year, multiDayStartDate.Month, multiDayStartDate.Day, 0, 0, 0);
                    DateTime multiDayEnd = new DateTime(multiDayEndDate.Year, multiDayEndDate.Month, multiDayEndDate.Day, 23, 59, 59);
                    int count = 0;
                    // The first branch covers a session that started before this cell and goes on
                    // past it; the second covers one that starts on this cell and goes on past it.
                    // A session that starts and ends on the same day matches neither. Either
                    // branch returns the value that later cells of the same session receive.
                    if (multiDayStart < currentStart && multiDayEnd > currentEnd)
                    {
                        count = listMonthlyItem[i].EnableMeetingItem(true, false);
                    }
                    else if (multiDayStart == currentStart && multiDayEnd > currentEnd)
                    {
                        count = listMonthlyItem[i].EnableMeetingItem(true, true);
                    }
                    if (count != 0)
                    {
                        Debug.Log("[AltatroCalendarController]:[SetMonthlyMeetingItems]: Multi-day session: Begin: " + multiDayStartDate.Month.ToString() + "/" + multiDayStartDate.Day.ToString());
                        Debug.Log("[AltatroCalendarController]:[SetMonthlyMeetingItems]: Multi-day session: End: " + multiDayEndDate.Month.ToString() + "/" + multiDayEndDate.Day.ToString());
                        Debug.Log("[AltatroCalendarController]:[SetMonthlyMeetingItems]: Multi-day session: Enable meeting: " + count.ToString());
                        // Later cells in the session's span get the same value. The last day
                        // passes true, and so does a middle day that falls on Saturday, the last
                        // column of the Sunday-first grid. Example: Tuesday to Thursday marks
                        // Tuesday as the start, Wednesday with false and Thursday with true.
                        for (int j = i + 1; j < listMonthlyItem.Count; j++)
                        {
                            DateTime date = listMonthlyItem[j].dateTime;
                            DateTime start = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                            DateTime end = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
                            if (multiDayStart < start && multiDayEnd == end)
                            {
                                listMonthlyItem[j].EnableSpecifyMeetingItem(count, true);
                                Debug.Log("[AltatroCalendarController]:[SetMonthlyMeetingItems]: Multi-day session: EnableSpecifyMeetingItem: " + date.Month.ToString() + "/" + date.Day.ToString());
                            }
                            else if (multiDayStart < start && multiDayEnd > end)
                            {
                                if (end.DayOfWeek == DayOfWeek.Saturday)
                                {
                                    listMonthlyItem[j].EnableSpecifyMeetingItem(count, true);
                                }
                                else
                                {
                                    listMonthlyItem[j].EnableSpecifyMeetingItem(count, false);
                                }
                                Debug.Log("[AltatroCalendarController]:[SetMonthlyMeetingItems]: Multi-day session: EnableSpecifyMeetingItem: " + date.Month.ToString() + "/" + date.Day.ToString());
                            }
                        }
                        // A placed session is removed, so it is drawn only from its first matching
                        // cell, and the index steps back to keep the scan aligned after the
                        // removal.
                        listData.RemoveAt(index);
                        index--;
                    }
                }
                // Each single-day session starting on this cell's date adds one mark, so a day
                // with three such sessions calls EnableMeetingItem three times.
                for (int j = 0; j < calendarDevice.ListSession.Count; j++)
                {
                    DateTime time = ConvertLongToDateTime(calendarDevice.ListSession[j].sessionStartTime);
                    if (time.Year == currentStart.Year && time.Month == currentStart.Month && time.Day == currentStart.Day)
                    {
                        listMonthlyItem[i].EnableMeetingItem(false, true);
                    }
                }
            }
        }
        /// <summary>
        /// Moves an item under the column whose header shows its start day number, then resets
        /// local scale, position and rotation. An item whose day number is in no header is not
        /// given a column parent.
        /// </summary>
        private void SetItemParent(GameObject go)
        {
            int day = go.GetComponent<CalendarItemData>().sessionStartTime.Day;
            if (dateDay1.text == day.ToString())
            {
                go.transform.parent = day1Root.transform;
            }
            else if (dateDay2.text == day.ToString())
            {
                go.transform.parent = day2Root.transform;
            }
            else if (dateDay3.text == day.ToString())
            {
                go.transform.parent = day3Root.transform;
            }
            else if (dateDay4.text == day.ToString())
            {
                go.transform.parent = day4Root.transform;
            }
            else if (dateDay5.text == day.ToString())
            {
                go.transform.parent = day5Root.transform;
            }
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = new Quaternion(0, 0, 0, 0);
        }
        /// <summary>
        /// Height is 100 units per hour of duration: 90 minutes gives 1.5 / 0.5 × 50 = 150. The top
        /// sits at -100 per start hour, minus 50 for any nonzero minute, so 14:15 and 14:45 both
        /// start at -1450.
        /// </summary>
        private void SetItemRectTransformY(GameObject go)
        {
            CalendarItemData itemData = go.GetComponent<CalendarItemData>();
            float defaultPosition = 50f;
            TimeSpan dt = itemData.sessionEndTime - itemData.sessionStartTime;
            float height = (float)(dt.TotalHours / 0.5f * defaultPosition);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(go.GetComponent<RectTransform>().sizeDelta.x, height);
            go.GetComponent<BoxCollider>().size = new Vector3(go.GetComponent<BoxCollider>().size.x, height, go.GetComponent<BoxCollider>().size.z);
            // The collider is centered halfway across and halfway down the item, because the item
            // extends right and downward from its anchor.
            go.GetComponent<BoxCollider>().center = new Vector3(go.GetComponent<BoxCollider>().size.x / 2, -(go.GetComponent<BoxCollider>().size.y / 2), 0);

            float posY;
            int h = itemData.sessionStartTime.Hour;
            int m = itemData.sessionStartTime.Minute;
            posY = 0 - (h * (defaultPosition * 2));
            if (m != 0)
            {
                posY -= defaultPosition;
            }
            go.GetComponent<RectTransform>().anchoredPosition = new Vector2(go.GetComponent<RectTransform>().anchoredPosition.x, posY);

        }
        /// <summary>
        /// Disables the collider of an item whose data reports expired or removed, and enables it
        /// otherwise. It logs and returns when the data or the collider is missing.
        /// </summary>
        private void SetColliderEnable(GameObject go)
        {
            CalendarItemData itemData = go.GetComponent<CalendarItemData>();
            if (itemData == null)
            {
                Debug.LogError("[AltatroCalendarController]:[SetExpired]: Data is null");
                return;
            }
            BoxCollider boxCollider = itemData.GetComponent<BoxCollider>();
            if (boxCollider == null)
            {
                Debug.LogError("[AltatroCalendarController]:[SetExpired]: Collider is null");
                return;
            }
            if (itemData.IsExpired || itemData.IsRemoved)
            {
                boxCollider.enabled = false;
            }
            else
            {
                boxCollider.enabled = true;                
            }
        }
        /// <summary>
        /// Gives x and width to every single-day item so that items with overlapping times share
        /// their column. Each pass takes the unplaced items of the earliest remaining day, chooses
        /// the largest set that overlaps one anchor, and places that set. The loop ends once every
        /// item's bArranged flag is set, so it relies on new items starting unplaced.
        /// </summary>
        private void SetItemsRectTransformX()
        {
            // arrangeInitially chooses between splitting the whole column equally and fitting
            // items into gaps beside items already placed. It is set back to true whenever a pass
            // moves on to a new day.
            bool arrangeInitially = true;
            DateTime sameDayToRecord = DateTime.Now;
            bool bNotFirstTime = false;
            while(true)
            {
                bool goNextDay = true;
                for (int i = 0; i < listSessionItem.Count; i++)
                {
                    if (!listSessionItem[i].GetComponent<CalendarItemData>().bArranged)
                    {
                        goNextDay = false;
                        break;
                    }
                }
                //have items to be arranged
                if (!goNextDay)
                {
                    List<GameObject> noArrangedSessionItem = new List<GameObject>();
                    //add items to be arranged
                    for (int i = 0; i < listSessionItem.Count; i++)
                    {
                        if (!listSessionItem[i].GetComponent<CalendarItemData>().bArranged)
                        {
                            noArrangedSessionItem.Add(listSessionItem[i]);
                        }
                    }
                    noArrangedSessionItem.Sort(new CompareByStartingTime());
                    // Unplaced items are sorted with CompareByStartingTime, and the day of the
                    // first one is the day this pass works on.
                    DateTime firstStartTime = noArrangedSessionItem[0].GetComponent<CalendarItemData>().sessionStartTime;
                    //remove other day items
                    for (int i = 0; i < noArrangedSessionItem.Count; i++)
                    {
                        DateTime time = noArrangedSessionItem[i].GetComponent<CalendarItemData>().sessionStartTime;
                        if (time.Year != firstStartTime.Year || time.Month != firstStartTime.Month || time.Day != firstStartTime.Day)
                        {
                            noArrangedSessionItem.RemoveAt(i);
                            i = 0;
                        }
                    }
                    if (!bNotFirstTime)
                    {
                        sameDayToRecord = firstStartTime;
                        bNotFirstTime = true;
                    }
                    else if (sameDayToRecord.Year != firstStartTime.Year || sameDayToRecord.Month != firstStartTime.Month || sameDayToRecord.Day != firstStartTime.Day)
                    {
                        arrangeInitially = true;
                        sameDayToRecord = firstStartTime;
                    }
                    //add the items that can be arranged to the head
                    List<GameObject> headItems = new List<GameObject>();
                    for (int i = 0; i < noArrangedSessionItem.Count; i++)
                    {
                        if (CanBeArrangedToTheHead(noArrangedSessionItem[i], headItems))
                        {
                            headItems.Add(noArrangedSessionItem[i]);
                            noArrangedSessionItem.RemoveAt(i);
                            i--;
                        }
                    }
                    // collect all combinations
                    Dictionary<uint, List<GameObject>> collectionItems = new Dictionary<uint, List<GameObject>>();
                    for (int i = 0; i < headItems.Count; i++)
                    {
                        collectionItems.TryAdd((uint)(collectionItems.Count + 1), new List<GameObject>() { headItems[i] });
                    }
                    foreach (KeyValuePair<uint, List<GameObject>> kvp in collectionItems)
                    {
                        for (int i = 0; i < noArrangedSessionItem.Count; i++)
                        {
                            if (IsStaggered(kvp.Value[0], noArrangedSessionItem[i]))
                            {
                                kvp.Value.Add(noArrangedSessionItem[i]);
                            }
                        }
                    }
                    //remove the items that can not be arranged in the same row
                    foreach (KeyValuePair<uint, List<GameObject>> kvp in collectionItems)
                    {
                        kvp.Value.Sort(new CompareBySpanTime());
                        for (int i = 1; i < kvp.Value.Count; i++)
                        {
                            if (!IsStaggered(kvp.Value[0], kvp.Value[i]))
                            {
                                kvp.Value.RemoveAt(i);
                                i = 0;
                            }
                        }
                    }
                    // Chooses the group with the most members; a later group replaces the current
                    // pick only when it is strictly larger. At least one head exists, so a group
                    // is always found.
                    uint index = 0;
                    int maxItemsCount = 0;
                    foreach (KeyValuePair<uint, List<GameObject>> kvp in collectionItems)
                    {
                        if (kvp.Value.Count > maxItemsCount)
                        {
                            maxItemsCount = kvp.Value.Count;
                            index = kvp.Key;
                        }
                    }
                    List<GameObject> sameLineItems = new List<GameObject>();
                    for (int i = 0; i < collectionItems[index].Count; i++)
                    {
                        sameLineItems.Add(collectionItems[index][i]);
                    }
                    sameLineItems.Sort(new CompareBySpanTime());
                    if (arrangeInitially)
                    {
                        Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: arrange initially item ======");
                        for (int i = 0; i < sameLineItems.Count; i++)
                        {
                            CalendarItemData data = sameLineItems[i].GetComponent<CalendarItemData>();
                            Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: str time: " + data.sessionStartTime.ToString("MM/dd hh:mm") + " end time: " + data.sessionEndTime.ToString("MM/dd hh:mm"));
                        }
                        Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: ==============================");

                        // Equal split: n items each get maxWidth / n, side by side from initX.
                        // Example: three overlapping items in the week view get a width of 172 / 3
                        // ≈ 57.3 at initX, initX + 57.3 and initX + 114.7.
                        float width = maxWidth / sameLineItems.Count;
                        for (int i = 0; i < sameLineItems.Count; i++)
                        {
                            float posX = initX + (width * i);
                            ArrangeWidthX(sameLineItems[i], width, posX);
                       }
                        arrangeInitially = false;
                    }
                    else
                    {
                        // Gap filling: the set is handled in start order, one item per iteration,
                        // against items already placed on the same day.
                        sameLineItems.Sort(new CompareByStartingTime());
                        int itemIndex = 0;
                        while (true)
                        {
                            bool allArranged = true;
                            for (int j = 0; j < sameLineItems.Count; j++)
                            {
                                if (!sameLineItems[j].GetComponent<CalendarItemData>().bArranged)
                                {
                                    allArranged = false;
                                    break;
                                }
                            }
                            if (allArranged)
                            {
                                break;
                            }
                            else
                            {
                                // Placed items are looked up on the day of the set's first item,
                                // which is the day of the whole pass.
                                DateTime currentTime = sameLineItems[0].GetComponent<CalendarItemData>().sessionStartTime;
                                List<GameObject> arrangedItems = new List<GameObject>();
                                for (int i = 0; i < listSessionItem.Count; i++)
                                {
                                    CalendarItemData data = listSessionItem[i].GetComponent<CalendarItemData>();
                                    if (data.bArranged && data.sessionStartTime.Year == currentTime.Year && data.sessionStartTime.Month == currentTime.Month && data.sessionStartTime.Day == currentTime.Day)
                                    {
                                        arrangedItems.Add(listSessionItem[i]);
                                    }
                                }
                                // An item that overlaps nothing already placed may take the whole
                                // column from initX.
                                bool bCanBeArrangedInitial = true;
                                for (int i = 0; i < arrangedItems.Count; i++)
                                {
                                    if (IsStaggered(sameLineItems[itemIndex], arrangedItems[i]))
                                    {
                                        bCanBeArrangedInitial = false;
                                        break;
                                    }
                                }
                                //Can be arranged to the beginning position
                                if (bCanBeArrangedInitial)
                                {
                                    // No placed item overlaps in this branch, so the search below
                                    // leaves minPosX at maxWidth.
                                    float minPosX = maxWidth;
                                    for (int i = 0; i < arrangedItems.Count; i++)
                                    {
                                        if (IsStaggered(sameLineItems[itemIndex], arrangedItems[i]))
                                        {
                                            float posX = arrangedItems[i].GetComponent<RectTransform>().anchoredPosition.x;
                                            if (posX < minPosX)
                                            {
                                                minPosX = posX;
                                            }
                                        }
                                    }
                                    // With initX at 0 the width equals maxWidth, so instead of
                                    // placing the item the pass stops and sets arrangeInitially;
                                    // the next outer pass then splits the remaining items equally.
                                    float width = minPosX - initX;
                                    if (width != maxWidth)
                                    {
                                        Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: arrange following item to init space ======");
                                        CalendarItemData data = sameLineItems[itemIndex].GetComponent<CalendarItemData>();
                                        Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: str time: " + data.sessionStartTime.ToString("MM/dd hh:mm") + " end time: " + data.sessionEndTime.ToString("MM/dd hh:mm"));
                                        Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: ==============================");
                                        ArrangeWidthX(sameLineItems[itemIndex], width, initX);
                                    }
                                    else
                                    {
                                        arrangeInitially = true;
                                        break;
                                    }
                                    itemIndex++;
                                    continue;
                                }
                                //Can be arranged to the same time position
                                List<GameObject> sameTimeItems = new List<GameObject>();
                                DateTime st = sameLineItems[itemIndex].GetComponent<CalendarItemData>().sessionStartTime;
                                for (int i = 0; i < arrangedItems.Count; i++)
                                {
                                    if (arrangedItems[i].GetComponent<CalendarItemData>().sessionStartTime == st) { 
                                        sameTimeItems.Add(arrangedItems[i]);
                                    }
                                }
                                if (sameTimeItems.Count > 0)
                                {
                                    float posX = 99999f;
                                    float totalWidth = 0f;
                                    for (int i = 0; i < sameTimeItems.Count; i++)
                                    {
                                        totalWidth += sameTimeItems[i].GetComponent<RectTransform>().sizeDelta.x;
                                        if (sameTimeItems[i].GetComponent<RectTransform>().anchoredPosition.x < posX)
                                        {
                                            posX = sameTimeItems[i].GetComponent<RectTransform>().anchoredPosition.x;
                                        }
                                    }
                                    sameTimeItems.Add(sameLineItems[itemIndex]);
                                    float width = totalWidth / sameTimeItems.Count;
                                    for (int i = 0; i < sameTimeItems.Count; i++)
                                    {
                                        Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: arrange following same time item ======");
                                        CalendarItemData data = sameTimeItems[i].GetComponent<CalendarItemData>();
                                        Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: str time: " + data.sessionStartTime.ToString("MM/dd hh:mm") + " end time: " + data.sessionEndTime.ToString("MM/dd hh:mm"));
                                        Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: ==============================");
                                        float newX = posX + (i * width);
                                        ArrangeWidthX(sameTimeItems[i], width, newX);
                                    }
                                    itemIndex++;
                                    continue;
                                }
                                //Other cases
                                List<GameObject> staggeredItems = new List<GameObject>();
                                for (int i = 0; i < arrangedItems.Count; i++)
                                {
                                    if (IsStaggered(sameLineItems[itemIndex], arrangedItems[i]))
                                    {
                                        staggeredItems.Add(arrangedItems[i]);
                                    }
                                }
                                GameObject leftItem = null;
                                for (int i = 0; i < staggeredItems.Count; i++)
                                {
                                    if (staggeredItems[i].GetComponent<RectTransform>().anchoredPosition.x == initX)
                                    {
                                        leftItem = staggeredItems[i];
                                        break;
                                    }
                                }
                                float newPosX = initX;
                                float newPosEndX = maxWidth;
                                if (leftItem == null)
                                {
                                    //check right size
                                    for (int i = 0; i < staggeredItems.Count; i++)
                                    {
                                        if (staggeredItems[i].GetComponent<RectTransform>().anchoredPosition.x < newPosEndX)
                                        {
                                            newPosEndX = staggeredItems[i].GetComponent<RectTransform>().anchoredPosition.x;
                                        }
                                    }
                                }
                                else
                                {
                                    CalendarItemData itemData = leftItem.GetComponent<CalendarItemData>();
                                    for (int i = 0; i < staggeredItems.Count; i++)
                                    {
                                        // Example: a left item at x 0, 57 wide, and another
                                        // overlapping item at x 114 leave the new item at x 57
                                        // with width 114 - 57 = 57.
                                        if (staggeredItems[i].GetComponent<CalendarItemData>().sessionStartTime == itemData.sessionStartTime && staggeredItems[i].GetComponent<CalendarItemData>().sessionEndTime == itemData.sessionEndTime)
                                        {
                                            newPosX += staggeredItems[i].GetComponent<RectTransform>().sizeDelta.x;
                                        }
                                        else
                                        {
                                            if (staggeredItems[i].GetComponent<RectTransform>().anchoredPosition.x < newPosEndX)
                                            {
                                                newPosEndX = staggeredItems[i].GetComponent<RectTransform>().anchoredPosition.x;
                                            }
                                        }
                                    }
                                }
                                Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: arrange following item ======");
                                CalendarItemData itemData1 = sameLineItems[itemIndex].GetComponent<CalendarItemData>();
                                Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: str time: " + itemData1.sessionStartTime.ToString("MM/dd hh:mm") + " end time: " + itemData1.sessionEndTime.ToString("MM/dd hh:mm"));
                                Debug.Log("[AltatroCalendarController]:[SetItemsRectTransformX]: ==============================");
                                ArrangeWidthX(sameLineItems[itemIndex], newPosEndX - newPosX, newPosX);
                                itemIndex++;
                            }
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Sets an item's width and x while keeping its height and y, resizes the collider to the
        /// new width with its center in the middle, and marks the item as placed.
        /// </summary>
        private void ArrangeWidthX(GameObject go, float fWidth, float fX)
        {
            float posY = go.GetComponent<RectTransform>().sizeDelta.y;
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(fWidth, posY);
            float posYY = go.GetComponent<RectTransform>().anchoredPosition.y;
            go.GetComponent<RectTransform>().anchoredPosition = new Vector2(fX, posYY);
            go.GetComponent<BoxCollider>().size = new Vector3(fWidth, go.GetComponent<BoxCollider>().size.y, go.GetComponent<BoxCollider>().size.z);
            go.GetComponent<BoxCollider>().center = new Vector3(go.GetComponent<BoxCollider>().size.x / 2, -(go.GetComponent<BoxCollider>().size.y / 2), 0);
            go.GetComponent<CalendarItemData>().bArranged = true;
        }
        /// <summary>
        /// An item can join the head chain only if no head so far has the same start time and none
        /// overlaps it; an empty chain accepts any item.
        /// </summary>
        private bool CanBeArrangedToTheHead(GameObject go, List<GameObject> listFront)
        {
            CalendarItemData comparedData = go.GetComponent<CalendarItemData>();
            bool sameStartTime = false;
            for (int i = 0; i < listFront.Count; i++)
            {
                CalendarItemData data = listFront[i].GetComponent<CalendarItemData>();
                if (comparedData.sessionStartTime == data.sessionStartTime)
                {
                    sameStartTime = true;
                    break;
                }
            }
            if (sameStartTime)
            {
                return false;
            }
            for (int i = 0; i < listFront.Count; i++)
            {
                if (IsStaggered(go, listFront[i]))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// True when the two items' time spans overlap; spans that only touch do not count.
        /// Example: 10:00–11:00 and 11:00–12:00 give false, while 10:00–11:00 and 10:30–12:00 give
        /// true. The test is symmetric, so argument order does not matter.
        /// </summary>
        private bool IsStaggered(GameObject goA, GameObject goB)
        {
            CalendarItemData dataA = goA.GetComponent<CalendarItemData>();
            CalendarItemData dataB = goB.GetComponent<CalendarItemData>();
            if (dataB.sessionEndTime <= dataA.sessionStartTime)
            {
                return false;
            }
            if (dataB.sessionStartTime >= dataA.sessionEndTime)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Treats the value as whole seconds since the Unix epoch and converts the result to local
        /// time. Appending seven zeros multiplies it by 10,000,000, the number of 100-nanosecond
        /// ticks in a second. Example: 60 becomes 600000000 ticks, one minute after the epoch.
        /// </summary>
        private DateTime ConvertLongToDateTime(long d)
        {
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            long time = long.Parse(d + "0000000");
            return origin.AddTicks(time).ToLocalTime();
        }
        /// <summary>
        /// Sets the saved scroll to 0, so a later restore uses the top, and sends HideAgendaEvent.
        /// </summary>
        public void OnClickCloseCalendar()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickCloseCalendar]");
            tempScrollPosition = 0;
            EventBus.TriggerEvent(new HideAgendaEvent());
        }
        /// <summary>
        /// Moves the range one page forward and fetches it. The columns change only when the
        /// callback reports success.
        /// </summary>
        public void OnClickChangeDateNextBtn()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickChangeDateNextBtn]");
            UpdateStartDateAndEndDateByViewType(true);
            loadingCycle.SetActive(true);
            calendarDevice.RefreshCalendar(nowStartDate, nowEndDate, RefreshCalendarCallback);
        }
        /// <summary>
        /// Moves the range one page back and fetches it. The columns change only when the callback
        /// reports success.
        /// </summary>
        public void OnClickChangeDatePreBtn()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickChangeDatePreBtn]");
            UpdateStartDateAndEndDateByViewType(false);
            loadingCycle.SetActive(true);
            calendarDevice.RefreshCalendar(nowStartDate, nowEndDate, RefreshCalendarCallback);
        }
        /// <summary>
        /// Opens the create-session UI with a 30-minute slot on a suggested day, starting at the
        /// current half hour, then saves the scroll and sends HideAgendaEvent.
        /// </summary>
        public void OnClickCreateSession()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]");
            DateTime todayStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            DateTime sessionStart = DateTime.Now;
            // In month view, a month before the current one falls back to today. Otherwise today's
            // day of the month is used in the shown month, clamped to its length, so viewing a
            // 30-day month on the 31st suggests the 30th.
            if (viewType == ViewType.Month)
            {
                Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: monthly view, create today");
                if (GetMonthlyViewYear() < todayStart.Year)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: year less than this year, create today");
                    sessionStart = todayStart;
                }
                else if (GetMonthlyViewYear() == todayStart.Year && GetMonthlyViewMonth() < todayStart.Month)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: month less than this month, create today");
                    sessionStart = todayStart;
                }
                else
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create today's day by monthly view");
                    int viewYear = GetMonthlyViewYear();
                    int viewMonth = GetMonthlyViewMonth();
                    sessionStart = new DateTime(viewYear, viewMonth, Math.Min(DateTime.Now.Day, DateTime.DaysInMonth(viewYear, viewMonth)), 0, 0, 0);
                }
            }
            else if (viewType == ViewType.Week)
            {
                // Picks the first visible day that is not before today, or today when the whole
                // range lies in the past.
                Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: weekly view");
                DateTime date1 = new DateTime(nowStartDate.Year, nowStartDate.Month, nowStartDate.Day, 0, 0, 0);
                DateTime date2 = date1.AddDays(1);
                DateTime date3 = date1.AddDays(2);
                DateTime date4 = date1.AddDays(3);
                DateTime date5 = date1.AddDays(4);
                if (date1 >= todayStart)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create the same day by day1");
                    sessionStart = date1;
                }
                else if (date2 >= todayStart)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create the same day by day2");
                    sessionStart = date2;
                }
                else if (date3 >= todayStart)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create the same day by day3");
                    sessionStart = date3;
                }
                else if (date4 >= todayStart)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create the same day by day4");
                    sessionStart = date4;
                }
                else if (date5 >= todayStart)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create the same day by day5");
                    sessionStart = date5;
                }
                else
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create today");
                    sessionStart = todayStart;
                }
            }
            else if (viewType == ViewType.ThreeDays)
            {
                // Same rule as the week view, applied to three columns.
                Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: three days view");
                DateTime date1 = new DateTime(nowStartDate.Year, nowStartDate.Month, nowStartDate.Day, 0, 0, 0);
                DateTime date2 = date1.AddDays(1);
                DateTime date3 = date1.AddDays(2);
                if (date1 >= todayStart)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create the same day by day1");
                    sessionStart = date1;
                }
                else if (date2 >= todayStart)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create the same day by day2");
                    sessionStart = date2;
                }
                else if (date3 >= todayStart)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create the same day by day3");
                    sessionStart = date3;
                }
                else
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create today");
                    sessionStart = todayStart;
                }
            }
            else if (viewType == ViewType.OneDay)
            {
                // Uses the viewed day, unless that day is already past, in which case today is
                // used.
                DateTime viewTodayStart = new DateTime(nowStartDate.Year, nowStartDate.Month, nowStartDate.Day, 0, 0, 0);
                if (todayStart > viewTodayStart)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: today is later than the date, create today");
                    sessionStart = todayStart;
                }
                else
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickCreateSession]: create the same day by daily view");
                    sessionStart = viewTodayStart;
                }
            }
            // The suggested day keeps the current hour, rounded down to :00 or :30. Example: 10:20
            // gives 10:00–10:30, and 23:45 gives 23:30 until midnight at the start of the next
            // day.
            if (DateTime.Now.Minute < 30)
            {
                sessionStart = new DateTime(sessionStart.Year, sessionStart.Month, sessionStart.Day, DateTime.Now.Hour, 0, 0);
            }
            else
            {
                sessionStart = new DateTime(sessionStart.Year, sessionStart.Month, sessionStart.Day, DateTime.Now.Hour, 30, 0);
            }
            DateTime sessionEnd = sessionStart.AddMinutes(30);

            VfbDynamicSessionUiModel model = new VfbDynamicSessionUiModel();
            model.MultiDaySelectedDate = sessionStart;
            model.MultiDaySelectedEndDate = sessionEnd;
            model.MultiDaySelectedStartTime = sessionStart;
            model.MultiDaySelectedEndTime = sessionEnd;
            // The reminder is set to 15 * 60, which is 900.
            model.ReminderTime = 15 * 60;
            Vector3 v = this.transform.position;
            Vector3 e = this.transform.eulerAngles;
            // The create UI is given the controller's world position and Euler angles. The scroll
            // is saved after the event so the calendar can return to the same place.
            EventBus.TriggerEvent(new VfbShowCreateSessionUiEvent(v, e, model, false));
            tempScrollPosition = scrollContent.GetComponent<RectTransform>().anchoredPosition.y;
            EventBus.TriggerEvent(new HideAgendaEvent());
        }
        /// <summary>
        /// Opens the info panel for a clicked multi-day row; a row without data only logs an error.
        /// </summary>
        public void OnClickMultiDaySession(GameObject go)
        {
            Debug.Log("[AltatroCalendarController]:[OnClickMultiDaySession]");
            CalendarItemData data = go.GetComponent<CalendarItemData>();
            if (data == null)
            {
                Debug.LogError("[AltatroCalendarController]:[OnClickMultiDaySession]: error: the session data is null");
                return;
            }
            OpenSessionInfoPanel(data);
        }
        /// <summary>
        /// The info UI takes an array, so the single session is wrapped in a one-element
        /// DynamicSessionDataArray. Room id and custom scene come from the session data, and the
        /// room name from the item.
        /// </summary>
        private void OpenSessionInfoPanel(CalendarItemData itemData)
        {
            Debug.Log("[AltatroCalendarController]:[OpenSessionInfoPanel]");
            DynamicSessionDataArray dataArray = new DynamicSessionDataArray();
            dataArray.sessions = new DynamicSessionData[1];
            dataArray.sessions[0] = itemData.dynamicSessionData;
            string roomId = dataArray.sessions[0].dynamicRoomId;
            string customScene = dataArray.sessions[0].customScene;
            string roomName = itemData.RoomName;
            EventBus.TriggerEvent(new VfbShowDynamicSessionInfoUiEvent(this.transform.position, this.transform.rotation.eulerAngles, dataArray, roomId, roomName, customScene));
            tempScrollPosition = scrollContent.GetComponent<RectTransform>().anchoredPosition.y;
            EventBus.TriggerEvent(new HideAgendaEvent());
        }
        /// <summary>
        /// Counts the other single-day items that overlap the clicked one. When there are enough,
        /// the clicked item and those items open in the small agenda, sorted by start; otherwise
        /// the session's info panel opens.
        /// </summary>
        public void OnClickSession(GameObject go)
        {
            Debug.Log("[AltatroCalendarController]:[OnClickSession]");
            CalendarItemData data = go.GetComponent<CalendarItemData>();
            if (data == null)
            {
                Debug.LogError("[AltatroCalendarController]:[OnClickSession]: error: the session data is null");
                return;
            }
            List<GameObject> staggeredSessions = new List<GameObject>();
            for (int i = 0; i < listSessionItem.Count; i++)
            {
                if (listSessionItem[i] != go && IsStaggered(go, listSessionItem[i]))
                {
                    staggeredSessions.Add(listSessionItem[i]);
                }
            }
            Debug.Log("[AltatroCalendarController]:[OnClickSession]: Sessions: " + staggeredSessions.Count.ToString());
            bool bShowAgenda = CheckToShowSmallAgenda(staggeredSessions.Count);
            Debug.Log("[AltatroCalendarController]:[OnClickSession]: Show agenda: " + bShowAgenda.ToString());
            if (bShowAgenda)
            {
                staggeredSessions.Add(go);
                staggeredSessions.Sort(new CompareByStartingTime());
                if (smallAgendaController != null)
                {
                    Debug.Log("[AltatroCalendarController]:[OnClickSession]: Open Sessions Dialogue");
                    List<CalendarItemData> itemDataList = new List<CalendarItemData>();
                    for (int i = 0; i < staggeredSessions.Count; i++)
                    {
                        itemDataList.Add(staggeredSessions[i].GetComponent<CalendarItemData>());
                    }
                    smallAgendaController.OpenAgenda(itemDataList);
                    tempScrollPosition = scrollContent.GetComponent<RectTransform>().anchoredPosition.y;
                    // Forced hover highlights are cleared on every listed item, including the
                    // clicked one, since the agenda now covers them.
                    for (int i = 0; i < staggeredSessions.Count; i++)
                    {
                        staggeredSessions[i].transform.Find("FakeHover").gameObject.SetActive(false);
                        staggeredSessions[i].GetComponent<CalendarItemData>().bHoverForcibly = false;
                    }
                }
            }
            else
            {
                Debug.Log("[AltatroCalendarController]:[OnClickSession]: Open Session Info Panel");
                OpenSessionInfoPanel(data);
            }
        }
        /// <summary>
        /// Thresholds count the other overlapping items: 2 in the week view, 4 in the three-day
        /// view and 8 in the one-day view; month view never opens the agenda. Example: in the week
        /// view three items that overlap each other each see 2 others, so clicking any of them
        /// opens the agenda.
        /// </summary>
        private bool CheckToShowSmallAgenda(int staggeredSessions)
        {
            switch (CalendarViewType)
            {
                case ViewType.Week:
                    if (staggeredSessions >= 2)
                    {
                        return true;
                    }
                    break;
                case ViewType.ThreeDays:
                    if (staggeredSessions >= 4)
                    {
                        return true;
                    }
                    break;
                case ViewType.OneDay:
                    if (staggeredSessions >= 8)
                    {
                        return true;
                    }
                    break;
                default:
                    break;
            }
            return false;
        }
        /// <summary>
        /// Opens the join panel with no preset value and saves the grid scroll; without a panel
        /// reference it only logs a warning.
        /// </summary>
        public void OnClickJoinSessionInputBtn()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickJoinSessionInputBtn]");
            if (joinSessionInputController != null)
            {
                joinSessionInputController.OpenPanel(null);
                tempScrollPosition = scrollContent.GetComponent<RectTransform>().anchoredPosition.y;
            }
            else
            {
                Debug.LogWarning("[AltatroCalendarController]:[OnClickJoinSessionInputBtn]: joinSessionInputController is null");
            }
        }
        /// <summary>
        /// Fetches the current range again. Unless scrollToTempPosition was set, the rebuild
        /// scrolls to the current time.
        /// </summary>
        public void OnClickRefreshCalendar()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickRefreshCalendar]");
            loadingCycle.SetActive(true);
            calendarDevice.RefreshCalendar(nowStartDate, nowEndDate, RefreshCalendarCallback);
        }
        /// <summary>
        /// On success the whole view is rebuilt. On failure only the spinner is hidden, and the
        /// items built earlier stay in place.
        /// </summary>
        private void RefreshCalendarCallback(bool result)
        {
            Debug.Log("[AltatroCalendarController]:[RefreshCalendarCall]: result: " + result.ToString());
            if (result)
            {
                SetCalendar();
            }
            else
            {
                loadingCycle.SetActive(false);
            }
        }
        /// <summary>
        /// Toggles the small month picker and passes this controller to it.
        /// </summary>
        public void OnClickOpenMonthlyCalendarBtn()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickOpenMonthlyCalendarBtn]");
            if (smallMonthlyCalendarController != null)
            {
                smallMonthlyCalendarController.SwitchVisiblePanel(this);
            }
            else
            {
                Debug.LogWarning("[AltatroCalendarController]:[OnClickOpenMonthlyCalendarBtn]: smallMonthlyCalendarController is null");
            }
        }
        /// <summary>
        /// Resets the range to the one containing today for the current layout, then fetches it.
        /// </summary>
        public void OnClickTodayBtn()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickTodayBtn]");
            if (CalendarViewType == ViewType.Week)
            {
                Debug.Log("[AltatroCalendarController]:[OnClickTodayBtn]: ViewType.Week");
                SetStartDateAndEndDateForThisWeek();
            }
            else if (CalendarViewType == ViewType.ThreeDays)
            {
                Debug.Log("[AltatroCalendarController]:[OnClickTodayBtn]: ViewType.ThreeDays");
                SetStartDateAndEndDateForThreeDays();
            }
            else if (CalendarViewType == ViewType.OneDay)
            {
                Debug.Log("[AltatroCalendarController]:[OnClickTodayBtn]: ViewType.OneDay");
                SetStartDateAndEndDateForOneDay();
            }
            else if (CalendarViewType == ViewType.Month)
            {
                Debug.Log("[AltatroCalendarController]:[OnClickTodayBtn]: ViewType.Month");
                SetMonthlyStartDateAndEndDate(0);
            }
            loadingCycle.SetActive(true);
            calendarDevice.RefreshCalendar(nowStartDate, nowEndDate, RefreshCalendarCallback);
        }
        /// <summary>
        /// Switching sets the label and the range at once, but the columns and items change only
        /// when the fetch succeeds and SetCalendar runs. Choosing the view already active does
        /// nothing.
        /// </summary>
        public void OnClickWeeklyWorkView()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickWeeklyWorkView]");
            if (CalendarViewType == ViewType.Week)
            {
                return;
            }
            viewType = ViewType.Week;
            viewTypeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_WorkWeek");
            SetStartDateAndEndDateForThisWeek();
            loadingCycle.SetActive(true);
            calendarDevice.RefreshCalendar(nowStartDate, nowEndDate, RefreshCalendarCallback);
        }
        /// <summary>
        /// Switches to the three-day view starting today; choosing it again does nothing.
        /// </summary>
        public void OnClickThreeDaysView()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickThreeDaysView]");
            if (CalendarViewType == ViewType.ThreeDays)
            {
                return;
            }
            viewType = ViewType.ThreeDays;
            viewTypeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_3Days");
            SetStartDateAndEndDateForThreeDays();
            loadingCycle.SetActive(true);
            calendarDevice.RefreshCalendar(nowStartDate, nowEndDate, RefreshCalendarCallback);
        }
        /// <summary>
        /// Switches to the one-day view for today; choosing it again does nothing.
        /// </summary>
        public void OnClickOneDayView()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickOneDayView]");
            if (CalendarViewType == ViewType.OneDay)
            {
                return;
            }
            viewType = ViewType.OneDay;
            viewTypeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_Day");
            SetStartDateAndEndDateForOneDay();
            loadingCycle.SetActive(true);
            calendarDevice.RefreshCalendar(nowStartDate, nowEndDate, RefreshCalendarCallback);
        }
        /// <summary>
        /// Switches to the month containing today. SetCalendar then builds the month cells and
        /// marks the sessions on them.
        /// </summary>
        public void OnClickMonthlyView()
        {
            Debug.Log("[AltatroCalendarController]:[OnClickMonthlyView]");
            if (CalendarViewType == ViewType.Month)
            {
                return;
            }
            viewType = ViewType.Month;
            viewTypeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Calendar_Filter_Month");
            SetMonthlyStartDateAndEndDate(0);
            loadingCycle.SetActive(true);
            calendarDevice.RefreshCalendar(nowStartDate, nowEndDate, RefreshCalendarCallback);
        }
        /// <summary>
        /// Puts all four dropdown entries back into their normal state.
        /// </summary>
        public void OnClickFilterTypeDropDown()
        {
            if (typeTodayBtn != null)
            {
                typeTodayBtn.SetBtnToNormal();
            }
            if (typeThreeDayBtn != null)
            {
                typeThreeDayBtn.SetBtnToNormal();
            }
            if (typeWeeklyBtn != null)
            {
                typeWeeklyBtn.SetBtnToNormal();
            }
            if (typeMonthlyBtn != null)
            {
                typeMonthlyBtn.SetBtnToNormal();
            }
        }
        /// <summary>
        /// Highlights the items that overlap the hovered one, using the same threshold as a click
        /// would use to open the agenda. The hovered item itself is not highlighted.
        /// </summary>
        public void OnHoverEnterSessionItem(GameObject go)
        {
            Debug.Log("[AltatroCalendarController]:[OnHoverEnterSessionItem]");
            List<GameObject> listItem = new List<GameObject>();
            for (int i = 0; i < listSessionItem.Count; i++)
            {
                if (listSessionItem[i] != go && IsStaggered(go, listSessionItem[i]))
                {
                    listItem.Add(listSessionItem[i]);
                }
            }
            if (CheckToShowSmallAgenda(listItem.Count))
            {
                Debug.Log("[AltatroCalendarController]:[OnHoverSessionItem]: Show highlight: " + listItem.Count.ToString());
                StartCoroutine(OnHoverEnterSessionItemCoroutine(listItem));
            }
        }
        /// <summary>
        /// After the next fixed update, shows each listed item's "FakeHover" child and sets
        /// bHoverForcibly, so OnHoverExitSessionItem knows which items to clear.
        /// </summary>
        IEnumerator OnHoverEnterSessionItemCoroutine(List<GameObject> listItem)
        {
            yield return new WaitForFixedUpdate();
            for (int i = 0; i < listItem.Count; i++)
            {
                listItem[i].transform.Find("FakeHover").gameObject.SetActive(true);
                listItem[i].GetComponent<CalendarItemData>().bHoverForcibly = true;
            }
        }
        /// <summary>
        /// Clears the highlight only on items that have bHoverForcibly set, so items whose
        /// highlight was not forced are left alone.
        /// </summary>
        public void OnHoverExitSessionItem()
        {
            Debug.Log("[AltatroCalendarController]:[OnHoverExitSessionItem]");
            for (int i = 0; i < listSessionItem.Count; i++)
            {
                CalendarItemData itemData = listSessionItem[i].GetComponent<CalendarItemData>();
                if (itemData != null)
                {
                    if (itemData.bHoverForcibly)
                    {
                        listSessionItem[i].transform.Find("FakeHover").gameObject.SetActive(false);
                        itemData.bHoverForcibly = false;
                    }
                }
            }
        }
        /// <summary>
        /// Week is the five-column layout, OneDay one column, ThreeDays three columns and Month the
        /// cell grid.
        /// </summary>
        public enum ViewType
        {
            Week,
            OneDay,
            ThreeDays,
            Month,
        }
    }
}
