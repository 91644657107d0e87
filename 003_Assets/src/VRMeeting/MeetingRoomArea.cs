namespace VRMeeting
{
    // The area keys of the meeting servers.
    public static class MeetingRoomArea
    {
        /// <summary>
        /// These are consts compiled into their callers; changing a value needs the callers
        /// rebuilt.
        /// </summary>
        public const string US = "us01";
        public const string CN = "cn01";
        public const string AP = "ap01";
    }
}
