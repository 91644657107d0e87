/*
 * Implements the ContentManager operations by passing each one to the shared LocalControl client
 * and translating the reply back into ContentManager result types. Each abstract override only
 * forwards its arguments to a matching virtual OnOverride method, and that method does the work.
 * Every OnOverride method follows the same path: fetch the client singleton, apply the stored
 * client identity, stop with ConnectionNotReady if the client is not ready, send one request
 * (launching may send two), then map the client status and payload into the local types. The only
 * shared state is the identity stored by OnSetClientIdentity, which every request reads. On any
 * failure the result carries just a status, and its payload properties keep their defaults.
 */
namespace Braribex.Magnet.Apis
{
    using Braribex.Magnet.Apis.Util;
    using static Braribex.Magnet.Apis.Console.LocalControl;
    using Braribex.Magnet.Apis.Log;
    using LocalControlApiClient = Braribex.Magnet.Apis.Console.LocalControl.Client;
    using ClientContentSourceType = Braribex.Magnet.Apis.Console.LocalControl.ContentSourceType;
    using ClientContentCustomLaunchArgumentMode = Braribex.Magnet.Apis.Console.LocalControl.ContentCustomLaunchArgumentMode;
    using ClientContentInstallStatus = Braribex.Magnet.Apis.Console.LocalControl.ContentInstallStatus;
    using ClientContentUpdatePolicyType = Braribex.Magnet.Apis.Console.LocalControl.ContentUpdatePolicyType;
    using ClientContentLaunchStatus = Braribex.Magnet.Apis.Console.LocalControl.ContentLaunchStatus;
    using ClientContentTerminateStatus = Braribex.Magnet.Apis.Console.LocalControl.ContentTerminateStatus;
    using ClientContentInstallActionType = Braribex.Magnet.Apis.Console.LocalControl.ContentInstallActionType;
    using ClientContentDownloadRootUpdateStatus = Braribex.Magnet.Apis.Console.LocalControl.ContentDownloadRootUpdateStatus;
    using TypeConvert = Braribex.Magnet.Apis.Util.Convert;
    using System.IO;
    using System.Collections.Generic;

    /// <summary>
    /// Provides default implementation for <c>ContentManager</c> api.
    /// </summary>
    public class DefaultContentManager : ContentManager
    {
        /// <summary>
        /// Identity applied to the client singleton at the start of every request. It is written
        /// only by OnSetClientIdentity, so requests made before that call pass whatever this field
        /// holds, which is null for a fresh instance, to Converter.ConvertFrom.
        /// </summary>
        private ClientIdentityInfo _clientIdentity;

        /// <summary>
        /// Forwards to the virtual hook without changing anything, so a subclass can replace the
        /// request logic by overriding OnOverrideGetContentDetails alone. Every other abstract
        /// override in this class follows the same one-line forwarding pattern.
        /// </summary>
        protected override ContentManager.GetContentDetailsResult OnGetContentDetails(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            return OnOverrideGetContentDetails(contentId, contentBranch, contentLocale, sourceType);
        }

        /// <summary>
        /// Same forwarding as OnGetContentDetails. The extra-details request goes through its own
        /// hook, so it can be overridden separately from the basic details request.
        /// </summary>
        protected override ContentManager.GetContentDetailsExtraResult OnGetContentDetailsExtra(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            return OnOverrideGetContentDetailsExtra(contentId, contentBranch, contentLocale, sourceType);
        }

        /// <summary>
        /// Forwards the whole id list unchanged. Any handling of an empty or duplicated list is
        /// left to the hook and the client.
        /// </summary>
        protected override ContentManager.GetContentDetailsExtraListResult OnGetContentDetailsExtraList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            return OnOverrideGetContentDetailsExtraList(contentIdList, contentBranch, contentLocale, sourceType);
        }

