namespace Braribex.Magnet.Apis
{
    // Login state of a user.
    public enum UserLoginStatus
    {
        /// <summary>
        /// Unknown is the zero value, so an unset or default status reads as Unknown.
        /// </summary>
        Unknown,
        LoginSuccess,
        LoginFailed,
        LoginCancelled,
        LoginPreparing,
        LoginTimeout,
        LoggingIn,
        InvalidUser,
        LoginSessionExceeded
    }
}
