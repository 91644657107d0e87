namespace Braribex.Magnet.Apis
{
    /// <summary>
    ///     Identifier for describing the access token of a user.
    /// </summary>
    public class UserAccessTokenInfo
    {
        /// <summary>
        ///     Gets or sets the access token.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         The format of the access token is the same as widely used HMAC-SHA256 JWTs.
        ///     </para>
        /// </remarks>
        public string AccessToken { get; set; } = string.Empty;

        /// <summary>
        ///     Gets or sets the access token expiry time in seconds, -1 for expiry time invalid.
        /// </summary>
        public int AccessTokenExpiryTimeInSec { get; set; } = -1;

        /// <summary>
        ///     Gets or sets the access token issue time in seconds, -1 for the time is invalid.
        /// </summary>
        public int AccessTokenIssueTimeInSec { get; set; } = -1;
    }
}
