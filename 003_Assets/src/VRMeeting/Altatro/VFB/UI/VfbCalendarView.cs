/*
 * Lays out one month on a fixed grid of day cells found among this object's children, with slot 0
 * on a Sunday and one date per slot. It keeps the selected date, a cutoff date and the shown
 * month; ShowYearMonth reads the first two, so both must be set before drawing. Slots before and
 * after the month and dates before the cutoff are disabled, and the year-month title follows the
 * loaded language.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Events.PDS;

namespace VRMeeting.Altatro.VFB.UI {

  public class VfbCalendarView : MonoBehaviour {

    [SerializeField] TextMeshProUGUI yearMonthText;

    private DateTime selectedDateTime;
    private DateTime disableBeforeSpecificDate;
    // record cur show year and month
    // used when re-init
    private DateTime curShowYearMonth;

    #region single day controller
    /// <summary>
    /// Hierarchy order is slot order, so slot i shows the date i days after the grid's first slot.
    /// </summary>
    private List<VfbSingleCalendarDayController> singleDays = new List<VfbSingleCalendarDayController>();
    #endregion

    #region unity function
    private void OnEnable() {
      EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
    }

    private void OnDisable() {
      EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
    }
    #endregion

    #region API
    public void FetchSingleDays() {
      Debug.Log("[VfbCalendarView][FetchSingleDays][Enter]");
      // Gathers cells only while the list is empty, so repeat calls keep the first set;
      // GetComponentsInChildren by default skips inactive children.
      if (0 >= singleDays.Count) {
        VfbSingleCalendarDayController[] tempControllers = gameObject.GetComponentsInChildren<VfbSingleCalendarDayController>();
        if (null != tempControllers) {
          for (int i = 0; i < tempControllers.Length; ++i) {
            singleDays.Add(tempControllers[i]);
          }
        }
      }
      Debug.Log("[VfbCalendarView][FetchSingleDays][Leave]");
    }

    public void ShowYearMonth(DateTime inDateTime) {
      Debug.Log("[VfbCalendarView][ShowYearMonth][Enter]");
      curShowYearMonth = inDateTime;

      // get day of first day of month
      DateTime tempMonthFirstDay = new DateTime(inDateTime.Year, inDateTime.Month, 1);
      DateTime tempMonthLastDay = tempMonthFirstDay.AddMonths(1).AddDays(-1);
      // Sunday is 0, so a month starting on Wednesday puts day 1 in slot 3 and the previous
      // month's last three days in slots 0 to 2.
      int tempStartShowBtnIndex = (int)tempMonthFirstDay.DayOfWeek;
      for (int i = 0; i < singleDays.Count; ++i) {
        // Slots outside the month still get a date, used for the selected icon and the cutoff
        // check.
        DateTime tempItemDate = tempMonthFirstDay.AddDays(i - tempStartShowBtnIndex);

        if (i < tempStartShowBtnIndex) {
          singleDays[i].SetBtnEnable(false);
        } else if (tempItemDate <= tempMonthLastDay) {
          singleDays[i].SetBtnEnable(true);
        } else {
          singleDays[i].SetBtnEnable(false);
        }

        // check if selected day
        if (tempItemDate.Year == selectedDateTime.Year &&
            tempItemDate.Month == selectedDateTime.Month &&
            tempItemDate.Day == selectedDateTime.Day
          ) {
            singleDays[i].ShowSelectedIcon(true);
        } else {
          singleDays[i].ShowSelectedIcon(false);
        }

        // set date
        singleDays[i].SetDateTime(tempItemDate);

        // check disable before date 
        if (tempItemDate.Date < disableBeforeSpecificDate) {
          // Runs after the enable step so the cutoff overrides it; the cutoff keeps its time part,
          // so a cutoff at 10:00 also disables its own day.
          singleDays[i].SetBtnEnable(false);
        }
      }

      CultureInfo tempCulture = new CultureInfo(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
      // "Y" gives the culture's year-month pattern for the loaded language.
      yearMonthText.text = inDateTime.ToString("Y", tempCulture);
      Debug.Log("[VfbCalendarView][ShowYearMonth][Leave]");
    }

    public void RegisterDayBtnCb(CallbackDefs.ObjDelegate inCb) {
      for (int i = 0; i < singleDays.Count; ++i) {
        singleDays[i].RegisterClickCb(inCb);
      }
    }

    public void SetSelectedDateTime(DateTime inDateTime) {
      // ignore the time part
      selectedDateTime = new DateTime(inDateTime.Year, inDateTime.Month, inDateTime.Day);
    }

    public void SetDisableDaysBeforeSpecificDate(DateTime inDate) {
      disableBeforeSpecificDate = inDate;
    }
    #endregion

    #region event
    private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent) {
      if (null != inEvent && SettingsItemId.Language == inEvent.settingItemId) {
        CultureInfo tempCulture = new CultureInfo(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        // Redraws only the title from the stored month; day cells keep their state.
        yearMonthText.text = curShowYearMonth.ToString("Y", tempCulture);
      }
    }
    #endregion
  }
}
