/*
 * Chooses the state that follows boot-up as soon as the state is entered. In non-VR mobile mode it
 * requests the viewer avatar selection state; otherwise it requests the avatar setup state.
 */
using CommonComponent;
using UnityEngine;
using System.IO;
using System;
using UnityEngine.Networking;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.Credits;
using VRMeeting.Events.ModerationEvents;
using VRMeeting.Events.SceneConfiguration;
using VRMeeting.Menu;

namespace VRMeeting.States.AppStates {
  public class VRMeetingBootUpScreenState : IState {
    readonly Vector3 spawnPos = new Vector3(0f, 0f, 1f);

    private float timer;
    private Texture2D tex;

    public override void EnterState() {
      // The state change is requested right away, from inside EnterState.
      GotoNextState();
    }

    public override void ExitState() {
    }

    public override void UpdateState() {
    }

    bool LoadBootUpImageFormFile(out Texture2D bootUpImage) {
      string filePath = Application.streamingAssetsPath + "/BootUpImage.png";
      try {
        Texture2D texture = new Texture2D(2, 2);
        byte[] bytes;
        if (Application.platform == RuntimePlatform.Android) {
          WWW www = new WWW(filePath);
          while (!www.isDone) { }
          if (www.error == null) {
            texture = www.texture;
            bootUpImage = texture;
            return true;
          } else {
            bootUpImage = null;
            return false;
          }
        } else {
          bytes = File.ReadAllBytes(filePath);
        }

        if (texture.LoadImage(bytes)) {
          bootUpImage = texture;
          return true;
        } else {
          bootUpImage = null;
          return false;
        }
      } catch (Exception) {
        bootUpImage = null;
        return false;
      }
    }

    bool IsShowBootUpImage() {
      if (NoneVRPlayerUtils.IsNonVrMobileMode()) {
        return false;
      } else {
        return true;
      }
    }

    void GotoNextState() {
      // The same mode check decides both which state comes next and whether a boot-up image is
      // shown, and it turns the image off.
      if (NoneVRPlayerUtils.IsNonVrMobileMode()) {
        EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.ViewerAvatarSelectionState));
      } else {
        EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarSetupState));
      }
    }
  }
}
