using System;
using VRMeeting.Security;

namespace VRMeeting.Session
{
    /// <summary>
    /// The meeting (file) room the backend answers when the user joins a room: token, owner, scene, server area and limits.
    /// </summary>
    [Serializable]
    public class FileRoomData
    {
        public string id;
        public string token;
        public long lastAccessTime;
        public string roomId;
        public string password;
        public string guestCode;
        public string description;
        public bool success;
        public bool isHost;
        public string customScene;
        public string error;
        public string areaAddress;
        public string area;
        /// <summary>
        /// Pairs each area with its server address, besides the single area and areaAddress.
        /// </summary>
        public AreaVsAddressData[] areaList;
        /// <summary>
        /// Both decrypt methods use key and iv; they are passed to SecurityUtils unchanged, null
        /// included.
        /// </summary>
        public string key;
        public string iv;
        public int maxNumberCanJoin;
        public string webViewServer;
        public string virtualDesktopServer;
        public string webViewStreamingUrl;
        public bool isPersonal;
        public bool isPersonalOffice;
        public string ownerName;
        public string creator;
        public string roomType;
        public long startTime;
        public long endTime;
        public float telColLength;
        public float telColWidth;
        public bool showGroundMesh;
        public bool permanentPublicWindows;
        public bool isPerformanceMeetingRoom;
        /// <summary>
        /// This is unsigned, so values above int.MaxValue do not fit an int.
        /// </summary>
        public uint agoraUid;
        public string performanceRole;
        public string displayGroup;
        /// <summary>
        /// It starts at -1, not 0, so an unset value can be told apart from id 0.
        /// </summary>
        public long ugcSceneId = -1;

        /// <summary>
        /// Decrypt a string with the key and iv of this room.
        /// </summary>
        public string DecryptString(string inStr)
        {
            return SecurityUtils.DecryptString(inStr, key, iv);
        }

        /// <summary>
        /// Uses the same key and iv as DecryptString; only the SecurityUtils method called differs.
        /// </summary>
        public string DecryptString2(string inStr)
        {
            return SecurityUtils.DecryptString2(inStr, key, iv);
        }
    }
}
