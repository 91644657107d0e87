using System.Globalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NewLobby
{
    public class NewLobbyCalendarView : MenuView
    {
        [SerializeField] private Transform dayTimeRoot = default;
        [SerializeField] private TextMeshProUGUI currentDateText = default;
        [SerializeField] private InteractButton[] calendarButtons = default;
        [SerializeField] private Collider[] calendarColliders = default;

        public Transform DayTimeRoot => dayTimeRoot;

        public void SetCurrentDate(int year, int month)
        {
            if (currentDateText != null)
            {
                // GetMonthName uses the current culture and only accepts months 1 to 13; other
                // values throw. Example: month 3 in an English culture gives "March" followed by
                // the year.
                string monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
                currentDateText.text = monthName + " " + year.ToString();
            }
        }

        /// <summary>
        /// Buttons and their colliders are switched together, so a disabled calendar also stops
        /// taking physics hits. Null entries in either array are skipped.
        /// </summary>
        public void SetCalendarInteractionEnable(bool isEnable)
        {
            if (calendarButtons != null)
            {
                foreach (var button in calendarButtons)
                {
                    if (button != null)
                    {
                        button.SetBtnEnable(isEnable);
                    }
                }
            }

            if (calendarColliders != null)
            {
                foreach (var calendarCollider in calendarColliders)
                {
                    if (calendarCollider != null)
                    {
                        calendarCollider.enabled = isEnable;
                    }
                }
            }
        }
    }
}
