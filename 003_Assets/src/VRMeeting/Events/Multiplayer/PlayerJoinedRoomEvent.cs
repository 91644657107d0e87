namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the local player joined a room. usersId holds every player in the room.
    /// </summary>
    public class PlayerJoinedRoomEvent
    {
        public readonly string[] usersId;
        /// <summary>
        /// Lets handlers treat a join that follows a device resume differently from an ordinary
        /// join.
        /// </summary>
        public readonly bool isDeviceResume;

        public PlayerJoinedRoomEvent(string[] usersId, bool isDeviceResume)
        {
            this.usersId = usersId;
            this.isDeviceResume = isDeviceResume;
        }
    }
}
