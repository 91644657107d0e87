using System;
using UnityEngine;

namespace VRMeeting.Altatro.Portal
{
    // Super app portal data with the channel information of a Viverse room.
    [Serializable]
    public class ViverseSuperAppPortalModel : AltatroSuperAppPortalModel
    {
        public string channelCode;
        public string channelCategory;
        public string channelArea;
        public string channelRegion;
        public string channelName;
        public string refChannelId;
        public string channelLightPropUrlId;
        public string lightingIndex;

        public ViverseSuperAppPortalModel()
        {
        }

        public ViverseSuperAppPortalModel(string roomId, string roomToken, string password, string inSceneKey, Vector3 openOnPosition, Vector3 openOnRotation,
            string uri = "", string inChannelCode = "", string inChannelCategory = "", string inChannelArea = "", string inChannelRegion = "",
            string inChannelName = "", string inRefChannelId = null, string inChannelLightPropUrlId = "", string inLightingIndex = "")
        {
            RoomId = roomId;
            RoomToken = roomToken;
            Password = password;
            sceneKey = inSceneKey;
            OpenOnPosition = openOnPosition;
            OpenOnRotation = openOnRotation;
            Uri = uri;
            channelCode = inChannelCode;
            channelCategory = inChannelCategory;
            channelArea = inChannelArea;
            channelRegion = inChannelRegion;
            channelName = inChannelName;
            refChannelId = inRefChannelId;
            channelLightPropUrlId = inChannelLightPropUrlId;
            lightingIndex = inLightingIndex;
        }
    }
}
