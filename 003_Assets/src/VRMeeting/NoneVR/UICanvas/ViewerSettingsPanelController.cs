/*
 * Runs the viewer-mode settings panel: it opens and closes the panel root, switches category pages
 * on the view, and drives one shared confirm/cancel dialog. The view arrives through SetMenuView.
 * OnEnable refreshes the view's language text, version button and Audio tab, then subscribes to
 * three bus events; OnDisable removes the same three. The reset and double-check events load text
 * into the dialog and record which one is showing in currentCommonUiType. The confirm and cancel
 * handlers read that field to pick the action, then clear it back to None.
 */
using System.Collections;
using CommonComponent;
using UnityEngine;

using VRMeeting.Events.PDS;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerSettingsPanelController : MenuController
    {
        /// <summary>
        /// Root object of the panel's visible UI; IsSettingsUiVisible reports its activeSelf, so a
        /// null root reads as hidden.
        /// </summary>
        [SerializeField]
        private GameObject uiRoot;

        /// <summary>
        /// Canvas that SetPanelActive only ever turns on and that InitialUiComponents switches off
        /// and back on.
        /// </summary>
        [SerializeField]
        private Canvas rootCanvas;

        /// <summary>
        /// Called from SetPanelActive with the requested state, after the panel root and dialog
        /// have been updated, including when the close button hides the panel.
        /// </summary>
        public System.Action<bool> uiActiveCallback;

        /// <summary>
        /// Set only through SetMenuView; stays null if the view handed in is not a
        /// ViewerSettingsPanelView, and the event handlers check for that null.
        /// </summary>
        private ViewerSettingsPanelView viewerSettingsPanelView;

        /// <summary>
        /// Records which purpose the shared dialog is serving, so one pair of confirm and cancel
        /// buttons can act differently for Reset and DoubleCheck; None means no dialog request is
        /// pending.
        /// </summary>
        private ViewerSettingCommonUI currentCommonUiType = ViewerSettingCommonUI.None;

        public bool IsSettingsUiVisible
        {
            get
            {
                return (uiRoot != null && uiRoot.activeSelf);
            }
        }

        protected override void CreateMenuModel() { }

        protected override void SetMenuView(MenuView view)
        {
            // The "as" cast yields null rather than throwing when the view has another type.
            viewerSettingsPanelView = view as ViewerSettingsPanelView;
        }

        private void OnEnable()
        {
            if (viewerSettingsPanelView != null)
            {
                viewerSettingsPanelView.OnLanguageChange();
                // The version button is shown only when IsViverseHomeVersionVaild is false.
                viewerSettingsPanelView.SetVersionButtonVisible(!VRMeetingVersionControlManager.instance.IsViverseHomeVersionVaild);

                // The Audio tab is shown only when both hold: the platform is Unity and the system
                // is in non-VR mode. Any other platform, or VR mode, hides it.
                if (VRSystem.instance.CurrentPlatform == VRSystem.Platform.Unity
                    && VRSystem.instance.IsNonVRMode)
                {
                    viewerSettingsPanelView.SetTargetTabVisible(ViewerSettingCategory.Audio, true);
                }
                else
                {
                    viewerSettingsPanelView.SetTargetTabVisible(ViewerSettingCategory.Audio, false);
                }
            }
            
            // These subscriptions are made on each enable and removed in OnDisable, so each
            // handler is registered at most once while the object is active.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.ViewerMode.ViewerModeSettingResetEvent>(OnViewerModeSettingResetEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.ViewerMode.ViewerModeSettingDoubleCheckEvent>(OnViewerModeSettingDoubleCheckEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.ViewerMode.ViewerModeSettingResetEvent>(OnViewerModeSettingResetEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.ViewerMode.ViewerModeSettingDoubleCheckEvent>(OnViewerModeSettingDoubleCheckEvent);
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            // Only language changes matter here; every other setting id is ignored.
            if(theEvent.settingItemId == SettingsItemId.Language && viewerSettingsPanelView != null)
            {
                Debug.Log("[ViewerSettingsPanelController::OnPDSSettingsChangedEvent] Language change:" + (string)theEvent.newSettingValue);
                viewerSettingsPanelView.OnLanguageChange();
            }
        }

        private void OnViewerModeSettingResetEvent(VRMeeting.Events.ViewerMode.ViewerModeSettingResetEvent theEvent)
        {
            if (viewerSettingsPanelView != null)
            {
                // A request that arrives while another dialog is pending is logged, but it still
                // takes over the dialog, and the earlier request is dropped.
                if (currentCommonUiType != ViewerSettingCommonUI.None)
                {
                    Debug.LogError("[ViewerSettingsPanelController::OnViewerModeSettingResetEvent] Unexpect case, last view:" + currentCommonUiType.ToString());
                }
                // Set before the dialog is shown, so a confirm click sees Reset.
                currentCommonUiType = ViewerSettingCommonUI.Reset;

                viewerSettingsPanelView.SetCommonDialogTitleText("STRING_Viewer_SettingsMenu_Title_Reset");
                viewerSettingsPanelView.SetCommonDialogMessageText("STRING_Viewer_SettingsMenu_Message_Reset");
                viewerSettingsPanelView.SetCommonDialogConfirmButtonText("STRING_MessageMenu_Btn_Confirm");
                viewerSettingsPanelView.SetCommonDialogCancelButtonText("STRING_MessageMenu_Btn_Cancel");
                viewerSettingsPanelView.SetCommonDialogVisible(true);
            }
            else
            {
                Debug.LogError("[ViewerSettingsPanelController::OnViewerModeSettingResetEvent] Unexpect case, can't find view.");
            }
        }

        private void OnViewerModeSettingDoubleCheckEvent(VRMeeting.Events.ViewerMode.ViewerModeSettingDoubleCheckEvent theEvent)
        {
            if (viewerSettingsPanelView != null)
            {
                if (currentCommonUiType != ViewerSettingCommonUI.None)
                {
                    Debug.LogError("[ViewerSettingsPanelController::OnViewerModeSettingDoubleCheckEvent] Unexpect case, last view:" + currentCommonUiType.ToString());
                }
                // Confirming this dialog stops the application; the cancel button is labelled
                // "Later" and only closes the dialog.
                currentCommonUiType = ViewerSettingCommonUI.DoubleCheck;

                viewerSettingsPanelView.SetCommonDialogTitleText("STRING_MessageMenu_Title_ApplySettings");
                viewerSettingsPanelView.SetCommonDialogMessageText("STRING_MessageMenu_Message_ApplySettings");
                viewerSettingsPanelView.SetCommonDialogConfirmButtonText("STRING_MessageMenu_Btn_Confirm");
                viewerSettingsPanelView.SetCommonDialogCancelButtonText("STRING_MessageMenu_Button_Later");
                viewerSettingsPanelView.SetCommonDialogVisible(true);
            }
            else
            {
                Debug.LogError("[ViewerSettingsPanelController::OnViewerModeSettingDoubleCheckEvent] Unexpect case, can't find view.");
            }
        }

        public void OnCommonConfirmButtonClick()
        {
            Debug.Log("[ViewerSettingsPanelController::OnCommonConfirmButtonClick]");

            // A click is acted on only while the dialog is visible; otherwise the pending type is
            // left untouched.
            if (viewerSettingsPanelView.IsCommonDialogVisible())
            {
                if (currentCommonUiType == ViewerSettingCommonUI.Reset)
                {
                    Debug.Log("[ViewerSettingsPanelController::OnCommonConfirmButtonClick] Reset.");
                    // After the stored settings are reset, the stored language, visual quality and
                    // frame rate are read back from them and applied, so the running app matches
                    // the reset values.
                    PDSSettingsUtils.Reset(true);

                    string language = PDSSettingsUtils.GetLanguage();
                    SmartLocalization.LanguageManager.Instance.ChangeLanguage(language);
                    // The language just read is written back with the second argument false.
                    PDSSettingsUtils.SaveLanguage(language, false);

                    QualityUtils.SetVisualQuality(PDSSettingsUtils.GetVisualQuality());
                    NoneVRPlayerUtils.SetTargetFrameRateForViewerMode(PDSSettingsUtils.GetVisualQuality());
                }
                else if(currentCommonUiType == ViewerSettingCommonUI.DoubleCheck)
                {
                    VRMeetingErrorHandlingManager.instance.StopApplication();
                }
                else
                {
                    Debug.LogError("[ViewerSettingsPanelController::OnCommonConfirmButtonClick] Unexpect case. Doesn't detect last view.");
                }

                // The type is cleared and the dialog hidden after every branch, including the
                // unexpected one, so the next request starts from None.
                currentCommonUiType = ViewerSettingCommonUI.None;
                viewerSettingsPanelView.SetCommonDialogVisible(false);
            }
            else
            {
                Debug.Log("[ViewerSettingsPanelController::OnCommonConfirmButtonClick] Unexpect case.");
            }
        }

        public void OnCommonCancelButtonClick()
        {
            Debug.Log("[ViewerSettingsPanelController::OnCommonCancelButtonClick]");

            if (viewerSettingsPanelView.IsCommonDialogVisible())
            {
                // Cancel discards the pending request and performs neither the reset nor the stop.
                currentCommonUiType = ViewerSettingCommonUI.None;
                viewerSettingsPanelView.SetCommonDialogVisible(false);
            }
            else
            {
                Debug.Log("[ViewerSettingsPanelController::OnCommonConfirmButtonClick] Unexpect case.");
            }
        }

        public void SetPanelActive(bool value)
        {
            Debug.Log("[ViewerSettingsPanelController::SetPanelActive] value:" + value.ToString());

            SetGameObjectActive(uiRoot, value);
            // Each open or close returns the view to the Privacy page and hides any open dialog,
            // whatever was showing before.
            viewerSettingsPanelView.SetTargetPage(ViewerSettingCategory.Privacy);

            // The canvas is turned on when it is off and the panel is being shown; hiding the
            // panel never turns the canvas off.
            if (rootCanvas != null && rootCanvas.enabled == false)
            {
                if (value == true)
                {
                    rootCanvas.enabled = value;
                }
            }
            currentCommonUiType = ViewerSettingCommonUI.None;
            viewerSettingsPanelView.SetCommonDialogVisible(false);
            uiActiveCallback?.Invoke(value);
        }

        public void OnCloseButtonClick()
        {
            Debug.Log("[ViewerSettingsPanelController::OnCloseButtonClick]");

            SetPanelActive(false);
        }

        public void OnCategoryClick(int index)
        {
            Debug.Log("[ViewerSettingsPanelController::OnCategoryClick] index: " + index.ToString());

            // The index is cast straight to ViewerSettingCategory with no range check, so button
            // indices must follow the enum's order.
            viewerSettingsPanelView.SetTargetPage((ViewerSettingCategory)index);
        }

        public void OnVersionWarningButtonClick()
        {
            Debug.Log("[ViewerSettingsPanelController::OnVersionWarningButtonClick]");
            // Requests the version-check overlay to open as an icon hint for the viewer only.
            EventBus.TriggerEvent(new VRMeeting.NewLobby.Events.UI.NewLobbyVersionCheckEvent(VRMeeting.NewLobby.Events.UI.VersionCheckOverlayDisplayType.IconHint, VRMeeting.NewLobby.Events.UI.VersionCheckOverlayDisplayMethod.Open, VRMeeting.NewLobby.Events.UI.VersionCheckOverlayTarget.ViewerOnly));
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // Skips null objects and calls that would not change the state.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        /// <summary>
        /// With the canvas off, activates the panel root, shows Privacy, General, Language and Help
        /// in turn with 0.2 seconds between steps, then hides the root and turns the canvas back
        /// on.
        /// </summary>
        private IEnumerator InitialUiComponents()
        {
            // The first yield waits one frame before checking the canvas; nothing runs if
            // rootCanvas is null.
            yield return null;
            if (rootCanvas != null)
            {
                Debug.Log("[ViewerSettingsPanelController::InitialUiComponents] start");

                rootCanvas.enabled = false;
                yield return null;

                SetGameObjectActive(uiRoot, true);

                // yield sec
                yield return new WaitForSeconds(0.2f);

                viewerSettingsPanelView.SetTargetPage(ViewerSettingCategory.Privacy);

                // yield sec
                yield return new WaitForSeconds(0.2f);

                viewerSettingsPanelView.SetTargetPage(ViewerSettingCategory.General);

                // yield sec
                yield return new WaitForSeconds(0.2f);

                viewerSettingsPanelView.SetTargetPage(ViewerSettingCategory.Language);

                // yield sec
                yield return new WaitForSeconds(0.2f);

                viewerSettingsPanelView.SetTargetPage(ViewerSettingCategory.Help);

                // yield sec
                yield return new WaitForSeconds(0.2f);

                SetGameObjectActive(uiRoot, false);

                rootCanvas.enabled = true;
            }
        }
    }
}
