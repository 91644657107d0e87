/*
 * Fronts content operations such as details, ownership, usage, install, launch and termination
 * with public methods that check their arguments, pass them to a matching protected abstract On*
 * hook implemented by a subclass, and hand back a result object. Bad input returns at once with
 * Status set to GenericStatus.InvalidData, so a hook never sees a blank required id or an empty id
 * list. Any exception from a hook is logged under the method's name and swallowed. For every
 * method except SetClientIdentity, a null result, whether returned by the hook or left by an
 * exception, is replaced by a new empty result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braribex.Magnet.Apis.Log;

namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Subclasses implement only the protected On* hooks. The public methods are not virtual, so a
    /// subclass cannot skip the argument checks, logging or fallback results that surround each
    /// hook call.
    /// </summary>
    public abstract class ContentManager : IIdentifiable
    {
        /// <summary>
        /// The wrappers build the result types themselves in two cases. For rejected input only
        /// Status is set, to InvalidData. For the fallback nothing is set, so list payloads are
        /// empty, object payloads are null and Status keeps its default value.
        /// </summary>
        public class GetContentDetailsExtraListResult
        {
            /// <summary>
            /// Starts as an empty list, so an InvalidData or fallback result still gives an
            /// enumerable list without a null check, unless a hook assigns null.
            /// </summary>
            public List<ContentDetailsExtraInfo> ContentDetailsExtraList { get; set; } = new List<ContentDetailsExtraInfo>();

            public GenericStatus Status { get; set; }
        }

        public class GetContentDetailsExtraResult
        {
            /// <summary>
            /// Null in the InvalidData and fallback results; only OnGetContentDetailsExtra fills it
            /// in.
            /// </summary>
            public ContentDetailsExtraInfo ContentDetailsExtra { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class GetContentDetailsListResult
        {
            /// <summary>
            /// Empty rather than null when the wrapper builds the result itself.
            /// </summary>
            public List<ContentDetailsInfo> ContentDetailsList { get; set; } = new List<ContentDetailsInfo>();

            public GenericStatus Status { get; set; }
        }

        public class GetContentDetailsResult
        {
            /// <summary>
            /// Left null unless OnGetContentDetails sets it.
            /// </summary>
            public ContentDetailsInfo ContentDetails { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class CheckContentListResult
        {
            /// <summary>
            /// Set only by OnCheckContentList; null in the fallback result.
            /// </summary>
            public string ContentListDigest { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class GetContentInstallStatusResult
        {
            /// <summary>
            /// Set only by OnGetContentInstallStatus; null in the InvalidData and fallback results.
            /// </summary>
            public string CurrentItem { get; set; }

            public string CurrentPhase { get; set; }

            /// <summary>
            /// Holds the enum's default value when the wrapper builds the result, so read it only
            /// together with Status.
            /// </summary>
            public ContentInstallStatus InstallStatus { get; set; }

            /// <summary>
            /// Speed is split into a number and a separate unit string, so the unit travels with
            /// the value instead of being fixed by this type. The fallback leaves 0 and a null
            /// unit.
            /// </summary>
            public double InstantSpeedValue { get; set; }

            public string InstantSpeedUnit { get; set; }

            /// <summary>
            /// The ratio is kept as its two integer terms rather than a fraction, so 30 and 120
            /// stay exact instead of becoming 0.25. Both are 0 in the fallback result, so a caller
            /// forming the quotient must handle a zero consequent.
            /// </summary>
            public long RatioNumberAntecedent { get; set; }

            public long RatioNumberConsequent { get; set; }

            public string RatioNumberUnit { get; set; }

            /// <summary>
            /// Whole seconds as a long. The fallback also gives 0, which looks like a real zero
            /// unless Status is checked.
            /// </summary>
            public long RemainingTimeInSec { get; set; }

            public GenericStatus Status { get; set; }
        }

        public class GetContentLatestDownloadRootResult
        {
            /// <summary>
            /// Null in the fallback result; the getter wrapper passes on whatever directory the
            /// hook returns without checking it.
            /// </summary>
            public DirectoryInfo LatestDownloadRoot { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class GetContentListResult
        {
            /// <summary>
            /// An empty list here does not by itself tell a failed call from a genuinely empty
            /// list; Status has to be checked too.
            /// </summary>
            public List<ContentInfo> ContentList { get; set; } = new List<ContentInfo>();

            public GenericStatus Status { get; set; }
        }

        public class GetContentOwnershipListResult
        {
            public List<ContentOwnershipInfo> ContentOwnershipList { get; set; } = new List<ContentOwnershipInfo>();

            public GenericStatus Status { get; set; }
        }

        public class GetContentOwnershipResult
        {
            public ContentOwnershipInfo ContentOwnership { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class GetContentRunningStatusResult
        {
            /// <summary>
            /// Null whenever the wrapper builds the result itself.
            /// </summary>
            public ContentRunningInfo RunningInfo { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class GetContentOverallUpdatePolicyResult
        {
            /// <summary>
            /// Holds default(ContentUpdatePolicyType) in the fallback result, so read it only
            /// together with Status.
            /// </summary>
            public ContentUpdatePolicyType OverallUpdatePolicy { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class GetContentUsageListResult
        {
            public List<ContentUsageInfo> ContentUsageList { get; set; } = new List<ContentUsageInfo>();

            public GenericStatus Status { get; set; }
        }

        public class GetContentUsageResult
        {
            public ContentUsageInfo ContentUsage { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class GetLaunchStatusResult
        {
            /// <summary>
            /// A free-form string kept beside the LaunchStatus enum; the wrapper never interprets
            /// either.
            /// </summary>
            public string InternalLaunchStatus { get; set; }
            public ContentLaunchStatus LaunchStatus { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class GetTerminateStatusResult
        {
            /// <summary>
            /// Free-form string next to TerminateStatus, passed through from the hook unread.
            /// </summary>
            public string InternalTerminateStatus { get; set; }
            public GenericStatus Status { get; set; }
            public ContentTerminateStatus TerminateStatus { get; set; }
        }

        public class LaunchContentResult
        {
            /// <summary>
            /// Null in the InvalidData and fallback results; only OnLaunchContent supplies a value.
            /// </summary>
            public string LaunchStatusTrackingId { get; set; }
            public GenericStatus Status { get; set; }
        }

        public class SetContentInstallActionResult
        {
            public GenericStatus Status { get; set; }
        }

        public class SetContentLatestDownloadRootResult
        {
            public GenericStatus Status { get; set; }
            /// <summary>
            /// A second status, separate from the generic Status, that only
            /// OnSetContentLatestDownloadRoot can set.
            /// </summary>
            public ContentDownloadRootUpdateStatus UpdateStatus { get; set; }
        }

        public class SetContentOverallUpdatePolicyResult
        {
            public GenericStatus Status { get; set; }
        }

        public class TerminateContentResult
        {
            public GenericStatus Status { get; set; }
            /// <summary>
            /// Null when the wrapper builds the result itself.
            /// </summary>
            public string TerminateStatusTrackingId { get; set; }
        }

        /// <summary>
        /// Fills in a null branch and ContentSourceType.Tellemex, leaving the locale as the only
        /// optional detail the caller passes.
        /// </summary>
        public GetContentDetailsResult GetContentDetails(string contentId, string contentLocale)
        {
            return GetContentDetails(contentId, null, contentLocale, ContentSourceType.Tellemex);
        }

        public GetContentDetailsResult GetContentDetails(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            // Only contentId is required; branch and locale may be null or blank and go to the
            // hook unchanged. For example, contentId "  " returns InvalidData without calling
            // OnGetContentDetails.
            if (string.IsNullOrWhiteSpace(contentId))
            {
                return new GetContentDetailsResult { Status = GenericStatus.InvalidData };
            }

            GetContentDetailsResult result = null;

            try
            {
                result = OnGetContentDetails(contentId, contentBranch, contentLocale, sourceType);
            }
            catch (Exception e)
            {
                // The logger is looked up by typeof(ContentManager), not GetType(), so errors from
                // every subclass are logged under this base type, with the method name as the
                // second argument.
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentDetails");
            }

            // Reached both when the hook returned null and after a caught exception, because
            // result is still null in both cases. The new result has a null ContentDetails.
            return result ?? new GetContentDetailsResult();
        }

        public GetContentDetailsExtraResult GetContentDetailsExtra(string contentId, string contentLocale)
        {
            return GetContentDetailsExtra(contentId, null, contentLocale, ContentSourceType.Tellemex);
        }

        public GetContentDetailsExtraResult GetContentDetailsExtra(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            // Same rule as GetContentDetails: a blank contentId stops here, and locale and branch
            // are not checked.
            if (string.IsNullOrWhiteSpace(contentId))
            {
                return new GetContentDetailsExtraResult { Status = GenericStatus.InvalidData };
            }

            GetContentDetailsExtraResult result = null;

            try
            {
                result = OnGetContentDetailsExtra(contentId, contentBranch, contentLocale, sourceType);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentDetailsExtra");
            }

            return result ?? new GetContentDetailsExtraResult();
        }

        public GetContentDetailsExtraListResult GetContentDetailsExtraList(List<string> contentIdList, string contentLocale)
        {
            // Defaults the branch to null and the source to Tellemex, like the other two-argument
            // overloads.
            return GetContentDetailsExtraList(contentIdList, null, contentLocale, ContentSourceType.Tellemex);
        }

        public GetContentDetailsExtraListResult GetContentDetailsExtraList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            // Only the list itself is checked. A list such as ["a", null, "a"] passes with its
            // null and duplicate entries, so the hook must cope with them. Count <= 0 is the same
            // test as Count == 0.
            if (contentIdList == null || contentIdList.Count <= 0)
            {
                return new GetContentDetailsExtraListResult { Status = GenericStatus.InvalidData };
            }

            GetContentDetailsExtraListResult result = null;

            try
            {
                result = OnGetContentDetailsExtraList(contentIdList, contentBranch, contentLocale, sourceType);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentDetailsExtraList");
            }

            return result ?? new GetContentDetailsExtraListResult();
        }

        public GetContentDetailsListResult GetContentDetailsList(List<string> contentIdList, string contentLocale)
        {
            return GetContentDetailsList(contentIdList, null, contentLocale, ContentSourceType.Tellemex);
        }

        public GetContentDetailsListResult GetContentDetailsList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            // An empty or null list returns InvalidData; the element values are not inspected.
            if (contentIdList == null || contentIdList.Count <= 0)
            {
                return new GetContentDetailsListResult { Status = GenericStatus.InvalidData };
            }

            GetContentDetailsListResult result = null;

            try
            {
                result = OnGetContentDetailsList(contentIdList, contentBranch, contentLocale, sourceType);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentDetailsList");
            }

            return result ?? new GetContentDetailsListResult();
        }

        /// <summary>
        /// Returns the identity object callers should use from then on. The hook may return this or
        /// a different ContentManager, so callers keep the returned value rather than the original
        /// reference.
        /// </summary>
        public IIdentifiable SetClientIdentity(ClientIdentityInfo clientIdentity)
        {
            // A null identity is not treated as an error: the current instance is returned, the
            // hook is not called, and no status tells the caller.
            if (clientIdentity == null)
            {
                return this;
            }

            // Starts as this, so a throwing hook leaves the original instance as the return value.
            var hokIdentity = this;
            try
            {
                hokIdentity = OnSetClientIdentity(clientIdentity);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "SetClientIdentity");
            }

            // Unlike the other methods there is no ?? fallback here, so a null returned by
            // OnSetClientIdentity reaches the caller.
            return hokIdentity;
        }

        /// <summary>
        /// Takes no arguments, so there is no InvalidData path. A failed hook shows only as the
        /// fallback result with a null ContentListDigest.
        /// </summary>
        public CheckContentListResult CheckContentList()
        {
            CheckContentListResult result = null;

            try
            {
                result = OnCheckContentList();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "CheckContentList");
            }

            return result ?? new CheckContentListResult();
        }

        /// <summary>
        /// Has no shorter overload: branch and locale are always passed explicitly, and only
        /// contentId is checked.
        /// </summary>
        public GetContentInstallStatusResult GetContentInstallStatus(string contentId, string contentBranch, string contentLocale)
        {
            if (string.IsNullOrWhiteSpace(contentId))
            {
                return new GetContentInstallStatusResult { Status = GenericStatus.InvalidData };
            }

            GetContentInstallStatusResult result = null;

            try
            {
                result = OnGetContentInstallStatus(contentId, contentBranch, contentLocale);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentInstallStatus");
            }

            return result ?? new GetContentInstallStatusResult();
        }

        /// <summary>
        /// Nothing to validate. A failure gives a result with a null LatestDownloadRoot.
        /// </summary>
        public GetContentLatestDownloadRootResult GetContentLatestDownloadRoot()
        {
            GetContentLatestDownloadRootResult result = null;

            try
            {
                result = OnGetContentLatestDownloadRoot();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentLatestDownloadRoot");
            }

            return result ?? new GetContentLatestDownloadRootResult();
        }

        public GetContentListResult GetContentList()
        {
            GetContentListResult result = null;

            try
            {
                result = OnGetContentList();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentList");
            }

            return result ?? new GetContentListResult();
        }

        /// <summary>
        /// No arguments and no InvalidData path; a failure is visible only through Status.
        /// </summary>
        public GetContentOverallUpdatePolicyResult GetContentOverallUpdatePolicy()
        {
            GetContentOverallUpdatePolicyResult result = null;

            try
            {
                result = OnGetContentOverallUpdatePolicy();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentOverallUpdatePolicy");
            }

            return result ?? new GetContentOverallUpdatePolicyResult();
        }

        /// <summary>
        /// Defaults branch and source type; both ids remain required by the overload below.
        /// </summary>
        public GetContentOwnershipResult GetContentOwnership(string userId, string contentId)
        {
            return GetContentOwnership(userId, contentId, null, ContentSourceType.Tellemex);
        }

        public GetContentOwnershipResult GetContentOwnership(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
        {
            // Both ids are required. A userId of "" with a valid contentId returns InvalidData, as
            // does a valid userId with a null contentId.
            if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(contentId))
            {
                return new GetContentOwnershipResult { Status = GenericStatus.InvalidData };
            }

            GetContentOwnershipResult result = null;

            try
            {
                result = OnGetContentOwnership(userId, contentId, contentBranch, sourceType);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentOwnership");
            }

            return result ?? new GetContentOwnershipResult();
        }

        public GetContentOwnershipListResult GetContentOwnershipList(string userId, List<string> contentIdList)
        {
            return GetContentOwnershipList(userId, contentIdList, null, ContentSourceType.Tellemex);
        }

        public GetContentOwnershipListResult GetContentOwnershipList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType)
        {
            // userId must be non-blank and the list non-empty; the list's entries are passed
            // through unchecked.
            if (string.IsNullOrWhiteSpace(userId) || contentIdList == null || contentIdList.Count <= 0)
            {
                return new GetContentOwnershipListResult { Status = GenericStatus.InvalidData };
            }

            GetContentOwnershipListResult result = null;

            try
            {
                result = OnGetContentOwnershipList(userId, contentIdList, contentBranch, sourceType);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentOwnershipList");
            }

            return result ?? new GetContentOwnershipListResult();
        }

        /// <summary>
        /// This overload has no branch parameter at all; only the source type is defaulted.
        /// </summary>
        public GetContentRunningStatusResult GetContentRunningStatus(string contentId)
        {
            return GetContentRunningStatus(contentId, ContentSourceType.Tellemex);
        }

        public GetContentRunningStatusResult GetContentRunningStatus(string contentId, ContentSourceType sourceType)
        {
            // Only contentId is checked; sourceType is forwarded as given.
            if (string.IsNullOrWhiteSpace(contentId))
            {
                return new GetContentRunningStatusResult { Status = GenericStatus.InvalidData };
            }

            GetContentRunningStatusResult result = null;

            try
            {
                result = OnGetContentRunningStatus(contentId, sourceType);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentRunningStatus");
            }

            return result ?? new GetContentRunningStatusResult();
        }

        public GetContentUsageResult GetContentUsage(string userId, string contentId)
        {
            return GetContentUsage(userId, contentId, null, ContentSourceType.Tellemex);
        }

        public GetContentUsageResult GetContentUsage(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
        {
            // Same two-id rule as GetContentOwnership; contentBranch may be null.
            if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(contentId))
            {
                return new GetContentUsageResult { Status = GenericStatus.InvalidData };
            }

            GetContentUsageResult result = null;

            try
            {
                result = OnGetContentUsage(userId, contentId, contentBranch, sourceType);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentUsage");
            }

            return result ?? new GetContentUsageResult();
        }

        public GetContentUsageListResult GetContentUsageList(string userId, List<string> contentIdList)
        {
            return GetContentUsageList(userId, contentIdList, null, ContentSourceType.Tellemex);
        }

        public GetContentUsageListResult GetContentUsageList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType)
        {
            // Same checks as GetContentOwnershipList: a non-blank userId and a non-empty list with
            // unchecked entries.
            if (string.IsNullOrWhiteSpace(userId) || contentIdList == null || contentIdList.Count <= 0)
            {
                return new GetContentUsageListResult { Status = GenericStatus.InvalidData };
            }

            GetContentUsageListResult result = null;

            try
            {
                result = OnGetContentUsageList(userId, contentIdList, contentBranch, sourceType);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetContentUsageList");
            }

            return result ?? new GetContentUsageListResult();
        }

        public GetLaunchStatusResult GetLaunchStatus(string launchTrackingId)
        {
            // Only a non-blank tracking id is forwarded; the wrapper does not check that the id is
            // known.
            if (string.IsNullOrWhiteSpace(launchTrackingId))
            {
                return new GetLaunchStatusResult { Status = GenericStatus.InvalidData };
            }

            GetLaunchStatusResult result = null;

            try
            {
                result = OnGetLaunchStatus(launchTrackingId);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetLaunchStatus");
            }

            return result ?? new GetLaunchStatusResult();
        }

        public GetTerminateStatusResult GetTerminateStatus(string terminateTrackingId)
        {
            // As in GetLaunchStatus, the id is checked only for being non-blank.
            if (string.IsNullOrWhiteSpace(terminateTrackingId))
            {
                return new GetTerminateStatusResult { Status = GenericStatus.InvalidData };
            }

            GetTerminateStatusResult result = null;

            try
            {
                result = OnGetTerminateStatus(terminateTrackingId);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "GetTerminateStatus");
            }

            return result ?? new GetTerminateStatusResult();
        }

        /// <summary>
        /// The three LaunchContent overloads chain together. Two arguments add a null branch and
        /// Tellemex; four arguments add ContentCustomLaunchArgumentMode.Disabled with null custom
        /// arguments; all end in the six-argument version.
        /// </summary>
        public LaunchContentResult LaunchContent(string userId, string contentId)
        {
            return LaunchContent(userId, contentId, null, ContentSourceType.Tellemex);
        }

        public LaunchContentResult LaunchContent(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
        {
            return LaunchContent(userId, contentId, contentBranch, sourceType, ContentCustomLaunchArgumentMode.Disabled, null);
        }

        public LaunchContentResult LaunchContent(string userId, string contentId, string contentBranch, ContentSourceType sourceType, ContentCustomLaunchArgumentMode customLaunchArgumentMode, string customLaunchArguments)
        {
            // Only userId and contentId are checked. The custom argument mode and string are
            // forwarded as given, so a mode other than Disabled with null arguments still reaches
            // OnLaunchContent.
            if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(contentId))
            {
                return new LaunchContentResult { Status = GenericStatus.InvalidData };
            }

            LaunchContentResult result = null;

            try
            {
                result = OnLaunchContent(userId, contentId, contentBranch, sourceType, customLaunchArgumentMode, customLaunchArguments);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "LaunchContent");
            }

            return result ?? new LaunchContentResult();
        }

        public SetContentInstallActionResult SetContentInstallAction(string contentId, string contentBranch, ContentInstallActionType actionType)
        {
            // Only a blank contentId is rejected; actionType and contentBranch are forwarded
            // without checks.
            if (string.IsNullOrWhiteSpace(contentId))
            {
                return new SetContentInstallActionResult { Status = GenericStatus.InvalidData };
            }

            SetContentInstallActionResult result = null;

            try
            {
                result = OnSetContentInstallAction(contentId, contentBranch, actionType);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "SetContentInstallAction");
            }

            return result ?? new SetContentInstallActionResult();
        }

        public SetContentLatestDownloadRootResult SetContentLatestDownloadRoot(DirectoryInfo directoryInfo)
        {
            // Only null is rejected; whether the directory exists is left to the hook.
            if (directoryInfo == null)
            {
                return new SetContentLatestDownloadRootResult { Status = GenericStatus.InvalidData };
            }

            SetContentLatestDownloadRootResult result = null;

            try
            {
                result = OnSetContentLatestDownloadRoot(directoryInfo);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "SetContentLatestDownloadRoot");
            }

            return result ?? new SetContentLatestDownloadRootResult();
        }

        public SetContentOverallUpdatePolicyResult SetContentOverallUpdatePolicy(ContentUpdatePolicyType policyType)
        {
            // Accepts exactly Auto and Manual. Any other value, including a cast integer such as
            // (ContentUpdatePolicyType)99, returns InvalidData before the hook runs.
            if (policyType != ContentUpdatePolicyType.Auto && policyType != ContentUpdatePolicyType.Manual)
            {
                return new SetContentOverallUpdatePolicyResult { Status = GenericStatus.InvalidData };
            }

            SetContentOverallUpdatePolicyResult result = null;

            try
            {
                result = OnSetContentOverallUpdatePolicy(policyType);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "SetContentOverallUpdatePolicy");
            }

            return result ?? new SetContentOverallUpdatePolicyResult();
        }

        public TerminateContentResult TerminateContent(string userId, string contentId)
        {
            return TerminateContent(userId, contentId, null, ContentSourceType.Tellemex);
        }

        public TerminateContentResult TerminateContent(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
        {
            // Same checks as LaunchContent. The TerminateStatusTrackingId comes from the hook, or
            // is null when the wrapper builds the result.
            if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(contentId))
            {
                return new TerminateContentResult { Status = GenericStatus.InvalidData };
            }

            TerminateContentResult result = null;

            try
            {
                result = OnTerminateContent(userId, contentId, contentBranch, sourceType);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(ContentManager)).Error(e.ToString(), "TerminateContent");
            }

            return result ?? new TerminateContentResult();
        }

        /// <summary>
        /// Each hook runs inside its wrapper's try block after the argument checks, so throwing and
        /// returning null give the caller the same fallback result. A hook that wants the caller to
        /// see a specific Status must return a result object with it set.
        /// </summary>
        protected abstract GetContentDetailsResult OnGetContentDetails(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType);

        protected abstract GetContentDetailsExtraResult OnGetContentDetailsExtra(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType);

        /// <summary>
        /// Receives a non-null, non-empty list whose entries may still be null or repeated.
        /// </summary>
        protected abstract GetContentDetailsExtraListResult OnGetContentDetailsExtraList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType);

        protected abstract GetContentDetailsListResult OnGetContentDetailsList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType);

        /// <summary>
        /// Its return value becomes SetClientIdentity's result as is, including null, and it is
        /// never called with a null identity.
        /// </summary>
        protected abstract ContentManager OnSetClientIdentity(ClientIdentityInfo clientIdentity);

        protected abstract CheckContentListResult OnCheckContentList();

        /// <summary>
        /// contentBranch and contentLocale arrive unchecked and may be null.
        /// </summary>
        protected abstract GetContentInstallStatusResult OnGetContentInstallStatus(string contentId, string contentBranch, string contentLocale);

        protected abstract GetContentLatestDownloadRootResult OnGetContentLatestDownloadRoot();

        protected abstract GetContentListResult OnGetContentList();

        protected abstract GetContentOverallUpdatePolicyResult OnGetContentOverallUpdatePolicy();

        /// <summary>
        /// userId and contentId are non-blank here; contentBranch is null when the short overload
        /// was used.
        /// </summary>
        protected abstract GetContentOwnershipResult OnGetContentOwnership(string userId, string contentId, string contentBranch, ContentSourceType sourceType);

        protected abstract GetContentOwnershipListResult OnGetContentOwnershipList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType);

        protected abstract GetContentRunningStatusResult OnGetContentRunningStatus(string contentId, ContentSourceType sourceType);

        protected abstract GetContentUsageResult OnGetContentUsage(string userId, string contentId, string contentBranch, ContentSourceType sourceType);

        protected abstract GetContentUsageListResult OnGetContentUsageList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType);

        /// <summary>
        /// Receives a tracking id that is non-blank but otherwise unverified.
        /// </summary>
        protected abstract GetLaunchStatusResult OnGetLaunchStatus(string launchTrackingId);

        protected abstract GetTerminateStatusResult OnGetTerminateStatus(string terminateTrackingId);

        /// <summary>
        /// Through the shorter LaunchContent overloads it receives
        /// ContentCustomLaunchArgumentMode.Disabled and null customLaunchArguments.
        /// </summary>
        protected abstract LaunchContentResult OnLaunchContent(string userId, string contentId, string contentBranch, ContentSourceType sourceType, ContentCustomLaunchArgumentMode customLaunchArgumentMode, string customLaunchArguments);

        protected abstract SetContentInstallActionResult OnSetContentInstallAction(string contentId, string contentBranch, ContentInstallActionType actionType);

        /// <summary>
        /// directoryInfo is never null here.
        /// </summary>
        protected abstract SetContentLatestDownloadRootResult OnSetContentLatestDownloadRoot(DirectoryInfo directoryInfo);

        /// <summary>
        /// policyType is always Auto or Manual here.
        /// </summary>
        protected abstract SetContentOverallUpdatePolicyResult OnSetContentOverallUpdatePolicy(ContentUpdatePolicyType policyType);

        /// <summary>
        /// Both ids are non-blank here, checked by TerminateContent.
        /// </summary>
        protected abstract TerminateContentResult OnTerminateContent(string userId, string contentId, string contentBranch, ContentSourceType sourceType);
    }
}
