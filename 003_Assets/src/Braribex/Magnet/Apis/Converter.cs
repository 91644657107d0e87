/*
 * Translates data objects between the Console.LocalControl nested types and the matching API
 * types, in both directions, and between tracking or user events and their loose key-value forms.
 * Each single-item converter returns null for null input, and the content converters also return
 * null when Id is null or whitespace. The list converters call those converters and drop whatever
 * comes back null, so a list result is never null but may be shorter than its source. Enum-like
 * fields pass through Util.Convert.ToTypeByName, and nested objects reuse the other overloads. The
 * two tracking-event converters are inverses keyed on the five bi_ constants.
 */
using System.Collections.Generic;
using static Braribex.Magnet.Apis.Console.LocalControl;
using Braribex.Magnet.Apis.Embedded;
using Braribex.Magnet.Apis.Event;
using Braribex.Magnet.Apis.Util;
using NameValueCollection = System.Collections.Specialized.NameValueCollection;
using NameObjectCollectionBase = System.Collections.Specialized.NameObjectCollectionBase;

namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Stateless: every member is static and the only fields are constants, so calls can happen in
    /// any order. Overloads are chosen by parameter type, and the qualified Console.LocalControl
    /// names mark the console-side types.
    /// </summary>
    internal static class Converter
    {
        #region Properties

        /// <summary>
        /// Key names used in the string-map form of a tracking event.
        /// ConvertFrom(NameValueCollection) reads them into the five named TrackingEventInfo
        /// properties and ConvertFrom(TrackingEventInfo) writes them back, so both directions
        /// depend on these same constants; matching is ordinal and case-sensitive.
        /// </summary>
        private const string TrackingEventKeyDistinctId = "bi_did";
        private const string TrackingEventKeyEntryPoint = "bi_fep";
        private const string TrackingEventKeyRootClient = "bi_rc";
        private const string TrackingEventKeySessionId = "bi_sid";
        private const string TrackingEventKeyTriggerClient = "bi_tc";

        #endregion

        #region Class-Level Methods

        /// <summary>
        /// Goes from the API ClientIdentityInfo to the Console.LocalControl form, the reverse of
        /// most overloads here; null in gives null out.
        /// </summary>
        internal static Console.LocalControl.ClientIdentityInfo ConvertFrom(ClientIdentityInfo oldItem)
        {
            return oldItem == null ? null : new Console.LocalControl.ClientIdentityInfo
            {
                ClientId = oldItem.ClientId,
                ClientSecret = oldItem.ClientSecret
            };
        }

        /// <summary>
        /// Unlike the list converters, a null source map yields null rather than an empty map, and
        /// the ContentDetailsInfo converter passes that null on as ImageMap. Entries with a null
        /// value are left out; e.g. {"a": info, "b": null} becomes a one-entry map holding a copy
        /// of the checksum type, checksum value and image URI from "a".
        /// </summary>
        internal static Dictionary<string, ContentImageInfo> ConvertFrom(
            Dictionary<string, Console.LocalControl.ContentImageInfo> oldMap)
        {
            if (oldMap == null)
            {
                return null;
            }

            var newMap = new Dictionary<string, ContentImageInfo>();
            foreach (var contentImageName in oldMap.Keys)
            {
                if (contentImageName == null)
                {
                    continue;
                }

                var contentImageInfo = oldMap[contentImageName];
                if (contentImageInfo == null)
                {
                    continue;
                }

                var newItem = new ContentImageInfo
                {
                    ChecksumType = contentImageInfo.ChecksumType,
                    ChecksumValue = contentImageInfo.ChecksumValue,
                    ImageUri = contentImageInfo.ImageUri
                };
                newMap.Add(contentImageName, newItem);
            }

            return newMap;
        }

        /// <summary>
        /// Returns a new empty list for null or empty input, never null. Each channel type is
        /// converted on its own and any that come out as ContentChannelType.None are dropped, so a
        /// source of three values where one maps to None gives a two-item list.
        /// </summary>
        internal static List<ContentChannelType> ConvertFrom(List<Console.LocalControl.ContentChannelType> oldList)
        {
            var newList = new List<ContentChannelType>();
            if (oldList == null || oldList.Count <= 0)
            {
                return newList;
            }

            foreach (var oldChannelType in oldList)
            {
                var newChannelType =
                    Util.Convert.ToTypeByName<Console.LocalControl.ContentChannelType, ContentChannelType>(
                        oldChannelType);
                if (newChannelType == ContentChannelType.None)
                {
                    continue;
                }

                newList.Add(newChannelType);
            }

            return newList;
        }

        /// <summary>
        /// Same filtering pattern as the other list overloads: a null source gives an empty list,
        /// null elements are skipped, and elements whose single-item converter returns null (blank
        /// Id) are skipped too, keeping the order of the rest.
        /// </summary>
        internal static List<ContentDetailsExtraInfo> ConvertFrom(
            List<Console.LocalControl.ContentDetailsExtraInfo> oldList)
        {
            var newList = new List<ContentDetailsExtraInfo>();
            if (oldList == null || oldList.Count <= 0)
            {
                return newList;
            }

            foreach (var oldItem in oldList)
            {
                if (oldItem == null)
                {
                    continue;
                }

                // Resolves to the single ContentDetailsExtraInfo overload, which returns null for
                // a blank Id; that null is what the check below catches.
                var newItem = ConvertFrom(oldItem);
                if (newItem == null)
                {
                    continue;
                }

                newList.Add(newItem);
            }

            return newList;
        }

        /// <summary>
        /// Mirror of the extra-info list converter for ContentDetailsInfo; items with a blank Id
        /// vanish silently, so the result can be shorter than the input with no error.
        /// </summary>
        internal static List<ContentDetailsInfo> ConvertFrom(List<Console.LocalControl.ContentDetailsInfo> oldList)
        {
            var newList = new List<ContentDetailsInfo>();
            if (oldList == null || oldList.Count <= 0)
            {
                return newList;
            }

            foreach (var oldItem in oldList)
            {
                if (oldItem == null)
                {
                    continue;
                }

                var newItem = ConvertFrom(oldItem);
                if (newItem == null)
                {
                    continue;
                }

                newList.Add(newItem);
            }

            return newList;
        }

        /// <summary>
        /// Preview items have no Id rule in their single-item converter, so here the filtering
        /// turns only on null.
        /// </summary>
        internal static List<ContentPreviewInfo> ConvertFrom(List<Console.LocalControl.ContentPreviewInfo> oldList)
        {
            var newList = new List<ContentPreviewInfo>();
            if (oldList == null || oldList.Count <= 0)
            {
                return newList;
            }

            foreach (var oldItem in oldList)
            {
                if (oldItem == null)
                {
                    continue;
                }

                var newItem = ConvertFrom(oldItem);
                if (newItem == null)
                {
                    continue;
                }

                newList.Add(newItem);
            }

            return newList;
        }

        /// <summary>
        /// Same as the channel-type converter: store types that convert to ContentStoreType.None
        /// are removed, and null or empty input gives an empty list.
        /// </summary>
        internal static List<ContentStoreType> ConvertFrom(List<Console.LocalControl.ContentStoreType> oldList)
        {
            var newList = new List<ContentStoreType>();
            if (oldList == null || oldList.Count <= 0)
            {
                return newList;
            }

            foreach (var oldStoreType in oldList)
            {
                var newStoreType =
                    Util.Convert.ToTypeByName<Console.LocalControl.ContentStoreType, ContentStoreType>(oldStoreType);
                if (newStoreType == ContentStoreType.None)
                {
                    continue;
                }

                newList.Add(newStoreType);
            }

            return newList;
        }

        /// <summary>
        /// An Id that is null, empty or only whitespace, such as "  ", turns the whole item into
        /// null so the list converter drops it; a valid Id is kept unchanged, not trimmed.
        /// </summary>
        internal static ContentDetailsExtraInfo ConvertFrom(Console.LocalControl.ContentDetailsExtraInfo oldItem)
        {
            if (oldItem == null)
            {
                return null;
            }

            var oldId = oldItem.Id;
            if (string.IsNullOrWhiteSpace(oldId))
            {
                return null;
            }

            // ChannelList and PreviewList go through the list overloads, so they come out as empty
            // lists rather than null when the source lists are null.
            var newItem = new ContentDetailsExtraInfo
            {
                Branch = oldItem.Branch,
                ChannelList = ConvertFrom(oldItem.ChannelList),
                Description = oldItem.Description,
                Developer = oldItem.Developer,
                Id = oldId,
                PreviewList = ConvertFrom(oldItem.PreviewList),
                Publisher = oldItem.Publisher,
                ReleaseNote = oldItem.ReleaseNote
            };
            return newItem;
        }

        /// <summary>
        /// Same Id rule as the extra-info converter: a blank Id gives null.
        /// </summary>
        internal static ContentDetailsInfo ConvertFrom(Console.LocalControl.ContentDetailsInfo oldItem)
        {
            if (oldItem == null)
            {
                return null;
            }

            var oldId = oldItem.Id;
            if (string.IsNullOrWhiteSpace(oldId))
            {
                return null;
            }

            // ImageMap may be null because the map converter keeps null, while StoreList is always
            // a list; SubContentList is assigned as is without conversion.
            var newItem = new ContentDetailsInfo
            {
                Author = oldItem.Author,
                Branch = oldItem.Branch,
                Id = oldId,
                ImageMap = ConvertFrom(oldItem.ImageMap),
                StoreList = ConvertFrom(oldItem.StoreList),
                SubContentList = oldItem.SubContentList,
                Title = oldItem.Title
            };
            return newItem;
        }

        /// <summary>
        /// No Id rule here: any non-null media converts, with Type passed through ToTypeByName and
        /// Resource assigned directly.
        /// </summary>
        internal static ContentMediaInfo ConvertFrom(Console.LocalControl.ContentMediaInfo oldItem)
        {
            if (oldItem == null)
            {
                return null;
            }

            var newItem = new ContentMediaInfo
            {
                Resource = oldItem.Resource,
                Type = Util.Convert.ToTypeByName<Console.LocalControl.ContentMediaType, ContentMediaType>(oldItem.Type)
            };
            return newItem;
        }

        internal static ContentPreviewInfo ConvertFrom(Console.LocalControl.ContentPreviewInfo oldItem)
        {
            if (oldItem == null)
            {
                return null;
            }

            // Cover and Media both use the media converter, so either may be null on its own when
            // its source is null.
            var newItem = new ContentPreviewInfo
            {
                Cover = ConvertFrom(oldItem.Cover),
                Media = ConvertFrom(oldItem.Media)
            };
            return newItem;
        }

        /// <summary>
        /// Type is the only converted field; Options and the other fields are assigned directly.
        /// </summary>
        internal static DeviceInfo ConvertFrom(Console.LocalControl.DeviceInfo oldItem)
        {
            return oldItem == null ? null : new DeviceInfo
            {
                Connected = oldItem.Connected,
                DisplayName = oldItem.DisplayName,
                Id = oldItem.Id,
                ManufacturerName = oldItem.ManufacturerName,
                Options = oldItem.Options,
                SerialNumber = oldItem.SerialNumber,
                SubType = oldItem.SubType,
                Type = Util.Convert.ToTypeByName<Console.LocalControl.DeviceType, DeviceType>(oldItem.Type)
            };
        }

        internal static UserImageInfo ConvertFrom(Console.LocalControl.UserImageInfo oldItem)
        {
            return oldItem == null ? null : new UserImageInfo
            {
                Height = oldItem.Height,
                ImageUri = oldItem.ImageUri,
                Width = oldItem.Width
            };
        }

        /// <summary>
        /// Reverse direction: the API DummyDeviceInfo becomes the Console.LocalControl form, with
        /// its DeviceType converted into the console DeviceType; no Id is set on the result.
        /// </summary>
        internal static Console.LocalControl.DummyDeviceInfo ConvertFrom(DummyDeviceInfo oldItem)
        {
            return oldItem == null ? null : new Console.LocalControl.DummyDeviceInfo
            {
                Connected = oldItem.Connected,
                DisplayName = oldItem.DisplayName,
                ManufacturerName = oldItem.ManufacturerName,
                Options = oldItem.Options,
                SerialNumber = oldItem.SerialNumber,
                SubType = oldItem.SubType,
                Type = Util.Convert.ToTypeByName<DeviceType, Console.LocalControl.DeviceType>(oldItem.Type)
            };
        }

        /// <summary>
        /// Splits a flat name-value collection into a TrackingEventInfo. Example: {"bi_did": "d1",
        /// "bi_sid": null, "page": "home"} gives DistinctId "d1", SessionId "" and Optional["page"]
        /// = "home", provided Optional is non-null. Keys absent from the collection leave the
        /// matching properties at whatever the new object starts with.
        /// </summary>
        internal static TrackingEventInfo ConvertFrom(NameValueCollection oldItem)
        {
            if (oldItem == null)
            {
                return null;
            }

            var newItem = new TrackingEventInfo();
            foreach (var key in oldItem.Keys)
            {
                // A null key, which NameValueCollection allows, fails the pattern match and is
                // skipped, as are empty and whitespace keys.
                if (!(key is string oldKey)) continue;
                if (string.IsNullOrWhiteSpace(oldKey))
                {
                    continue;
                }

                // The NameValueCollection indexer returns all values of a key joined by commas, so
                // a key added with "a" and then "b" yields "a,b"; a null value becomes an empty
                // string, so no named property is set to null here.
                var oldValue = oldItem[oldKey] ?? string.Empty;
                // Ordinal comparison: "BI_DID" would not match and would land in Optional instead.
                if (oldKey.Equals(TrackingEventKeyDistinctId))
                {
                    newItem.DistinctId = oldValue;
                }
                else if (oldKey.Equals(TrackingEventKeySessionId))
                {
                    newItem.SessionId = oldValue;
                }
                else if (oldKey.Equals(TrackingEventKeyRootClient))
                {
                    newItem.RootClient = oldValue;
                }
                else if (oldKey.Equals(TrackingEventKeyEntryPoint))
                {
                    newItem.EntryPoint = oldValue;
                }
                else if (oldKey.Equals(TrackingEventKeyTriggerClient))
                {
                    newItem.TriggerClient = oldValue;
                }
                else
                {
                    // Unknown keys go to Optional only when the object provides a map; if Optional
                    // is null they are discarded. The ContainsKey guard keeps Add from throwing
                    // when the key is already there, leaving the existing value.
                    var newOptionalMap = newItem.Optional;
                    if (newOptionalMap != null && !newOptionalMap.ContainsKey(oldKey))
                    {
                        newOptionalMap.Add(oldKey, oldValue);
                    }
                }
            }

            return newItem;
        }

        /// <summary>
        /// Ownership list follows the same rules: null or empty gives an empty list, and null items
        /// and items with a blank Id are dropped.
        /// </summary>
        internal static List<ContentOwnershipInfo> ConvertFrom(List<Console.LocalControl.ContentOwnershipInfo> oldList)
        {
            var newList = new List<ContentOwnershipInfo>();
            if (oldList == null || oldList.Count <= 0)
            {
                return newList;
            }

            foreach (var oldItem in oldList)
            {
                if (oldItem == null)
                {
                    continue;
                }

                var newItem = ConvertFrom(oldItem);
                if (newItem == null)
                {
                    continue;
                }

                newList.Add(newItem);
            }

            return newList;
        }

        /// <summary>
        /// Usage list, same rules as the ownership list.
        /// </summary>
        internal static List<ContentUsageInfo> ConvertFrom(List<Console.LocalControl.ContentUsageInfo> oldList)
        {
            var newList = new List<ContentUsageInfo>();
            if (oldList == null || oldList.Count <= 0)
            {
                return newList;
            }

            foreach (var oldItem in oldList)
            {
                if (oldItem == null)
                {
                    continue;
                }

                var newItem = ConvertFrom(oldItem);
                if (newItem == null)
                {
                    continue;
                }

                newList.Add(newItem);
            }

            return newList;
        }

        /// <summary>
        /// Blank Id gives null; the three millisecond timestamps are copied without checks, and
        /// OwnershipType goes through ToTypeByName.
        /// </summary>
        internal static ContentOwnershipInfo ConvertFrom(Console.LocalControl.ContentOwnershipInfo oldItem)
        {
            if (oldItem == null)
            {
                return null;
            }

            var oldId = oldItem.Id;
            if (string.IsNullOrWhiteSpace(oldId))
            {
                return null;
            }

            var newItem = new ContentOwnershipInfo
            {
                Branch = oldItem.Branch,
                Id = oldId,
                OwnershipCreateTimeInMilli = oldItem.OwnershipCreateTimeInMilli,
                OwnershipEndTimeInMilli = oldItem.OwnershipEndTimeInMilli,
                OwnershipExpiryTimeInMilli = oldItem.OwnershipExpiryTimeInMilli,
                OwnershipType =
                    Util.Convert.ToTypeByName<Console.LocalControl.ContentOwnershipType, ContentOwnershipType>(
                        oldItem.OwnershipType)
            };
            return newItem;
        }

        /// <summary>
        /// Keeps Branch, Id and LastTouchTimeInMilli; a blank Id yields null.
        /// </summary>
        internal static ContentUsageInfo ConvertFrom(Console.LocalControl.ContentUsageInfo oldItem)
        {
            if (oldItem == null)
            {
                return null;
            }

            var oldId = oldItem.Id;
            if (string.IsNullOrWhiteSpace(oldId))
            {
                return null;
            }

            var newItem = new ContentUsageInfo
            {
                Branch = oldItem.Branch,
                Id = oldId,
                LastTouchTimeInMilli = oldItem.LastTouchTimeInMilli
            };
            return newItem;
        }

        /// <summary>
        /// Content list, same rules as the other list converters.
        /// </summary>
        internal static List<ContentInfo> ConvertFrom(List<Console.LocalControl.ContentInfo> oldList)
        {
            var newList = new List<ContentInfo>();
            if (oldList == null || oldList.Count <= 0)
            {
                return newList;
            }

            foreach (var oldItem in oldList)
            {
                if (oldItem == null)
                {
                    continue;
                }

                var newItem = ConvertFrom(oldItem);
                if (newItem == null)
                {
                    continue;
                }

                newList.Add(newItem);
            }

            return newList;
        }

        internal static ContentInfo ConvertFrom(Console.LocalControl.ContentInfo oldItem)
        {
            if (oldItem == null)
            {
                return null;
            }

            var oldId = oldItem.Id;
            if (string.IsNullOrWhiteSpace(oldId))
            {
                return null;
            }

            // InstallStatus and SourceType are each converted through ToTypeByName;
            // LastUpdateTimeInMilli and UpdateAvailable are assigned directly.
            var newItem = new ContentInfo
            {
                Branch = oldItem.Branch,
                Id = oldId,
                InstallStatus =
                    Util.Convert.ToTypeByName<Console.LocalControl.ContentInstallStatus, ContentInstallStatus>(
                        oldItem.InstallStatus),
                LastUpdateTimeInMilli = oldItem.LastUpdateTimeInMilli,
                SourceType =
                    Util.Convert.ToTypeByName<Console.LocalControl.ContentSourceType, ContentSourceType>(
                        oldItem.SourceType),
                UpdateAvailable = oldItem.UpdateAvailable
            };
            return newItem;
        }

        /// <summary>
        /// ContentRunningInfo has no Id, so only null input gives null.
        /// </summary>
        internal static ContentRunningInfo ConvertFrom(Console.LocalControl.ContentRunningInfo oldItem)
        {
            return oldItem == null ? null : new ContentRunningInfo
            {
                RunningDurationInSec = oldItem.RunningDurationInSec,
                RunningStatus =
                    Util.Convert.ToTypeByName<Console.LocalControl.ContentRunningStatus, ContentRunningStatus>(
                        oldItem.RunningStatus)
            };
        }

        /// <summary>
        /// The token and both second-based times are copied unchanged; nothing is computed.
        /// </summary>
        internal static UserAccessTokenInfo ConvertFrom(Console.LocalControl.UserAccessTokenInfo oldItem)
        {
            return oldItem == null ? null : new UserAccessTokenInfo
            {
                AccessToken = oldItem.AccessToken,
                AccessTokenExpiryTimeInSec = oldItem.AccessTokenExpiryTimeInSec,
                AccessTokenIssueTimeInSec = oldItem.AccessTokenIssueTimeInSec
            };
        }

        internal static UserInternalDetailsInfo ConvertFrom(Console.LocalControl.UserInternalDetailsInfo oldItem)
        {
            if (oldItem == null)
            {
                return null;
            }

            // ProfileImage goes through the UserImageInfo converter, so a missing profile image
            // stays null; Provider is converted through ToTypeByName.
            return new UserInternalDetailsInfo
            {
                ContactEmail = oldItem.ContactEmail,
                Email = oldItem.Email,
                FirstName = oldItem.FirstName,
                Id = oldItem.Id,
                LastName = oldItem.LastName,
                Name = oldItem.Name,
                ProfileImage = ConvertFrom(oldItem.ProfileImage),
                Provider = Util.Convert.ToTypeByName<Console.LocalControl.UserProviderType, UserProviderType>(
                    oldItem.Provider),
                PublicName = oldItem.PublicName,
                RegionId = oldItem.RegionId,
                Verified = oldItem.Verified
            };
        }

        /// <summary>
        /// Inverse of the NameValueCollection converter, but it returns an empty dictionary, not
        /// null, for null input. The five bi_ keys are always written, even when their properties
        /// are null, and Optional entries are added after them.
        /// </summary>
        internal static Dictionary<string, string> ConvertFrom(TrackingEventInfo trackingEventInfo)
        {
            var oldOptionalMap = new Dictionary<string, string>();
            if (trackingEventInfo == null)
            {
                return oldOptionalMap;
            }

            oldOptionalMap[TrackingEventKeyDistinctId] = trackingEventInfo.DistinctId;
            oldOptionalMap[TrackingEventKeySessionId] = trackingEventInfo.SessionId;
            oldOptionalMap[TrackingEventKeyRootClient] = trackingEventInfo.RootClient;
            oldOptionalMap[TrackingEventKeyEntryPoint] = trackingEventInfo.EntryPoint;
            oldOptionalMap[TrackingEventKeyTriggerClient] = trackingEventInfo.TriggerClient;

            var optionalMap = trackingEventInfo.Optional;
            if (optionalMap == null)
            {
                return oldOptionalMap;
            }

            // Named properties win over Optional: with SessionId "s1" and Optional {"bi_sid":
            // "s2", "tag": "x"}, the result has bi_sid "s1" and tag "x".
            foreach (var key in optionalMap.Keys)
            {
                if (oldOptionalMap.ContainsKey(key))
                {
                    continue;
                }

                var value = optionalMap[key];
                oldOptionalMap.Add(key, value);
            }

            return oldOptionalMap;
        }

        /// <summary>
        /// Builds the Console.LocalControl user event: Category, ClientId and ClientVersion are
        /// copied, then each property keeps its key and string value while its type is converted to
        /// the console enum. Keys are copied as they are, blank ones included, unlike ConvertFrom2.
        /// </summary>
        internal static Console.LocalControl.UserEventInfo ConvertFrom(UserEventInfo oldItem)
        {
            if (oldItem == null)
            {
                return null;
            }

            var newItem = new Console.LocalControl.UserEventInfo
            {
                Category = oldItem.Category,
                ClientId = oldItem.ClientId,
                ClientVersion = oldItem.ClientVersion
            };
            var oldMap = oldItem.Properties;
            foreach (var key in oldMap.Keys)
            {
                var pair = oldMap[key];
                // The indexer set replaces any entry already stored under the same key rather than
                // throwing.
                newItem.Properties[key] =
                    new KeyValuePair<Console.LocalControl.UserEventPropertyType, string>(
                        Util.Convert.ToTypeByName<UserEventPropertyType, Console.LocalControl.UserEventPropertyType>(
                            pair.Key), pair.Value);
            }

            return newItem;
        }

        /// <summary>
        /// Builds a UserEvent through UserEventFactory, picking the factory by ClientId and
        /// ClientVersion and creating the event from Category, then puts each property as a typed
        /// value parsed from its string.
        /// </summary>
        internal static UserEvent ConvertFrom2(UserEventInfo oldItem)
        {
            if (oldItem == null)
            {
                return null;
            }

            var newItem = UserEventFactory.GetInstance(oldItem.ClientId, oldItem.ClientVersion)
                .CreateUserEvent(oldItem.Category);
            var oldMap = oldItem.Properties;
            foreach (var key in oldMap.Keys)
            {
                // Empty or whitespace keys are left out of the event.
                if (string.IsNullOrWhiteSpace(key))
                {
                    continue;
                }

                var pair = oldMap[key];
                var valueType = pair.Key;
                var value = pair.Value;
                // Type dispatch: Bool, Double, Float, Integer and Long are parsed from the stored
                // string through Util.Convert; any other type is put as the raw string. E.g.
                // ("count", Integer, "42") goes through Util.Convert.ToInt32 and is put as an int.
                if (UserEventPropertyType.Bool.Equals(valueType))
                {
                    newItem.Put(key, Util.Convert.ToBool(value));
                }
                else if (UserEventPropertyType.Double.Equals(valueType))
                {
                    newItem.Put(key, Util.Convert.ToDouble(value));
                }
                else if (UserEventPropertyType.Float.Equals(valueType))
                {
                    // NOTE: no "float" support
                    newItem.Put(key, Util.Convert.ToDouble(value));
                }
                else if (UserEventPropertyType.Integer.Equals(valueType))
                {
                    newItem.Put(key, Util.Convert.ToInt32(value));
                }
                else if (UserEventPropertyType.Long.Equals(valueType))
                {
                    newItem.Put(key, Util.Convert.ToInt64(value));
                }
                else
                {
                    // Every other type, plain strings included, is stored with its text unchanged.
                    newItem.Put(key, value);
                }
            }

            return newItem;
        }

        #endregion
    }
}
