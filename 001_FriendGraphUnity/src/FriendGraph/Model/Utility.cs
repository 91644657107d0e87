using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FriendGraph.Model
{
    /// <summary>Helpers shared by the sessions and the request managers.</summary>
    public static class Utility
    {
        /// <summary>
        /// Keys have the form "service/hostType" (see HostKey). A later SetHost for the same pair
        /// overwrites the earlier one.
        /// </summary>
        private static readonly Dictionary<string, string> _hosts = new Dictionary<string, string>();

        /// <summary>Set the host name (and port) used for a service on a host type.</summary>
        public static void SetHost(Configs.BE_ServiceType serviceType, Configs.BE_HostType hostType, string host)
        {
            _hosts[HostKey(serviceType, hostType)] = host;
        }

        /// <summary>Point every service on every host type at the service address of the app's server setting
        /// (its scheme gives the protocols).</summary>
        public static void SetServiceUrl(string url)
        {
            // A null or empty url leaves the hosts and protocols already set.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            // Throws UriFormatException for a relative or malformed url.
            var uri = new Uri(url);
            Constants.HTTPS_PROTOCAL = uri.Scheme + "://";
            // Any scheme other than https, http included, gives ws.
            Constants.WS_PROTOCAL = uri.Scheme == Uri.UriSchemeHttps ? "wss" : "ws";
            foreach (Configs.BE_ServiceType serviceType in Enum.GetValues(typeof(Configs.BE_ServiceType)))
            {
                foreach (Configs.BE_HostType hostType in Enum.GetValues(typeof(Configs.BE_HostType)))
                {
                    // Every service on every host type gets the same authority, overwriting
                    // earlier SetHost calls.
                    SetHost(serviceType, hostType, uri.Authority);
                }
            }
        }

        /// <summary>Host name of a service on a host type, as set with SetHost.</summary>
        public static string GetHost(Configs.BE_ServiceType serviceType, Configs.BE_HostType hostType)
        {
            // A stored empty host counts as unset.
            if (_hosts.TryGetValue(HostKey(serviceType, hostType), out string host) && !string.IsNullOrEmpty(host))
            {
                return host;
            }
            Debug.LogWarning($"[FriendGraph.Utility] no host set for {serviceType}/{hostType}");
            // A missing host only warns and falls back, so requests go to localhost instead of
            // failing.
            return "localhost";
        }

        private static string HostKey(Configs.BE_ServiceType serviceType, Configs.BE_HostType hostType)
        {
            // Enum names joined by a slash, so renaming an enum member changes the key.
            return serviceType + "/" + hostType;
        }

        public static void CheckAccountID(string accountID)
        {
            if (string.IsNullOrEmpty(accountID))
            {
                throw ErrorResponseException.InvaidAccountIDException(accountID);
            }
        }

        public static void CheckBRARIBEXToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw ErrorResponseException.SDKException(SDKErrorCodes.InvaidBRARIBEXToken, "the token is empty");
            }
        }

        /// <summary>The account id of a user iri: its last path segment.</summary>
        public static string IriToAccountId(string iri)
        {
            if (string.IsNullOrEmpty(iri))
            {
                return iri;
            }
            // Trailing slashes are dropped first, so ".../users/abc/" gives "abc". An iri with no
            // slash is returned whole, and null or empty is returned as given.
            string trimmed = iri.TrimEnd('/');
            int index = trimmed.LastIndexOf('/');
            return index >= 0 ? trimmed.Substring(index + 1) : trimmed;
        }

        public static bool IsValidJson(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            text = text.Trim();
            // JToken.Parse also accepts bare values such as 42 or true. This check keeps only
            // objects and arrays, and skips the parse cost for other text.
            if (!(text.StartsWith("{") && text.EndsWith("}")) && !(text.StartsWith("[") && text.EndsWith("]")))
            {
                return false;
            }
            try
            {
                JToken.Parse(text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Copy the serialized fields of source into a new T.</summary>
        public static T SerializationOverwrite<T>(object source) where T : new()
        {
            // A null source still yields a new T holding default values.
            T result = new T();
            if (source != null)
            {
                // Only fields JsonUtility serializes are copied (public or SerializeField);
                // properties and dictionaries are not.
                JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(source), result);
            }
            return result;
        }
    }
}
