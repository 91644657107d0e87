/*
 * Declares an empty menu view type deriving from PDSUiStackObjView, adding no members.
 */
namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowBaseMenuView : PDSUiStackObjView
    {
    }
}
