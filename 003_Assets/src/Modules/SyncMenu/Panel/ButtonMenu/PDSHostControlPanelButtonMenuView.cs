namespace VRMeeting.SyncMenu.Panel
{
    public class PDSHostControlPanelButtonMenuView : PDSIPanelButtonMenuView
    {
    }
}
