/*
 * Whiteboard pen button view; adds nothing to PDSIToolButtonMenuView.
 */
namespace VRMeeting.SyncMenu.Tool
{
    public class PDSWhiteboardPenButtonMenuView : PDSIToolButtonMenuView
    {
    }
}
