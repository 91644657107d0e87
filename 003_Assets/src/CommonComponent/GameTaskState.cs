namespace CommonComponent
{
    /// <summary> Where a game task is: running until it says it is complete. </summary>
    public enum GameTaskState
    {
        /// <summary>
        /// Zero, so an unset state counts as Running; the manager destroys a task only once it
        /// reads Complete.
        /// </summary>
        Running = 0,
        Complete,
    }
}
