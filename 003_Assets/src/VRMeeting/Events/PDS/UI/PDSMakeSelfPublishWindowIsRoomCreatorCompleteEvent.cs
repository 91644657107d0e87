namespace VRMeeting.Events.PDS.UI
{
    /// <summary> The windows that I published were marked. </summary>
    public class PDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent
    {
        /// <summary>
        /// No data. It only signals that the marking asked for by
        /// PDSMakeSelfPublishWindowIsRoomCreatorEvent is done.
        /// </summary>
        public PDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent()
        {
        }
    }
}
