/*
 * Drives a month calendar: ShowDateTime seeds the view with the selected date and the earliest
 * selectable date, gathers its day cells, then draws the month, while the previous and next
 * buttons move the shown month without changing the selection.
 */
using System;
using UnityEngine;

namespace VRMeeting.Altatro.VFB.UI {

  public class VfbCalendarController : MonoBehaviour {

    [SerializeField] VfbCalendarView view;

    private DateTime targetDateTime;

    #region API
    public void ShowDateTime(DateTime inTargetDateTime, DateTime inDisableDateBefore) {
      Debug.Log("[VfbCalendarController][ShowDateTime][Enter] inTargetDateTime : " + inTargetDateTime.ToLongDateString());
      targetDateTime = inTargetDateTime;
      view.SetSelectedDateTime(targetDateTime);
      view.SetDisableDaysBeforeSpecificDate(inDisableDateBefore);
      // Cells must be gathered before ShowYearMonth and before RegisterDayBtnClickCb, which both
      // act only on cells already gathered.
      view.FetchSingleDays();
      view.ShowYearMonth(targetDateTime);
      Debug.Log("[VfbCalendarController][ShowDateTime][Leave]");
    }

    public void RegisterDayBtnClickCb(CallbackDefs.ObjDelegate inCb) {
      view.RegisterDayBtnCb(inCb);
    }
    #endregion

    #region UI event
    public void OnNextMonthBtnClick() {
      Debug.Log("[VfbCalendarController][OnNextMonthBtnClick]");
      // AddMonths clamps the day, so Jan 31 becomes Feb 28 or 29; the view uses only year and
      // month.
      targetDateTime = targetDateTime.AddMonths(1);
      view.ShowYearMonth(targetDateTime);
    }

    public void OnPrevMonthBtnClick() {
      Debug.Log("[VfbCalendarController][OnPrevMonthBtnClick]");
      targetDateTime = targetDateTime.AddMonths(-1);
      view.ShowYearMonth(targetDateTime);
    }
    #endregion

  }
}
