namespace CommonComponent
{
    /// <summary> A connection that the reconnect handler can try to connect again. </summary>
    public interface IReconnect
    {
        /// <summary>
        /// Receives the reconnect handler's current retry count.
        /// </summary>
        void NotifyReconnectProgress(int retryCount);
        void Reconnect();
    }
}
