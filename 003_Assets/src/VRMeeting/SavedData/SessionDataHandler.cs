using UnityEngine;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Multiplayer;
using VRMeeting.Session;

namespace VRMeeting.SavedData
{
    // The data of the current session: the room, the custom scene and the business space.
    public class SessionDataHandler : MonoBehaviour
    {
        private FileRoomData currentFileRoomData;
        private MeetingRoomData currentMeetingRoomData;
        private VRMeeting.Data.CustomSceneConfigData currentCustomSceneData;
        private DynamicSessionData currentVfbDynamicSessionData;
        private VfbSpaceInfo currentVfbSpaceData;

        public FileRoomData CurrentFileRoomData
        {
            get { return currentFileRoomData; }
        }

        public MeetingRoomData CurrentMeetingRoomData
        {
            get { return currentMeetingRoomData; }
        }

        public VRMeeting.Data.CustomSceneConfigData CurrentCustomSceneData
        {
            get { return currentCustomSceneData; }
        }

        public DynamicSessionData CurrentVfbDynamicSessionData
        {
            get { return currentVfbDynamicSessionData; }
        }

        public VfbSpaceInfo CurrentVfbSpaceData
        {
            get { return currentVfbSpaceData; }
        }

        /// <summary>
        /// Null is accepted and clears the room data. The log shows only whether data was set,
        /// never its content.
        /// </summary>
        public void SetFileRoomData(FileRoomData fileRoomData)
        {
            Debug.Log("[SessionDataHandler][SetFileRoomData] " + (fileRoomData == null ? "null" : "set"));
            currentFileRoomData = fileRoomData;
        }

        /// <summary>
        /// This always replaces the meeting room data with a new object. Nothing from an earlier
        /// call is kept.
        /// </summary>
        public void CreateMeetingRoomData(string roomId, string password, MultiplayerServer multiplayerServer)
        {
            Debug.Log("[SessionDataHandler][CreateMeetingRoomData] server: " + multiplayerServer);
            currentMeetingRoomData = new MeetingRoomData(roomId, password, multiplayerServer);
        }

        public void SetCustomSceneData(VRMeeting.Data.CustomSceneConfigData customSceneData)
        {
            currentCustomSceneData = customSceneData;
        }

        /// <summary>
        /// Only the custom scene is cleared. The room, meeting and business space data stay.
        /// </summary>
        public void ClearCustomSceneData()
        {
            currentCustomSceneData = null;
        }

        public void SetVfbDynamicSessionData(DynamicSessionData dynamicSessionData)
        {
            currentVfbDynamicSessionData = dynamicSessionData;
        }

        public void SetVfbSpaceInfo(VfbSpaceInfo spaceInfo)
        {
            currentVfbSpaceData = spaceInfo;
        }

        // The address of the US area of the meeting storage service for this room; the room's own area address or the server's base url when it has none.
        public string GetUsAddress()
        {
            if (currentFileRoomData != null)
            {
                if (currentFileRoomData.areaList != null)
                {
                    for (int i = 0; i < currentFileRoomData.areaList.Length; i++)
                    {
                        AreaVsAddressData areaData = currentFileRoomData.areaList[i];
                        // Null entries and US entries without an address are skipped. The first US
                        // entry with an address wins.
                        if (areaData != null && areaData.area == MeetingRoomArea.US && !string.IsNullOrEmpty(areaData.address))
                        {
                            return areaData.address;
                        }
                    }
                }
                // This fallback takes the room's own area address whatever its area is.
                if (!string.IsNullOrEmpty(currentFileRoomData.areaAddress))
                {
                    return currentFileRoomData.areaAddress;
                }
            }

            // This is reached with no room data or no usable address. If both the base url and the
            // login server url are empty, the result is empty.
            WebRequestManager webRequestManager = WebRequestManager.Instance;
            string url = webRequestManager.GetBaseUrl();
            if (string.IsNullOrEmpty(url))
            {
                url = webRequestManager.LoginServerUrl;
            }
            return url;
        }

        /// <summary>
        /// This resets all five values, including the custom scene, so every getter returns null
        /// afterwards.
        /// </summary>
        public void ClearSessionData()
        {
            Debug.Log("[SessionDataHandler][ClearSessionData]");
            currentFileRoomData = null;
            currentMeetingRoomData = null;
            currentCustomSceneData = null;
            currentVfbDynamicSessionData = null;
            currentVfbSpaceData = null;
        }
    }
}
