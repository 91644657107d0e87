namespace VRMeeting.Events.AR
{
    // The headset's pass through (the real room seen through the cameras) was turned on.
    public class EnablePassThroughEvent
    {
    }
}
