/*
 * Empty type, so sending it is the entire signal.
 */
namespace VRMeeting.Events.UI {

    public class AltatroAgendaHideSoundEvent {

        public AltatroAgendaHideSoundEvent() {
        }
    }
}
