/*
 * Shows a tutorial card that labels, for each input device, how to change a window's distance,
 * move it and rotate it, and that can either sit under a white-board window or fall back to the
 * base card's placement. SetFollowWhiteBoardWindow picks the mode: it swaps between a flat back
 * board with CurvedUI off and a curved back board with CurvedUI on. It also stores the flag that
 * Update reads every frame. SetupL10N fills all 27 labels with localized strings, and
 * OnCloseBtnClick saves the card's first-time setting and hides it.
 */
namespace VRMeeting.PDS.UI
{
    using System.Collections.Generic;
    using CommonComponent;
    using CurvedUI;
    using SmartLocalization;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// This class represents the PDSGenericStackUiOperationTutorial.
    /// </summary>
    public class PDSGenericStackUiOperationTutorial : PDSTutorialCard
    {
#pragma warning disable 0414
#pragma warning disable 0649
#pragma warning disable 0169
        [SerializeField]
        private TextMeshProUGUI distanceTitleText;

        [SerializeField]
        private TextMeshProUGUI distanceActionJoystickText;

        [SerializeField]
        private TextMeshProUGUI distanceActionOculusQuestText;

        [SerializeField]
        private TextMeshProUGUI distanceActionFocus3DOFText;

        [SerializeField]
        private TextMeshProUGUI distanceActionFocus6DOFText;

        [SerializeField]
        private TextMeshProUGUI distanceActionSunriseText;

        [SerializeField]
        private TextMeshProUGUI distanceActionViveText;

        [SerializeField]
        private TextMeshProUGUI distanceActionPacText;

        [SerializeField]
        private TextMeshProUGUI distanceActionHandTrackingText;

        [SerializeField]
        private TextMeshProUGUI moveTitleText;

        [SerializeField]
        private TextMeshProUGUI moveActionJoystickText;

        [SerializeField]
        private TextMeshProUGUI moveActionOculusQuestText;

        [SerializeField]
        private TextMeshProUGUI moveActionFocus3DOF;

        [SerializeField]
        private TextMeshProUGUI moveActionFocus6DOFText;

        [SerializeField]
        private TextMeshProUGUI moveActionSunriseText;

        [SerializeField]
        private TextMeshProUGUI moveActionViveText;

        [SerializeField]
        private TextMeshProUGUI moveActionPacText;

        [SerializeField]
        private TextMeshProUGUI moveActionHandTrackingText;

        [SerializeField]
        private TextMeshProUGUI rotateTitleText;

        [SerializeField]
        private TextMeshProUGUI rotateActionJoystickText;

        [SerializeField]
        private TextMeshProUGUI rotateActionOculusQuestText;

        [SerializeField]
        private TextMeshProUGUI rotateActionFocus3DOF;

        [SerializeField]
        private TextMeshProUGUI rotateActionFocus6DOFText;

        [SerializeField]
        private TextMeshProUGUI rotateActionSunriseText;

        [SerializeField]
        private TextMeshProUGUI rotateActionViveText;

        [SerializeField]
        private TextMeshProUGUI rotateActionPacText;

        [SerializeField]
        private TextMeshProUGUI rotateActionHandTrackingText;

        /// <summary>
        /// Exactly one of these two back boards is active at a time, and SetFollowWhiteBoardWindow
        /// chooses which.
        /// </summary>
        [SerializeField]
        private GameObject curvedBackBoardGo;

        [SerializeField]
        private GameObject flatBackBoardGo;

        /// <summary>
        /// Enabled only together with the curved back board, and disabled whenever the flat board
        /// is shown.
        /// </summary>
        [SerializeField]
        private CurvedUISettings curvedUi;
#pragma warning restore 0414
#pragma warning restore 0649
#pragma warning restore 0169

        /// <summary>
        /// Is this tutorial attach to the white board UI?
        /// </summary>
        private bool isFollowWhiteBoardWindow;

        /// <summary>
        /// Sets the is follow white board window.
        /// </summary>
        /// <param name="inIsWb">Is the white board window?</param>
        public void SetFollowWhiteBoardWindow(bool inIsWb)
        {
            // The flag is kept because Update reads it every frame to choose between following the
            // white board and the base card's behaviour.
            this.isFollowWhiteBoardWindow = inIsWb;
            // Example: passing true hides the curved board, shows the flat board and turns
            // CurvedUI off. Passing false reverses all three, so a later call with the other value
            // fully switches the mode.
            if (this.isFollowWhiteBoardWindow)
            {
                this.curvedBackBoardGo.SetActive(false);
                this.flatBackBoardGo.SetActive(true);
                this.curvedUi.enabled = false;
            }
            else
            {
                this.curvedBackBoardGo.SetActive(true);
                this.flatBackBoardGo.SetActive(false);
                this.curvedUi.enabled = true;
            }
        }

