/*
 * Mode-selection screen where the user picks VR or non-VR viewer mode. SetMenuView shows the view,
 * resets the toggle and sets the confirm button state, and Start announces readiness once through
 * VRNonVRModeUIReadyEvent. Each choice raises SelectVRNonVRModeEvent, whose flag is true for the
 * non-VR choice, and then hides this root.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Audio;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using CommonComponent;

namespace VRMeeting.NoneVR.UICanvas
{
    public class SelectVRNonVRModeStateCanvasController : ViewerModeCanvasController
    {
        private SelectVRNonVRModeStateCanvasView selectModeCanvasView;
        protected override void SetMenuView(MenuView view)
        {
            selectModeCanvasView = view as SelectVRNonVRModeStateCanvasView;
            uiId = (int)NoneVRUI.UIId.MainSelectMode;
            selectModeCanvasView.SetUiVisible(true);
            selectModeCanvasView.ResetViverseToogleValue();
            UpdateConfirmButtonInteractable();
        }

        protected override void CreateMenuModel()
        {
        }

        void Start()
        {
            EventBus.TriggerEvent<VRNonVRModeUIReadyEvent>(new VRNonVRModeUIReadyEvent());
        }

        private void OnDestroy()
        {
        }

        private void OnEnable()
        {
            selectModeCanvasView.ChangeLanguage();
        }

        public void OnVRClick()
        {
            Debug.Log("[SelectVRNonVRModeStateCanvasController::OnVRClick]");
            // Sends false here, while OnNonVRClick sends true.
            EventBus.TriggerEvent<SelectVRNonVRModeEvent>(new SelectVRNonVRModeEvent(false));
            SetUiRootActive(false);
        }

        public void OnNonVRClick()
        {
            Debug.Log("[SelectVRNonVRModeStateCanvasController::OnNonVRClick]");
            EventBus.TriggerEvent<SelectVRNonVRModeEvent>(new SelectVRNonVRModeEvent(true));
            SetUiRootActive(false);
        }

        public void OnViverseModeToggleValueChange()
        {
            Debug.Log("[SelectVRNonVRModeStateCanvasController::OnViverseModeToggleValueChange]");
            UpdateConfirmButtonInteractable();
        }

        /// <summary>
        /// Confirm is enabled when at least one of the viewer and VR toggles is on, and disabled
        /// when both are off. If the view is not assigned yet, the method returns without changing
        /// anything.
        /// </summary>
        private void UpdateConfirmButtonInteractable()
        {
            if (selectModeCanvasView == null)
            {
                return;
            }
            bool isViewerModeOn = selectModeCanvasView.IsViewerModeToggleOn();
            bool isVrModeOn = selectModeCanvasView.IsVrModeToggleOn();
            selectModeCanvasView.SetConfirmButtonInteractable(isViewerModeOn || isVrModeOn);
        }

        public void OnViverseConfirmButtonClick()
        {
            Debug.Log("[SelectVRNonVRModeStateCanvasController::OnConfirmButtonClick] is viewer:" + selectModeCanvasView.IsViewerModeToggleOn());
            // The flag follows only the viewer toggle, so with VR on and viewer off it sends
            // false, the same as OnVRClick.
            EventBus.TriggerEvent<SelectVRNonVRModeEvent>(new SelectVRNonVRModeEvent(selectModeCanvasView.IsViewerModeToggleOn()));
            SetUiRootActive(false);
        }
    }
}
