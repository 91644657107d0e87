namespace CommonComponent
{
    /// <summary> The kinds of telemetry requests that are sent in a batch. </summary>
    public enum TelemetryRequestType
    {
        /// <summary>
        /// Event is 0, the default; Screen and Exception follow as 1 and 2.
        /// </summary>
        Event = 0,
        Screen,
        Exception,
    }
}
