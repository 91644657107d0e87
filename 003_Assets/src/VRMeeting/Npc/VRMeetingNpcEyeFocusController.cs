/*
 * Each frame, picks the nearest avatar head among other players and the local user. It eases the
 * NPC's eye focus toward that avatar when it is closer than 5 units and within 30 degrees of the
 * NPC's forward. The resulting weight and target position are written to VRMeetingNpcController.
 */
using UnityEngine;

namespace VRMeeting.Npc {
  public class VRMeetingNpcEyeFocusController : MonoBehaviour {
    private VRMeetingNpcController npcController;

    private static readonly float LookAtSpeed = 5f;
    private static readonly float LookAtDistThreshold = 5.0f;
    private static readonly float LookAtAngleThreshold = 30f;

    private float ikWeight;

    private void Awake() {
      npcController = this.GetComponent<VRMeetingNpcController>();
      ikWeight = 0.0f;
    }

    private void Update() {
      Transform tempLookAtTrans;

      float minDist = float.MaxValue;
      string nearestUserId = string.Empty;
      var avatarList = VRMeetingAvatarManager.instance.OtherPlayersAvatars;
      foreach(var userId in avatarList.Keys) {
        float newDist = Vector3.Distance(avatarList[userId].avatarController.Head.position
                       , npcController.Head.position);
        if(newDist < minDist) {
          nearestUserId = userId;
          minDist = newDist;
        }
      }
      // The local user is checked after the others and wins only when strictly closer.
      if(VRMeetingAvatarManager.instance.SelfAvatar != null) {
        float selfDist = Vector3.Distance(npcController.Head.position
                       , VRMeetingAvatarManager.instance.SelfAvatar.avatarController.Head.position);
        if(selfDist < minDist) {
          nearestUserId = VRMeetingAvatarManager.instance.SelfAvatar.avatarController.UserId;
          minDist = selfDist;
        }
      }

      if(nearestUserId != string.Empty && minDist < LookAtDistThreshold) {
        if(VRMeetingAvatarManager.instance.SelfAvatar != null && nearestUserId == VRMeetingAvatarManager.instance.SelfAvatar.userId) {
          // For the local user, the OriginHmd transform is the target instead of the avatar head.
          tempLookAtTrans = VRMeetingAvatarManager.instance.SelfAvatar.avatarController.OriginHmd;
        }
        else {
          tempLookAtTrans = avatarList[nearestUserId].avatarController.Head;
        }
      }
      else {
        tempLookAtTrans = null;
      }

      if(tempLookAtTrans != null && Vector3.Angle(npcController.Forward, tempLookAtTrans.position - npcController.Head.position) < LookAtAngleThreshold) {
        if(ikWeight < 0.99f) {
          // Easing is scaled by frame time. At 50 fps, t is 5 × 0.02 = 0.1, so the weight goes 0,
          // 0.1, 0.19, and it snaps to 1 past 0.99 because Lerp never reaches it.
          ikWeight = Mathf.Lerp(ikWeight, 1.0f, LookAtSpeed * Time.deltaTime);
        }
        else {
          ikWeight = 1.0f;
        }

        npcController.EyeFocusPosition = tempLookAtTrans.position;
      }
      else {
        if(ikWeight > 0.01f) {
          // Fades out at half speed. The focus position keeps its last target while the weight
          // drops.
          ikWeight = Mathf.Lerp(ikWeight, 0.0f, LookAtSpeed * 0.5f * Time.deltaTime);
        }
        else {
          ikWeight = 0.0f;
        }
      }

      npcController.EyeFocusWeight = ikWeight;
    }
  }
}
