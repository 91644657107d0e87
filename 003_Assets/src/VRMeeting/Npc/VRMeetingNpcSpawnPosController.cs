/*
 * Answers every RequestNpcSpawnPosEvent received while enabled by broadcasting a
 * ResponseNpcSpawnPosEvent that holds this object's transform as the NPC spawn point.
 */
using CommonComponent;

using UnityEngine;

using VRMeeting.Npc.Event;

namespace VRMeeting.Npc {
  public class VRMeetingNpcSpawnPosController : MonoBehaviour {
    private static readonly string TAG = "VRMeetingNpcSpawnPosController";

    private void OnEnable() {
      Debug.Log(TAG + "::OnEnable");
      EventBus.StartListeningEvent<RequestNpcSpawnPosEvent>(OnRequestNpcSpawnPos);
    }

    private void OnDisable() {
      EventBus.StopListeningEvent<RequestNpcSpawnPosEvent>(OnRequestNpcSpawnPos);
    }

    private void OnRequestNpcSpawnPos(RequestNpcSpawnPosEvent theEvent) {
      Debug.Log(TAG + "::OnRequestNpcSpawnPos");
      // The Transform reference itself is sent, so listeners read its current pose.
      EventBus.TriggerEvent(new ResponseNpcSpawnPosEvent(transform));
    }
  }
}
