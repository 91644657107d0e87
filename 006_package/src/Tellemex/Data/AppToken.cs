/*
 * Holds the fields of an app token response for JsonUtility to fill, with a ToString that lists
 * them without accountId or accessToken.
 */
using System;
using UnityEngine;

namespace Tellemex.Data
{
    /// <summary>
    /// For requestAppToken method. It can be optained by Tellemex.Core.TellemexAPI.RequestAppToken()
    /// </summary>
    [Serializable]
    public class AppToken
    {
        [SerializeField] public string accountId;
        [SerializeField] public string clientId;
        [SerializeField] public string tokenType;
        [SerializeField] public string accessToken;
        /// <summary>
        /// Kept as a string, so a caller needing the seconds as a number must parse it.
        /// </summary>
        [SerializeField] public string expiresInSec;
        [SerializeField] public string scope;
        [SerializeField] public string authCodeUrl;
        public override string ToString() { return "AppToken: clientId=" + clientId + ",tokenType=" + tokenType + ", expiresInSec=" + expiresInSec + ", scope=" + scope + ", authCodeUrl=" + authCodeUrl; }
    }
}
