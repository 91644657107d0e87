using System.Collections.Generic;

namespace VRMeeting.Altatro.Calendar
{
    /// <summary>
    /// Orders calendar items by the starting time of their session, earliest first.
    /// </summary>
    public class CompareByDataStartingTime : IComparer<CalendarItemData>
    {
        public int Compare(CalendarItemData x, CalendarItemData y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            // A null item sorts before any non-null item; two nulls never get here because the
            // reference check above returns 0 for them.
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            return x.sessionStartTime.CompareTo(y.sessionStartTime);
        }
    }
}
