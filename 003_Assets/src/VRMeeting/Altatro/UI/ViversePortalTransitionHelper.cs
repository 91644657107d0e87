namespace VRMeeting.Altatro.UI
{
    // The portal transition helper under its Viverse name.
    public class ViversePortalTransitionHelper : AltatroPortalTransitionHelper
    {
    }
}
