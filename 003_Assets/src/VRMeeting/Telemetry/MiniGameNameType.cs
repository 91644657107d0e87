namespace VRMeeting.Telemetry
{
    /// <summary>
    /// Mini games of the rooms, sent when the user starts or stops playing one.
    /// </summary>
    public enum MiniGameNameType
    {
        /// <summary>
        /// Add new games after this one so Basketball keeps the value 0.
        /// </summary>
        Basketball,
    }
}
