/*
 * Defines an abstract client in which each internal operation passes its arguments, unchanged and
 * in the same order, to a matching protected abstract hook and returns that hook's result as is.
 * The class has no fields and does no checking. Any state, connection handling or required order
 * of calls therefore has to come from the subclass that implements the hooks. Callers inside the
 * assembly use the internal methods, and a concrete subclass supplies the behavior by overriding
 * all forty-five On-prefixed hooks. Null strings, empty lists and null objects reach the hook
 * exactly as the caller passed them.
 */
using System.Collections.Generic;
using System.IO;

namespace Braribex.Magnet.Apis.Console
{
    /// <summary>
    /// The calling side is internal, so only code in this assembly can invoke it. The implementing
    /// side is protected, so only subclasses can provide it. Because every hook is abstract, a
    /// concrete subclass must override all of them, even ones it has no use for, or it will not
    /// compile.
    /// </summary>
    internal abstract class InternalClient
    {
        /// <summary>
        /// Being protected means only derived classes can construct an instance. Nothing is set up
        /// here, so a subclass that needs resources must create them in its own constructor before
        /// any wrapper is called.
        /// </summary>
        protected InternalClient()
        {
        }

        /// <summary>
        /// The hooks are listed in alphabetical order, not by area. Each one returns a LocalControl
        /// result type named after its wrapper with a Client prefix and a Result suffix. The
        /// exceptions are OnIsReady, OnSetIdentity and OnSetName, which return bool.
        /// </summary>
        protected abstract LocalControl.ClientAddDeviceV1DummyDeviceResult OnAddDeviceV1DummyDevice(LocalControl.DummyDeviceInfo dummyDeviceInfo);
        protected abstract LocalControl.ClientCancelUserV1LoginResult OnCancelUserV1Login(string loginTrackingId);
        protected abstract LocalControl.ClientCheckContentV1ListResult OnCheckContentV1List();
        protected abstract LocalControl.ClientCheckHostV1UpdateResult OnCheckHostV1Update();
        /// <summary>
        /// The four content-details hooks share the branch, locale and source-type parameters. The
        /// List variants take a List&lt;string&gt; of ids in place of a single id and return their
        /// own list result type. Changing one form's parameters does not change the other's.
        /// </summary>
        protected abstract LocalControl.ClientGetContentV1ContentDetailsResult OnGetContentV1ContentDetails(string contentId, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType);
        protected abstract LocalControl.ClientGetContentV1ContentDetailsExtraResult OnGetContentV1ContentDetailsExtra(string contentId, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType);
        protected abstract LocalControl.ClientGetContentV1ContentDetailsExtraListResult OnGetContentV1ContentDetailsExtraList(List<string> contentIdList, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType);
        protected abstract LocalControl.ClientGetContentV1ContentDetailsListResult OnGetContentV1ContentDetailsList(List<string> contentIdList, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType);
        /// <summary>
        /// Parameter sets differ from one operation to the next. Install status takes a locale but
        /// no source type. Running status takes only an id and a source type. Ownership and usage
        /// add a leading userId. New callers must match each signature rather than assume the
        /// content-details shape.
        /// </summary>
        protected abstract LocalControl.ClientGetContentV1ContentInstallStatusResult OnGetContentV1ContentInstallStatus(string contentId, string contentBranch, string contentLocale);
        protected abstract LocalControl.ClientGetContentV1ContentOwnershipResult OnGetContentV1ContentOwnership(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType);
        protected abstract LocalControl.ClientGetContentV1ContentOwnershipListResult OnGetContentV1ContentOwnershipList(string userId, List<string> contentIdList, string contentBranch, LocalControl.ContentSourceType sourceType);
        protected abstract LocalControl.ClientGetContentV1ContentRunningStatusResult OnGetContentV1ContentRunningStatus(string contentId, LocalControl.ContentSourceType sourceType);
        protected abstract LocalControl.ClientGetContentV1ContentUsageResult OnGetContentV1ContentUsage(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType);
        protected abstract LocalControl.ClientGetContentV1ContentUsageListResult OnGetContentV1ContentUsageList(string userId, List<string> contentIdList, string contentBranch, LocalControl.ContentSourceType sourceType);
        protected abstract LocalControl.ClientGetContentV1LatestDownloadRootResult OnGetContentV1LatestDownloadRoot();
        /// <summary>
        /// Launch status, terminate status, login status and logout status each take their own
        /// tracking id string. Nothing in this class ties a tracking id to the call it came from,
        /// so how ids are issued and resolved rests entirely with the subclass.
        /// </summary>
        protected abstract LocalControl.ClientGetContentV1LaunchStatusResult OnGetContentV1LaunchStatus(string launchTrackingId);
        protected abstract LocalControl.ClientGetContentV1ListResult OnGetContentV1List();
        protected abstract LocalControl.ClientGetContentV1OverallUpdatePolicyResult OnGetContentV1OverallUpdatePolicy();
        protected abstract LocalControl.ClientGetContentV1TerminateStatusResult OnGetContentV1TerminateStatus(string terminateTrackingId);
        protected abstract LocalControl.ClientGetDeviceV1DeviceResult OnGetDeviceV1Device(string deviceId);
        protected abstract LocalControl.ClientGetDeviceV1ListResult OnGetDeviceV1List();
        protected abstract LocalControl.ClientGetHostV1LocaleResult OnGetHostV1Locale();
        protected abstract LocalControl.ClientGetHostV1ServiceConfigResult OnGetHostV1ServiceConfig();
        protected abstract LocalControl.ClientGetHostV1VersionResult OnGetHostV1Version();
        protected abstract LocalControl.ClientGetUserV1ListResult OnGetUserV1List();
        protected abstract LocalControl.ClientGetUserV1LoginStatusResult OnGetUserV1LoginStatus(string loginTrackingId);
        protected abstract LocalControl.ClientGetUserV1LogoutStatusResult OnGetUserV1LogoutStatus(string logoutTrackingId);
        protected abstract LocalControl.ClientGetUserV1UserAccessTokenResult OnGetUserV1UserAccessToken(string userId);
        protected abstract LocalControl.ClientGetUserV1UserInternalDetailsResult OnGetUserV1UserInternalDetails(string userId);
        protected abstract LocalControl.ClientGetUserV1UserInternalIdResult OnGetUserV1UserInternalId(string userId);
        /// <summary>
        /// The V2 token hook adds a scope set and a client id to the single userId of the V1 hook.
        /// Both versions are abstract side by side, so a subclass must implement both, even if one
        /// simply calls the other.
        /// </summary>
        protected abstract LocalControl.ClientGetUserV2UserAccessTokenResult OnGetUserV2UserAccessToken(string userId, ISet<string> accessTokenScope, string internalAccountClientId);
        /// <summary>
        /// This takes no arguments and returns a plain bool, so a subclass can report only ready or
        /// not ready. It cannot give a reason.
        /// </summary>
        protected abstract bool OnIsReady();
        protected abstract LocalControl.ClientLaunchContentV1Result OnLaunchContentV1(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType);
        /// <summary>
        /// V2 launch extends the V1 parameter list with a custom launch argument mode and an
        /// argument string. Both hooks stay required, and the caller picks which one to use.
        /// </summary>
        protected abstract LocalControl.ClientLaunchContentV2Result OnLaunchContentV2(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType, LocalControl.ContentCustomLaunchArgumentMode customLaunchArgumentMode, string customLaunchArguments);
        protected abstract LocalControl.ClientRemoveDeviceV1DummyDeviceResult OnRemoveDeviceV1DummyDevice(string deviceId);
        protected abstract LocalControl.ClientRequestUserV1LoginResult OnRequestUserV1Login();
        protected abstract LocalControl.ClientRequestUserV1LogoutResult OnRequestUserV1Logout(string userId);
        protected abstract LocalControl.ClientSendEventV1UserEventResult OnSendEventV1UserEvent(LocalControl.UserEventInfo userEvent);
        protected abstract LocalControl.ClientSetContentV1ContentInstallActionResult OnSetContentV1ContentInstallAction(string contentId, string contentBranch, LocalControl.ContentInstallActionType actionType);
        /// <summary>
        /// This receives a DirectoryInfo object rather than a path string. Whether the directory
        /// exists or is usable is left to the subclass, because the wrapper passes the object on
        /// untouched.
        /// </summary>
        protected abstract LocalControl.ClientSetContentV1LatestDownloadRootResult OnSetContentV1LatestDownloadRoot(DirectoryInfo directoryInfo);
        protected abstract LocalControl.ClientSetContentV1OverallUpdatePolicyResult OnSetContentV1OverallUpdatePolicy(LocalControl.ContentUpdatePolicyType policyType);
        /// <summary>
        /// Identity and name setters report the outcome only through the bool they return. A false
        /// result gives the caller no further detail about what went wrong.
        /// </summary>
        protected abstract bool OnSetIdentity(LocalControl.ClientIdentityInfo clientIdentity);
        protected abstract bool OnSetName(string name);
        protected abstract LocalControl.ClientTerminateContentV1Result OnTerminateContentV1(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType);
        protected abstract LocalControl.ClientUpdateHostV1Result OnUpdateHostV1();

