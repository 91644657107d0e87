namespace VRMeeting.NoneVR
{
    /// <summary>
    /// One personal office room of the list: its owner, codes and token.
    /// </summary>
    public class PersonalOfficeRoomInfo
    {
        /// <summary>
        /// Plain fields with no validation. Strings stay null until assigned.
        /// </summary>
        public string roomId;
        public string ownerName;
        public string title;
        public string hostCode;
        public string guestCode;
        public string token;
        public PersonalOfficeRoomStatus roomStatus;
    }
}
