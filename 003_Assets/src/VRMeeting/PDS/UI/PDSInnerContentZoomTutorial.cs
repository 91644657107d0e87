/*
 * Shows a tutorial card that labels, for each input device, how to scroll and zoom inner content.
 * Two methods apply the same check: the headset is Focus or Hubble, and the chosen controller is
 * not hand-tracked. The controller chosen is the right controller manager, or the left one when
 * the right is null. When the check holds, SwitchBoardByDevice hides the zoom title and SetupL10N
 * leaves the title out of the localized labels. Closing the card saves its first-time setting
 * under its own key and hides it.
 */
namespace VRMeeting.PDS.UI
{
    using System.Collections.Generic;
    using CommonComponent;
    using SmartLocalization;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// PDS's tutorial used for PDS's inner content zoom.
    /// </summary>
    public class PDSInnerContentZoomTutorial : PDSTutorialCard
    {
#pragma warning disable 0414
#pragma warning disable 0649
#pragma warning disable 0169
        [SerializeField]
        private TextMeshProUGUI scrollTitleText;

        [SerializeField]
        private TextMeshProUGUI scrollActionJoystickText;

        [SerializeField]
        private TextMeshProUGUI scrollActionOculusQuestText;

        [SerializeField]
        private TextMeshProUGUI scrollActionFocus3DOFText;

        [SerializeField]
        private TextMeshProUGUI scrollActionFocus6DOFText;

        [SerializeField]
        private TextMeshProUGUI scrollActionSunriseText;

        [SerializeField]
        private TextMeshProUGUI scrollActionVive;

        [SerializeField]
        private TextMeshProUGUI scrollActionPac;

        [SerializeField]
        private TextMeshProUGUI scrollActionHandTracking;

        [SerializeField]
        private TextMeshProUGUI zoomActionTitleText;

        [SerializeField]
        private TextMeshProUGUI zoomActionJoystickText;

        [SerializeField]
        private TextMeshProUGUI zoomActionOculusQuestText;

        /// <summary>
        /// Unlike the scroll group, the zoom group has no Focus 3DOF row.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI zoomActionFocus6DOFText;

        [SerializeField]
        private TextMeshProUGUI zoomActionSunriseText;

        [SerializeField]
        private TextMeshProUGUI zoomActionViveText;

        [SerializeField]
        private TextMeshProUGUI zoomActionHandTrackingText;

        [SerializeField]
        private TextMeshProUGUI zoomActionPacText;
#pragma warning restore 0414
#pragma warning restore 0649
#pragma warning restore 0169

        /// <summary>
        /// Called when [close button click].
        /// </summary>
        public override void OnCloseBtnClick()
        {
            // The base close handling runs before this card's setting is saved.
            base.OnCloseBtnClick();
            // This is the card's own key, distinct from the one the generic operation tutorial
            // card uses.
            PDSSettingsUtils.SaveFirstTimeTutorialCardEnable("INNER_CONTENT_TUTORIAL", false, true);

            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Switchs the board by device.
        /// </summary>
        protected override void SwitchBoardByDevice()
        {
            // Base device switching runs first; this override only adds the hiding of the zoom
            // title.
            base.SwitchBoardByDevice();

            // The right controller manager is preferred, and the left one is used only when the
            // right is null.
            IControllerManager manager = VRSystem.instance.RightControllerManager;
            if (null == manager)
            {
                manager = VRSystem.instance.LeftControllerManager;
            }

            // The manager is consulted only on Focus or Hubble headsets, because the hand-tracking
            // test is nested inside this check.
            if (VRHeadSetDevice.Focus == VRSystem.instance.CurrentHeadSetDevice || VRHeadSetDevice.Hubble == VRSystem.instance.CurrentHeadSetDevice)
            {
                if (ControllerTrackingType.Hands != manager.TrackingType())
                {
                    // Example: a Focus headset with a non-hand-tracked controller hides the zoom
                    // title. The same headset with hand tracking leaves the title as it was.
                    this.zoomActionTitleText.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Setups the L10 n.
        /// </summary>
        protected override void SetupL10N()
        {
            // Base localization runs first, then the scroll rows and the zoom rows.
            base.SetupL10N();

            List<TextMeshProUGUI> uis = new List<TextMeshProUGUI>();
            List<string> strs = new List<string>();

            // Each label is added together with its string, so both lists stay index-aligned.
            uis.Add(this.scrollTitleText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Scroll_Title"));

            uis.Add(this.scrollActionJoystickText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Scroll_Action_Cosmos"));

            uis.Add(this.scrollActionOculusQuestText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Scroll_Action_Sunrise"));

            uis.Add(this.scrollActionFocus3DOFText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Scroll_Action_Vive"));

            uis.Add(this.scrollActionFocus6DOFText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Scroll_Action_Vive"));

            uis.Add(this.scrollActionSunriseText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Scroll_Action_Sunrise"));

            uis.Add(this.scrollActionVive);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Scroll_Action_Vive"));

            uis.Add(this.scrollActionPac);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Scroll_Action_PAC"));

            uis.Add(this.scrollActionHandTracking);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Scroll_Action_Handtracking"));

            // This is the same controller choice as in SwitchBoardByDevice, so both methods agree
            // on when the zoom title is used.
            IControllerManager manager = VRSystem.instance.RightControllerManager;
            if (null == manager)
            {
                manager = VRSystem.instance.LeftControllerManager;
            }

            // Because && binds tighter than ||, this reads "(neither Focus nor Hubble) or hand
            // tracking", the exact opposite of the hiding condition. For other headsets the right
            // operand is skipped and TrackingType is never called.
            if (VRHeadSetDevice.Focus != VRSystem.instance.CurrentHeadSetDevice &&
                VRHeadSetDevice.Hubble != VRSystem.instance.CurrentHeadSetDevice ||
                ControllerTrackingType.Hands == manager.TrackingType())
            {
                // The title and its string are added together or not at all, so the two lists keep
                // equal length either way.
                uis.Add(this.zoomActionTitleText);
                strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Zoom_Title"));
            }
            
            // The remaining seven zoom rows are added on every device.
            uis.Add(this.zoomActionJoystickText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Zoom_Action_Cosmos"));

            uis.Add(this.zoomActionOculusQuestText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Zoom_Action_Sunrise"));

            uis.Add(this.zoomActionFocus6DOFText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Zoom_Action_Vive"));

            uis.Add(this.zoomActionSunriseText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Zoom_Action_Sunrise"));

            uis.Add(this.zoomActionViveText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Zoom_Action_Vive"));

            uis.Add(this.zoomActionHandTrackingText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Zoom_Action_Handtracking"));

            uis.Add(this.zoomActionPacText);
            strs.Add(LanguageManager.Instance.GetTextValue("STRING_ContentTutorial_Zoom_Action_Handtracking"));

            // The arrays hold 16 or 17 pairs, depending on whether the zoom title was included.
            this.SetupL10nString(uis.ToArray(), strs.ToArray());
        }
    }
}
