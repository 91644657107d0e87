namespace VRMeeting
{
    // Extension form of SyncStringUtils, used as roomName.GetHideString(3) in the logs.
    public static class SyncStringExtensions
    {
        public static string GetHideString(this string inStr, int showLength = 3)
        {
            // Same rules as SyncStringUtils.GetHideString, null and empty included.
            return SyncStringUtils.GetHideString(inStr, showLength);
        }
    }
}
