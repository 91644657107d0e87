namespace VRMeeting
{
    // Failure codes of the account and room management requests (1 is success).
    public enum SIGN_UP_FAILED
    {
        /// <summary>
        /// Negative so they never clash with the success code 1.
        /// </summary>
        UserDataInvalid = -1,
        AuthenticationError = -2,
        ValidateParameterFailed = -3
    }
}
