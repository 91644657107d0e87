namespace VRAvatar.Networking
{
    /// <summary>
    /// Errors the web request manager reports itself (not from the server)
    /// </summary>
    public enum WebRequestError
    {
        /// <summary>
        /// m_ErrorCb receives its ToString() text, "RequestTimeout", when a queued request runs out
        /// of time.
        /// </summary>
        RequestTimeout,
    }
}
