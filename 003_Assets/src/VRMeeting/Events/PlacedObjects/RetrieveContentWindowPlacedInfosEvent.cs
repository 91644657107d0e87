namespace VRMeeting.Events.PlacedObjects
{
    /// <summary>
    /// Has no fields; the event type alone is the request.
    /// </summary>
    public class RetrieveContentWindowPlacedInfosEvent
    {
        public RetrieveContentWindowPlacedInfosEvent()
        {
        }
    }
}
