/*
 * Serializable data holders for server configuration: a list of per-location endpoint records with
 * an "active" selector string, plus a record holding a client version string. These classes have
 * no logic. Their public fields are filled by Unity serialization, so the field names must match
 * the keys in the source data.
 */
using UnityEngine;
using System;

namespace VRMeeting
{
    [Serializable]
    public class ServerLocationConfigSets
    {
        public ServerLocationConfig[] serverSets;
        public string active;

        /// <summary>
        /// The empty constructor leaves serverSets and active null until deserialization or
        /// assignment fills them.
        /// </summary>
        public ServerLocationConfigSets()
        {
            
        }

    }

    [Serializable]
    public class ServerLocationConfig
    {
        public string location;
        public string loginServerUrl;
        public string accessAvatarDataUrl;
        public string cloudStorageStatusUrl;
        public string meetingareaselectorUrl;
        public string customSceneUrl;
        public string proxyUrl;
        public string omcUrl;
        public string photonServer;
        public string omcEnterPublicSpaceUrlPrefix;
        public string logShipperUrl;
        public string communityServiceUrl;
        public string aiNpcUrl;
        public string speechToTextUrl;
        public string naturalLanguageUrl;

        /// <summary>
        /// Every endpoint string stays null unless the loaded data supplies it.
        /// </summary>
        public ServerLocationConfig()
        {
            
        }
    }

    [Serializable]
    public class ClientVersionData
    {
        public string version;
    }    

}//end of namespace
