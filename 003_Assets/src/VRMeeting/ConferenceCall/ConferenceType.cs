namespace VRMeeting.ConferenceCall
{
    /// <summary>
    ///     Conference type
    /// </summary>
    public enum ConferenceType
    {
        /// <summary>
        /// None is minus one, so a default zero reads as Teams.
        /// </summary>
        None = -1,
        Teams = 0,
        Zoom = 1,
    }
}
