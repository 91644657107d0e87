/*
 * Declares an empty menu view type deriving from PDSContentWindowBaseMenuView.
 */
namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowModelMenuView : PDSContentWindowBaseMenuView
    {
    }
}
