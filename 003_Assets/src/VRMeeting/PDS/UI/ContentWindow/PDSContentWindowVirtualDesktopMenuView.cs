namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// Menu view for virtual desktop windows; adds nothing to its base.
    /// </summary>
    public class PDSContentWindowVirtualDesktopMenuView : PDSContentWindowBaseMenuView
    {
    }
}
