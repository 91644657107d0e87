namespace VRMeeting.BigScreenState
{
    public enum BigScreenStateEnum
    {
        IMSharing,
        OtherSharing,
        NoSharing,
        /// <summary>
        /// Count of the states above it (3); not a state itself.
        /// </summary>
        Size,
        // I'm sharing (the same state as IMSharing).
        MeSharing = IMSharing,
    }
}
