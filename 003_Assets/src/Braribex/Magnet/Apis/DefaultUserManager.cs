/*
 * Implements the user operations by forwarding each one to the local-control client and
 * translating what comes back. Every protected OnX override from UserManager only delegates to a
 * virtual OnOverrideX method, so a subclass can replace one operation and keep the rest. Each
 * OnOverrideX method follows the same path. It fetches the client, applies the stored identity,
 * and returns ConnectionNotReady if the client is not ready. Otherwise it makes one client call
 * and converts a non-Ok client status into the result's status. On Ok, it copies or converts the
 * payload into the result. The only state the methods share is the identity set through
 * OnSetClientIdentity.
 */
using System.Collections.Generic;
using static Braribex.Magnet.Apis.Console.LocalControl;
using Braribex.Magnet.Apis.Util;

namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Concrete UserManager whose behaviour can be changed one operation at a time by overriding
    /// the OnOverride methods below.
    /// </summary>
    public class DefaultUserManager : UserManager
    {
        /// <summary>
        /// Written only by OnSetClientIdentity and read on every operation. Until it is set, every
        /// call passes null to Converter.ConvertFrom.
        /// </summary>
        private ClientIdentityInfo _clientIdentity;

        /// <summary>
        /// Kept as a pass-through so subclasses override OnOverrideGetUserList instead of the base
        /// hook.
        /// </summary>
        protected override GetUserListResult OnGetUserList()
        {
            return OnOverrideGetUserList();
        }

        protected virtual GetUserListResult OnOverrideGetUserList()
        {
            // The client is fetched and given the identity on every call, so an identity set later
            // takes effect on the next operation without rebuilding anything.
            var client = Console.LocalControl.Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
            // Readiness is checked before the request is sent, so no client call is made while the
            // connection is not ready.
            if (!client.IsReady()) return new GetUserListResult { Status = GenericStatus.ConnectionNotReady };

            var rawResult = client.GetUserV1List();
            // Any non-Ok client status is converted with Util.Convert.ToTypeByName into the public
            // GenericStatus, and the user list is left unset.
            if (rawResult.Status != ClientGenericStatus.Ok)
                return new GetUserListResult
                    { Status = Util.Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(rawResult.Status) };

            return new GetUserListResult { Status = GenericStatus.Ok, UserList = rawResult.UserList };
        }

        /// <summary>
        /// Only stores the identity and returns this instance. The client sees the identity on the
        /// next operation, not here.
        /// </summary>
        protected override UserManager OnSetClientIdentity(ClientIdentityInfo clientIdentity)
        {
            _clientIdentity = clientIdentity;
            return this;
        }

        /// <summary>
        /// This pass-through and the ones after it exist only to route each base hook to its
        /// overridable OnOverride counterpart.
        /// </summary>
        protected override GetUserAccessTokenResult OnGetUserAccessToken(string userId,
            ISet<string> accessTokenScope, string internalAccountClientId)
        {
            return OnOverrideGetUserAccessToken(userId, accessTokenScope, internalAccountClientId);
        }

        protected override CancelUserLoginResult OnCancelUserLogin(string loginTrackingId)
        {
            return OnOverrideCancelUserLogin(loginTrackingId);
        }

        protected override GetUserAccessTokenLegacyV1Result OnGetUserAccessTokenLegacyV1(string userId)
        {
            return OnOverrideGetUserAccessTokenLegacyV1(userId);
        }

        protected override GetUserInternalDetailsResult OnGetUserInternalDetails(string userId)
        {
            return OnOverrideGetUserInternalDetails(userId);
        }

        protected override GetUserInternalIdResult OnGetUserInternalId(string userId)
        {
            return OnOverrideGetUserInternalId(userId);
        }

        protected override GetUserLoginStatusResult OnGetUserLoginStatus(string loginTrackingId)
        {
            return OnOverrideGetUserLoginStatus(loginTrackingId);
        }

        protected override GetUserLogoutStatusResult OnGetUserLogoutStatus(string logoutTrackingId)
        {
            return OnOverrideGetUserLogoutStatus(logoutTrackingId);
        }

        protected override RequestUserLoginResult OnRequestUserLogin()
        {
            return OnOverrideRequestUserLogin();
        }

        protected override RequestUserLogoutResult OnRequestUserLogout(string userId)
        {
            return OnOverrideRequestUserLogout(userId);
        }

        #region Override methods - directly return as specified type

        /// <summary>
        /// Unlike the other operations, this one reports a dedicated GetUserAccessTokenStatus, so
        /// client failures get more specific codes here.
        /// </summary>
        protected virtual GetUserAccessTokenResult OnOverrideGetUserAccessToken(string userId,
            ISet<string> accessTokenScope, string internalAccountClientId)
        {
            var client = Console.LocalControl.Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
            if (!client.IsReady()) return new GetUserAccessTokenResult { Status = GetUserAccessTokenStatus.ConnectionNotReady };

            var rawResult = client.GetUserV2UserAccessToken(userId, accessTokenScope, internalAccountClientId);
            // Ok and InvalidData go on to the checks below. Every other client status is converted
            // straight into GetUserAccessTokenStatus and returned.
            switch (rawResult.Status)
            {
                case ClientGenericStatus.Ok:
                case ClientGenericStatus.InvalidData: break;
                default:
                    return new GetUserAccessTokenResult
                        { Status = Util.Convert.ToTypeByName<ClientGenericStatus, GetUserAccessTokenStatus>(rawResult.Status) };
            }

            // On InvalidData the client's InternalStatus explains the reason, so it is converted
            // into the result status instead of the generic code.
            if (rawResult.Status == ClientGenericStatus.InvalidData)
                return new GetUserAccessTokenResult
                    { Status = Util.Convert.ToTypeByName<Console.LocalControl.UserAccessTokenStatus, GetUserAccessTokenStatus>(rawResult.InternalStatus) };

            // The token is converted into the public type. A null conversion is reported as
            // InvalidResponse even though the client said Ok, so callers never get Ok with a null
            // token.
            var convertedResult = Converter.ConvertFrom(rawResult.UserAccessToken);
            if (convertedResult == null) return new GetUserAccessTokenResult { Status = GetUserAccessTokenStatus.InvalidResponse };
            return new GetUserAccessTokenResult { UserAccessToken = convertedResult, Status = GetUserAccessTokenStatus.Ok };
        }

        protected virtual CancelUserLoginResult OnOverrideCancelUserLogin(string loginTrackingId)
        {
            var client = Console.LocalControl.Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
            if (!client.IsReady()) return new CancelUserLoginResult { Status = GenericStatus.ConnectionNotReady };

            var rawStatus = client.CancelUserV1Login(loginTrackingId).Status;
            if (rawStatus != ClientGenericStatus.Ok)
                return new CancelUserLoginResult
                    { Status = Util.Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(rawStatus) };

            return new CancelUserLoginResult { Status = GenericStatus.Ok };
        }

        /// <summary>
        /// Older token call that returns the raw token string plus timing values instead of a
        /// converted token object.
        /// </summary>
        protected virtual GetUserAccessTokenLegacyV1Result OnOverrideGetUserAccessTokenLegacyV1(string userId)
        {
            var client = Console.LocalControl.Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
            if (!client.IsReady()) return new GetUserAccessTokenLegacyV1Result { Status = GenericStatus.ConnectionNotReady };

            var rawResult = client.GetUserV1UserAccessToken(userId);
            if (rawResult.Status != ClientGenericStatus.Ok)
                return new GetUserAccessTokenLegacyV1Result
                    { Status = Util.Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(rawResult.Status) };

            // The expiry and remaining times are copied unchanged from the client result. By their
            // names they are in seconds.
            return new GetUserAccessTokenLegacyV1Result
            {
                AccessToken = rawResult.AccessToken,
                AccessTokenExpiryTimeInSec = rawResult.AccessTokenExpiryTimeInSec,
                AccessTokenRemainingTimeInSec = rawResult.AccessTokenRemainingTimeInSec,
                Status = GenericStatus.Ok
            };
        }

        protected virtual GetUserInternalDetailsResult OnOverrideGetUserInternalDetails(string userId)
        {
            var client = Console.LocalControl.Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
            if (!client.IsReady()) return new GetUserInternalDetailsResult { Status = GenericStatus.ConnectionNotReady };

            var rawResult = client.GetUserV1UserInternalDetails(userId);
            if (rawResult.Status != ClientGenericStatus.Ok)
                return new GetUserInternalDetailsResult
                    { Status = Util.Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(rawResult.Status) };

            // The details are converted into the public type, but unlike the access-token path, a
            // null conversion is not checked and is returned with status Ok.
            return new GetUserInternalDetailsResult
                { Status = GenericStatus.Ok, UserInternalDetails = Converter.ConvertFrom(rawResult.UserInternalDetails) };
        }

        protected virtual GetUserInternalIdResult OnOverrideGetUserInternalId(string userId)
        {
            var client = Console.LocalControl.Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
            if (!client.IsReady()) return new GetUserInternalIdResult { Status = GenericStatus.ConnectionNotReady };
            
            var rawResult = client.GetUserV1UserInternalId(userId);
            if (rawResult.Status != ClientGenericStatus.Ok)
                return new GetUserInternalIdResult
                    { Status = Util.Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(rawResult.Status) };

            // The internal id is copied as is on Ok.
            return new GetUserInternalIdResult { InternalId = rawResult.InternalId, Status = GenericStatus.Ok };
        }

        protected virtual GetUserLoginStatusResult OnOverrideGetUserLoginStatus(string loginTrackingId)
        {
            var client = Console.LocalControl.Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
            if (!client.IsReady()) return new GetUserLoginStatusResult { Status = GenericStatus.ConnectionNotReady };

            var rawResult = client.GetUserV1LoginStatus(loginTrackingId);
            if (rawResult.Status != ClientGenericStatus.Ok)
                return new GetUserLoginStatusResult
                    { Status = Util.Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(rawResult.Status) };

            // The raw InternalLoginStatus is passed through unchanged next to LoginStatus, which
            // is converted from the client's enum to the public UserLoginStatus.
            return new GetUserLoginStatusResult
            {
                InternalLoginStatus = rawResult.InternalLoginStatus,
                LoginStatus = Util.Convert.ToTypeByName<Console.LocalControl.UserLoginStatus, UserLoginStatus>(rawResult.LoginStatus),
                Status = GenericStatus.Ok
            };
        }

        protected virtual GetUserLogoutStatusResult OnOverrideGetUserLogoutStatus(string logoutTrackingId)
        {
            var client = Console.LocalControl.Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
            if (!client.IsReady()) return new GetUserLogoutStatusResult { Status = GenericStatus.ConnectionNotReady };

            var rawResult = client.GetUserV1LogoutStatus(logoutTrackingId);
            if (rawResult.Status != ClientGenericStatus.Ok)
                return new GetUserLogoutStatusResult
                    { Status = Util.Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(rawResult.Status) };

            // Same split as the login status: the raw internal value is kept and the logout status
            // is converted to the public enum.
            return new GetUserLogoutStatusResult
            {
                InternalLogoutStatus = rawResult.InternalLogoutStatus,
                LogoutStatus = Util.Convert.ToTypeByName<Console.LocalControl.UserLogoutStatus, UserLogoutStatus>(rawResult.LogoutStatus),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Starts a login and returns the client's LoginStatusTrackingId. The login-status and
        /// cancel operations above take a login tracking id as input.
        /// </summary>
        protected virtual RequestUserLoginResult OnOverrideRequestUserLogin()
        {
            var client = Console.LocalControl.Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
            if (!client.IsReady()) return new RequestUserLoginResult { Status = GenericStatus.ConnectionNotReady };

            var rawResult = client.RequestUserV1Login();
            if (rawResult.Status != ClientGenericStatus.Ok)
                return new RequestUserLoginResult
                    { Status = Util.Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(rawResult.Status) };

            return new RequestUserLoginResult { LoginStatusTrackingId = rawResult.LoginStatusTrackingId, Status = GenericStatus.Ok };
        }

        /// <summary>
        /// Starts a logout for the given user and returns the client's LogoutStatusTrackingId.
        /// GetUserLogoutStatus takes a logout tracking id.
        /// </summary>
        protected virtual RequestUserLogoutResult OnOverrideRequestUserLogout(string userId)
        {
            var client = Console.LocalControl.Client.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));
            if (!client.IsReady()) return new RequestUserLogoutResult { Status = GenericStatus.ConnectionNotReady };

            var rawResult = client.RequestUserV1Logout(userId);
            if (rawResult.Status != ClientGenericStatus.Ok)
                return new RequestUserLogoutResult
                    { Status = Util.Convert.ToTypeByName<ClientGenericStatus, GenericStatus>(rawResult.Status) };

            return new RequestUserLogoutResult { LogoutStatusTrackingId = rawResult.LogoutStatusTrackingId, Status = GenericStatus.Ok };
        }

        #endregion
    }
}
