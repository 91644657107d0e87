namespace VRMeeting.TrackerControlledObject.Event
{
    // Show the objects that follow the trackers.
    public class EnableTrackerObjectEvent
    {
    }
}
