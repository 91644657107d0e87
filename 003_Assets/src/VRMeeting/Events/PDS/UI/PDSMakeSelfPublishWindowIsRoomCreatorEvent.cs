namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Marks the windows that I published as published by the room creator. </summary>
    public class PDSMakeSelfPublishWindowIsRoomCreatorEvent
    {
        /// <summary>
        /// One flag for all of my windows. Unlike PDSMakeWindowIsRoomCreatorEvent, no guid picks a
        /// single window.
        /// </summary>
        public readonly bool isPublishedByRoomCreator;

        public PDSMakeSelfPublishWindowIsRoomCreatorEvent(bool isPublishedByRoomCreator)
        {
            this.isPublishedByRoomCreator = isPublishedByRoomCreator;
        }
    }
}
