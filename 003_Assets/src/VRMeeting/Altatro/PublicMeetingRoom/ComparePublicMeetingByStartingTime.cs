using System.Collections.Generic;

namespace VRMeeting.Altatro.PublicMeetingRoom
{
    // Sorts public spaces by their open start time, earliest first.
    public class ComparePublicMeetingByStartingTime : IComparer<PublicMeetingRoomData>
    {
        public int Compare(PublicMeetingRoomData x, PublicMeetingRoomData y)
        {
            // Nulls sort after every room, and two nulls compare equal. That keeps the comparer
            // consistent for List.Sort.
            if (null == x)
            {
                return null == y ? 0 : 1;
            }
            if (null == y)
            {
                return -1;
            }
            return x.openStartTime.CompareTo(y.openStartTime);
        }
    }
}
