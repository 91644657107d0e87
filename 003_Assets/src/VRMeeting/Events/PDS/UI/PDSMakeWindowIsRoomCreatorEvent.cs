namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Marks one window as published by the room creator. </summary>
    public class PDSMakeWindowIsRoomCreatorEvent
    {
        /// <summary>
        /// Guid of the single window whose flag is set.
        /// </summary>
        public readonly string windowGuid;
        /// <summary>
        /// The value to set for that window, either true or false.
        /// </summary>
        public readonly bool isPublishedByRoomCreator;

        public PDSMakeWindowIsRoomCreatorEvent(string windowGuid, bool isPublishedByRoomCreator)
        {
            this.windowGuid = windowGuid;
            this.isPublishedByRoomCreator = isPublishedByRoomCreator;
        }
    }
}
