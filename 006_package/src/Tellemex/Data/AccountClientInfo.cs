using System;
using UnityEngine;

namespace Tellemex.Data
{
    /// <summary>
    /// For getAccountClientInfo method. It can be optained by Tellemex.Core.TellemexAPI.GetAccountClientInfo()
    /// </summary>
    [Serializable]
    public class AccountClientInfo
    {
        /// <summary>
        /// Unity serialization matches fields to JSON keys by name, so renaming a field stops it
        /// from being filled.
        /// </summary>
        [SerializeField] public string clientId; // The OpenID Connect Client ID.
        [SerializeField] public string scope; // The authorized OpenID Connect scope.
        public override string ToString() { return "AccountClientInfo: clientId=" + clientId + ", scope=" + scope; }
    }
}
