namespace VRMeeting.Altatro.Portal
{
    // The super app portal under its Viverse name.
    public class ViverseSuperAppPortalController : AltatroSuperAppPortalController
    {
    }
}
