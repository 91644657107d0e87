namespace Braribex.Magnet.Apis
{
    // Result status of getting the user access token.
    public enum GetUserAccessTokenStatus
    {
        /// <summary>
        /// Unknown is value 0, the default of an unset status.
        /// </summary>
        Unknown,
        Ok,
        ConnectionNotReady,
        InvalidResponse,
        InvalidClient,
        InvalidRequest,
        InvalidScope,
        UnsupportedGrantType,
        UnverifiedUser
    }
}
