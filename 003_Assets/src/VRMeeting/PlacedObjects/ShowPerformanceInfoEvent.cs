namespace VRMeeting.PlacedObjects
{
    /// <summary>
    /// Carries no data. Its type alone is the signal.
    /// </summary>
    public class ShowPerformanceInfoEvent
    {
        public ShowPerformanceInfoEvent()
        {
        }
    }
}
