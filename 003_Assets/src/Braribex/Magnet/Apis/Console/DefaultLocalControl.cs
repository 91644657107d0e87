using System.Collections.Generic;
using System.IO;

namespace Braribex.Magnet.Apis.Console
{
	/// <summary>
	/// The default console client. It talks to the platform console service that runs beside the app on the
	/// headset or desktop (Tellemex): the user requests are answered with the account signed in on the platform;
	/// the content, device and host requests, which this service doesn't offer, answer ConnectionNotReady.
	/// Another client can be chosen with LocalControl.Client.Register.
	/// </summary>
	public class DefaultLocalControl
	{
		/// <summary>
		/// Requests the platform service doesn't offer return a result with only Status set to
		/// ConnectionNotReady, and every data field left at its default.
		/// </summary>
		public class DefaultClient : LocalControl.Client
		{
			private LocalControl.ClientIdentityInfo _clientIdentity;
			private string _name;

			/// <summary>
			/// The name goes to the base client and is also kept here for OnSetName to replace.
			/// </summary>
			public DefaultClient(string name) : base(name)
			{
				_name = name;
			}


			/// <summary>
			/// Dummy devices can't be added, as no device requests are offered.
			/// </summary>
			protected override LocalControl.ClientAddDeviceV1DummyDeviceResult OnAddDeviceV1DummyDevice(LocalControl.DummyDeviceInfo dummyDeviceInfo)
			{
				return new LocalControl.ClientAddDeviceV1DummyDeviceResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			/// <summary>
			/// Login and logout aren't offered, so any login tracking id is ignored and no login is
			/// ever tracked.
			/// </summary>
			protected override LocalControl.ClientCancelUserV1LoginResult OnCancelUserV1Login(string loginTrackingId)
			{
				return new LocalControl.ClientCancelUserV1LoginResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			/// <summary>
			/// Content list, install, launch and update requests all return ConnectionNotReady
			/// without looking at their arguments.
			/// </summary>
			protected override LocalControl.ClientCheckContentV1ListResult OnCheckContentV1List()
			{
				return new LocalControl.ClientCheckContentV1ListResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientCheckHostV1UpdateResult OnCheckHostV1Update()
			{
				return new LocalControl.ClientCheckHostV1UpdateResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1ContentDetailsResult OnGetContentV1ContentDetails(string contentId, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType)
			{
				return new LocalControl.ClientGetContentV1ContentDetailsResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1ContentDetailsExtraResult OnGetContentV1ContentDetailsExtra(string contentId, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType)
			{
				return new LocalControl.ClientGetContentV1ContentDetailsExtraResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1ContentDetailsExtraListResult OnGetContentV1ContentDetailsExtraList(List<string> contentIdList, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType)
			{
				return new LocalControl.ClientGetContentV1ContentDetailsExtraListResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1ContentDetailsListResult OnGetContentV1ContentDetailsList(List<string> contentIdList, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType)
			{
				return new LocalControl.ClientGetContentV1ContentDetailsListResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1ContentInstallStatusResult OnGetContentV1ContentInstallStatus(string contentId, string contentBranch, string contentLocale)
			{
				return new LocalControl.ClientGetContentV1ContentInstallStatusResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1ContentOwnershipResult OnGetContentV1ContentOwnership(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType)
			{
				return new LocalControl.ClientGetContentV1ContentOwnershipResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1ContentOwnershipListResult OnGetContentV1ContentOwnershipList(string userId, List<string> contentIdList, string contentBranch, LocalControl.ContentSourceType sourceType)
			{
				return new LocalControl.ClientGetContentV1ContentOwnershipListResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1ContentRunningStatusResult OnGetContentV1ContentRunningStatus(string contentId, LocalControl.ContentSourceType sourceType)
			{
				return new LocalControl.ClientGetContentV1ContentRunningStatusResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1ContentUsageResult OnGetContentV1ContentUsage(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType)
			{
				return new LocalControl.ClientGetContentV1ContentUsageResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1ContentUsageListResult OnGetContentV1ContentUsageList(string userId, List<string> contentIdList, string contentBranch, LocalControl.ContentSourceType sourceType)
			{
				return new LocalControl.ClientGetContentV1ContentUsageListResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1LatestDownloadRootResult OnGetContentV1LatestDownloadRoot()
			{
				return new LocalControl.ClientGetContentV1LatestDownloadRootResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1LaunchStatusResult OnGetContentV1LaunchStatus(string launchTrackingId)
			{
				return new LocalControl.ClientGetContentV1LaunchStatusResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1ListResult OnGetContentV1List()
			{
				return new LocalControl.ClientGetContentV1ListResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1OverallUpdatePolicyResult OnGetContentV1OverallUpdatePolicy()
			{
				return new LocalControl.ClientGetContentV1OverallUpdatePolicyResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetContentV1TerminateStatusResult OnGetContentV1TerminateStatus(string terminateTrackingId)
			{
				return new LocalControl.ClientGetContentV1TerminateStatusResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			/// <summary>
			/// Device lookups return ConnectionNotReady for any device id.
			/// </summary>
			protected override LocalControl.ClientGetDeviceV1DeviceResult OnGetDeviceV1Device(string deviceId)
			{
				return new LocalControl.ClientGetDeviceV1DeviceResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetDeviceV1ListResult OnGetDeviceV1List()
			{
				return new LocalControl.ClientGetDeviceV1ListResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			/// <summary>
			/// Host locale, config and version aren't offered either.
			/// </summary>
			protected override LocalControl.ClientGetHostV1LocaleResult OnGetHostV1Locale()
			{
				return new LocalControl.ClientGetHostV1LocaleResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetHostV1ServiceConfigResult OnGetHostV1ServiceConfig()
			{
				return new LocalControl.ClientGetHostV1ServiceConfigResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetHostV1VersionResult OnGetHostV1Version()
			{
				return new LocalControl.ClientGetHostV1VersionResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			/// <summary>
			/// Returns Ok with zero or one user: an empty list means nobody is signed in, not an
			/// error.
			/// </summary>
			protected override LocalControl.ClientGetUserV1ListResult OnGetUserV1List()
			{
				var users = new List<string>();
				if (global::Tellemex.User.IsSignedIn) users.Add(global::Tellemex.User.GetUserId());
				return new LocalControl.ClientGetUserV1ListResult { UserList = users, Status = LocalControl.ClientGenericStatus.Ok };
			}

			protected override LocalControl.ClientGetUserV1LoginStatusResult OnGetUserV1LoginStatus(string loginTrackingId)
			{
				return new LocalControl.ClientGetUserV1LoginStatusResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetUserV1LogoutStatusResult OnGetUserV1LogoutStatus(string logoutTrackingId)
			{
				return new LocalControl.ClientGetUserV1LogoutStatusResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			/// <summary>
			/// Only the V2 request hands out the access token, and this V1 request always answers
			/// ConnectionNotReady.
			/// </summary>
			protected override LocalControl.ClientGetUserV1UserAccessTokenResult OnGetUserV1UserAccessToken(string userId)
			{
				return new LocalControl.ClientGetUserV1UserAccessTokenResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientGetUserV1UserInternalDetailsResult OnGetUserV1UserInternalDetails(string userId)
			{
				// InvalidData unless the id is the signed-in user's, so no other account's details
				// can be read.
				if (!IsSignedInUser(userId)) return new LocalControl.ClientGetUserV1UserInternalDetailsResult { Status = LocalControl.ClientGenericStatus.InvalidData };
				return new LocalControl.ClientGetUserV1UserInternalDetailsResult
				{
					UserInternalDetails = new LocalControl.UserInternalDetailsInfo
						{ Id = userId, Email = global::Tellemex.User.GetEmail(), PublicName = global::Tellemex.User.GetUserName() },
					Status = LocalControl.ClientGenericStatus.Ok
				};
			}

			protected override LocalControl.ClientGetUserV1UserInternalIdResult OnGetUserV1UserInternalId(string userId)
			{
				// The internal id is the platform user id itself.
				if (!IsSignedInUser(userId)) return new LocalControl.ClientGetUserV1UserInternalIdResult { Status = LocalControl.ClientGenericStatus.InvalidData };
				return new LocalControl.ClientGetUserV1UserInternalIdResult { InternalId = userId, Status = LocalControl.ClientGenericStatus.Ok };
			}

			/// <summary>
			/// The scope and client id are not read: the platform's own token is returned whatever
			/// is asked.
			/// </summary>
			protected override LocalControl.ClientGetUserV2UserAccessTokenResult OnGetUserV2UserAccessToken(string userId, ISet<string> accessTokenScope, string internalAccountClientId)
			{
				if (!IsSignedInUser(userId)) return new LocalControl.ClientGetUserV2UserAccessTokenResult { Status = LocalControl.ClientGenericStatus.InvalidData };
				return new LocalControl.ClientGetUserV2UserAccessTokenResult
				{
					UserAccessToken = new LocalControl.UserAccessTokenInfo
						{ AccessToken = global::Tellemex.User.GetAccessToken(), AccessTokenExpiryTimeInSec = global::Tellemex.User.AccessTokenLifetimeSeconds },
					Status = LocalControl.ClientGenericStatus.Ok
				};
			}

			/// <summary>
			/// Always true, so readiness never depends on sign-in; the user requests check that
			/// themselves.
			/// </summary>
			protected override bool OnIsReady()
			{
				return true;
			}

			/// <summary>
			/// IsSignedIn is checked first, so GetUserId is only asked while someone is signed in.
			/// Ids are compared case-sensitively with ==.
			/// </summary>
			private static bool IsSignedInUser(string userId)
			{
				return global::Tellemex.User.IsSignedIn && userId == global::Tellemex.User.GetUserId();
			}

			/// <summary>
			/// Content can't be launched or terminated through this client.
			/// </summary>
			protected override LocalControl.ClientLaunchContentV1Result OnLaunchContentV1(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType)
			{
				return new LocalControl.ClientLaunchContentV1Result { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientLaunchContentV2Result OnLaunchContentV2(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType, LocalControl.ContentCustomLaunchArgumentMode customLaunchArgumentMode, string customLaunchArguments)
			{
				return new LocalControl.ClientLaunchContentV2Result { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientRemoveDeviceV1DummyDeviceResult OnRemoveDeviceV1DummyDevice(string deviceId)
			{
				return new LocalControl.ClientRemoveDeviceV1DummyDeviceResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientRequestUserV1LoginResult OnRequestUserV1Login()
			{
				return new LocalControl.ClientRequestUserV1LoginResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientRequestUserV1LogoutResult OnRequestUserV1Logout(string userId)
			{
				return new LocalControl.ClientRequestUserV1LogoutResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			/// <summary>
			/// User events are not sent anywhere and always report ConnectionNotReady.
			/// </summary>
			protected override LocalControl.ClientSendEventV1UserEventResult OnSendEventV1UserEvent(LocalControl.UserEventInfo userEvent)
			{
				return new LocalControl.ClientSendEventV1UserEventResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			/// <summary>
			/// Returns this client so the call can be chained.
			/// </summary>
			protected override LocalControl.Client OnSetClientIdentity(LocalControl.ClientIdentityInfo clientIdentity)
			{
				_clientIdentity = clientIdentity;
				return this;
			}

			protected override LocalControl.ClientSetContentV1ContentInstallActionResult OnSetContentV1ContentInstallAction(string contentId, string contentBranch, LocalControl.ContentInstallActionType actionType)
			{
				return new LocalControl.ClientSetContentV1ContentInstallActionResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			/// <summary>
			/// The directory is not touched.
			/// </summary>
			protected override LocalControl.ClientSetContentV1LatestDownloadRootResult OnSetContentV1LatestDownloadRoot(DirectoryInfo directoryInfo)
			{
				return new LocalControl.ClientSetContentV1LatestDownloadRootResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientSetContentV1OverallUpdatePolicyResult OnSetContentV1OverallUpdatePolicy(LocalControl.ContentUpdatePolicyType policyType)
			{
				return new LocalControl.ClientSetContentV1OverallUpdatePolicyResult { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			/// <summary>
			/// Every rename is accepted.
			/// </summary>
			protected override bool OnSetName(string name)
			{
				_name = name;
				return true;
			}

			protected override LocalControl.ClientTerminateContentV1Result OnTerminateContentV1(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType)
			{
				return new LocalControl.ClientTerminateContentV1Result { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

			protected override LocalControl.ClientUpdateHostV1Result OnUpdateHostV1()
			{
				return new LocalControl.ClientUpdateHostV1Result { Status = LocalControl.ClientGenericStatus.ConnectionNotReady };
			}

		}
	}
}
