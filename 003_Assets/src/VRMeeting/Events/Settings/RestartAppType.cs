namespace VRMeeting.Events.Settings
{
    // Settings that ask for a restart, as requester bits of RestartAppEvent.
    public enum RestartAppType
    {
        /// <summary>
        /// Value 4 follows RestartAppReason's 1 and 2; the bits must not overlap.
        /// </summary>
        ChangeFaceTrackBound = 1 << 2,
    }
}
