using FriendGraph.Model;

namespace FriendGraph
{
    /// <summary>Protocols, status codes and the community business hosts.</summary>
    public static class Constants
    {
        // Secure by default; a local test server may set "ws" and "http://".
        public static string WS_PROTOCAL = "wss";
        /// <summary>
        /// The prefix includes "://", because HostNameCommunity appends the host directly after it.
        /// </summary>
        public static string HTTPS_PROTOCAL = "https://";
        /// <summary>
        /// A long, so it compares directly with UnityWebRequest.responseCode.
        /// </summary>
        public const long HTTPStatusCodeOK = 200;

        // The business community hosts are the ones set for each host type (Utility.SetHost).
        public static string CBS_PRO_HOST => Utility.GetHost(Configs.BE_ServiceType.CommunityBusiness, Configs.BE_HostType.Production);
        public static string CBS_STG_HOST => Utility.GetHost(Configs.BE_ServiceType.CommunityBusiness, Configs.BE_HostType.Stage);
        public static string CBS_DEV_HOST => Utility.GetHost(Configs.BE_ServiceType.CommunityBusiness, Configs.BE_HostType.Development);
    }
}
