using System;
using UnityEngine;

namespace VRAvatar.Networking
{
    /// <summary>
    /// Server addresses for each environment (product or staging, global or China); Reload applies the selected one
    /// </summary>
    [CreateAssetMenu(fileName = "ServerUrlSettingsWithSelection", menuName = "VRAvatar/Server Url Settings With Selection")]
    public class ServerUrlSettingsWithSelection : ServerUrlSettings
    {
        public enum ServerOption
        {
            /// <summary>
            /// Unity stores enum fields as ints, so reordering or inserting members changes which
            /// environment saved assets select.
            /// </summary>
            ProductGlobal = 0,
            ProductChina,
            StagingGlobal,
            StagingChina,
        }

        [Serializable]
        public class ServerUrlSet
        {
            public ServerOption option;
            public string avatarDataApiBase = string.Empty;
            public string accountDomain = string.Empty;
            public string profileDomain = string.Empty;
            public string accountTellemexDomain = string.Empty;
            public string enterpriseDomain = string.Empty;
        }

        public ServerOption serverOption = ServerOption.ProductGlobal;

        /// <summary>
        /// Starts empty, so Reload only warns until sets are added.
        /// </summary>
        [SerializeField] private ServerUrlSet[] serverUrlSets = new ServerUrlSet[0];

        /// <summary>
        /// Applies the addresses of the selected environment; nothing changes if it has none
        /// </summary>
        public void Reload()
        {
            // The first set whose option matches wins, so later duplicates are ignored. Null
            // entries are skipped and a null array acts as empty.
            ServerUrlSet selected = Array.Find(serverUrlSets ?? new ServerUrlSet[0], set => set != null && set.option == serverOption);
            if (selected == null)
            {
                Debug.LogWarning("[ServerUrlSettingsWithSelection::Reload] No server urls for " + serverOption);
                return;
            }
            // Writes through the base setters, so every reader of this asset sees the new
            // addresses.
            AvatarDataApiBase = selected.avatarDataApiBase;
            AccountDomain = selected.accountDomain;
            ProfileDomain = selected.profileDomain;
            AccountTellemexDomain = selected.accountTellemexDomain;
            EnterpriseDomain = selected.enterpriseDomain;
        }
    }
}
