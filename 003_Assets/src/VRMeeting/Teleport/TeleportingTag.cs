namespace VRMeeting.Teleport
{
    // Whether the user may teleport onto an object.
    public enum TeleportingTag
    {
        /// <summary>
        /// None is 0, so a default-initialized field reads as None.
        /// </summary>
        None = 0,
        Valid,
        Invalid,
        Forbidden,

        // older name of None
        NONE = None,
    }
}
