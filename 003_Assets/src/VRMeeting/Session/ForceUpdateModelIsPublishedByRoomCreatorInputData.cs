using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to mark the models of a room as published (or not) by the room creator.
    /// </summary>
    [Serializable]
    public class ForceUpdateModelIsPublishedByRoomCreatorInputData
    {
        public long[] ids;
        public string belongRoomToken;
        public bool isPublishedByRoomCreator;
    }
}
