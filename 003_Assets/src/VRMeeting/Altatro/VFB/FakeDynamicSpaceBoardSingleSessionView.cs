using System;
using UnityEngine;

namespace VRMeeting.Altatro.VFB
{
    // One session slot on the dynamic space board; shown only inside its valid time period.
    public class FakeDynamicSpaceBoardSingleSessionView : MonoBehaviour
    {
        [SerializeField]
        GameObject contentRoot;

        private bool hasValidPeriod = false;
        private TimeSpan validStart;
        private TimeSpan validEnd;

        /// <summary>
        /// Times are local clock hours and minutes. An end before the start wraps past midnight;
        /// for example, 22:00 to 02:00 covers 23:30 and 01:00.
        /// </summary>
        public void SetupValidTimePeriod(int inStartHour, int inStartMin, int inEndHour, int inEndMin)
        {
            validStart = new TimeSpan(inStartHour, inStartMin, 0);
            validEnd = new TimeSpan(inEndHour, inEndMin, 0);
            hasValidPeriod = true;
            RefreshView();
        }

        /// <summary>
        /// Returns false until a period is set. The start is inclusive and the end exclusive, so an
        /// equal start and end gives an empty period.
        /// </summary>
        public bool IsShowingValid()
        {
            if (!hasValidPeriod)
            {
                return false;
            }

            // Uses the device's local time of day, not UTC.
            TimeSpan now = DateTime.Now.TimeOfDay;
            if (validStart <= validEnd)
            {
                return now >= validStart && now < validEnd;
            }

            // Period that runs past midnight.
            return now >= validStart || now < validEnd;
        }

        /// <summary>
        /// Runs every frame because the clock moves without any event to react to.
        /// </summary>
        private void Update()
        {
            RefreshView();
        }

        private void RefreshView()
        {
            if (null == contentRoot)
            {
                return;
            }

            bool valid = IsShowingValid();
            // SetActive is called only when the state changes.
            if (contentRoot.activeSelf != valid)
            {
                contentRoot.SetActive(valid);
            }
        }
    }
}
