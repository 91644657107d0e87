using System;
using UnityEngine;

namespace VRMeeting.Altatro.Portal
{
    // Super app portal data with the channel information of a Viverse room.
    [Serializable]
    public class ViverseSuperAppPortalModel : AltatroSuperAppPortalModel
    {
        /// <summary>
        /// Only the full constructor sets these channel fields. The copy constructor leaves every
        /// one of them null.
        /// </summary>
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

        // Copy of a plain portal model, without channel information.
        public ViverseSuperAppPortalModel(AltatroSuperAppPortalModel source)
        {
            // Copies the base portal fields one by one. Unlike the full constructor, where the
            // optional channel strings default to empty, this leaves all channel fields null.
            RoomId = source.RoomId;
            RoomToken = source.RoomToken;
            Password = source.Password;
            sceneKey = source.sceneKey;
            LanuncherScene = source.LanuncherScene;
            IntentPackage = source.IntentPackage;
            IntentActivity = source.IntentActivity;
            IntentExtraKey = source.IntentExtraKey;
            IntentExtraMsg = source.IntentExtraMsg;
            Uri = source.Uri;
            OpenByUi = source.OpenByUi;
            OpenOnPosition = source.OpenOnPosition;
            OpenOnRotation = source.OpenOnRotation;
            PortalTexture = source.PortalTexture;
        }

        /// <summary>
        /// refChannelId is the only optional string that defaults to null; the other optional
        /// strings default to empty. This constructor does not touch LanuncherScene, the Intent
        /// fields, OpenByUi or PortalTexture.
        /// </summary>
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
