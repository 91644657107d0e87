using UnityEngine;

using VRMeeting.FacialTracking;

namespace VRMeeting.Npc {
  /// <summary>
  /// Keeps the NPC's teeth and jaw blend shapes in step with the face expression.
  /// </summary>
  public class VRMeetingNpcBlendshapeFollowController : MonoBehaviour {
    private VRMeetingFacialExpressionBlendShapeFollower blendShapeFollower;

    /// <summary>
    /// A missing node or child leaves that mesh null, and the null is still passed to the follower.
    /// Under each node, child 0 is the main mesh and child 1 is the teeth mesh.
    /// </summary>
    private void Start() {
      var headNode = this.transform.Find("Model/Head");
      var jawNode = this.transform.Find("Model/Jaw");

      SkinnedMeshRenderer headMesh = headNode != null && headNode.childCount > 0 ?
        headNode.GetChild(0).GetComponent<SkinnedMeshRenderer>() : null;
      SkinnedMeshRenderer teethMesh = headNode != null && headNode.childCount > 1 ?
        headNode.GetChild(1).GetComponent<SkinnedMeshRenderer>() : null;
      SkinnedMeshRenderer jawMesh = jawNode != null && jawNode.childCount > 0 ?
        jawNode.GetChild(0).GetComponent<SkinnedMeshRenderer>() : null;
      SkinnedMeshRenderer jawTeethMesh = jawNode != null && jawNode.childCount > 1 ?
        jawNode.GetChild(1).GetComponent<SkinnedMeshRenderer>() : null;

      blendShapeFollower = new VRMeetingFacialExpressionBlendShapeFollower(headMesh, teethMesh, jawMesh, jawTeethMesh);
    }

    /// <summary>
    /// LateUpdate runs after every Update, so this follows values written during the same frame.
    /// </summary>
    private void LateUpdate() {
      if(blendShapeFollower != null) {
        blendShapeFollower.UpdateBlendShapes();
      }
    }
  }
}
