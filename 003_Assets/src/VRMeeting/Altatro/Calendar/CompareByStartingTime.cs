using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Altatro.Calendar
{
    // Sorts calendar session items by the start time of their session, earliest first.
    public class CompareByStartingTime : IComparer<GameObject>
    {
        public int Compare(GameObject x, GameObject y)
        {
            CalendarItemData xData = null == x ? null : x.GetComponent<CalendarItemData>();
            CalendarItemData yData = null == y ? null : y.GetComponent<CalendarItemData>();
            // Items without session data sort after those with it, and two such items compare
            // equal, so a sort leaves them grouped at the end.
            if (null == xData || null == xData.dynamicSessionData)
            {
                return (null == yData || null == yData.dynamicSessionData) ? 0 : 1;
            }
            if (null == yData || null == yData.dynamicSessionData)
            {
                return -1;
            }
            return xData.dynamicSessionData.sessionStartTime.CompareTo(yData.dynamicSessionData.sessionStartTime);
        }
    }
}
