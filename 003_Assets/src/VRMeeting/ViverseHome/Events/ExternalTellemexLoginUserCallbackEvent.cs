namespace VRMeeting.ViverseHome.Events
{
    // Raised when the external account sign-in called back.
    public class ExternalTellemexLoginUserCallbackEvent
    {
    }
}
