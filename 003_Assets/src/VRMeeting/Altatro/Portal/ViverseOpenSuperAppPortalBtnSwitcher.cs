namespace VRMeeting.Altatro.Portal
{
    // The open portal button switcher under its Viverse name.
    public class ViverseOpenSuperAppPortalBtnSwitcher : AltatroOpenSuperAppPortalBtnSwitcher
    {
    }
}
