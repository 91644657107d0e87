namespace CommonComponent
{
    /// <summary> The result code of a REST request ("sruCode" in its reply object). </summary>
    public enum eSimpleRestAPIResCode
    {
        /// <summary>
        /// eRestRetCode takes these values, so renumbering here changes both enums.
        /// </summary>
        Success = 0,
        FailedProtocol,
        FailedConnection,
        TimeOut,
    }
}
