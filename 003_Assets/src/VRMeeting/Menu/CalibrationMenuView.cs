using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Calibration menu view: the user looks at the target and presses the trigger (or pinches) to measure the height.
    /// </summary>
    public class CalibrationMenuView : MenuView
    {
        [SerializeField] private Transform lookAtTarget = null;
        [SerializeField] private float lookAtAngleThreshold = 10f;

        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private TextMeshProUGUI instructionText = null;
        [SerializeField] private GameObject targetFocusedMark = null;
        [SerializeField] private GameObject controllerInstruction = null;
        [SerializeField] private GameObject handTrackingInstruction = null;
        [SerializeField] private GameObject controllerInstructionPassIcon = null;
        [SerializeField] private GameObject skipButton = null;
        [SerializeField] private GameObject cancelButton = null;
        [SerializeField] private Renderer controllerRenderer = null;
        [SerializeField] private Texture controllerTexture = null;

        private const string StandingTitleKey = "STRING_Calibration_Standing_Title";
        private const string StandingInstructionKey = "STRING_Calibration_Standing_Instruction";
        private const string SittingTitleKey = "STRING_Calibration_Sitting_Title";
        private const string SittingInstructionKey = "STRING_Calibration_Sitting_Instruction";

        /// <summary>
        /// Chooses between the sitting and standing text keys.
        /// </summary>
        private bool isSittingCalibration = false;

        /// <summary>
        /// Only refreshed by UpdateView, and reset to false by ResetView.
        /// </summary>
        public bool IsLookingAtTarget { get; private set; }

        public void ChangeLanguage()
        {
            if (titleText != null)
                titleText.text = LanguageManager.Instance.GetTextValue(isSittingCalibration ? SittingTitleKey : StandingTitleKey);
            if (instructionText != null)
                instructionText.text = LanguageManager.Instance.GetTextValue(isSittingCalibration ? SittingInstructionKey : StandingInstructionKey);
        }

        public void SetHandTrackingInstructionEnable(bool value)
        {
            SetActive(handTrackingInstruction, value);
        }

        /// <summary>
        /// Accessing Renderer.material gives this renderer its own material copy, so other users of
        /// the shared material keep their texture.
        /// </summary>
        public void SetControllerTexture()
        {
            if (controllerRenderer != null && controllerTexture != null)
                controllerRenderer.material.mainTexture = controllerTexture;
        }

        public void UpdateView()
        {
            // Without a main camera or a target, the user is never counted as looking.
            Camera headCamera = Camera.main;
            if (headCamera == null || lookAtTarget == null)
            {
                IsLookingAtTarget = false;
                return;
            }

            Vector3 toTarget = lookAtTarget.position - headCamera.transform.position;
            // A zero vector, as when the camera sits at the target, counts as not looking.
            // Otherwise the view direction must be within lookAtAngleThreshold degrees (10 by
            // default) of the target.
            IsLookingAtTarget = toTarget.sqrMagnitude > 0f && Vector3.Angle(headCamera.transform.forward, toTarget) <= lookAtAngleThreshold;
        }

        public void OnEnterFocusingAtTarget()
        {
            SetActive(targetFocusedMark, true);
        }

        public void OnLeaveFocusingAtTarget()
        {
            SetActive(targetFocusedMark, false);
        }

        public void ShowControllerInstructionPassIcon()
        {
            SetActive(controllerInstructionPassIcon, true);
        }

        public void HideAllButtons()
        {
            SetActive(skipButton, false);
            SetActive(cancelButton, false);
        }

        public void SetSkipButtonActive(bool value)
        {
            SetActive(skipButton, value);
        }

        public void SetCancelButtonActive(bool value)
        {
            SetActive(cancelButton, value);
        }

        public void ResetViewForStandingCalibration()
        {
            // The mode is set before ResetView, so ChangeLanguage picks the matching keys.
            isSittingCalibration = false;
            ResetView();
        }

        public void ResetViewForSittingCalibration()
        {
            isSittingCalibration = true;
            ResetView();
        }

        /// <summary>
        /// Hides the focus mark and pass icon and shows the controller instruction again.
        /// </summary>
        private void ResetView()
        {
            IsLookingAtTarget = false;
            SetActive(targetFocusedMark, false);
            SetActive(controllerInstructionPassIcon, false);
            SetActive(controllerInstruction, true);
            ChangeLanguage();
        }

        private void SetActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
                obj.SetActive(value);
        }
    }
}
