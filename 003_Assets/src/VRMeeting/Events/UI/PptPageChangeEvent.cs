/*
 * Carries one readonly PptMenuModel.PageAct value that names the page action.
 */
using VRMeeting.Menu;

namespace VRMeeting.Events.UI {
    public class PptPageChangeEvent {
        public readonly PptMenuModel.PageAct pageAct;

        public PptPageChangeEvent(PptMenuModel.PageAct pageAct) {
            this.pageAct = pageAct;
        }
    }
}
