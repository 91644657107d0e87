using System;

namespace VRMeeting
{
    // How long the user may book a room for (timeLimit) and how many hours are booked already (createdHour).
    [Serializable]
    public class BookingRoomLimit
    {
        public int timeLimit;
        /// <summary>
        /// A float, so part hours are kept, for example 1.5.
        /// </summary>
        public float createdHour;
    }
}
