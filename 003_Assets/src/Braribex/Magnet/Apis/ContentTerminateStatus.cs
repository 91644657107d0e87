namespace Braribex.Magnet.Apis
{
    // Terminate state of a content.
    public enum ContentTerminateStatus
    {
        /// <summary>
        /// Unknown is member zero, so it is the default of an unset field.
        /// </summary>
        Unknown,
        TerminateSuccess,
        Terminating,
        TerminateFailed
    }
}
