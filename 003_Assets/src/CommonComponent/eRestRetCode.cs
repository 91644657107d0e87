namespace CommonComponent
{
    // The "sruCode" of a SimpleRestAPIUtil answer, as the web service helpers read it.
    public enum eRestRetCode
    {
        /// <summary>
        /// Each value equals its eSimpleRestAPIResCode value, so the two cast unchanged.
        /// </summary>
        Succeed = eSimpleRestAPIResCode.Success,
        Failed = eSimpleRestAPIResCode.FailedProtocol,
        NetworkException = eSimpleRestAPIResCode.FailedConnection,
        TimeOut = eSimpleRestAPIResCode.TimeOut,
    }
}
