/*
 * File browser button view; adds nothing to PDSIPanelButtonMenuView.
 */
namespace VRMeeting.SyncMenu.Panel
{
    public class PDSFilePanelButtonMenuView : PDSIPanelButtonMenuView
    {
    }
}
