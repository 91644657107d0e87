using System;
using CommonComponent;
using UnityEngine;
using VRAvatar;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby.DressingRoom
{
    /// <summary>
    /// Runs the calibration menu of its prefab (standing height, then sitting height if the avatar uses the sitting pose)
    /// and reports the end: true when the measured heights were kept, false when the user canceled.
    /// </summary>
    public class CalibrationController : MonoBehaviour
    {
        public Action<bool> OnCalibrationEndCallback;

        private CalibrationMenuController calibrationMenuController;
        private bool isEnded = false;

        private void Start()
        {
            calibrationMenuController = GetComponentInChildren<CalibrationMenuController>(true);
            if (calibrationMenuController == null)
            {
                // Without the menu, calibration ends at once as canceled. Start runs after the
                // creator has set OnCalibrationEndCallback, so the callback still fires with
                // false.
                Debug.LogError("[CalibrationController::Start] Can't find the calibration menu.");
                EndCalibration(false);
                return;
            }

            // The sitting step only runs when the avatar manager exists and has the sitting pose
            // enabled.
            calibrationMenuController.IsCalibrateSittingPose = VRAvatarManager.instance != null && VRAvatarManager.instance.IsEnableSittingPose;
            calibrationMenuController.OnMeasuringStandingHeightCallback = OnMeasuringStandingHeight;
            calibrationMenuController.OnStandingPoseConfirmedCallback = OnStandingPoseConfirmed;
            calibrationMenuController.OnMeasuringSittingHeightCallback = OnMeasuringSittingHeight;
            calibrationMenuController.OnSittingPoseConfirmedCallback = OnSittingPoseConfirmed;
            // Skipping the sitting height ends like a confirm, so the standing height already
            // measured is still saved.
            calibrationMenuController.OnSkipMeasuringSittingHeightCallback = OnSittingPoseConfirmed;
            calibrationMenuController.OnCalibrationCanceledCallback = OnCalibrationCanceled;
            calibrationMenuController.Open();

            EventBus.TriggerEvent(new UIPageInEvent("FTUE_Calibration"));
        }

        private void OnMeasuringStandingHeight()
        {
            float hmdHeight = VRMeetingAvatarManager.instance.RecordStandPoseHeight();
            // The HMD height adjuster gets the unscaled standing height, while personal data
            // stores the value RecordStandPoseHeight returned.
            VRMeetingAvatarManager.instance.HMDHeightAdjuster.SetHMDHeight(VRMeetingAvatarManager.instance.UnscaledStandPoseHmdHeight);
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData.standingHeight = hmdHeight;
        }

        private void OnStandingPoseConfirmed()
        {
            // With the sitting step on, the end waits for the sitting confirm or skip.
            if (!calibrationMenuController.IsCalibrateSittingPose)
            {
                EndCalibration(true);
            }
        }

        private void OnMeasuringSittingHeight()
        {
            float hmdHeight = VRMeetingAvatarManager.instance.RecordSitPoseHeight();
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData.sittingHeight = hmdHeight;
        }

        private void OnSittingPoseConfirmed()
        {
            EndCalibration(true);
        }

        private void OnCalibrationCanceled()
        {
            EndCalibration(false);
        }

        private void EndCalibration(bool isSaveData)
        {
            // Guarded so saving, closing the menu and the callback happen at most once, whichever
            // callback arrives first.
            if (isEnded)
            {
                return;
            }
            isEnded = true;

            // Heights are written into personal data as they are measured; only the upload to the
            // server depends on confirming. A cancel does not undo them.
            if (isSaveData)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            if (calibrationMenuController != null)
            {
                calibrationMenuController.Close();
            }
            EventBus.TriggerEvent(new UIPageOutEvent("FTUE_Calibration"));

            OnCalibrationEndCallback?.Invoke(isSaveData);
        }
    }
}
