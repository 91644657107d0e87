using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Assistant
{
    /// <summary>
    /// The rooms the assistant can take the user to by name (loaded from Resources).
    /// </summary>
    public class RoomDatabase : ScriptableObject
    {
        /// <summary>
        /// Serializable so the entries can be edited and stored in the asset.
        /// </summary>
        [Serializable]
        public class PortalRoom
        {
            public string RoomName;
            public string RoomId;
            public string RoomToken;
            public string Password;
            public string SceneKey;
        }

        /// <summary>
        /// Starts empty, so a new asset has no rooms instead of a null list.
        /// </summary>
        public List<PortalRoom> PortalRooms = new List<PortalRoom>();
    }
}
