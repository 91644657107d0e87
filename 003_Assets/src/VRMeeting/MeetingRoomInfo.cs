using System;

namespace VRMeeting
{
    // A meeting room in the user's meeting list, as the room management service lists it.
    [Serializable]
    public class MeetingRoomInfo
    {
        /// <summary>
        /// Field names are the keys of the listing's json; renaming one leaves it unset.
        /// </summary>
        public long id;
        public string roomId;
        public string token;
        public string description;
        public string hostCode;
        public string partCode;
        public string creator;
        public string ownerName;
        public string customScene;
        public long startTime;
        public long endTime;
        public bool isRecurring;
        public bool isPersonalOffice;
    }
}
