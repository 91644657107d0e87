using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to update (with data) or remove a 3D model of a meeting room.
    /// </summary>
    [Serializable]
    public class UpdateOrRemoveContentRoomModelInput : UpdateContentRoomData
    {
        /// <summary>
        /// Adds the model id to the room id, token and data of the base request.
        /// </summary>
        public long id;
    }
}
