/*
 * Carries a SubMenuController reference in a readonly field set by its only constructor.
 */
using VRMeeting.Menu;
namespace VRMeeting.Events.UI
{
    public class BigScreenSharingMenuCloseBtnClickedEvent
    {
        public readonly SubMenuController subMenuController;
        public BigScreenSharingMenuCloseBtnClickedEvent(SubMenuController subMenuController)
        {
            this.subMenuController = subMenuController;
        }
    }
}
