using UnityEngine;

namespace VRAvatar.Networking
{
    /// <summary>
    /// Server addresses of the avatar and account services for one environment
    /// </summary>
    [CreateAssetMenu(fileName = "ServerUrlSettings", menuName = "VRAvatar/Server Url Settings")]
    public class ServerUrlSettings : ScriptableObject
    {
        /// <summary>
        /// All addresses default to empty, so an unfilled asset yields empty base urls.
        /// ViveAccountHandler copies these in Awake.
        /// </summary>
        [SerializeField] private string avatarDataApiBase = string.Empty;
        [SerializeField] private string accountDomain = string.Empty;
        [SerializeField] private string profileDomain = string.Empty;
        [SerializeField] private string accountTellemexDomain = string.Empty;
        [SerializeField] private string enterpriseDomain = string.Empty;

        /// <summary>
        /// The setters write the serialized fields, so in the editor a change made during play
        /// stays in the asset.
        /// </summary>
        public string AvatarDataApiBase { get { return avatarDataApiBase; } set { avatarDataApiBase = value; } }
        public string AccountDomain { get { return accountDomain; } set { accountDomain = value; } }
        public string ProfileDomain { get { return profileDomain; } set { profileDomain = value; } }
        public string AccountTellemexDomain { get { return accountTellemexDomain; } set { accountTellemexDomain = value; } }
        public string EnterpriseDomain { get { return enterpriseDomain; } set { enterpriseDomain = value; } }
    }
}
