namespace VRMeeting.Altatro
{
    // The VFB device under its Altatro name.
    public class AltatroForBusinessDevice : ViverseForBusinessDevice
    {
    }
}
