/*
 * Leads the user through standing-height calibration and, when the sitting pose is enabled,
 * sitting-height calibration. Entry subscribes to forced calibration, turns off auto calibration
 * on the HMD height adjuster, opens the menu and raises UI page-in events. The menu's measuring
 * callbacks store heights in the personal saved data, and its confirm callbacks move from standing
 * to sitting, then close the menu and choose the next state. Exit saves the personal data to the
 * server, unsubscribes and turns auto calibration back on.
 */
using CommonComponent;
using UnityEngine;
using VRAvatar;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.AppFlow;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.States.AppStates;
using VRMeeting.Menu;

namespace VRMeeting.States.AppStates {
  public class VRMeetingCalibrationState : IState {
    CalibrationMenuController calibrationMenuController;

    public override void EnterState() {
      EventBus.StartListeningEvent <ForceToCalibrationStateEvent> (ForceToCalibrationState);
      // Auto calibration stays off for as long as this state runs, and ExitState turns it back on.
      VRMeetingAvatarManager.instance.HMDHeightAdjuster.SetFocusAutoCalibrationActive(false);
      OpenCalibrationMenu();
    }

    public override void UpdateState() {
    }

    public override void ExitState() {
      VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
      EventBus.StopListeningEvent<ForceToCalibrationStateEvent>(ForceToCalibrationState);
      VRMeetingAvatarManager.instance.HMDHeightAdjuster.SetFocusAutoCalibrationActive(true);
    }

    void OpenCalibrationMenu() {
      GameObject calibrationMenu = GameObject.Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.calibrationMenuPrefab, new Vector3(0, 0, -2.827f), Quaternion.Euler(new Vector3(0, 180, 0)));
      calibrationMenuController = calibrationMenu.GetComponent<CalibrationMenuController>();
      // The sitting step is offered only when the sitting pose is enabled.
      calibrationMenuController.IsCalibrateSittingPose = VRAvatarManager.instance.IsEnableSittingPose;
      calibrationMenuController.OnStandingPoseConfirmedCallback = OnCalibrateStandingPoseConfirmed;
      calibrationMenuController.OnSittingPoseConfirmedCallback = OnCalibrateSittingPoseConfirmed;
      calibrationMenuController.OnMeasuringStandingHeightCallback = OnMeasuringStandingHeight;
      calibrationMenuController.OnMeasuringSittingHeightCallback = OnMeasuringSittingHeight;
      calibrationMenuController.Open();
      // These page-in events are paired with the page-out events raised on confirm and on close.
      EventBus.TriggerEvent(new UIPageInEvent("FTUE_Calibration"));
      EventBus.TriggerEvent(new UIPageInEvent("FTUE_StandingCalibration"));
    }

    /// <summary>
    /// Reopens a fresh menu, closing the current one first if it exists, so calibration restarts at
    /// the standing step.
    /// </summary>
    public void ForceToCalibrationState(ForceToCalibrationStateEvent eventArg) {
      if (calibrationMenuController != null) {
        CloseCalibrationMenu();
      }
      OpenCalibrationMenu();
    }

    public void OnMeasuringStandingHeight() {
      float hmdHeight = VRMeetingAvatarManager.instance.RecordStandPoseHeight();
      // The adjuster receives the unscaled stand-pose height, while the saved data stores the
      // value returned by the recording call.
      VRMeetingAvatarManager.instance.HMDHeightAdjuster.SetHMDHeight(VRMeetingAvatarManager.instance.UnscaledStandPoseHmdHeight);
      VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData.standingHeight = hmdHeight;
    }

    public void OnCalibrateStandingPoseConfirmed() {
      EventBus.TriggerEvent(new UIPageOutEvent("FTUE_StandingCalibration"));
      // When the sitting pose is disabled, confirming the standing pose ends calibration.
      if (!VRAvatarManager.instance.IsEnableSittingPose) {
        CloseCalibrationMenu();
        GotoNextState();
      } else {
        EventBus.TriggerEvent(new UIPageInEvent("FTUE_SittingCalibration"));
      }
    }

    public void OnMeasuringSittingHeight() {
      float hmdHeight = VRMeetingAvatarManager.instance.RecordSitPoseHeight();
      VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData.sittingHeight = hmdHeight;
    }

    public void OnCalibrateSittingPoseConfirmed() {
      EventBus.TriggerEvent(new UIPageOutEvent("FTUE_SittingCalibration"));
      CloseCalibrationMenu();
      GotoNextState();
    }

    void CloseCalibrationMenu() {
      calibrationMenuController.Close();
      Destroy(calibrationMenuController.gameObject);
      EventBus.TriggerEvent(new UIPageOutEvent("FTUE_Calibration"));
    }

    /// <summary>
    /// Virtual, so a derived state can route differently after calibration.
    /// </summary>
    protected virtual void GotoNextState() {
      // Avatar confirmation is chosen only when customized data exists and the avatar index is -1.
      // For example, HasData with index 2 goes to head selection.
      if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarDataStatus == Users.UserAvatarInfo.AvatarDataStatus.HasData &&
        VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex == -1) {
        GotoAvatarConfirmState();
      } else {
        GotoAvatarHeadSelectionState();
      }
    }

    public void GotoAvatarConfirmState() {
      EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarConfirmState));
    }

    public void GotoAvatarHeadSelectionState() {
      EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarHeadSelectionState));
    }
  }
}
