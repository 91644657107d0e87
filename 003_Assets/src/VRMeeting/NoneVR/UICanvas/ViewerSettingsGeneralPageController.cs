/*
 * Backs the general settings page, where four toggles mirror stored boolean preferences and two
 * dropdowns set visual quality and the power-save period. On enable it refreshes localized text
 * and loads stored values into the controls. Only after that does it attach toggle listeners, so
 * the initial load is not saved back. Each toggle change is saved at once, and a quality change is
 * applied to rendering and frame rate before being saved. Both dropdown handlers compare with the
 * stored value first and do nothing when it is unchanged.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerSettingsGeneralPageController : ViewerSettingsPageController
    {
        // view 
        private ViewerSettingsGeneralPageView generalPageView;

        // Settings
        [SerializeField] private Toggle uiAlwaysOnToggle;
        [SerializeField] private Toggle leaveMeetingToggle;
        [SerializeField] private Toggle quitAppToggle;
        [SerializeField] private Toggle askVersionToggle;

        /// <summary>
        /// These properties read straight from stored settings on every access; the controller
        /// caches nothing.
        /// </summary>
        private bool IsUiAlwaysOn
        {
            get { return PDSSettingsUtils.GetViewerUiAlwaysOn(); }
        }

        private bool IsAlwaysLeaveMeeting
        {
            get { return PDSSettingsUtils.GetAlwaysAskWhenLeaveMeeting(); }
        }

        private bool IsAlwaysQuitApp
        {
            get { return PDSSettingsUtils.GetAlwaysAskWhenQuittingApp(); }
        }

        private bool IsAlwaysAskVersion
        {
            get { return PDSSettingsUtils.GetAlwaysAskVersionCheck(); }
        }

        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(VRMeeting.Menu.MenuView view)
        {
            generalPageView = view as ViewerSettingsGeneralPageView;
        }

        private void OnEnable()
        {
            OnLanguageChange();
            InitPageData();
            ListenToggleEvent();
        }

        private void OnDisable()
        {
            StopListenToggleEvent();
        }

        public override void InitPageData()
        {
            if (generalPageView != null)
            {
                // This runs before ListenToggleEvent in OnEnable, so these assignments do not
                // reach OnToggleValueChanged and re-save the same values.
                uiAlwaysOnToggle.isOn = IsUiAlwaysOn;
                leaveMeetingToggle.isOn = IsAlwaysLeaveMeeting;
                quitAppToggle.isOn = IsAlwaysQuitApp;
                askVersionToggle.isOn = IsAlwaysAskVersion;

                // The quality enum's integer value is the dropdown index, which
                // UpdateQualityDropDownList relies on. The power-save dropdown, by contrast, is
                // set with the stored period value itself.
                generalPageView.SetQualityDropDownValue((int)PDSSettingsUtils.GetVisualQuality());
                generalPageView.SetPowerSaveDropDownValue(PDSSettingsUtils.GetViewerPowerSavePeriod());
            }
            else
            {
                Debug.LogWarning("[ViewerSettingsGeneralPageController::InitPageData] Can't find view.");
            }
        }

        public override void OnLanguageChange()
        {
            if (generalPageView != null)
            {
                generalPageView.OnLanguageChange();
            }
            else
            {
                Debug.LogWarning("[ViewerSettingsGeneralPageController::OnLanguageChange] Can't find view.");
            }
        }

        // listen ui changed
        #region UI Changed
        private void ListenToggleEvent()
        {
            Debug.Log("[ViewerSettingsGeneralPageController::ListenToggleEvent]");
            // Each lambda passes its own toggle so the one handler can tell them apart by instance
            // id. The bool argument is ignored and isOn is read again.
            uiAlwaysOnToggle.onValueChanged.AddListener((a) => { OnToggleValueChanged(uiAlwaysOnToggle); });
            leaveMeetingToggle.onValueChanged.AddListener((a) => { OnToggleValueChanged(leaveMeetingToggle); });
            quitAppToggle.onValueChanged.AddListener((a) => { OnToggleValueChanged(quitAppToggle); });
            askVersionToggle.onValueChanged.AddListener((a) => { OnToggleValueChanged(askVersionToggle); });
        }

        private void StopListenToggleEvent()
        {
            Debug.Log("[ViewerSettingsGeneralPageController::StopListenToggleEvent]");
            // Clears the code-added listeners on all four toggles, so the next enable adds one
            // fresh set instead of duplicates.
            uiAlwaysOnToggle.onValueChanged.RemoveAllListeners();
            leaveMeetingToggle.onValueChanged.RemoveAllListeners();
            quitAppToggle.onValueChanged.RemoveAllListeners();
            askVersionToggle.onValueChanged.RemoveAllListeners();
        }

        private void OnToggleValueChanged(Toggle changeToggle)
        {
            if (changeToggle.GetInstanceID() == uiAlwaysOnToggle.GetInstanceID())
            {
                Debug.Log("[ViewerSettingsGeneralPageController::OnToggleValueChanged] ui always on toggle change");
                PDSSettingsUtils.SaveViewerUiAlwaysOn(uiAlwaysOnToggle.isOn, true);
            }
            else if (changeToggle.GetInstanceID() == leaveMeetingToggle.GetInstanceID())
            {
                Debug.Log("[ViewerSettingsGeneralPageController::OnToggleValueChanged] leave meeting toggle change");
                PDSSettingsUtils.SaveAlwaysAskWhenLeaveMeeting(leaveMeetingToggle.isOn, true);
            }
            else if (changeToggle.GetInstanceID() == quitAppToggle.GetInstanceID())
            {
                Debug.Log("[ViewerSettingsGeneralPageController::OnToggleValueChanged] quit app toggle change");
                PDSSettingsUtils.SaveAlwaysAskWhenQuittingApp(quitAppToggle.isOn, true);
            }
            else if (changeToggle.GetInstanceID() == askVersionToggle.GetInstanceID())
            {
                Debug.Log("[ViewerSettingsGeneralPageController::OnToggleValueChanged] ask version toggle change");
                PDSSettingsUtils.SaveAlwaysAskVersionCheck(askVersionToggle.isOn, true);
            }
            else
            {
                Debug.LogError("[ViewerSettingsGeneralPageController::ToggleValueChanged] Unexpect toggle");
            }
        }
        #endregion UI Changed

        // Quality dropdown list
        #region Quality drop down list
        public void UpdateQualityDropDownList()
        {
            // Example: with stored quality Mid (1), a dropdown value of 2 saves High. A value
            // equal to the stored one does nothing, and a value outside 0 to 2 is only logged.
            int value = generalPageView.GetQualityDropDownValue();
            Debug.Log("[ViewerSettingsGeneralPageController::UpdateQualityDropDownList] value:" + value.ToString());
            if ((int)PDSSettingsUtils.GetVisualQuality() != value)
            {
                switch (value)
                {
                    case 0:
                        SaveQualityChange(VisualQuality.Low);
                        break;
                    case 1:
                        SaveQualityChange(VisualQuality.Mid);
                        break;
                    case 2:
                        SaveQualityChange(VisualQuality.High);
                        break;
                    default:
                        Debug.LogError("[ViewerSettingsGeneralPageController::UpdateQualityDropDownList] Quality selection is not defined.");
                        break;
                }
            }
        }

        /* Save Visual Quality Change */
        private void SaveQualityChange(VisualQuality value)
        {
            // The order is: apply the quality, adjust the frame rate (non-VR mode only), then
            // persist.
            QualityUtils.SetVisualQuality(value);
            UpdateFrameRateForViewerMode(value);
            PDSSettingsUtils.SaveVisualQuality(value, true);
        }
        #endregion Quality drop down list

        // Power Save period dropdown list
        #region Power Save Time
        public void UpdatePowerSaveDropDownList()
        {
            // Here the view returns a period value, not a list index. It is compared directly with
            // the stored period and accepted only if it is one of the listed cases; any other
            // value is logged and not saved.
            int value = generalPageView.GetPowerSaveDropDownValue();
            Debug.Log("[ViewerSettingsGeneralPageController::UpdatePowerSaveDropDownList] value:" + value.ToString());
            if (PDSSettingsUtils.GetViewerPowerSavePeriod() != value)
            {
                switch (value)
                {
                    case 10:
                    case 30:
                    case 60:
                    case 300:
                    case 600:
                    case 99999:
                        PDSSettingsUtils.SaveViewerPowerSavePeriod(value, true);
                        break;
                    default:
                        Debug.LogError("[ViewerSettingsGeneralPageController::UpdatePowerSaveDropDownList] Power save selection is not defined.");
                        break;
                }
            }
        }
        #endregion Power Save Time

        /**
         * Update FPS when user change visual quality
         */
        private void UpdateFrameRateForViewerMode(VisualQuality theQuality)
        {
            // The frame rate changes only in non-VR mode. In VR mode, SaveQualityChange still
            // applies and saves the quality.
            if (VRSystem.instance.IsNonVRMode)
            {
                NoneVRPlayerUtils.SetTargetFrameRateForViewerMode(theQuality);
            }
        }
    }
}
