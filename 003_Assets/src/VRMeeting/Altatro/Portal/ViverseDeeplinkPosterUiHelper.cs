namespace VRMeeting.Altatro.Portal
{
    // The deeplink poster helper under its Viverse name.
    public class ViverseDeeplinkPosterUiHelper : AltatroDeeplinkPosterUiHelper
    {
    }
}
