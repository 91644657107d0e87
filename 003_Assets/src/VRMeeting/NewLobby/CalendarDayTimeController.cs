using System;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// One day cell of the lobby calendar: day number, today and selected circles, meeting mark; reports its day text when clicked.
    /// </summary>
    public class CalendarDayTimeController : MonoBehaviour
    {
        [SerializeField] private InteractButton daySelectBtn = default;
        [SerializeField] private TextMeshProUGUI dayText = default;
        [SerializeField] private GameObject currentDayCircle = default;
        [SerializeField] private GameObject selectedDayCircle = default;
        [SerializeField] private GameObject existEventMark = default;
        [SerializeField] private Color validDayColor = Color.white;
        [SerializeField] private Color invalidDayColor = Color.gray;

        /// <summary>
        /// Receives the day text exactly as given to Initialize, not a parsed number.
        /// </summary>
        public Action<string> DaySelectBtnClickedCallback;

        private string day;
        private bool isDayValid;

        public string Day => day;
        public bool IsDayValid => isDayValid;

        /// <summary>
        /// Sets every part of the cell in one call, so a reused cell keeps nothing from its
        /// previous day. An invalid day is grayed out and its button disabled.
        /// </summary>
        public void Initialize(bool isExistEvent, bool isCurrentDay, bool isSelectedDay, string dayString, bool isValid)
        {
            day = dayString;
            isDayValid = isValid;

            if (dayText != null)
            {
                dayText.text = dayString;
                dayText.color = isValid ? validDayColor : invalidDayColor;
            }

            if (currentDayCircle != null)
            {
                currentDayCircle.SetActive(isCurrentDay);
            }

            SetSelectedDayCircleActive(isSelectedDay);
            SetExistEvent(isExistEvent);

            if (daySelectBtn != null)
            {
                daySelectBtn.SetBtnEnable(isValid);
            }
        }

        public void SetSelectedDayCircleActive(bool isActive)
        {
            if (selectedDayCircle != null)
            {
                selectedDayCircle.SetActive(isActive);
            }
        }

        public void SetExistEvent(bool isExist)
        {
            if (existEventMark != null)
            {
                existEventMark.SetActive(isExist);
            }
        }

        // Called by the day button.
        public void OnDaySelectBtnClicked()
        {
            // Checked here as well as disabling the button, so a click on an invalid day never
            // reaches the callback.
            if (isDayValid)
            {
                DaySelectBtnClickedCallback?.Invoke(day);
            }
        }
    }
}
