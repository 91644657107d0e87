/*
 * Empty signal event on which VRMeetingNpcController stops its NPC's audio.
 */
namespace VRMeeting.Npc.Event {
  public class NpcResetToStartEvent {
    public NpcResetToStartEvent() {
    }
  }
}
