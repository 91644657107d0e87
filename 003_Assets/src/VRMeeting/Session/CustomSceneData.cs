using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to set the custom scene of a meeting room.
    /// </summary>
    [Serializable]
    public class CustomSceneData
    {
        /// <summary>
        /// The room is named by token here, not by room ID.
        /// </summary>
        public string roomToken;
        public string customScene;
    }
}
