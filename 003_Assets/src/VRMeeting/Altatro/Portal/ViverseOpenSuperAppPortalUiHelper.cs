namespace VRMeeting.Altatro.Portal
{
    // The open portal button helper under its Viverse name.
    public class ViverseOpenSuperAppPortalUiHelper : AltatroOpenSuperAppPortalUiHelper
    {
    }
}
