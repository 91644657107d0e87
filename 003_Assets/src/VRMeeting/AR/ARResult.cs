namespace VRMeeting.AR
{
    /// <summary>
    /// Result code for ARColdray functions.
    /// </summary>
    public enum ARResult
    {
        /// <summary>
        /// Succeed is zero, so a default ARResult reads as success.
        /// </summary>
        Succeed = 0,
        Fail = 1,
    }
}
