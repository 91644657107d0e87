namespace VRMeeting.Events.AppEvents
{
    /// <summary>
    /// Asks to close the portal of the super app.
    /// </summary>
    public class ViverseCloseSuperAppPortalEvent
    {
    }
}
