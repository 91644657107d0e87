/*
 * Routes the user after startup according to the saved calibration data. In non-VR mode it applies
 * fixed heights of 1.75 and 1.3 and goes to avatar confirmation or head selection, depending on
 * whether customized avatar data exists. On a Focus headset it applies the saved heights and goes
 * to pose selection when IsStu holds, and otherwise to height information. On other headsets it
 * sends the user to calibration when a saved height is negative or demo mode is on, and otherwise
 * applies the heights and routes as in non-VR mode.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates {
  public class VRMeetingCheckCalibrationDataState : IState {
    public override void EnterState() {
      // Non-VR mode never reads saved heights and never calibrates.
      if (VRSystem.instance.IsNonVRMode) {
        VRMeetingAvatarManager.instance.SetHeights(1.75f, 1.3f);
        if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarDataStatus == Users.UserAvatarInfo.AvatarDataStatus.HasData) {
          GotoAvatarConfirmState();
        } else {
          GotoAvatarHeadSelectionState();
        }
        return;
      }

      var personalData = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData;
      float standingHmdHeight = personalData.standingHeight;
      float sittingHmdHeight = personalData.sittingHeight;

      if (IsFocus()) {
        if (IsStu()) {
          // On a Focus headset the saved heights are applied without the negative check that other
          // headsets get.
          VRMeetingAvatarManager.instance.SetHeights(standingHmdHeight, sittingHmdHeight);
          GoToPoseSelectionState();
        } else {
          GoToHeightInformationState();
        }
        return;
      };

      // A single negative height, for example -1 standing with 1.2 sitting, is enough to force
      // calibration; demo mode forces it even when both heights are valid.
      if (standingHmdHeight < 0 || sittingHmdHeight < 0 ||
          VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode) {
        GotoCalibrationState();
      } else {
        VRMeetingAvatarManager.instance.SetHeights(standingHmdHeight, sittingHmdHeight);
        if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarDataStatus == Users.UserAvatarInfo.AvatarDataStatus.HasData) {
          GotoAvatarConfirmState();
        } else {
          GotoAvatarHeadSelectionState();
        }
      }
    }

    public override void ExitState() {
    }

    public override void UpdateState() {
    }

    void GotoCalibrationState() {
      EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.CalibrationState));
    }

    public void GotoAvatarConfirmState() {
      EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarConfirmState));
    }

    public void GotoAvatarHeadSelectionState() {
      EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarHeadSelectionState));
    }

    public void GoToHeightInformationState() {
      EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.HeightInformationState));
    }

    public void GoToPoseSelectionState() {
      EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.PoseSelectionState));
    }

    bool IsFocus() {
      if (VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice == VRHeadSetDevice.Focus) {
        return true;
      }
      return false;
    }
    
    bool IsStu() {
      // True only when the login-page progress flag is set and demo mode is off.
      return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage &&
        VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode == false;
    }
  }
} // namespace VRMeeting.States.AppStates
