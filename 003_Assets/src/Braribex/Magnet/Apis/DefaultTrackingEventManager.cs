/*
 * Turns tracking events into Base64 text and keeps them in the current user's registry, and can
 * read them back. Saving flattens a TrackingEventInfo into a query string, encodes it, and stores
 * it as a string value named by the index that Sha1.GenerateInHex derives from the encoded text.
 * Loading reads the value named by the caller's key, decodes it and parses it back. The public
 * wrappers in TrackingEventManager call the protected overrides here. Each override forwards to a
 * virtual OnOverride* method, which a subclass can replace.
 */
using System.Collections.Generic;
using System.Text;
using Braribex.Magnet.Apis.Crypto;
using Braribex.Magnet.Apis.Util;

namespace Braribex.Magnet.Apis
{
    public class DefaultTrackingEventManager : TrackingEventManager
    {
        /// <summary>
        /// Path under HKEY_CURRENT_USER where each saved event is a string value; the value name is
        /// the event's index.
        /// </summary>
        private const string RelativeKeyPath = @"SOFTWARE\BRARIBEX\Magnet\MixPanel";
        /// <summary>
        /// Set by OnSetClientIdentity; a later call replaces it.
        /// </summary>
        private ClientIdentityInfo _clientIdentity;

        /// <summary>
        /// Builds "key=value" pairs joined by "&amp;" in the dictionary's enumeration order, with
        /// no escaping. For example, {k1="", k2="v", k3="w"} gives "k2=v&amp;k3=w", because a
        /// skipped first entry leaves isFirstParameter true.
        /// </summary>
        private static string GetQueryParameters(Dictionary<string, string> queryParams)
        {
            var stringBuilder = new StringBuilder();
            var isFirstParameter = true;
            foreach (var parameter in queryParams.Keys)
            {
                // Append the parameter separator if it is not first parameter.
                if (!isFirstParameter)
                {
                    stringBuilder.Append("&");
                }

                // Get the parameter value.
                var val = queryParams[parameter];
                // Null or empty values are left out of the string entirely.
                if (string.IsNullOrEmpty(val))
                {
                    continue;
                }

                // Append the parameter and value.
                stringBuilder.Append(parameter).Append("=").Append(val);
                isFirstParameter = false;
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// A null event gives null, which callers treat as invalid data.
        /// </summary>
        private static string GetEncodedTrackingEventFrom(TrackingEventInfo trackingEventInfo)
        {
            if (trackingEventInfo == null)
            {
                return null;
            }
            var queryParams = Converter.ConvertFrom(trackingEventInfo);
            var queryParamsString = GetQueryParameters(queryParams);
            // The query string becomes UTF-8 bytes and then Base64, so it fits in a single
            // registry string value.
            var trackingEventData = Convert.ToBase64String(Encoding.UTF8.GetBytes(queryParamsString));
            return trackingEventData;
        }

        /// <summary>
        /// Reverses GetEncodedTrackingEventFrom: Base64, then UTF-8, then query-string parsing.
        /// Text that is not valid Base64 throws FormatException. Nothing here catches it, so it
        /// reaches the catch in TrackingEventManager.LoadTrackingEvent.
        /// </summary>
        private static TrackingEventInfo GetTrackingEventFrom(string encodedData)
        {
            if (string.IsNullOrWhiteSpace(encodedData))
            {
                return null;
            }

            var data = Convert.FromBase64String(encodedData);
            if (data == null)
            {
                return null;
            }

            var dataString = Encoding.UTF8.GetString(data);
            if (string.IsNullOrWhiteSpace(dataString))
            {
                return null;
            }

            var queryParams = HttpUtilityLite.ParseQueryString(dataString);
            return Converter.ConvertFrom(queryParams);
        }

        /// <summary>
        /// Returns the stored text only when the value exists and is of String kind; a missing key
        /// or value, or any other kind, gives null.
        /// </summary>
        private static string LoadTrackingEventEncodedDataFromHkcu(string index)
        {
            if (string.IsNullOrWhiteSpace(index))
            {
                return null;
            }

            using (var hklm = Win32Registry.Key.OpenBaseKey(Win32Registry.Hive.CurrentUser, Win32Registry.View.Default))
            using (var subKey = hklm.OpenSubKey(RelativeKeyPath, Win32Registry.KeyPermissionCheck.ReadSubTree))
            {
                // subKey is null when the path does not exist, so valObj becomes null and the
                // method returns early.
                var valObj = subKey?.GetValue(index);
                if (valObj == null)
                {
                    return null;
                }

                if (subKey.GetValueKind(index) == Win32Registry.ValueKind.String)
                {
                    return (string)valObj;
                }
            }

            return null;
        }

        protected override GetTrackingEventIndexResult OnGetTrackingEventIndex(TrackingEventInfo trackingEventInfo)
        {
            return OnOverrideGetTrackingEventIndex(trackingEventInfo);
        }

        protected override LoadTrackingEventResult OnLoadTrackingEvent(string trackingKey)
        {
            return OnOverrideLoadTrackingEvent(trackingKey);
        }

        /// <summary>
        /// Nothing is written here, and the index returned is the Base64 text itself, not the name
        /// used by OnOverrideSaveTrackingEvent.
        /// </summary>
        protected virtual GetTrackingEventIndexResult OnOverrideGetTrackingEventIndex(
            TrackingEventInfo trackingEventInfo)
        {
            // Check encoded data.
            var encodedData = GetEncodedTrackingEventFrom(trackingEventInfo);
            if (string.IsNullOrWhiteSpace(encodedData))
            {
                return new GetTrackingEventIndexResult {Status = GenericStatus.InvalidData};
            }

            return new GetTrackingEventIndexResult {Status = GenericStatus.Ok, TrackingEventIndex = encodedData};
        }

        /// <summary>
        /// A blank key gives InvalidData. An absent value and text that decodes to nothing both
        /// give NotAvailable.
        /// </summary>
        protected virtual LoadTrackingEventResult OnOverrideLoadTrackingEvent(string trackingKey)
        {
            if (string.IsNullOrWhiteSpace(trackingKey))
            {
                return new LoadTrackingEventResult {Status = GenericStatus.InvalidData};
            }

            // Read encoded data from HKCU.
            var encodedData = LoadTrackingEventEncodedDataFromHkcu(trackingKey);
            if (string.IsNullOrEmpty(encodedData))
            {
                // No matched encoded data.
                return new LoadTrackingEventResult {Status = GenericStatus.NotAvailable};
            }

            var trackingEvent = GetTrackingEventFrom(encodedData);
            if (trackingEvent == null)
            {
                // Invalid encoded data.
                return new LoadTrackingEventResult {Status = GenericStatus.NotAvailable};
            }

            return new LoadTrackingEventResult {Status = GenericStatus.Ok, TrackingEvent = trackingEvent};
        }

        /// <summary>
        /// The order of steps is encode, derive the index from the encoded text, then write. An
        /// empty encoding or index stops the save with InvalidData.
        /// </summary>
        protected virtual SaveTrackingEventResult OnOverrideSaveTrackingEvent(TrackingEventInfo trackingEventInfo)
        {
            // Check encoded data.
            var encodedData = GetEncodedTrackingEventFrom(trackingEventInfo);
            if (string.IsNullOrEmpty(encodedData))
            {
                return new SaveTrackingEventResult {Status = GenericStatus.InvalidData};
            }

            // Check index.
            var index = Sha1.GetInstance().GenerateInHex(encodedData);
            if (string.IsNullOrEmpty(index))
            {
                return new SaveTrackingEventResult {Status = GenericStatus.InvalidData};
            }

            // Save encoded data to HKCU.
            if (SaveTrackingEventEncodedDataToHkcu(index, encodedData))
            {
                return new SaveTrackingEventResult {Status = GenericStatus.Ok, TrackingEventIndex = index};
            }

            // Failed to save data.
            return new SaveTrackingEventResult();
        }

        protected override SaveTrackingEventResult OnSaveTrackingEvent(TrackingEventInfo trackingEventInfo)
        {
            return OnOverrideSaveTrackingEvent(trackingEventInfo);
        }

        /// <summary>
        /// Returns this so the call can be chained.
        /// </summary>
        protected override TrackingEventManager OnSetClientIdentity(ClientIdentityInfo clientIdentity)
        {
            _clientIdentity = clientIdentity;
            return this;
        }

        /// <summary>
        /// CreateSubKey opens the path, creating it if needed. SetValue replaces any value already
        /// stored under the same index.
        /// </summary>
        private static bool SaveTrackingEventEncodedDataToHkcu(string index, string encodedData)
        {
            if (string.IsNullOrWhiteSpace(index) || string.IsNullOrWhiteSpace(encodedData))
            {
                return false;
            }

            using (var hklm = Win32Registry.Key.OpenBaseKey(Win32Registry.Hive.CurrentUser, Win32Registry.View.Default))
            using (var subKey = hklm.CreateSubKey(RelativeKeyPath, Win32Registry.KeyPermissionCheck.ReadWriteSubTree))
            {
                if (subKey == null)
                {
                    return false;
                }

                subKey.SetValue(index, encodedData, Win32Registry.ValueKind.String);
            }

            return true;
        }
    }
}
