using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// One 3D model of a meeting room as the server returns it; data is the model state json.
    /// </summary>
    [Serializable]
    public class ModelRootData : UpdateContentRoomDataCoOwnerIds
    {
        /// <summary>
        /// Other fields come from UpdateContentRoomDataCoOwnerIds; only these two are added here.
        /// </summary>
        public bool isPublishedByRoomCreator;
        public string displayGroup;
    }
}
