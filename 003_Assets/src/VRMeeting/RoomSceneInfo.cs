using System;

namespace VRMeeting
{
    // A scene a meeting room can be booked with.
    [Serializable]
    public class RoomSceneInfo
    {
        /// <summary>
        /// Public fields, because [Serializable] serialization picks up fields, not properties.
        /// </summary>
        public string customSceneKey;
        public string title;
        public string description;
    }
}
