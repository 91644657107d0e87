namespace VRMeeting.Events.PlacedObjects
{
    /// <summary>
    /// Has no fields; the request pairs by name with ReturnSharedModelPlacedInfosEvent.
    /// </summary>
    public class RetrieveSharedModelPlacedInfosEvent
    {
        public RetrieveSharedModelPlacedInfosEvent()
        {
        }
    }
}
