namespace CommonComponent
{
    public enum VoiceChatDisconnectedCause
    {
        None = 0,
        /// <summary>
        /// This, None and ApplicationQuit end the session; other causes start reconnecting.
        /// </summary>
        DisconnectByClientLogic,
        ApplicationQuit,
        MaxCcuReached,
        Exception,
    }
}
