/*
 * Reply event carrying the responding spawn-point object's transform for NPC placement.
 */
using UnityEngine;

namespace VRMeeting.Npc.Event {
  public class ResponseNpcSpawnPosEvent {
    public Transform spawnTransform;

    public ResponseNpcSpawnPosEvent(Transform transform) {
      this.spawnTransform = transform;
    }
  }
}
