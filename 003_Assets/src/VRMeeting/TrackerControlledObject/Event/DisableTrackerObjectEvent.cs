namespace VRMeeting.TrackerControlledObject.Event
{
    // Hide the objects that follow the trackers.
    public class DisableTrackerObjectEvent
    {
    }
}
