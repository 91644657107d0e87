/*
 * Sets up an NPC avatar and relays meeting events to it. Audio-clip and virtual-mic events play
 * their clip through NpcAvatarController, and the reset event stops it. Once the avatar reports it
 * is initialized, helper components for eye focus and blendshape following are added according to
 * its eye-tracking and facial-expression types. Eye focus, head and forward are exposed as
 * properties, so the eye focus helper can steer the avatar through this controller.
 */
using CommonComponent;

using UnityEngine;

using VRAvatar;
using VRAvatar.AvatarCreator;
using VRAvatar.Npc;

using VRMeeting.Npc.Event;

namespace VRMeeting.Npc {
  public class VRMeetingNpcController : MonoBehaviour {
    private NpcAvatarController npcAvatarController;
    private Transform headTransform;

    private VRMeetingNpcEyeFocusController npcEyeFocusController;
    private VRMeetingNpcBlendshapeFollowController npcBlendshapeFollowController;

    private static readonly string TAG = "VRMeetingNpcController";

    protected virtual void OnEnable() {
      EventBus.StartListeningEvent<NpcReceiveAudioClipEvent>(OnAudioClipReceived);
      EventBus.StartListeningEvent<NpcReceiveVirtualMicEvent>(OnVirtualMicAudioClipReceived);
      EventBus.StartListeningEvent<NpcResetToStartEvent>(OnReceiveCommandResetToStart);
    }

    protected virtual void OnDisable() {
      EventBus.StopListeningEvent<NpcReceiveAudioClipEvent>(OnAudioClipReceived);
      EventBus.StopListeningEvent<NpcReceiveVirtualMicEvent>(OnVirtualMicAudioClipReceived);
      EventBus.StopListeningEvent<NpcResetToStartEvent>(OnReceiveCommandResetToStart);
    }

    protected virtual void Awake() {
      npcAvatarController = this.gameObject.GetComponent<NpcAvatarController>();
      // The callback is assigned before Initialize, so an initialization that completes during
      // that call still reaches OnNpcInitialized.
      npcAvatarController.OnInitialized = OnNpcInitialized;
      npcAvatarController.Initialize();

      AvatarBase avatarBase = this.gameObject.GetComponent<AvatarBase>();
      // The same object must carry an NpcAvatarController and an AvatarBase, since both lookups
      // are used without null checks. The head bone is cached once here and returned by Head.
      headTransform = avatarBase.HeadBone;
    }

    protected virtual void OnNpcInitialized() {
      // The eye focus helper is only added when eyes are driven procedurally, fully or in hybrid
      // mode. It finds this controller with GetComponent on the same object.
      if(npcAvatarController.EyeTrackingType == EyeTrackingType.Procedural
      || npcAvatarController.EyeTrackingType == EyeTrackingType.Hybrid) {
        npcEyeFocusController = this.gameObject.AddComponent<VRMeetingNpcEyeFocusController>();
      }

      if(npcAvatarController.FacialExpressionType == FacialExpressionType.Expression) {
        npcBlendshapeFollowController = this.gameObject.AddComponent<VRMeetingNpcBlendshapeFollowController>();
      }
    }

    private void OnAudioClipReceived(NpcReceiveAudioClipEvent theEvent) {
      Debug.Log("[" + TAG + "::OnAudioClipReceived]");
      npcAvatarController.PlayAudioClip(theEvent.audioClip);
    }

    private void OnVirtualMicAudioClipReceived(NpcReceiveVirtualMicEvent theEvent) {
      Debug.Log("[" + TAG + "::OnVirtualMicAudioClipReceived]");
      npcAvatarController.PlayAudioClip(theEvent.audioClip);
    }

    private void OnReceiveCommandResetToStart(NpcResetToStartEvent theEvent) {
      Debug.Log("[" + TAG + "::OnReceiveCommandResetToStart]");

      npcAvatarController.StopAudioClip();
    }

    /// <summary>
    /// Forwarded to the avatar. The eye focus helper writes both position and weight every frame.
    /// </summary>
    public Vector3 EyeFocusPosition {
      get { return npcAvatarController.EyeFocusPosition; }
      set { npcAvatarController.EyeFocusPosition = value; }
    }

    public float EyeFocusWeight {
      get { return npcAvatarController.EyeFocusWeight; }
      set { npcAvatarController.EyeFocusWeight = value; }
    }

    public Transform Head {
      get { return headTransform; }
    }

    public Vector3 Forward {
      get { return this.gameObject.transform.forward; }
    }
  }
}
