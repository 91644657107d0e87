using System;
using System.Collections.Generic;
using Braribex.Magnet.Apis.Log;
using Braribex.Magnet.Apis.Util;

namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Base for user account operations. Each public method forwards to its protected hook and logs
    /// any exception tagged with the method name. It returns a freshly constructed result in place
    /// of null, so callers can always read Status. Arguments pass through unchecked, so rules such
    /// as non-whitespace tracking IDs are enforced only by the derived class.
    /// </summary>
    public abstract class UserManager : IIdentifiable
    {
        /// <summary>
        ///     Gets a list of previously logged-in users identifiers.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         The return value of this method contains a list of identifiers of the user
        ///         that has logged in successfully in past through VIVE Magnet, completing the
        ///         VIVE Magnet login process.
        ///     </para>
        ///     <para>
        ///         If the returned value list contains only a single user identifier,
        ///         an internal database query has to be performed, which can impact latency.
        ///         A future design change may cause to have a direct access to the database
        ///         instead of an internal query.
        ///     </para>
        ///     <para>
        ///         Mouse cursor handling is done UWP-wise because the prompt may come with a
        ///         password dialog which can require proper mouse cursor handling. Without proper
        ///         mouse cursor handling, a password dialog could be displayed off-screen without
        ///         ability to access it.
        ///     </para>
        ///</remarks>
        /// <returns>
        ///     A <see cref="GetUserListResult"/>, with the status and the list of previously logged-in user
        ///     identifiers if successful.
        /// </returns>
        protected abstract GetUserListResult OnGetUserList();

        /// <summary>
        ///     Set a client identity. See <see cref="SetClientIdentity"/>.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         A client usually needs to call this method to set a client identity before calling any other
        ///         methods to ensure the correct behavior in runtime such as prompting dialog to user.
        ///     </para>
        /// </remarks>
        /// <param name="clientIdentity">A valid client identity.</param>
        /// <returns>A <see cref="UserManager"/>.</returns>
        protected abstract UserManager OnSetClientIdentity(ClientIdentityInfo clientIdentity);

        /// <summary>
        ///     Cancel an ongoing user login request.
        /// </summary>
        ///<remarks>
        ///     <para>
        ///         A user login cancel request goes through a background user event dialog that
        ///         prompts a user to allow or deny the request.
        ///     </para>
        ///     <para>
        ///         If the allowed duration to prompt a user elapses, the request is considered
        ///         expired. A request expiration also prompts a user event dialog to inform the
        ///         result that would show the expired login request by default.
        ///     </para>
        ///     <para>
        ///         Acceptable values for loginTrackingId is any non-whitespace string.
        ///     </para>
        /// </remarks>
        /// <param name="loginTrackingId">A non-null and non-whitespace string.</param>
        /// <returns>
        ///     A <see cref="CancelUserLoginResult"/>, with the status.
        /// </returns>
        protected abstract CancelUserLoginResult OnCancelUserLogin(string loginTrackingId);

        /// <summary>
        ///     Gets an access token for a legacy V1 account / VR Labs User Service account.
        ///     <para>
        ///         An access token can be used as an authentication and authorization medium in
        ///         user content activities for web user content services in VR Labs.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         A user login prompt may be shown when a VIVE Magnet user is not logged in before
        ///         the attempt to fetch an access token.
        ///     </para>
        /// </remarks>
        /// <param name="userId">A user VIVE Magnet identifier.</param>
        /// <returns>A result including the status and access token info if successful.</returns>
        protected abstract GetUserAccessTokenLegacyV1Result OnGetUserAccessTokenLegacyV1(string userId);

        /// <summary>
        ///     Gets an access token / personal access token for a VIVE account v1.
        ///     <para>
        ///         An access token can be used as an authentication and authorization medium for user
        ///         content services in VR Labs that require VIVE account v1 for signing in, such as VIVE
        ///         Streaming and VIVE Sync.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         A user login prompt may be shown when a VIVE Magnet user is not logged in before
        ///         the attempt to fetch a (personal) access token. Requests of access token always trigger a
        ///         user permission dialog for consent.
        ///     </para>
        /// </remarks>
        /// <param name="userId">A user VIVE Magnet identifier.</param>
        /// <param name="accessTokenScope">A set of access token scopes.</param>
        /// <param name="internalAccountClientId">Internal Account client ID, nullable.</param>
        /// <returns>A result including the status and access token info if successful.</returns>
        protected abstract GetUserAccessTokenResult OnGetUserAccessToken
            (string userId, System.Collections.Generic.ISet<string> accessTokenScope, string internalAccountClientId);

        /// <summary>
        ///     Gets the user's internal details that may contain identity and
        ///     personal information.
        ///     <para>
        ///         A returned result <see cref="GetUserInternalDetailsResult"/> includes detailed
        ///         user account information for a registered identity in VIVE Magnet.
        ///         This result may have sensitive user identity information that requires
        ///         proper care when accessed and kept in a client.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         The acceptable value for a user identifier <paramref name="userId"/> is a valid
        ///         user VIVE Magnet identifier.
        ///     </para>
        ///     <para>
        ///         A user login prompt may be shown when a VIVE Magnet user is not logged in before
        ///         the attempt to fetch internal details.
        ///     </para>
        ///     <para>
        ///         Mouse cursor handling is done UWP-wise because the prompt may come with a
        ///         password dialog which can require proper mouse cursor handling. Without proper
        ///         mouse cursor handling, a password dialog could be displayed off-screen without
        ///         ability to access it.
        ///     </para>
        /// </remarks>
        /// <param name="userId">A user VIVE Magnet identifier.</param>
        /// <returns>
        /// A <see cref="GetUserInternalDetailsResult"/>, with the status and user's internal details info
        /// if successful.
        /// </returns>
        protected abstract GetUserInternalDetailsResult OnGetUserInternalDetails(string userId);

        /// <summary>
        ///     Gets a user internal identifier.
        ///     <para>
        ///         A user internal identifier, aka Internal ID, uniquely identifies internal accounts in VR Labs.
        ///         An internal identifier is not browsable by users and hence may need additional conversion
        ///         to use in a full URL, but it is a prerequisite to use various web user content services.
        ///     </para>
        ///     <para>
        ///         An internal identifier has the same value as a user VIVE identifier in legacy V1 accounts / VR Labs
        ///         User Service accounts.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         The acceptable value for a user identifier is a valid user VIVE Magnet identifier.
        ///     </para>
        ///     <para>
        ///         A user login prompt may be shown when a VIVE Magnet user is not logged in before
        ///         the attempt to fetch a user internal identifier.
        ///     </para>
        ///     <para>
        ///         Mouse cursor handling is done UWP-wise because the prompt may come with a
        ///         password dialog which can require proper mouse cursor handling. Without proper
        ///         mouse cursor handling, a password dialog could be displayed off-screen without
        ///         ability to access it.
        ///     </para>
        /// </remarks>
        /// <param name="userId">A user VIVE Magnet identifier.</param>
        /// <returns>A result of <see cref="GetUserInternalIdResult"/> with the status and the user identity.</returns>
        protected abstract GetUserInternalIdResult OnGetUserInternalId(string userId);

        /// <summary>
        ///     Gets a status of a user login request based on the login tracking identifier.
        /// </summary>
        ///<remarks>
        ///     <para>
        ///         Acceptable values for loginTrackingId is any non-whitespace string. 
        ///     </para>
        /// </remarks>
        /// <param name="loginTrackingId">A non-null and non-whitespace string.</param>
        /// <returns>
        ///     A <see cref="GetUserLoginStatusResult"/> that contains the status.
        /// </returns>
        protected abstract GetUserLoginStatusResult OnGetUserLoginStatus(string loginTrackingId);

        /// <summary>
        ///     Gets a status of a user logout request based on a logout tracking identifier.
        /// </summary>
        ///<remarks>
        ///     <para>
        ///         Acceptable values for logoutTrackingId is any non-whitespace string. 
        ///     </para>
        /// </remarks>
        /// <param name="logoutTrackingId">A non-null and non-whitespace string.</param>
        /// <returns>
        ///     A <see cref="GetUserLogoutStatusResult"/> that contains the status.
        /// </returns>
        protected abstract GetUserLogoutStatusResult OnGetUserLogoutStatus(string logoutTrackingId);

        /// <summary>
        ///     Requests a user login based on user account VIVE identifiers.
        ///     <para>
        ///         A user login request goes through a background user event dialog that
        ///         prompts a user to allow or deny the request.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         The login process involves a web browser with legacy Internet Explorer (IE) engine.
        ///         This process may be terminated when a user's environment has an aged and vulnerable Internet
        ///         Explorer, and some unexpected responses could happen.
        ///         An upcoming revision may resolve such a restriction.
        ///     </para>
        ///     <para>
        ///         If all allowed durations to prompt a user elapse, the request is considered
        ///         expired. A request expiration also prompts a user event dialog to inform the
        ///         result that would show the expired login request by default.
        ///     </para>
        ///     <para>
        ///         Mouse cursor handling is done UWP-wise because the prompt may come with a
        ///         password dialog which can require proper mouse cursor handling. Without proper
        ///         mouse cursor handling, a password dialog could be displayed off-screen without
        ///         ability to access it.
        ///     </para>
        ///</remarks>
        /// <returns>
        ///     A <see cref="RequestUserLoginResult"/>, with the status and the user login tracking identifier.
        /// </returns>
        protected abstract RequestUserLoginResult OnRequestUserLogin();
        
        /// <summary>
        ///     Requests a user logout based on a user account VIVE identifier.
        ///     <para>
        ///         A user logout request goes through a background user event dialog that
        ///         prompts a user to allow or deny the request.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         If all allowed durations to prompt a user elapse, the request is considered
        ///         expired. A request expiration also prompts a user event dialog to inform the
        ///         result that would show the expired login request by default.
        ///     </para>
        ///     <para>
        ///         Acceptable values for a user VIVE identifier is a valid user VIVE Magnet identifier.
        ///     </para>
        ///</remarks>
        /// <param name="userId">A user VIVE Magnet identifier.</param>
        /// <returns>
        ///     A <see cref="RequestUserLogoutResult"/>, with the status and the user logout tracking identifier.
        /// </returns>
        protected abstract RequestUserLogoutResult OnRequestUserLogout(string userId);

        /// <summary>
        ///     The result of <see cref="GetUserList"/>.
        /// </summary>
        public class GetUserListResult
        {
            /// <summary>
            ///     Gets the generic status.
            /// </summary>
            public GenericStatus Status { get; set; }

            /// <summary>
            ///     Gets the list of previously logged-in user identifiers.
            /// </summary>
            public System.Collections.Generic.List<string> UserList { get; set; } =
                new System.Collections.Generic.List<string>();
        }

        /// <summary>
        ///     The result of <see cref="CancelUserLogin"/>.
        /// </summary>
        public class CancelUserLoginResult
        {
            /// <summary>
            ///     Gets the generic status.
            /// </summary>
            public GenericStatus Status { get; set; }
        }

        /// <summary>
        ///     The result of <see cref="GetUserAccessTokenLegacyV1"/>.
        /// </summary>
        public class GetUserAccessTokenLegacyV1Result
        {
            /// <summary>
            ///     Gets the access token.
            /// </summary>
            public string AccessToken { get; set; } = string.Empty;

            /// <summary>
            ///     Gets the issued access token expiry time in seconds.
            /// </summary>
            public int AccessTokenExpiryTimeInSec { get; set; }

            /// <summary>
            ///     Gets the access token remaining time in seconds.
            /// </summary>
            public int AccessTokenRemainingTimeInSec { get; set; }

            /// <summary>
            ///     Gets the generic status.
            /// </summary>
            public GenericStatus Status { get; set; }
        }

        /// <summary>
        ///     The result of <see cref="GetUserAccessToken(string, System.Collections.Generic.ISet{string})"/>.
        /// </summary>
        public class GetUserAccessTokenResult
        {
            /// <summary>
            ///     Gets the user access token.
            /// </summary>
            public UserAccessTokenInfo UserAccessToken { get; set; }

            /// <summary>
            ///     Gets the status.
            /// </summary>
            public GetUserAccessTokenStatus Status { get; set; }
        }

        /// <summary>
        ///     The result of <see cref="GetUserInternalDetails"/>.
        /// </summary>
        public class GetUserInternalDetailsResult
        {
            /// <summary>
            ///     Gets the generic status.
            /// </summary>
            public GenericStatus Status { get; set; }

            /// <summary>
            ///     Gets the user internal details.
            /// </summary>
            public UserInternalDetailsInfo UserInternalDetails { get; set; }
        }

        /// <summary>
        ///     The result of <see cref="GetUserInternalId"/>.
        /// </summary>
        public class GetUserInternalIdResult
        {
            /// <summary>
            ///     Gets the internal ID.
            /// </summary>
            public string InternalId { get; set; } = string.Empty;

            /// <summary>
            ///     Gets the generic status.
            /// </summary>
            public GenericStatus Status { get; set; }
        }

        /// <summary>
        ///     The result of <see cref="GetUserLoginStatus"/>.
        /// </summary>
        public class GetUserLoginStatusResult
        {
            /// <summary>
            ///     Gets the internal login status.
            /// </summary>
            public string InternalLoginStatus { get; set; }

            /// <summary>
            ///     Gets the user login status.
            /// </summary>
            public UserLoginStatus LoginStatus { get; set; }

            /// <summary>
            ///     Gets the generic status.
            /// </summary>
            public GenericStatus Status { get; set; }
        }

        /// <summary>
        ///     The result of <see cref="GetUserLogoutStatus"/>.
        /// </summary>
        public class GetUserLogoutStatusResult
        {
            /// <summary>
            ///     Gets the internal logout status.
            /// </summary>
            public string InternalLogoutStatus { get; set; }

            /// <summary>
            ///     Gets the user logout status.
            /// </summary>
            public UserLogoutStatus LogoutStatus { get; set; }

            /// <summary>
            ///     Gets the generic status.
            /// </summary>
            public GenericStatus Status { get; set; }
        }

        /// <summary>
        ///     The result of <see cref="RequestUserLogin()"/>.
        /// </summary>
        public class RequestUserLoginResult
        {
            /// <summary>
            ///     Gets the login tracking ID.
            /// </summary>
            public string LoginStatusTrackingId { get; set; }

            /// <summary>
            ///     Gets the status.
            /// </summary>
            public GenericStatus Status { get; set; }
        }

        /// <summary>
        ///     The result of <see cref="RequestUserLogout"/>.
        /// </summary>
        public class RequestUserLogoutResult
        {
            /// <summary>
            ///     Gets the logout tracking ID.
            /// </summary>
            public string LogoutStatusTrackingId { get; set; }

            /// <summary>
            ///     Gets the status.
            /// </summary>
            public GenericStatus Status { get; set; }
        }

        /// <summary>
        ///     Gets a list of previously logged-in user identifiers.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         The return value of this method contains a list of identifiers of the user
        ///         that has logged in successfully in past through VIVE Magnet, completing the
        ///         VIVE Magnet login process.
        ///     </para>
        ///     <para>
        ///         If the returned value list contains only a single user identifier,
        ///         an internal database query has to be performed, which can impact latency.
        ///         A future design change may cause to have a direct access to the database
        ///         instead of an internal query.
        ///     </para>
        ///     <para>
        ///         Mouse cursor handling is done UWP-wise because the prompt may come with a
        ///         password dialog which can require proper mouse cursor handling. Without proper
        ///         mouse cursor handling, a password dialog could be displayed off-screen without
        ///         ability to access it.
        ///     </para>
        ///</remarks>
        /// <returns>
        ///     A <see cref="GetUserListResult"/>, with the status and the list of previously logged-in user
        ///     identifiers if successful.
        /// </returns>
        public GetUserListResult GetUserList()
        {
            // A thrown exception and a null from the hook look the same to the caller: both
            // produce a default result.
            GetUserListResult result = null;
            try
            {
                result = OnGetUserList();
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(UserManager)).Error(ex.ToString(), "GetUserList");
            }

            // The default result carries an empty user list rather than null, so callers can
            // enumerate it without a check.
            return result ?? new GetUserListResult();
        }

        /// <summary>
        /// Sets a client identity.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         A client usually needs to call this method to set a client identity before calling any other
        ///         methods to ensure the correct behavior in runtime such as prompting dialog to user.
        ///     </para>
        /// </remarks>
        /// <param name="clientIdentity">A valid client identity.</param>
        /// <returns>A <see cref="UserManager"/>.</returns>
        public IIdentifiable SetClientIdentity(ClientIdentityInfo clientIdentity)
        {
            // A null identity returns this instance without reaching the hook.
            if (clientIdentity == null)
                return this;

            // Starts as this so a throwing hook still returns this manager. A null from the hook
            // is passed through.
            UserManager result = this;
            try
            {
                result = OnSetClientIdentity(clientIdentity);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(UserManager)).Error(ex.ToString(), "SetClientIdentity");
            }

            return result;
        }

        /// <summary>
        ///     Cancels an ongoing user login request.
        /// </summary>
        ///<remarks>
        ///     <para>
        ///         A user login cancel request goes through a background user event dialog that
        ///         prompts a user to allow or deny the request.
        ///     </para>
        ///     <para>
        ///         If the allowed duration to prompt a user elapses, the request is considered
        ///         expired. A request expiration also prompts a user event dialog to inform the
        ///         result that would show the expired login request by default.
        ///     </para>
        ///     <para>
        ///         Mouse cursor handling is done UWP-wise because the prompt may come with a
        ///         password dialog which can require proper mouse cursor handling. Without proper
        ///         mouse cursor handling, a password dialog could be displayed off-screen without
        ///         ability to access it.
        ///     </para>
        /// </remarks>
        /// <param name="loginTrackingId">A non-null and non-whitespace string.</param>
        /// <returns>
        ///     A <see cref="CancelUserLoginResult"/>, with the status.
        /// </returns>
        public CancelUserLoginResult CancelUserLogin(string loginTrackingId)
        {
            // loginTrackingId reaches the hook unchecked, even when it is null or whitespace.
            CancelUserLoginResult result = null;
            try
            {
                result = OnCancelUserLogin(loginTrackingId);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(UserManager)).Error(ex.ToString(), "CancelUserLogin");
            }

            // The fallback carries only the default status.
            return result ?? new CancelUserLoginResult();
        }

        /// <summary>
        ///     Gets an access token for a legacy V1 account / VR Labs User Service account.
        ///     <para>
        ///         An access token can be used as an authentication and authorization medium in
        ///         user content activities for web user content services in VR Labs.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         A user login prompt may be shown when a VIVE Magnet user is not logged in before
        ///         the attempt to fetch an access token.
        ///     </para>
        /// </remarks>
        /// <param name="userId">A user VIVE Magnet identifier.</param>
        /// <returns>A result including the status and access token info if successful.</returns>
        public GetUserAccessTokenLegacyV1Result GetUserAccessTokenLegacyV1(string userId)
        {
            // userId reaches the hook unchecked.
            GetUserAccessTokenLegacyV1Result result = null;
            try
            {
                result = OnGetUserAccessTokenLegacyV1(userId);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(UserManager)).Error(ex.ToString(), "GetUserAccessTokenLegacyV1");
            }

            // The fallback holds an empty access token and zero for both times. Check Status
            // before reading a zero remaining time as an expired token.
            return result ?? new GetUserAccessTokenLegacyV1Result();
        }

        /// <summary>
        ///     Gets an access token / personal access token for a VIVE account v1 with the given scope.
        ///     <para>
        ///         An access token can be used as an authentication and authorization medium for user
        ///         content services in VR Labs that require VIVE account v1 for signing in, such as VIVE
        ///         Streaming and VIVE Sync.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         A user login prompt may be shown when a VIVE Magnet user is not logged in before
        ///         the attempt to fetch a (personal) access token. Requests of access token always trigger a
        ///         user permission dialog for consent.
        ///     </para>
        /// </remarks>
        /// <param name="userId">A user VIVE Magnet identifier.</param>
        /// <param name="accessTokenScope">A set of access token scopes.</param>
        /// <returns>A result including the status and access token info if successful.</returns>
        public GetUserAccessTokenResult GetUserAccessToken(string userId,
            System.Collections.Generic.ISet<string> accessTokenScope)
        {
            // Passes null for internalAccountClientId, which the hook accepts as nullable.
            return GetUserAccessToken(userId, accessTokenScope, null);
        }

        /// <summary>
        /// Same as the two-argument overload, with an internal account client ID that may be null.
        /// The scope set goes to the hook as given; it is neither copied nor checked here.
        /// </summary>
        public GetUserAccessTokenResult GetUserAccessToken(string userId,
            System.Collections.Generic.ISet<string> accessTokenScope, string internalAccountClientId)
        {
            GetUserAccessTokenResult result = null;
            try
            {
                result = OnGetUserAccessToken(userId, accessTokenScope, internalAccountClientId);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(UserManager)).Error(ex.ToString(), "GetUserAccessToken");
            }

            // The fallback has a null UserAccessToken and the default GetUserAccessTokenStatus.
            // Callers must test the token for null before reading it.
            return result ?? new GetUserAccessTokenResult();
        }

        /// <summary>
        ///     Gets the user's internal details that may contain identity and
        ///     personal information.
        ///     <para>
        ///         A returned result <see cref="GetUserInternalDetailsResult"/> includes detailed
        ///         user account information for a registered identity in VIVE Magnet.
        ///         This result may have sensitive user identity information that requires
        ///         proper care when accessed and kept in a client.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         The acceptable value for a user identifier <paramref name="userId"/> is a valid
        ///         user VIVE Magnet identifier.
        ///     </para>
        ///     <para>
        ///         A user login prompt may be shown when a VIVE Magnet user is not logged in before
        ///         the attempt to fetch internal details.
        ///     </para>
        ///     <para>
        ///         Mouse cursor handling is done UWP-wise because the prompt may come with a
        ///         password dialog which can require proper mouse cursor handling. Without proper
        ///         mouse cursor handling, a password dialog could be displayed off-screen without
        ///         ability to access it.
        ///     </para>
        /// </remarks>
        /// <param name="userId">A user VIVE Magnet identifier.</param>
        /// <returns>
        /// A <see cref="GetUserInternalDetailsResult"/>, with the status and user's internal details info
        /// if successful.
        /// </returns>
        public GetUserInternalDetailsResult GetUserInternalDetails(string userId)
        {
            // userId reaches the hook unchecked.
            GetUserInternalDetailsResult result = null;
            try
            {
                result = OnGetUserInternalDetails(userId);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(UserManager)).Error(ex.ToString(), "GetUserInternalDetails");
            }

            // The fallback has a null UserInternalDetails, so only Status can be read without a
            // null check.
            return result ?? new GetUserInternalDetailsResult();
        }

        /// <summary>
        ///     Gets a user internal identifier.
        ///     <para>
        ///         A user internal identifier, aka Internal ID, uniquely identifies internal accounts in VR Labs.
        ///         An internal identifier is not browsable by users and hence may need additional conversion
        ///         to use in a full URL, but it is a prerequisite to use various web user content services.
        ///     </para>
        ///     <para>
        ///         An internal identifier has the same value as a user VIVE identifier in legacy V1 accounts / VR Labs
        ///         User Service accounts.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         The acceptable value for a user identifier is a valid user VIVE Magnet identifier.
        ///     </para>
        ///     <para>
        ///         A user login prompt may be shown when a VIVE Magnet user is not logged in before
        ///         the attempt to fetch a user internal identifier.
        ///     </para>
        ///     <para>
        ///         Mouse cursor handling is done UWP-wise because the prompt may come with a
        ///         password dialog which can require proper mouse cursor handling. Without proper
        ///         mouse cursor handling, a password dialog could be displayed off-screen without
        ///         ability to access it.
        ///     </para>
        /// </remarks>
        /// <param name="userId">A user VIVE Magnet identifier.</param>
        /// <returns>A result of <see cref="GetUserInternalIdResult"/> with the status and the user identity.</returns>
        public GetUserInternalIdResult GetUserInternalId(string userId)
        {
            // userId reaches the hook unchecked.
            GetUserInternalIdResult result = null;
            try
            {
                result = OnGetUserInternalId(userId);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(UserManager)).Error(ex.ToString(), "GetUserInternalId");
            }

            // The fallback holds an empty InternalId rather than null.
            return result ?? new GetUserInternalIdResult();
        }

        /// <summary>
        ///     Gets a status of a user login request based on the login tracking identifier.
        /// </summary>
        ///<remarks>
        ///     <para>
        ///         Acceptable values for loginTrackingId is any non-whitespace string. 
        ///     </para>
        /// </remarks>
        /// <param name="loginTrackingId">A non-null and non-whitespace string.</param>
        /// <returns>
        ///     A <see cref="GetUserLoginStatusResult"/> that contains the status.
        /// </returns>
        public GetUserLoginStatusResult GetUserLoginStatus(string loginTrackingId)
        {
            // loginTrackingId reaches the hook unchecked, even when it is null or whitespace.
            GetUserLoginStatusResult result = null;
            try
            {
                result = OnGetUserLoginStatus(loginTrackingId);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(UserManager)).Error(ex.ToString(), "GetUserLoginStatus");
            }

            // The fallback leaves InternalLoginStatus null and LoginStatus at the enum default.
            return result ?? new GetUserLoginStatusResult();
        }

        /// <summary>
        ///     Gets a status of a user logout request based on a logout tracking identifier.
        /// </summary>
        ///<remarks>
        ///     <para>
        ///         Acceptable values for logoutTrackingId is any non-whitespace string. 
        ///     </para>
        /// </remarks>
        /// <param name="logoutTrackingId">A non-null and non-whitespace string.</param>
        /// <returns>
        ///     A <see cref="GetUserLogoutStatusResult"/> that contains the status.
        /// </returns>
        public GetUserLogoutStatusResult GetUserLogoutStatus(string logoutTrackingId)
        {
            // logoutTrackingId reaches the hook unchecked, even when it is null or whitespace.
            GetUserLogoutStatusResult result = null;
            try
            {
                result = OnGetUserLogoutStatus(logoutTrackingId);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(UserManager)).Error(ex.ToString(), "GetUserLogoutStatus");
            }

            // The fallback leaves InternalLogoutStatus null and LogoutStatus at the enum default.
            return result ?? new GetUserLogoutStatusResult();
        }

        /// <summary>
        ///     Requests a user login based on user account VIVE identifiers.
        ///     <para>
        ///         A user login request goes through a background user event dialog that
        ///         prompts a user to allow or deny the request.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         The login process involves a web browser with legacy Internet Explorer (IE) engine.
        ///         This process may be terminated when a user's environment has an aged and vulnerable Internet
        ///         Explorer, and some unexpected responses could happen.
        ///         An upcoming revision may resolve such a restriction.
        ///     </para>
        ///     <para>
        ///         If all allowed durations to prompt a user elapse, the request is considered
        ///         expired. A request expiration also prompts a user event dialog to inform the
        ///         result that would show the expired login request by default.
        ///     </para>
        ///     <para>
        ///         Mouse cursor handling is done UWP-wise because the prompt may come with a
        ///         password dialog which can require proper mouse cursor handling. Without proper
        ///         mouse cursor handling, a password dialog could be displayed off-screen without
        ///         ability to access it.
        ///     </para>
        ///</remarks>
        /// <returns>
        ///     A <see cref="RequestUserLoginResult"/>, with the status and the user login tracking identifier.
        /// </returns>
        public RequestUserLoginResult RequestUserLogin()
        {
            // Takes no arguments. The tracking ID needed by GetUserLoginStatus and CancelUserLogin
            // comes only from this result.
            RequestUserLoginResult result = null;
            try
            {
                result = OnRequestUserLogin();
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(UserManager)).Error(ex.ToString(), "RequestUserLogin");
            }

            // The fallback has a null LoginStatusTrackingId, which does not meet the
            // non-whitespace rule of GetUserLoginStatus and CancelUserLogin.
            return result ?? new RequestUserLoginResult();
        }

        /// <summary>
        ///     Requests a user logout based on a user account VIVE identifier.
        ///     <para>
        ///         A user logout request goes through a background user event dialog that
        ///         prompts a user to allow or deny the request.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         If all allowed durations to prompt a user elapse, the request is considered
        ///         expired. A request expiration also prompts a user event dialog to inform the
        ///         result that would show the expired login request by default.
        ///     </para>
        ///     <para>
        ///         Acceptable values for a user VIVE identifier is a valid user VIVE Magnet identifier.
        ///     </para>
        ///</remarks>
        /// <param name="userId">A user VIVE Magnet identifier.</param>
        /// <returns>
        ///     A <see cref="RequestUserLogoutResult"/>, with the status and the user logout tracking identifier.
        /// </returns>
        public RequestUserLogoutResult RequestUserLogout(string userId)
        {
            // userId reaches the hook unchecked.
            RequestUserLogoutResult result = null;
            try
            {
                result = OnRequestUserLogout(userId);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(UserManager)).Error(ex.ToString(), "RequestUserLogout");
            }

            // The fallback has a null LogoutStatusTrackingId, which does not meet the
            // non-whitespace rule of GetUserLogoutStatus.
            return result ?? new RequestUserLogoutResult();
        }
    }
}
