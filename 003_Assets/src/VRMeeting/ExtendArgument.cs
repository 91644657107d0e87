namespace VRMeeting
{
    /// <summary>
    /// Switches given on the command line (e.g. -newlobby), checked with ExtendArgumentUtils.IsContainArgument.
    /// </summary>
    public enum ExtendArgument
    {
        /// <summary>
        /// Matched by lowercased member name: NewLobby matches -newlobby or -NEWLOBBY. Renaming a
        /// member changes its switch.
        /// </summary>
        NewLobby,
        ViewerDebug
    }
}
