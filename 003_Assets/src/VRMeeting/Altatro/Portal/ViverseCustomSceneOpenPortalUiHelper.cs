namespace VRMeeting.Altatro.Portal
{
    // The custom scene open portal button helper under its Viverse name.
    public class ViverseCustomSceneOpenPortalUiHelper : AltatroCustomSceneOpenPortalUiHelper
    {
    }
}
