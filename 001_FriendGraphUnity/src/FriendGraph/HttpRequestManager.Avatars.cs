using Cysharp.Threading.Tasks;
using FriendGraph.Model;

namespace FriendGraph
{
    public partial class HttpRequestManager
    {
        /// <summary>Base url of the user profile sync service (avatars), from the manager's host setting.</summary>
        public string HostNameSync
        {
            get
            {
                FriendGraphManager manager = Singleton<FriendGraphManager>.Instance;
                // Without a manager or its Configs, the CUSTOM host names set by the app are used.
                Configs.BE_HostType hostType = manager != null && manager.Configs != null ? manager.Configs.SyncHost : Configs.BE_HostType.CUSTOM;
                return Constants.HTTPS_PROTOCAL + Utility.GetHost(Configs.BE_ServiceType.Sync, hostType);
            }
        }

        /// <summary>The avatar pictures (head icon, snapshot) of the given accounts.</summary>
        internal async UniTask<AvatarList> GetUserAvatars(IUserCertification session, string[] accountIds)
        {
            AvatarList result = new AvatarList();
            // Null or empty ids return an empty list without sending a request.
            if (accountIds == null || accountIds.Length == 0)
            {
                return result;
            }

            string api = $"{HostNameSync}/api/user-profile-sync/v1/avatars/get";
            // The account ids are sent under the JSON key tellemexIds.
            return await PostJsonRequestWithResponse(session, api, new { tellemexIds = accountIds }, result);
        }
    }
}
