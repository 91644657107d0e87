namespace VRAvatar.Networking
{
    /// <summary>
    /// Codes of the account service's "sruCode" and "code" fields
    /// </summary>
    public enum eSRUResult
    {
        sruOk = 0,
        sruErrorUnknown = 1,
        sruErrorInvalidParameters = 2,
        /// <summary>
        /// The values jump from 2 to 25 because they must match the service's codes.
        /// </summary>
        sruErrorAccontNotFound = 25,
        sruErrorAccountLocked = 26,
        sruErrorPhoneNotFound = 27,
    }
}
