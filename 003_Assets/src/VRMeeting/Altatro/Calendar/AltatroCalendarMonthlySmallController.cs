/*
 * Drives a small month-picker popup that sits on top of the main calendar controller.
 * SwitchVisiblePanel toggles it. On first open it numbers the day cells' weekdays once, then picks
 * the month to show from the controller's current view, writes a localized year-month title, fills
 * the grid, and highlights today and the controller's current date range. The next and previous
 * buttons shift the shown month and redraw. Clicking a day computes a new start/end range that
 * fits the controller's view type, pushes it to the controller, refreshes it, and closes the
 * popup. While the popup is enabled, a PDS settings change redraws the title alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.Managers.TellemexVerse;
using VRMeeting.Network;
using SmartLocalization;
using VRMeeting.Events.PDS;

namespace VRMeeting.Altatro.Calendar
{
    public class AltatroCalendarMonthlySmallController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI yearMonth;
        [SerializeField] private List<VfbSingleCalendarDayController> listDay;

        private AltatroCalendarController calendarController;
        /// <summary>
        /// Month shown by the grid. It holds DateTime.Now until OpenPanel sets it, and the
        /// next/previous buttons change it by whole months.
        /// </summary>
        private DateTime theStartDate = DateTime.Now;
        /// <summary>
        /// Set once the weekday numbering of listDay is done, so the numbering runs on the first
        /// successful open only.
        /// </summary>
        private bool isInit;
        
        
        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }
        
        /// <summary>
        /// Only the title text is rebuilt here; the day cells and icons keep their current state.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            SetYearMonth(theStartDate);
        }
        
        public void ClosePanel()
        {
            Debug.Log("[AltatroCalendarMonthlySmallController]:[ClosePanel]");
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The controller is stored even when it is null, which only logs an error; OpenPanel then
        /// stops at its own null check and the panel stays hidden.
        /// </summary>
        public void SwitchVisiblePanel(AltatroCalendarController controller)
        {
            Debug.Log("[AltatroCalendarMonthlySmallController]:[SwitchVisiblePanel]");

            if (controller == null)
            {
                Debug.LogError("[AltatroCalendarMonthlySmallController]:[SwitchVisiblePanel]: calendar controller is null");
            }
            
            calendarController = controller;
            
            if (gameObject.activeSelf == true)
            {
                Debug.Log("[AltatroCalendarMonthlySmallController]:[SwitchVisiblePanel]: Hide");                
                ClosePanel();
            }
            else
            {
                Debug.Log("[AltatroCalendarMonthlySmallController]:[SwitchVisiblePanel]: Open");
                OpenPanel();
            }
        }

        private void OpenPanel()
        {
            Debug.Log("[AltatroCalendarMonthlySmallController]:[OpenPanel]");

            if (isInit == false)
            {
                if (listDay.Count == 0)
                {
                    Debug.LogError("[AltatroCalendarMonthlySmallController]:[OpenPanel]: should be attached day objects first");
                    return;
                }

                // Numbers cells 7, 1, 2, …, 7, 1, …, so cell 0 and every seventh cell after it
                // carry 7, which stands for Sunday. Cells carrying 1–6 match the numeric DayOfWeek
                // values Monday–Saturday. SetDayObjects and the link-icon logic in
                // SetDayObjectsColor both rely on this layout.
                int nValueI = 7;
                for (int i = 0; i < listDay.Count; i++)
                {
                    listDay[i].dayOfWeek = nValueI;
                    nValueI++;

                    if (nValueI > 7)
                    {
                        nValueI = 1;
                    }
                }

                isInit = true;
            }

            if (calendarController == null)
            {
                Debug.LogError("[AltatroCalendarMonthlySmallController]:[OpenPanel]: calendarController == null");
                return;
            }

            // Month view shows the first day of the month the controller is viewing; the other
            // views show the month of the controller's title date.
            if (calendarController.CalendarViewType == AltatroCalendarController.ViewType.Month)
            {
                theStartDate = new DateTime(calendarController.GetMonthlyViewYear(),
                    calendarController.GetMonthlyViewMonth(), 1, 0, 0, 0);
            }
            else
            {
                theStartDate = calendarController.NowTitleDateTime;
            }

            // SetDayObjects must run before SetDayObjectsColor, because the latter reads each
            // cell's TheDateTime.
            SetYearMonth(theStartDate);
            SetDayObjects(theStartDate);
            SetDayObjectsColor();

            gameObject.SetActive(true);
        }

        private void SetYearMonth(DateTime startDate)
        {
            // The culture comes from the loaded language's code. The "Y" format is .NET's
            // year-month pattern for that culture.
            CultureInfo cultureInfo = new System.Globalization.CultureInfo(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            yearMonth.text = startDate.ToString("Y", cultureInfo);
        }

        private void SetDayObjects(DateTime startDate)
        {
            Debug.Log("[AltatroCalendarMonthlySmallController]:[SetDayObject]");

            DateTime tmpStartDate = new DateTime(startDate.Year, startDate.Month, 1, 0, 0, 0);
            
            // Formatting the enum with "d" gives its number, from Sunday = 0 to Saturday = 6.
            int weekday = Convert.ToInt32(tmpStartDate.DayOfWeek.ToString("d"));

            int index = 0;
            // Finds the first cell whose weekday equals the 1st's weekday. Sunday is 0 while cells
            // use 7, so no cell matches and index stays 0, which still places the 1st in cell 0,
            // the Sunday column.
            for (int i = 0; i < listDay.Count; i++)
            {
                if (listDay[i].dayOfWeek == weekday)
                {
                    index = i;
                    break;
                }
            }

            for (int i = 0; i < listDay.Count; i++)
            {
                // Cells before index get days of the previous month and cells past the month's end
                // run into the next month. For example, if the 1st is a Wednesday (3), index is 3,
                // and cell 0 shows the 1st minus 3 days.
                DateTime date = tmpStartDate.AddDays(i - index);
                date = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                listDay[i].SetDateTime(date);

                // Days outside the shown month are drawn gray; days inside it get a fixed light
                // grey.
                if (date.Month != tmpStartDate.Month)
                {
                    listDay[i].Button.ChangeNormalTextColorAndSetColor(Color.gray);
                }
                else
                {
                    listDay[i].Button.ChangeNormalTextColorAndSetColor(new Color(0.8117647f, 0.8156863f, 0.827451f));
                }
            }
        }

        /// <summary>
        /// Resets every cell and gives today's cell the selected icon, comparing dates as
        /// yyyy/MM/dd strings. Then, unless the view is OneDay, it draws link icons across the
        /// cells that fall inside the controller's NowStartDate..NowEndDate range.
        /// </summary>
        private void SetDayObjectsColor()
        {
            Debug.Log("[AltatroCalendarMonthlySmallController]:[SetDayObjectsColor]");
            // initialize all day objects
            for (int i = 0; i < listDay.Count; i++)
            {
                listDay[i].Button.SetBtnToNormal();
                listDay[i].DisableAllIcon();

                if (listDay[i].TheDateTime.ToString("yyyy/MM/dd") == DateTime.Now.ToString("yyyy/MM/dd"))
                {
                    listDay[i].ShowSelectedIcon(true);
                }
            }

            if (calendarController == null)
            {
                Debug.LogError("[AltatroCalendarMonthlySmallController]:[SetDayObjectsColor]: calendarController == null");
                return;
            }

            List<VfbSingleCalendarDayController> listTmp = new List<VfbSingleCalendarDayController>();
            for (int i = 0; i < listDay.Count; i++)
            {
                // Both ends are inclusive. Only cells present in the grid are collected, so a
                // range that runs past the grid is drawn partially.
                if (listDay[i].TheDateTime >= calendarController.NowStartDate &&
                    listDay[i].TheDateTime <= calendarController.NowEndDate)
                {
                    listTmp.Add(listDay[i]);
                }
            }

            // multi days view
            if (calendarController.CalendarViewType != AltatroCalendarController.ViewType.OneDay)
            {
                // The first cell in range gets a centre icon. A later cell gets a right-link icon,
                // unless it carries 7 (the start of a grid row), where it gets a centre icon
                // instead. The last cell also gets the end icon.
                for (int i = 0; i < listTmp.Count; i++)
                {
                    if (i == 0)
                    {
                        // first day
                        listTmp[i].ShowLinkCenterIcon(true);
                    }
                    else
                    {
                        if (listTmp[i].dayOfWeek != 7)
                        {
                            listTmp[i].ShowLinkRightIcon(true);
                        }
                        else
                        {
                            listTmp[i].ShowLinkCenterIcon(true);
                        }
                    }

                    // last day
                    if (i == listTmp.Count - 1)
                    {
                        listTmp[i].ShowEndIcon(true);
                    }
                }
            }
        }

        public void OnClickChangeDateNextBtn()
        {
            Debug.Log("[AltatroCalendarMonthlySmallController]:[OnClickChangeDateNextBtn]");
            
            // AddMonths clamps the day to the length of the target month, for example from the
            // 31st into a 30-day month. The grid reads only the year and month, so this does not
            // shift it.
            theStartDate = theStartDate.AddMonths(1);
            SetYearMonth(theStartDate);
            SetDayObjects(theStartDate);
            SetDayObjectsColor();
        }
        
        public void OnClickChangeDatePreBtn()
        {
            Debug.Log("[AltatroCalendarMonthlySmallController]:[OnClickChangeDatePreBtn]");

            theStartDate = theStartDate.AddMonths(-1);
            SetYearMonth(theStartDate);
            SetDayObjects(theStartDate);
            SetDayObjectsColor();
        }

        /// <summary>
        /// Turns the clicked day into a range that suits the current view type. Any view type not
        /// matched below leaves both ends at the current time.
        /// </summary>
        public void OnClickDayObject(VfbSingleCalendarDayController controller)
        {
            if (calendarController == null)
            {
                Debug.Log("[AltatroCalendarMonthlySmallController]:[OnClickDayObject]: calendarController == null");
                return;
            }


            DateTime theDateTime = controller.TheDateTime;
            Debug.Log("[AltatroCalendarMonthlySmallController]:[OnClickDayObject]: " + theDateTime.ToString("yyyy/MM/dd"));


            DateTime tmpStart = DateTime.Now;
            DateTime tmpEnd = DateTime.Now;
            if (calendarController.CalendarViewType == AltatroCalendarController.ViewType.Week)
            {
                // 1 - weekday moves back to that week's Monday; for example, a Wednesday (3) adds
                // -2. A Sunday (0) adds +1, which gives the following Monday. The range then runs
                // five days, from Monday 00:00 to Friday 23:59:59.
                DateTime weekDate =
                    theDateTime.AddDays(1 - Convert.ToInt32(theDateTime.DayOfWeek.ToString("d")));
                tmpStart = new DateTime(weekDate.Year, weekDate.Month, weekDate.Day, 0, 0, 0);
                tmpEnd = weekDate.AddDays(4);
                tmpEnd = new DateTime(tmpEnd.Year, tmpEnd.Month, tmpEnd.Day, 23, 59, 59);
            }
            else if (calendarController.CalendarViewType == AltatroCalendarController.ViewType.ThreeDays)
            {
                // Three days: the clicked day at 00:00 through two days later at 23:59:59.
                tmpStart = new DateTime(theDateTime.Year, theDateTime.Month, theDateTime.Day, 0, 0, 0);
                tmpEnd = tmpStart.AddDays(2);
                tmpEnd = new DateTime(tmpEnd.Year, tmpEnd.Month, tmpEnd.Day, 23, 59, 59);
            }
            else if (calendarController.CalendarViewType == AltatroCalendarController.ViewType.OneDay)
            {
                tmpStart = new DateTime(theDateTime.Year, theDateTime.Month, theDateTime.Day, 0, 0, 0);
                tmpEnd = new DateTime(tmpStart.Year, tmpStart.Month, tmpStart.Day, 23, 59, 59);
            }
            else if (calendarController.CalendarViewType == AltatroCalendarController.ViewType.Month)
            {
                // The start goes back to the Sunday on or before the 1st. The end is the month's
                // last day, padded so that the range covers 35 or 42 days. For example, a 1st on
                // Wednesday (3) in a 31-day month gives 34 ≤ 35, so 1 day is added; a 1st on
                // Saturday (6) gives 37, so 42 - 37 = 5 days are added.
                DateTime monthDate = new DateTime(theDateTime.Year, theDateTime.Month, 1, 0, 0, 0);
                int datOfWeek = (int)monthDate.DayOfWeek;
                int tmpIndex = 0;  //the target number should be add to tmpStart
                if (datOfWeek != (int)DayOfWeek.Sunday)
                {
                    tmpIndex = datOfWeek;
                    tmpStart = monthDate.AddDays(0 - tmpIndex);
                }
                else
                {
                    tmpStart = monthDate;
                }
                
                tmpEnd = new DateTime(monthDate.Year, monthDate.Month, DateTime.DaysInMonth(monthDate.Year, monthDate.Month), 23, 59, 59);
                int addDateCount = (tmpIndex + tmpEnd.Day > 35 ? 42 : 35) - (tmpIndex + tmpEnd.Day);
                tmpEnd = tmpEnd.AddDays(addDateCount);
            }
            
            // Start and end are set before OnClickRefreshCalendar, so the refresh uses the new
            // range; the popup then closes.
            calendarController.SetStartDate(tmpStart);
            calendarController.SetEndDate(tmpEnd);
            calendarController.OnClickRefreshCalendar();
            
            ClosePanel();
        }  
    }
}
