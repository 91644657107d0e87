/*
 * Empty request event that VRMeetingNpcSpawnPosController answers with a ResponseNpcSpawnPosEvent.
 */
namespace VRMeeting.Npc.Event {
  public class RequestNpcSpawnPosEvent {
    public RequestNpcSpawnPosEvent() {
    }
  }
}
