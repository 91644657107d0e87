namespace CommonComponent
{
    /// <summary> The gender a user gives for telemetry. </summary>
    public enum TelemetryGender
    {
        /// <summary>
        /// Unknown is 0, so a default or unset value reads as Unknown.
        /// </summary>
        Unknown = 0,
        Male,
        Female,
    }
}
