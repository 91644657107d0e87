/*
 * Starts the viewer controls once the VR system is ready. If the system is already ready when
 * Start runs, it starts at once; if not, it waits for the first CameraRigBuiltEvent. Starting
 * closes the 2D menu and gives menu focus to this object's name. In non-VR mode it also turns on
 * the right-hand laser pointer and its ray, and unblocks the main PC input buttons.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;

namespace DemoVVHRecyclableScrollRect
{
    public class AutoStartDebugViewer : MonoBehaviour
    {
        void Start()
        {
            // The event path covers scenes where this component starts before the camera rig
            // exists, so the controls don't start before input is ready.
            if (VRSystem.instance.isReady)
            {
                StartViewerControl();
            }
            else
            {
                EventBus.StartListeningEvent<CameraRigBuiltEvent>(theEvent =>
                {
                    StartViewerControl();
                });
            }
        }

        void StartViewerControl()
        {
            Debug.Log("[AutoStartDebugViewer::StartViewerControl]");

            // Demo : hide 2D Menu
            EventBus.TriggerEvent(new Close2DMenuEvent());
            EventBus.TriggerEvent(new MenuFocusEvent(this.gameObject.name));

            // Demo : active pointer of dominate hand
            if (VRSystem.instance.IsNonVRMode && VRMeetingControllerLaserPointerManager.instance != null)
            {
                // enable assigned controller laser pointer
                IInputManager.DisableInput(false);
                EventBus.TriggerEvent(new ViewerModeActiveLaserPointerEvent(true, Hand.RIGHT));
                EventBus.TriggerEvent(new ViewerModeControlLaserRayVisibleEvent(true));

                // Allow pressing big menu button
                PCInputManager inputManager = VRSystem.instance.Input as PCInputManager;
                // Buttons are only enabled when the active input is a PCInputManager; any other
                // input type skips this block.
                if (inputManager != null)
                {
                    inputManager.UpdateAvailableButton(ButtonId.TRIGGER, true);
                    inputManager.UpdateAvailableButton(ButtonId.APPLICATION_MENU, true);
                    inputManager.UpdateAvailableButton(ButtonId.GRIP, true);
                    inputManager.UpdateAvailableButton(ButtonId.TOUCH_PAD, true);
                }
            }
        }
    }
}
