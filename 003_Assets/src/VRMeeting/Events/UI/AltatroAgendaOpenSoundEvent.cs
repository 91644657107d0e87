/*
 * Carries nothing, so only the type reaches the receiver.
 */
namespace VRMeeting.Events.UI {

    public class AltatroAgendaOpenSoundEvent {

        public AltatroAgendaOpenSoundEvent() {
        }
    }
}