        /// <summary>
        /// Each wrapper below contains nothing but the forwarding call. An exception thrown by a
        /// hook propagates straight to the caller, and a null result from a hook is returned as
        /// null.
        /// </summary>
        internal LocalControl.ClientAddDeviceV1DummyDeviceResult AddDeviceV1DummyDevice(LocalControl.DummyDeviceInfo dummyDeviceInfo)
        {
            return OnAddDeviceV1DummyDevice(dummyDeviceInfo);
        }

        internal LocalControl.ClientCancelUserV1LoginResult CancelUserV1Login(string loginTrackingId)
        {
            return OnCancelUserV1Login(loginTrackingId);
        }

        internal LocalControl.ClientCheckContentV1ListResult CheckContentV1List()
        {
            return OnCheckContentV1List();
        }

        internal LocalControl.ClientCheckHostV1UpdateResult CheckHostV1Update()
        {
            return OnCheckHostV1Update();
        }

        internal LocalControl.ClientGetContentV1ContentDetailsResult GetContentV1ContentDetails(string contentId, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType)
        {
            return OnGetContentV1ContentDetails(contentId, contentBranch, contentLocale, sourceType);
        }

        internal LocalControl.ClientGetContentV1ContentDetailsExtraResult GetContentV1ContentDetailsExtra(string contentId, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType)
        {
            return OnGetContentV1ContentDetailsExtra(contentId, contentBranch, contentLocale, sourceType);
        }

