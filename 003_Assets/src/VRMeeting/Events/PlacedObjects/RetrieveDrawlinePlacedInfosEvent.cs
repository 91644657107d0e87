namespace VRMeeting.Events.PlacedObjects
{
    /// <summary>
    /// Has no fields; the request pairs by name with ReturnDrawlinePlacedInfosEvent.
    /// </summary>
    public class RetrieveDrawlinePlacedInfosEvent
    {
        public RetrieveDrawlinePlacedInfosEvent()
        {
        }
    }
}
