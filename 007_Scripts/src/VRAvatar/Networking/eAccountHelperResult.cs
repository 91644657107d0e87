namespace VRAvatar.Networking
{
    /// <summary>
    /// Result codes of the account requests (AccountBaseResult.nResultCode); other values are the service's own codes
    /// </summary>
    public enum eAccountHelperResult
    {
        /// <summary>
        /// Only Ok is positive here; the failure codes below are negative.
        /// </summary>
        Ok = 1,
        NetworkError = -1,
        InvalidMail = -2,
        InvalidPhone = -3,
    }
}