        /// <summary>
        /// List arguments are passed by reference, so the hook works on the caller's own List
        /// instance. If either side changes the list during or after the call, the other side sees
        /// the change.
        /// </summary>
        internal LocalControl.ClientGetContentV1ContentDetailsExtraListResult GetContentV1ContentDetailsExtraList(List<string> contentIdList, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType)
        {
            return OnGetContentV1ContentDetailsExtraList(contentIdList, contentBranch, contentLocale, sourceType);
        }

        internal LocalControl.ClientGetContentV1ContentDetailsListResult GetContentV1ContentDetailsList(List<string> contentIdList, string contentBranch, string contentLocale, LocalControl.ContentSourceType sourceType)
        {
            return OnGetContentV1ContentDetailsList(contentIdList, contentBranch, contentLocale, sourceType);
        }

        internal LocalControl.ClientGetContentV1ContentInstallStatusResult GetContentV1ContentInstallStatus(string contentId, string contentBranch, string contentLocale)
        {
            return OnGetContentV1ContentInstallStatus(contentId, contentBranch, contentLocale);
        }

        internal LocalControl.ClientGetContentV1ContentOwnershipResult GetContentV1ContentOwnership(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType)
        {
            return OnGetContentV1ContentOwnership(userId, contentId, contentBranch, sourceType);
        }

        /// <summary>
        /// The ownership list variant keeps a single userId and takes a list of content ids. A
        /// batch query therefore covers many contents for one user, never many users.
        /// </summary>
        internal LocalControl.ClientGetContentV1ContentOwnershipListResult GetContentV1ContentOwnershipList(string userId, List<string> contentIdList, string contentBranch, LocalControl.ContentSourceType sourceType)
        {
            return OnGetContentV1ContentOwnershipList(userId, contentIdList, contentBranch, sourceType);
        }

        internal LocalControl.ClientGetContentV1ContentRunningStatusResult GetContentV1ContentRunningStatus(string contentId, LocalControl.ContentSourceType sourceType)
        {
            return OnGetContentV1ContentRunningStatus(contentId, sourceType);
        }

