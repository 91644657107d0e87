namespace Braribex.Magnet.Apis
{
    // Logout state of a user.
    public enum UserLogoutStatus
    {
        /// <summary>
        /// Unknown is the zero value, so an unset or default status reads as Unknown.
        /// </summary>
        Unknown,
        LogoutSuccess,
        LogoutFailed,
        LogoutCancelled,
        LogoutPreparing,
        LogoutTimeout,
        LoggingOut,
        InvalidUser
    }
}
