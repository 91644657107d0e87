namespace VRMeeting
{
    // Size of the high five effect; sent as int in the high five messages.
    public enum HighFiveEffectSizeType
    {
        /// <summary>
        /// Peers read this int back as the enum, so the numbers must stay fixed.
        /// </summary>
        Small = 0,
        Large = 1
    }
}
