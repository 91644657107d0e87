using System;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.VFB.UI {
    // One day button of a calendar: its date, its selected / today icons and the click callback.
    public class VfbSingleCalendarDayController : MonoBehaviour {
        [SerializeField]
        private InteractButton button;
        [SerializeField]
        private TextMeshProUGUI dayText;
        [SerializeField]
        private GameObject selectedIcon;
        [SerializeField]
        private GameObject todayIcon;
        // Marks of a selected range of days: the link bar through the day, the link to the next day and the range end.
        [SerializeField]
        private GameObject linkCenterIcon;
        [SerializeField]
        private GameObject linkRightIcon;
        [SerializeField]
        private GameObject endIcon;

        // Index of the week day column the button stands in (0 = Sunday).
        public int dayOfWeek;

        private DateTime theDateTime;
        private CallbackDefs.ObjDelegate clickCb;

        public InteractButton Button { get { return button; } }
        public DateTime TheDateTime { get { return theDateTime; } }

        /// <summary>
        /// The today icon compares only the date part, against the local clock at the time of this
        /// call. It is not refreshed if the day changes later.
        /// </summary>
        public void SetDateTime(DateTime inDateTime) {
            theDateTime = inDateTime;
            if (null != dayText) {
                dayText.text = inDateTime.Day.ToString();
            }
            if (null != todayIcon) {
                todayIcon.SetActive(inDateTime.Date == DateTime.Now.Date);
            }
        }

        public void ShowSelectedIcon(bool inShow) {
            if (null != selectedIcon) {
                selectedIcon.SetActive(inShow);
            }
        }

        /// <summary>
        /// This also hides the today icon. Only calling SetDateTime again brings it back.
        /// </summary>
        public void DisableAllIcon() {
            if (null != selectedIcon) {
                selectedIcon.SetActive(false);
            }
            if (null != todayIcon) {
                todayIcon.SetActive(false);
            }
            ShowLinkCenterIcon(false);
            ShowLinkRightIcon(false);
            ShowEndIcon(false);
        }

        public void ShowLinkCenterIcon(bool inShow) {
            if (null != linkCenterIcon) {
                linkCenterIcon.SetActive(inShow);
            }
        }

        public void ShowLinkRightIcon(bool inShow) {
            if (null != linkRightIcon) {
                linkRightIcon.SetActive(inShow);
            }
        }

        public void ShowEndIcon(bool inShow) {
            if (null != endIcon) {
                endIcon.SetActive(inShow);
            }
        }

        public void SetBtnEnable(bool inEnable) {
            if (null != button) {
                button.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// Only one callback is kept, and a later registration replaces it. Passing null silences
        /// clicks.
        /// </summary>
        public void RegisterClickCb(CallbackDefs.ObjDelegate inCb) {
            clickCb = inCb;
        }

        // Called by the day button; hands the day's date to the calendar.
        public void OnDayBtnClick() {
            // Sends default(DateTime) if SetDateTime was never called.
            clickCb?.Invoke(theDateTime);
        }
    }
}
