using System;

namespace VRMeeting.Events.Multiplayer.HostControl
{
    // Host control locks of every user of the room.
    [Serializable]
    public class HostControlAllIndUserStatusData
    {
        /// <summary>
        /// The field name is part of the serialized form; renaming it changes the data shape.
        /// </summary>
        public HostControlIndividualUserStatusData[] usersStatus;
    }
}
