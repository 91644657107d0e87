using System;

namespace VRMeeting
{
    // What the user asks for when booking a meeting room.
    [Serializable]
    public class BookMeetingRoomRequestInfo
    {
        /// <summary>
        /// Public field names are the serialized names; renaming one changes the data.
        /// </summary>
        public string areaKey;
        public string customScene;
        public string description;
        public string recurringType;
        public int recurringLength;
        public long startTimeStamp;
        public long endTimeStamp;
    }
}
