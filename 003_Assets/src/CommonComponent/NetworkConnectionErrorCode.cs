namespace CommonComponent
{
    /// <summary> Result of connecting to the network or joining a game. </summary>
    public enum NetworkConnectionErrorCode
    {
        /// <summary>
        /// Success is 0 and every failure is nonzero. The remaining entries are numbered
        /// sequentially.
        /// </summary>
        Success = 0,
        Exception,
        ExceptionOnConnect,
        SecurityExceptionOnConnect,
        InternalReceiveException,
        DisconnectByClientTimeout,
        DisconnectByServerTimeout,
        DisconnectByServerLogic,
        DisconnectByServerReasonUnknown,
        DisconnectByServerUserLimit,
        MaxCcuReached,
        InvalidRegion,
        InvalidAuthentication,
        CustomAuthenticationFailed,
        AuthenticationTicketExpired,
        OperationNotAllowedInCurrentState,
        GameFull,
        GameNotExist,
    }
}
