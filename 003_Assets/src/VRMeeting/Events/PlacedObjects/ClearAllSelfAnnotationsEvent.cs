namespace VRMeeting.Events.PlacedObjects
{
    /// <summary>
    /// Carries no data; the event type alone is the request.
    /// </summary>
    public class ClearAllSelfAnnotationsEvent
    {
        public ClearAllSelfAnnotationsEvent()
        {
        }
    }
}
