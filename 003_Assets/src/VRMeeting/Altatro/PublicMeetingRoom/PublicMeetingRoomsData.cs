using System;

namespace VRMeeting.Altatro.PublicMeetingRoom
{
    // A list of public spaces as the server returns it.
    [Serializable]
    public class PublicMeetingRoomsData
    {
        /// <summary>
        /// Starts as an empty array rather than null when built directly.
        /// </summary>
        public PublicMeetingRoomData[] publicMeetingRooms = new PublicMeetingRoomData[0];
    }
}