        /// <summary>
        /// Called when [close button click].
        /// </summary>
        public override void OnCloseBtnClick()
        {
            // The base handling runs first. Then this card's own key and false are passed to the
            // first-time-tutorial setting helper.
            base.OnCloseBtnClick();
            PDSSettingsUtils.SaveFirstTimeTutorialCardEnable("GENERIC_OPERATION_TUTORIAL", false, true);

            // Hiding the object also stops Unity from calling Update on it until something
            // reactivates it.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Setups the L10 n UI.
        /// </summary>
        protected override void SetupL10N()
        {
            // Base localization runs before this card's own labels are filled.
            base.SetupL10N();

            // Each label and its string are added in the same step, so index i in both lists
            // always refers to the same row. Keep them paired when adding or reordering rows.
            List<TextMeshProUGUI> uis = new List<TextMeshProUGUI>();
            List<string> strs = new List<string>();

            uis.Add(this.distanceTitleText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Distance_Title"));

            uis.Add(this.distanceActionJoystickText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Distance_Action_Cosmos"));

            uis.Add(this.distanceActionOculusQuestText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Distance_Action_OculusQuest"));

            // Several device rows share one key: both Focus rows and the Vive row all read the
            // Vive distance text.
            uis.Add(this.distanceActionFocus3DOFText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Distance_Action_Vive"));

            uis.Add(this.distanceActionFocus6DOFText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Distance_Action_Vive"));

            uis.Add(this.distanceActionSunriseText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Distance_Action_Sunrise"));

            uis.Add(this.distanceActionViveText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Distance_Action_Vive"));

            uis.Add(this.distanceActionPacText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Distance_Action_PAC"));

            uis.Add(this.distanceActionHandTrackingText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Distance_Action_Handtracking"));

            uis.Add(this.moveTitleText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Move_Title"));

            uis.Add(this.moveActionJoystickText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Move_Action_Vive"));

            uis.Add(this.moveActionOculusQuestText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Move_Action_OculusQuest"));

            uis.Add(this.moveActionFocus3DOF);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Move_Action_Vive"));

            uis.Add(this.moveActionFocus6DOFText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Move_Action_Vive"));

            uis.Add(this.moveActionSunriseText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Move_Action_Vive"));

            uis.Add(this.moveActionViveText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Move_Action_Vive"));

            uis.Add(this.moveActionPacText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Move_Action_PAC"));

            uis.Add(this.moveActionHandTrackingText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Move_Action_Handtracking"));

            // There are 27 pairs in total, nine rows each for distance, move and rotate.
            uis.Add(this.rotateTitleText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Rotate_Title"));

            uis.Add(this.rotateActionJoystickText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Rotate_Action_Cosmos"));

            uis.Add(this.rotateActionOculusQuestText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Rotate_Action_OculusQuest"));

            // The Focus 6DOF row is added before the 3DOF row here. Both get the same key, so the
            // swapped order yields the same text.
            uis.Add(this.rotateActionFocus6DOFText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Rotate_Action_Vive"));

            uis.Add(this.rotateActionFocus3DOF);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Rotate_Action_Vive"));

            uis.Add(this.rotateActionSunriseText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Rotate_Action_Sunrise"));

            uis.Add(this.rotateActionViveText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Rotate_Action_Vive"));

            uis.Add(this.rotateActionPacText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Rotate_Action_PAC"));

            uis.Add(this.rotateActionHandTrackingText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_WindowTutorial_Rotate_Action_Handtracking"));

            // Both lists become arrays of equal length and go to the base helper together.
            this.SetupL10nString(uis.ToArray(), strs.ToArray());
        }

        /// <summary>
        /// Update this tutorial's transform.
        /// </summary>
        protected override void Update()
        {
            // In white-board mode this card's placement is computed here every frame, and the base
            // Update is skipped entirely.
            if (this.isFollowWhiteBoardWindow)
            {
                // followUi is an inherited reference. If it is null, the card hides itself and
                // returns without touching its transform.
                if (null == this.followUi)
                {
                    // SetActive(false) is called only while the object is still active.
                    if (this.gameObject.activeSelf)
                    {
                        this.gameObject.SetActive(false);
                    }

                    return;
                }

                // Example: a followed window at (1, 2, 3) puts the card at (1, 1.25, 3). That is
                // 0.75 units straight down in world space, and the card takes the window's
                // rotation.
                this.cachedTrans.position = this.followUi.transform.position - new Vector3(0, 0.75f, 0);
                this.cachedTrans.rotation = this.followUi.transform.rotation;
                // Scale is forced to 2 on every axis each frame, overriding any scale set
                // elsewhere on this card.
                this.cachedTrans.localScale = new Vector3(2, 2, 2);
            }
            else
            {
                // When not following the white board, the base card's Update handles placement.
                base.Update();
            }
        }
    }
}
