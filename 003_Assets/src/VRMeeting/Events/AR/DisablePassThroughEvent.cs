namespace VRMeeting.Events.AR
{
    // The headset's pass through was turned off.
    public class DisablePassThroughEvent
    {
    }
}
