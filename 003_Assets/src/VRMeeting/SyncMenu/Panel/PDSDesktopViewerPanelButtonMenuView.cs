/*
 * Desktop viewer button view; adds nothing to PDSIPanelButtonMenuView.
 */
namespace VRMeeting.SyncMenu.Panel
{
    public class PDSDesktopViewerPanelButtonMenuView : PDSIPanelButtonMenuView
    {
    }
}
