/*
 * Message carrying whether the error came from a UI action, false by default.
 */
namespace VRMeeting.Events.WebRequest{
    public class WebRequestEncounterErrorEvent{
        public readonly bool triggeredByUi;

        public WebRequestEncounterErrorEvent(bool triggeredByUi = false){
            this.triggeredByUi = triggeredByUi;
        }
    }
}
