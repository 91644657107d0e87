using System.Collections.Generic;

namespace VRMeeting.Data
{
    /// <summary>
    /// Orders the seats of a table by their index.
    /// </summary>
    public class SeatIndexComparer : IComparer<MeetingSeatModel>
    {
        public int Compare(MeetingSeatModel x, MeetingSeatModel y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            // Null seats sort before any real seat; two nulls already returned 0 through
            // ReferenceEquals above.
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            return x.SeatIndex.CompareTo(y.SeatIndex);
        }
    }
}
