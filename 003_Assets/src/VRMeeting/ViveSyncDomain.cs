using System;

namespace VRMeeting
{
    /// <summary>
    /// The web service domain (scheme, host and port, ending with "/") of a server url such as the login server url.
    /// </summary>
    public static class ViveSyncDomain
    {
        public static string GetWebServiceDomain(string inServerUrl)
        {
            if (string.IsNullOrEmpty(inServerUrl))
            {
                return string.Empty;
            }

            Uri uri;
            if (!Uri.TryCreate(inServerUrl, UriKind.Absolute, out uri))
            {
                // A relative or malformed url comes back unchanged, without the trailing "/".
                return inServerUrl;
            }

            return uri.GetLeftPart(UriPartial.Authority) + "/";
        }
    }
}
