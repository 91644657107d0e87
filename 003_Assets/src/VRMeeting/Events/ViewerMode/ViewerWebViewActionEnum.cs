/*
 * Actions for the viewer web view; None, which is zero, means no action.
 */
namespace VRMeeting.Events.ViewerMode
{
    public enum ViewerWebViewActionEnum
    {
        None = 0,
        CreateAccount,
        BackToHome
    }
}
