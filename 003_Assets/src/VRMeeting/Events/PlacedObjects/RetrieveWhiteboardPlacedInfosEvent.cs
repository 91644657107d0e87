namespace VRMeeting.Events.PlacedObjects
{
    /// <summary>
    /// Has no fields; the request pairs by name with ReturnWhiteboardPlacedInfosEvent.
    /// </summary>
    public class RetrieveWhiteboardPlacedInfosEvent
    {
        public RetrieveWhiteboardPlacedInfosEvent()
        {
        }
    }
}
