namespace VRMeeting
{
    // The account's plan, as the account service tells it ("enterprise", "xr-suite", "free"/"lite", "personal").
    public enum ESyncPaidType
    {
        /// <summary>
        /// Negative so it stays apart from Unkown, the zero default.
        /// </summary>
        Invalid = -1,
        Unkown = 0,
        Free,
        Personal,
        Enterprise,
        XR_Suite
    }
}