        /// <summary>
        /// Forwards the list request for basic details. This is the list form of
        /// OnGetContentDetails.
        /// </summary>
        protected override ContentManager.GetContentDetailsListResult OnGetContentDetailsList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            return OnOverrideGetContentDetailsList(contentIdList, contentBranch, contentLocale, sourceType);
        }

        /// <summary>
        /// Stores the identity and returns this instance so calls can be chained. Nothing is sent
        /// to the client here. The identity reaches the client only when the next request method
        /// calls SetClientIdentity, so a change takes effect starting with the next request.
        /// </summary>
        protected override ContentManager OnSetClientIdentity(ClientIdentityInfo clientIdentity)
        {
            _clientIdentity = clientIdentity;
            return this;
        }

        /// <summary>
        /// Fetches details for one content item. The steps are: apply identity, check readiness,
        /// send the request, then map the status. On success the client details object is converted
        /// into the local type with Converter.ConvertFrom, and the status is set explicitly to Ok
        /// rather than mapped.
        /// </summary>
        protected virtual ContentManager.GetContentDetailsResult OnOverrideGetContentDetails(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            // The client is looked up again on every call rather than kept in a field, and the
            // identity is reapplied each time. Because of this, every request carries the identity
            // that is stored at the moment of the call.
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // The readiness check comes before any request. When the client is not ready, no
            // request is sent, and the caller gets ConnectionNotReady with a default payload.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentDetailsResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            // The local ContentSourceType is converted to the client's enum with
            // TypeConvert.ToTypeByName before the call. The id, branch and locale strings are
            // passed through as they are.
            ClientGetContentV1ContentDetailsResult result = client.GetContentV1ContentDetails(contentId, contentBranch, contentLocale, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType));
            ClientGenericStatus status = result.Status;

            // Any status other than Ok is converted to the local GenericStatus and returned
            // without a payload. The client's ContentDetails is never read on this path.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentDetailsResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            // Reached only when the client reported Ok. Only on this path is the payload
            // converted.
            return new ContentManager.GetContentDetailsResult
            {
                ContentDetails = Converter.ConvertFrom(result.ContentDetails),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Same request pattern as OnOverrideGetContentDetails, but it calls the client's
        /// extra-details endpoint. The ContentDetailsExtra payload is converted only when the
        /// status is Ok.
        /// </summary>
        protected virtual ContentManager.GetContentDetailsExtraResult OnOverrideGetContentDetailsExtra(string contentId, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready means no request is sent. Only the status is filled in.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentDetailsExtraResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            // The source type is converted into the client enum in the same way as in every other
            // request that takes one.
            ClientGetContentV1ContentDetailsExtraResult result = client.GetContentV1ContentDetailsExtra(contentId, contentBranch, contentLocale, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType));
            ClientGenericStatus status = result.Status;

            // On failure the client status is mapped and returned, and ContentDetailsExtra is left
            // unset.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentDetailsExtraResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            // Success path: the extra details are converted and returned with Ok.
            return new ContentManager.GetContentDetailsExtraResult
            {
                ContentDetailsExtra = Converter.ConvertFrom(result.ContentDetailsExtra),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// List form of the extra-details request. The id list goes to the client unchanged in one
        /// request, and the returned list is converted in a single Converter.ConvertFrom call
        /// rather than item by item.
        /// </summary>
        protected virtual ContentManager.GetContentDetailsExtraListResult OnOverrideGetContentDetailsExtraList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Readiness is checked once for the whole list. If the client is not ready, no id in
            // the list is requested.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentDetailsExtraListResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1ContentDetailsExtraListResult result = client.GetContentV1ContentDetailsExtraList(contentIdList, contentBranch, contentLocale, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType));
            ClientGenericStatus status = result.Status;

            // A failure status applies to the whole list. There is no partial result:
            // ContentDetailsExtraList stays unset.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentDetailsExtraListResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            // The whole converted list is returned together with Ok.
            return new ContentManager.GetContentDetailsExtraListResult
            {
                ContentDetailsExtraList = Converter.ConvertFrom(result.ContentDetailsExtraList),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// List form of the basic details request. The id list is passed through as is, and the
        /// returned list is converted as a whole.
        /// </summary>
        protected virtual ContentManager.GetContentDetailsListResult OnOverrideGetContentDetailsList(List<string> contentIdList, string contentBranch, string contentLocale, ContentSourceType sourceType)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // The not-ready case returns before the id list is used at all.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentDetailsListResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1ContentDetailsListResult result = client.GetContentV1ContentDetailsList(contentIdList, contentBranch, contentLocale, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType));
            ClientGenericStatus status = result.Status;

            // A failure status is mapped and returned, and no list is produced.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentDetailsListResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            // Success: the converted list is returned with Ok.
            return new ContentManager.GetContentDetailsListResult
            {
                ContentDetailsList = Converter.ConvertFrom(result.ContentDetailsList),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Forwards to the overridable hook. This operation takes no arguments.
        /// </summary>
        protected override ContentManager.CheckContentListResult OnCheckContentList()
        {
            return OnOverrideCheckContentList();
        }

        /// <summary>
        /// Takes no source type, unlike the details requests. The forwarded call carries only id,
        /// branch and locale.
        /// </summary>
        protected override ContentManager.GetContentInstallStatusResult OnGetContentInstallStatus(string contentId, string contentBranch, string contentLocale)
        {
            return OnOverrideGetContentInstallStatus(contentId, contentBranch, contentLocale);
        }

        protected override ContentManager.GetContentLatestDownloadRootResult OnGetContentLatestDownloadRoot()
        {
            return OnOverrideGetContentLatestDownloadRoot();
        }

        protected override ContentManager.GetContentListResult OnGetContentList()
        {
            return OnOverrideGetContentList();
        }

        protected override ContentManager.GetContentOverallUpdatePolicyResult OnGetContentOverallUpdatePolicy()
        {
            return OnOverrideGetContentOverallUpdatePolicy();
        }

        protected override ContentManager.GetContentOwnershipResult OnGetContentOwnership(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
        {
            return OnOverrideGetContentOwnership(userId, contentId, contentBranch, sourceType);
        }

        protected override ContentManager.GetContentOwnershipListResult OnGetContentOwnershipList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType)
        {
            return OnOverrideGetContentOwnershipList(userId, contentIdList, contentBranch, sourceType);
        }

        /// <summary>
        /// Only the content id and the source type are forwarded. There is no branch or user here.
        /// </summary>
        protected override ContentManager.GetContentRunningStatusResult OnGetContentRunningStatus(string contentId, ContentSourceType sourceType)
        {
            return OnOverrideGetContentRunningStatus(contentId, sourceType);
        }

        protected override ContentManager.GetContentUsageResult OnGetContentUsage(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
        {
            return OnOverrideGetContentUsage(userId, contentId, contentBranch, sourceType);
        }

        protected override ContentManager.GetContentUsageListResult OnGetContentUsageList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType)
        {
            return OnOverrideGetContentUsageList(userId, contentIdList, contentBranch, sourceType);
        }

        /// <summary>
        /// Forwards the tracking id to the hook without checking it.
        /// </summary>
        protected override ContentManager.GetLaunchStatusResult OnGetLaunchStatus(string launchTrackingId)
        {
            return OnOverrideGetLaunchStatus(launchTrackingId);
        }

        protected override ContentManager.GetTerminateStatusResult OnGetTerminateStatus(string terminateTrackingId)
        {
            return OnOverrideGetTerminateStatus(terminateTrackingId);
        }

        /// <summary>
        /// Passes all six launch arguments on. Which ones are actually used depends on whether the
        /// V2 or the V1 launch path runs in the hook.
        /// </summary>
        protected override ContentManager.LaunchContentResult OnLaunchContent(string userId, string contentId, string contentBranch, ContentSourceType sourceType, ContentCustomLaunchArgumentMode customLaunchArgumentMode, string customLaunchArguments)
        {
            return OnOverrideLaunchContent(userId, contentId, contentBranch, sourceType, customLaunchArgumentMode, customLaunchArguments);
        }

        protected override ContentManager.SetContentInstallActionResult OnSetContentInstallAction(string contentId, string contentBranch, ContentInstallActionType actionType)
        {
            return OnOverrideSetContentInstallAction(contentId, contentBranch, actionType);
        }

        /// <summary>
        /// The DirectoryInfo is forwarded as it is. No path checks happen in this class.
        /// </summary>
        protected override ContentManager.SetContentLatestDownloadRootResult OnSetContentLatestDownloadRoot(DirectoryInfo directoryInfo)
        {
            return OnOverrideSetContentLatestDownloadRoot(directoryInfo);
        }

        protected override ContentManager.SetContentOverallUpdatePolicyResult OnSetContentOverallUpdatePolicy(ContentUpdatePolicyType policyType)
        {
            return OnOverrideSetContentOverallUpdatePolicy(policyType);
        }

        protected override ContentManager.TerminateContentResult OnTerminateContent(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
        {
            return OnOverrideTerminateContent(userId, contentId, contentBranch, sourceType);
        }

        /// <summary>
        /// Requests the content list digest. The digest is copied straight from the client result
        /// without conversion, so its type is the same on both sides.
        /// </summary>
        protected virtual ContentManager.CheckContentListResult OnOverrideCheckContentList()
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: no digest is requested, and only the status is returned.
            if (!client.IsReady())
            {
                return new ContentManager.CheckContentListResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientCheckContentV1ListResult result = client.CheckContentV1List();
            ClientGenericStatus status = result.Status;

            // A non-Ok status is mapped, and ContentListDigest stays unset.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.CheckContentListResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            // The raw digest is returned with Ok.
            return new ContentManager.CheckContentListResult
            {
                ContentListDigest = result.ContentListDigest,
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Gets the install progress of one content item. On success nine values are copied from
        /// the client result. Only InstallStatus goes through an enum conversion. Speed, item,
        /// phase, ratio and remaining time are assigned directly.
        /// </summary>
        protected virtual ContentManager.GetContentInstallStatusResult OnOverrideGetContentInstallStatus(string contentId, string contentBranch, string contentLocale)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: every progress field keeps its default value.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentInstallStatusResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1ContentInstallStatusResult result = client.GetContentV1ContentInstallStatus(contentId, contentBranch, contentLocale);
            ClientGenericStatus status = result.Status;

            // On failure no progress field is read from the client result.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentInstallStatusResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            // The ratio is passed as two separate numbers plus a unit, and no division happens
            // here. For example, an antecedent of 30 and a consequent of 120 arrive as 30 and 120,
            // and any fraction such as 0.25 is computed by the caller. A consequent of zero
            // reaches the caller unchanged.
            return new ContentManager.GetContentInstallStatusResult
            {
                CurrentItem = result.CurrentItem,
                CurrentPhase = result.CurrentPhase,
                InstantSpeedUnit = result.InstantSpeedUnit,
                InstantSpeedValue = result.InstantSpeedValue,
                InstallStatus = TypeConvert.ToTypeByName<ClientContentInstallStatus, ContentInstallStatus>(result.InstallStatus),
                RatioNumberAntecedent = result.RatioNumberAntecedent,
                RatioNumberConsequent = result.RatioNumberConsequent,
                RatioNumberUnit = result.RatioNumberUnit,
                RemainingTimeInSec = result.RemainingTimeInSec,
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Reads the latest download root. The value is copied from the client result without
        /// conversion.
        /// </summary>
        protected virtual ContentManager.GetContentLatestDownloadRootResult OnOverrideGetContentLatestDownloadRoot()
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: LatestDownloadRoot stays unset, and the status alone reports the problem.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentLatestDownloadRootResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1LatestDownloadRootResult result = client.GetContentV1LatestDownloadRoot();
            ClientGenericStatus status = result.Status;

            // A failure status is mapped and returned without reading LatestDownloadRoot.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentLatestDownloadRootResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.GetContentLatestDownloadRootResult
            {
                LatestDownloadRoot = result.LatestDownloadRoot,
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Gets the full content list from the client and converts it in one Converter.ConvertFrom
        /// call. There are no filter arguments.
        /// </summary>
        protected virtual ContentManager.GetContentListResult OnOverrideGetContentList()
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // The readiness check comes before the list request, as in every other operation here.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentListResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1ListResult result = client.GetContentV1List();
            ClientGenericStatus status = result.Status;

            // On failure the list is not converted and stays unset.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentListResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.GetContentListResult
            {
                ContentList = Converter.ConvertFrom(result.ContentList),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Reads the overall update policy. On success the client policy enum is converted back
        /// into the local ContentUpdatePolicyType.
        /// </summary>
        protected virtual ContentManager.GetContentOverallUpdatePolicyResult OnOverrideGetContentOverallUpdatePolicy()
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: OverallUpdatePolicy keeps its default value. Because of this, callers
            // should check Status before reading the policy.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentOverallUpdatePolicyResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1OverallUpdatePolicyResult result = client.GetContentV1OverallUpdatePolicy();
            ClientGenericStatus status = result.Status;

            // A non-Ok status is mapped, and the client policy is never read.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentOverallUpdatePolicyResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.GetContentOverallUpdatePolicyResult
            {
                OverallUpdatePolicy = TypeConvert.ToTypeByName<ClientContentUpdatePolicyType, ContentUpdatePolicyType>(result.OverallUpdatePolicy),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Asks for ownership of one content item by one user. The user id, content id and branch
        /// are passed through unchanged, and the source type is converted to the client enum.
        /// </summary>
        protected virtual ContentManager.GetContentOwnershipResult OnOverrideGetContentOwnership(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: no ownership lookup is made.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentOwnershipResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1ContentOwnershipResult result = client.GetContentV1ContentOwnership(userId, contentId, contentBranch, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType));
            ClientGenericStatus status = result.Status;

            // On failure ContentOwnership stays unset, and only the mapped status is returned.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentOwnershipResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.GetContentOwnershipResult
            {
                ContentOwnership = Converter.ConvertFrom(result.ContentOwnership),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// List form of the ownership query for one user. The whole id list is sent in one request,
        /// and the result list is converted as a whole.
        /// </summary>
        protected virtual ContentManager.GetContentOwnershipListResult OnOverrideGetContentOwnershipList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // One readiness check covers the whole batch.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentOwnershipListResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1ContentOwnershipListResult result = client.GetContentV1ContentOwnershipList(userId, contentIdList, contentBranch, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType));
            ClientGenericStatus status = result.Status;

            // A failure status covers the whole batch, and no partial ownership list is returned.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentOwnershipListResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.GetContentOwnershipListResult
            {
                ContentOwnershipList = Converter.ConvertFrom(result.ContentOwnershipList),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Asks whether one content item is running. Only the content id and the converted source
        /// type are sent. On success RunningInfo is converted from the client type.
        /// </summary>
        protected virtual ContentManager.GetContentRunningStatusResult OnOverrideGetContentRunningStatus(string contentId, ContentSourceType sourceType)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: RunningInfo stays unset.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentRunningStatusResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1ContentRunningStatusResult result = client.GetContentV1ContentRunningStatus(contentId, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType));
            ClientGenericStatus status = result.Status;

            // A non-Ok status is mapped and returned without RunningInfo.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentRunningStatusResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.GetContentRunningStatusResult
            {
                RunningInfo = Converter.ConvertFrom(result.RunningInfo),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Gets usage data for one user and content item. It follows the same argument shape and
        /// status handling as the single ownership query.
        /// </summary>
        protected virtual ContentManager.GetContentUsageResult OnOverrideGetContentUsage(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: no usage request is sent.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentUsageResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1ContentUsageResult result = client.GetContentV1ContentUsage(userId, contentId, contentBranch, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType));
            ClientGenericStatus status = result.Status;

            // On failure ContentUsage stays unset.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentUsageResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.GetContentUsageResult
            {
                ContentUsage = Converter.ConvertFrom(result.ContentUsage),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// List form of the usage query. One request covers all ids, and the returned list is
        /// converted in one call.
        /// </summary>
        protected virtual ContentManager.GetContentUsageListResult OnOverrideGetContentUsageList(string userId, List<string> contentIdList, string contentBranch, ContentSourceType sourceType)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: no request for any id in the list.
            if (!client.IsReady())
            {
                return new ContentManager.GetContentUsageListResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1ContentUsageListResult result = client.GetContentV1ContentUsageList(userId, contentIdList, contentBranch, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType));
            ClientGenericStatus status = result.Status;

            // A failure status covers the whole list, and ContentUsageList stays unset.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetContentUsageListResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.GetContentUsageListResult
            {
                ContentUsageList = Converter.ConvertFrom(result.ContentUsageList),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Checks the state of a launch by tracking id. On success two values are returned:
        /// InternalLaunchStatus copied raw, and LaunchStatus converted from the client enum.
        /// </summary>
        protected virtual ContentManager.GetLaunchStatusResult OnOverrideGetLaunchStatus(string launchTrackingId)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: the tracking id is not sent, and both launch status values keep their
            // defaults.
            if (!client.IsReady())
            {
                return new ContentManager.GetLaunchStatusResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1LaunchStatusResult result = client.GetContentV1LaunchStatus(launchTrackingId);
            ClientGenericStatus status = result.Status;

            // A failure here refers to the status request itself. The launch status fields are not
            // filled in.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetLaunchStatusResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.GetLaunchStatusResult
            {
                InternalLaunchStatus = result.InternalLaunchStatus,
                LaunchStatus = TypeConvert.ToTypeByName<ClientContentLaunchStatus, ContentLaunchStatus>(result.LaunchStatus),
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Checks the state of a termination by tracking id. On success InternalTerminateStatus is
        /// copied raw and TerminateStatus is converted from the client enum.
        /// </summary>
        protected virtual ContentManager.GetTerminateStatusResult OnOverrideGetTerminateStatus(string terminateTrackingId)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: no status request is sent.
            if (!client.IsReady())
            {
                return new ContentManager.GetTerminateStatusResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGetContentV1TerminateStatusResult result = client.GetContentV1TerminateStatus(terminateTrackingId);
            ClientGenericStatus status = result.Status;

            // A non-Ok status is mapped, and neither terminate status field is set.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.GetTerminateStatusResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.GetTerminateStatusResult
            {
                InternalTerminateStatus = result.InternalTerminateStatus,
                Status = GenericStatus.Ok,
                TerminateStatus = TypeConvert.ToTypeByName<ClientContentTerminateStatus, ContentTerminateStatus>(result.TerminateStatus)
            };
        }

        /// <summary>
        /// Launches content by trying LaunchContentV2 first. Only a NotAvailable status from V2
        /// leads to a second request through LaunchContentV1. Any other V2 failure is returned
        /// directly, and Ok returns the V2 tracking id.
        /// </summary>
        protected virtual ContentManager.LaunchContentResult OnOverrideLaunchContent(string userId, string contentId, string contentBranch, ContentSourceType sourceType, ContentCustomLaunchArgumentMode customLaunchArgumentMode, string customLaunchArguments)
        {
            // The identity is applied once, and that same client instance is reused for the V1
            // fallback call.
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: neither V2 nor V1 is tried.
            if (!client.IsReady())
            {
                return new ContentManager.LaunchContentResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            // V2 gets both launch-argument values. The argument mode is converted to the client
            // enum, and the argument string is passed unchanged.
            ClientLaunchContentV2Result resultV2 = client.LaunchContentV2(userId, contentId, contentBranch, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType), TypeConvert.ToTypeByName<ContentCustomLaunchArgumentMode, ClientContentCustomLaunchArgumentMode>(customLaunchArgumentMode), customLaunchArguments);
            ClientGenericStatus statusV2 = resultV2.Status;

            // Only NotAvailable triggers the fallback. For example, if V2 returns NotAvailable, a
            // warning is logged, V1 is called, and if V1 returns Ok, its tracking id is returned.
            // If V1 then fails, V1's status is returned, not V2's.
            if (statusV2 == ClientGenericStatus.NotAvailable)
            {
                Logger.GetInstance(typeof(DefaultContentManager)).Warn("Fallback to LaunchContentV1() to launch content", "OnOverrideLaunchContent");

                // LaunchContentV1 takes no launch-argument parameters. On this path
                // customLaunchArgumentMode and customLaunchArguments are not sent to the client.
                ClientLaunchContentV1Result resultV1 = client.LaunchContentV1(userId, contentId, contentBranch, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType));
                ClientGenericStatus statusV1 = resultV1.Status;

                // A V1 failure ends the call with V1's mapped status.
                if (statusV1 != ClientGenericStatus.Ok)
                {
                    return new ContentManager.LaunchContentResult
                    {
                        Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(statusV1)
                    };
                }

                // A successful fallback returns V1's tracking id. The result looks the same as a
                // V2 success.
                return new ContentManager.LaunchContentResult
                {
                    LaunchStatusTrackingId = resultV1.LaunchStatusTrackingId,
                    Status = GenericStatus.Ok
                };
            }

            // Reached only when V2 did not return NotAvailable. Any other non-Ok V2 status is
            // mapped and returned with no fallback attempt.
            if (statusV2 != ClientGenericStatus.Ok)
            {
                return new ContentManager.LaunchContentResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(statusV2)
                };
            }

            // A V2 success returns the V2 tracking id with Ok.
            return new ContentManager.LaunchContentResult
            {
                LaunchStatusTrackingId = resultV2.LaunchStatusTrackingId,
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Sends an install action for one content item. The action type is converted to the client
        /// enum. The result carries only a status, so the client result object is reduced to its
        /// Status right away.
        /// </summary>
        protected virtual ContentManager.SetContentInstallActionResult OnOverrideSetContentInstallAction(string contentId, string contentBranch, ContentInstallActionType actionType)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: the action is not sent.
            if (!client.IsReady())
            {
                return new ContentManager.SetContentInstallActionResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGenericStatus status = client.SetContentV1ContentInstallAction(contentId, contentBranch, TypeConvert.ToTypeByName<ContentInstallActionType, ClientContentInstallActionType>(actionType)).Status;

            // A failure status is mapped and returned. The success result differs only in having
            // Status set to Ok.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.SetContentInstallActionResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.SetContentInstallActionResult
            {
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Sets the latest download root by passing the DirectoryInfo to the client unchanged. On
        /// success UpdateStatus is converted from the client enum.
        /// </summary>
        protected virtual ContentManager.SetContentLatestDownloadRootResult OnOverrideSetContentLatestDownloadRoot(DirectoryInfo directoryInfo)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: the directory is not sent, and UpdateStatus keeps its default.
            if (!client.IsReady())
            {
                return new ContentManager.SetContentLatestDownloadRootResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientSetContentV1LatestDownloadRootResult result = client.SetContentV1LatestDownloadRoot(directoryInfo);
            ClientGenericStatus status = result.Status;

            // On failure UpdateStatus is not read from the client result.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.SetContentLatestDownloadRootResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.SetContentLatestDownloadRootResult
            {
                Status = GenericStatus.Ok,
                UpdateStatus = TypeConvert.ToTypeByName<ClientContentDownloadRootUpdateStatus, ContentDownloadRootUpdateStatus>(result.UpdateStatus)
            };
        }

        /// <summary>
        /// Sets the overall update policy after converting it to the client enum. Only the status
        /// comes back.
        /// </summary>
        protected virtual ContentManager.SetContentOverallUpdatePolicyResult OnOverrideSetContentOverallUpdatePolicy(ContentUpdatePolicyType policyType)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: the policy is not sent.
            if (!client.IsReady())
            {
                return new ContentManager.SetContentOverallUpdatePolicyResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientGenericStatus status = client.SetContentV1OverallUpdatePolicy(TypeConvert.ToTypeByName<ContentUpdatePolicyType, ClientContentUpdatePolicyType>(policyType)).Status;

            // A non-Ok status is mapped. There is no other payload to leave unset.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.SetContentOverallUpdatePolicyResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.SetContentOverallUpdatePolicyResult
            {
                Status = GenericStatus.Ok
            };
        }

        /// <summary>
        /// Asks the client to terminate one content item. On success the client's
        /// TerminateStatusTrackingId is returned unchanged. No status polling is done here.
        /// </summary>
        protected virtual ContentManager.TerminateContentResult OnOverrideTerminateContent(string userId, string contentId, string contentBranch, ContentSourceType sourceType)
        {
            LocalControlApiClient client = LocalControlApiClient.GetInstance().SetClientIdentity(Converter.ConvertFrom(_clientIdentity));

            // Not ready: no termination request is sent, and no tracking id is returned.
            if (!client.IsReady())
            {
                return new ContentManager.TerminateContentResult
                {
                    Status = GenericStatus.ConnectionNotReady
                };
            }

            ClientTerminateContentV1Result result = client.TerminateContentV1(userId, contentId, contentBranch, TypeConvert.ToTypeByName<ContentSourceType, ClientContentSourceType>(sourceType));
            ClientGenericStatus status = result.Status;

            // On failure TerminateStatusTrackingId stays unset, and the mapped status is the only
            // output.
            if (status != ClientGenericStatus.Ok)
            {
                return new ContentManager.TerminateContentResult
                {
                    Status = TypeConvert.ToTypeByName<ClientGenericStatus, GenericStatus>(status)
                };
            }

            return new ContentManager.TerminateContentResult
            {
                TerminateStatusTrackingId = result.TerminateStatusTrackingId,
                Status = GenericStatus.Ok
            };
        }
    }
}
