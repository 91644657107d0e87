using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Altatro.Calendar
{
    // Sorts calendar session items by the length of their session, longest first.
    public class CompareBySpanTime : IComparer<GameObject>
    {
        public int Compare(GameObject x, GameObject y)
        {
            long xSpan = GetSpan(x);
            long ySpan = GetSpan(y);
            // The arguments are swapped so that longer spans come first.
            return ySpan.CompareTo(xSpan);
        }

        private static long GetSpan(GameObject item)
        {
            CalendarItemData data = null == item ? null : item.GetComponent<CalendarItemData>();
            if (null == data || null == data.dynamicSessionData)
            {
                // An item with no GameObject, no CalendarItemData or no session data counts as -1,
                // so it sorts after every item whose span is zero or more.
                return -1;
            }
            return data.dynamicSessionData.sessionEndTime - data.dynamicSessionData.sessionStartTime;
        }
    }
}
