/*
 * Data types for space signage: a serializable wrapper around an array of signage records, each
 * tying a signage object to a room, media URL, owner and extra data, plus the event types raised
 * on the EventBus.
 */
using System;
using UnityEngine;

namespace VRMeeting.SpaceSignage
{
    [Serializable]
    public class SpaceSignageDataArray
    {
        public SpaceSignageData[] signageObjects;
    }

    [Serializable]
    public class SpaceSignageData
    {
        public string id = "";
        public string signageObjId = "";
        public string roomToken = "";
        public string mediaUrl = "";
        public string ownerId = "";
        public string extraData = "";
    }

    /// <summary>
    /// SpaceSignageController consumes this event, matching roomToken and objID and loading
    /// imageURL; it does not read extraData.
    /// </summary>
    public class SpaceSignageUpdateEvent
    {
        public readonly string roomToken;
        public readonly string objID;
        public readonly string imageURL;
        public readonly string extraData;

        public SpaceSignageUpdateEvent(string sRoomToken, string sObjID, string sImageURL, string sExtraData)
        {
            roomToken = sRoomToken;
            objID = sObjID;
            imageURL = sImageURL;
            extraData = sExtraData;
        }
    }

    public class SpaceSignageInitializedEvent
    {

    }
}
