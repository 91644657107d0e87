/*
 * Counts clicked personal and team note buttons and, while any is clicked, counts annotation hover
 * enters and exits per hand to toggle each controller's note status. Note mode is switched off
 * when the last note button is unclicked.
 */
using CommonComponent;

using UnityEngine;

using VRMeeting.Events.Annotation;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.Note {
  public class NoteDeviceControllerModelHelper : MonoBehaviour {
    private int rightHoverCount = 0;
    private int leftHoverCount = 0;
    /// <summary>
    /// Net count of clicked note buttons. For example, two clicked and then one unclicked leaves 1,
    /// so note mode stays on.
    /// </summary>
    private int noteModeCount = 0;

    private void OnEnable() {
      EventBus.StartListeningEvent<GeneiButtonPressEvent>(OnGeneiButtonPress);
      EventBus.StartListeningEvent<AnnotationHoverEvent>(OnAnnotationHover);
    }

    private void OnDisable() {
      EventBus.StopListeningEvent<GeneiButtonPressEvent>(OnGeneiButtonPress);
      EventBus.StopListeningEvent<AnnotationHoverEvent>(OnAnnotationHover);
    }

    private void OnGeneiButtonPress(GeneiButtonPressEvent geneiButtonPressEvent) {
      string buttonId = geneiButtonPressEvent.buttonId;
      if(buttonId == "BtnPersonalNote" || buttonId == "BtnTeamNote") {
        if(geneiButtonPressEvent.btnState == BtnState.Clicked) {
          noteModeCount++;
          return;
        }
        else if(geneiButtonPressEvent.btnState == BtnState.UnClicked) {
          noteModeCount--;
          if(noteModeCount == 0) {
            VRMeetingControllerModelManager.instance.SwitchModelMode(ControllerModel.Mode.Note, false);
          }
        }
      }
      else {
        return;
      }
    }

    private void OnAnnotationHover(AnnotationHoverEvent evt) {
      // Hovers are ignored outside note mode, so the per-hand counts only move while a note button
      // is clicked.
      if(noteModeCount > 0) {
        bool isRight = evt.hand == Hand.RIGHT;
        if(evt.enter) {
          if(isRight) {
            rightHoverCount++;
          }
          else {
            leftHoverCount++;
          }
        }
        else {
          if(isRight) {
            rightHoverCount--;
          }
          else {
            leftHoverCount--;
          }
        }

        // Shown while that hand still hovers something and the annotation is unpublished. For
        // example, enter, enter, exit leaves 1, so it stays shown.
        bool show = (isRight ? rightHoverCount : leftHoverCount) > 0 && !evt.isPublished;
        VRMeetingControllerModelManager.instance.SwitchModelModeStatus(isRight, ControllerModel.Mode.Note, show);
      }
    }
  }
}
