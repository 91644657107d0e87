namespace VRMeeting.Events.PlacedObjects
{
    /// <summary>
    /// Has no fields; the request pairs by name with ReturnAnnotationPlacedInfosEvent.
    /// </summary>
    public class RetrieveAnnotationPlacedInfosEvent
    {
        public RetrieveAnnotationPlacedInfosEvent()
        {
        }
    }
}
