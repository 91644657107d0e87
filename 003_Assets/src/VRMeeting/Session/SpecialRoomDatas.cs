using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// The private special rooms of the signed-in user, as the backend answers them.
    /// </summary>
    [Serializable]
    public class SpecialRoomDatas
    {
        /// <summary>
        /// One entry per room; the array follows the rooms key of the answer.
        /// </summary>
        public FileRoomData[] rooms;
    }
}
