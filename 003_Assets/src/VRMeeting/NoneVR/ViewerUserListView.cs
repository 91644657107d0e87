/*
 * An empty MenuView subclass that adds no fields or behavior.
 */
using VRMeeting.Menu;

namespace VRMeeting.NoneVR {
    public class ViewerUserListView : MenuView {

    }
}
