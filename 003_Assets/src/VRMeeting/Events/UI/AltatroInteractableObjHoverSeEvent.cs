/*
 * A marker with no data and a constructor that takes no arguments.
 */
namespace VRMeeting.Events.UI {

    public class AltatroInteractableObjHoverSeEvent {

        public AltatroInteractableObjHoverSeEvent() {
        }
    }
}