        internal LocalControl.ClientGetContentV1ContentUsageResult GetContentV1ContentUsage(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType)
        {
            return OnGetContentV1ContentUsage(userId, contentId, contentBranch, sourceType);
        }

        internal LocalControl.ClientGetContentV1ContentUsageListResult GetContentV1ContentUsageList(string userId, List<string> contentIdList, string contentBranch, LocalControl.ContentSourceType sourceType)
        {
            return OnGetContentV1ContentUsageList(userId, contentIdList, contentBranch, sourceType);
        }

        internal LocalControl.ClientGetContentV1LatestDownloadRootResult GetContentV1LatestDownloadRoot()
        {
            return OnGetContentV1LatestDownloadRoot();
        }

        /// <summary>
        /// This does no lookup of its own. An unknown or null tracking id is handled, or not, only
        /// by the subclass hook.
        /// </summary>
        internal LocalControl.ClientGetContentV1LaunchStatusResult GetContentV1LaunchStatus(string launchTrackingId)
        {
            return OnGetContentV1LaunchStatus(launchTrackingId);
        }

        internal LocalControl.ClientGetContentV1ListResult GetContentV1List()
        {
            return OnGetContentV1List();
        }

        internal LocalControl.ClientGetContentV1OverallUpdatePolicyResult GetContentV1OverallUpdatePolicy()
        {
            return OnGetContentV1OverallUpdatePolicy();
        }

        internal LocalControl.ClientGetContentV1TerminateStatusResult GetContentV1TerminateStatus(string terminateTrackingId)
        {
            return OnGetContentV1TerminateStatus(terminateTrackingId);
        }

        internal LocalControl.ClientGetDeviceV1DeviceResult GetDeviceV1Device(string deviceId)
        {
            return OnGetDeviceV1Device(deviceId);
        }

        internal LocalControl.ClientGetDeviceV1ListResult GetDeviceV1List()
        {
            return OnGetDeviceV1List();
        }

        internal LocalControl.ClientGetHostV1LocaleResult GetHostV1Locale()
        {
            return OnGetHostV1Locale();
        }

        internal LocalControl.ClientGetHostV1ServiceConfigResult GetHostV1ServiceConfig()
        {
            return OnGetHostV1ServiceConfig();
        }

        internal LocalControl.ClientGetHostV1VersionResult GetHostV1Version()
        {
            return OnGetHostV1Version();
        }

        internal LocalControl.ClientGetUserV1ListResult GetUserV1List()
        {
            return OnGetUserV1List();
        }

        internal LocalControl.ClientGetUserV1LoginStatusResult GetUserV1LoginStatus(string loginTrackingId)
        {
            return OnGetUserV1LoginStatus(loginTrackingId);
        }

        internal LocalControl.ClientGetUserV1LogoutStatusResult GetUserV1LogoutStatus(string logoutTrackingId)
        {
            return OnGetUserV1LogoutStatus(logoutTrackingId);
        }

        internal LocalControl.ClientGetUserV1UserAccessTokenResult GetUserV1UserAccessToken(string userId)
        {
            return OnGetUserV1UserAccessToken(userId);
        }

        internal LocalControl.ClientGetUserV1UserInternalDetailsResult GetUserV1UserInternalDetails(string userId)
        {
            return OnGetUserV1UserInternalDetails(userId);
        }

        internal LocalControl.ClientGetUserV1UserInternalIdResult GetUserV1UserInternalId(string userId)
        {
            return OnGetUserV1UserInternalId(userId);
        }

        /// <summary>
        /// The scope set is passed as the same ISet&lt;string&gt; instance the caller holds. For
        /// standard set implementations, duplicate scopes collapse to one entry before the hook
        /// ever sees them.
        /// </summary>
        internal LocalControl.ClientGetUserV2UserAccessTokenResult GetUserV2UserAccessToken(string userId, ISet<string> accessTokenScope, string internalAccountClientId)
        {
            return OnGetUserV2UserAccessToken(userId, accessTokenScope, internalAccountClientId);
        }

        /// <summary>
        /// None of the other wrappers call IsReady first. Nothing here blocks a request made while
        /// the client reports not ready; any such guard must live in the caller or the subclass.
        /// </summary>
        internal bool IsReady()
        {
            return OnIsReady();
        }

