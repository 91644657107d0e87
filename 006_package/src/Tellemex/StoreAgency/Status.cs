namespace Tellemex.StoreAgency
{
    /// <summary>
    /// The result of a call to the store service.
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// SUCCESS is the first member, so a default Status value is SUCCESS.
        /// </summary>
        SUCCESS,
        ERROR
    }
}