        /// <summary>
        /// Launch takes user, content, branch and source type in that fixed order. Swapping the
        /// three string arguments still compiles, because they share a type, so callers must keep
        /// the order exactly.
        /// </summary>
        internal LocalControl.ClientLaunchContentV1Result LaunchContentV1(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType)
        {
            return OnLaunchContentV1(userId, contentId, contentBranch, sourceType);
        }

        /// <summary>
        /// The extra mode and argument string are forwarded without change. How the string is split
        /// or combined with default arguments depends solely on the subclass hook.
        /// </summary>
        internal LocalControl.ClientLaunchContentV2Result LaunchContentV2(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType, LocalControl.ContentCustomLaunchArgumentMode customLaunchArgumentMode, string customLaunchArguments)
        {
            return OnLaunchContentV2(userId, contentId, contentBranch, sourceType, customLaunchArgumentMode, customLaunchArguments);
        }

        /// <summary>
        /// Removal takes only a device id, while adding takes a whole DummyDeviceInfo object. A
        /// caller that wants to remove a device later must keep hold of its id itself.
        /// </summary>
        internal LocalControl.ClientRemoveDeviceV1DummyDeviceResult RemoveDeviceV1DummyDevice(string deviceId)
        {
            return OnRemoveDeviceV1DummyDevice(deviceId);
        }

        internal LocalControl.ClientRequestUserV1LoginResult RequestUserV1Login()
        {
            return OnRequestUserV1Login();
        }

        internal LocalControl.ClientRequestUserV1LogoutResult RequestUserV1Logout(string userId)
        {
            return OnRequestUserV1Logout(userId);
        }

        internal LocalControl.ClientSendEventV1UserEventResult SendEventV1UserEvent(LocalControl.UserEventInfo userEvent)
        {
            return OnSendEventV1UserEvent(userEvent);
        }

        /// <summary>
        /// The install action is chosen by the ContentInstallActionType value. There is no locale
        /// parameter here, unlike the install-status query.
        /// </summary>
        internal LocalControl.ClientSetContentV1ContentInstallActionResult SetContentV1ContentInstallAction(string contentId, string contentBranch, LocalControl.ContentInstallActionType actionType)
        {
            return OnSetContentV1ContentInstallAction(contentId, contentBranch, actionType);
        }

        /// <summary>
        /// The DirectoryInfo is handed on as the same object. Whether it is stored, copied or
        /// resolved to a full path is decided by the subclass.
        /// </summary>
        internal LocalControl.ClientSetContentV1LatestDownloadRootResult SetContentV1LatestDownloadRoot(DirectoryInfo directoryInfo)
        {
            return OnSetContentV1LatestDownloadRoot(directoryInfo);
        }

        internal LocalControl.ClientSetContentV1OverallUpdatePolicyResult SetContentV1OverallUpdatePolicy(LocalControl.ContentUpdatePolicyType policyType)
        {
            return OnSetContentV1OverallUpdatePolicy(policyType);
        }

        /// <summary>
        /// This returns false or true straight from the hook. No identity is cached here, so
        /// repeated calls each reach the subclass.
        /// </summary>
        internal bool SetIdentity(LocalControl.ClientIdentityInfo clientIdentity)
        {
            return OnSetIdentity(clientIdentity);
        }

        /// <summary>
        /// The name string goes through unchanged. A null or empty name is accepted or rejected
        /// only by the implementing hook.
        /// </summary>
        internal bool SetName(string name)
        {
            return OnSetName(name);
        }

        /// <summary>
        /// Terminate mirrors the V1 launch parameters exactly, so a caller can reuse the same user,
        /// content, branch and source-type values for both.
        /// </summary>
        internal LocalControl.ClientTerminateContentV1Result TerminateContentV1(string userId, string contentId, string contentBranch, LocalControl.ContentSourceType sourceType)
        {
            return OnTerminateContentV1(userId, contentId, contentBranch, sourceType);
        }

        /// <summary>
        /// This takes no arguments and returns the hook's result unchanged. Any check for a pending
        /// update, such as through CheckHostV1Update, is not enforced before this call.
        /// </summary>
        internal LocalControl.ClientUpdateHostV1Result UpdateHostV1()
        {
            return OnUpdateHostV1();
        }
    }
}
