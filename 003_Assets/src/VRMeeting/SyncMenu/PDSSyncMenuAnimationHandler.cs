/*
 * Runs the sync menu's Animator: an integer MenuState parameter moves the whole menu between open
 * and close phases, and one bool per button (six left, five right) lights that button. Each
 * button's lit state comes from shared static state on other controllers, either which tool type
 * is selected in the left or right hand (L1–L5) or whether a feature or panel is open (L6, R1–R5),
 * plus a local hover flag. Update methods pick On or Off from that state. Off methods refuse to
 * clear a bool while the button is active or hovered, so hover and selection never turn each
 * other's highlight off. Left buttons refresh on each tool-selection event and 0.2 seconds after a
 * left open; right buttons refresh only 0.2 seconds after a right open.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.UI;
using VRMeeting.SyncMenu;
using VRMeeting.SyncMenu.Panel;
using VRMeeting.SyncMenu.Tool;

namespace VRMeeting.SyncMenu
{
    public class PDSSyncMenuAnimationHandler : MonoBehaviour
    {
        /// <summary>
        /// Every method writes to this Animator, so it must be assigned in the Inspector. Its
        /// controller needs the MenuState integer and the eleven bool parameters named below.
        /// </summary>
        [SerializeField]
        private Animator animator = null;

        /// <summary>
        /// Integer Animator parameter that takes one of the phase values below.
        /// </summary>
        private const string menuParameterName = "MenuState";

        /// <summary>
        /// Values written to MenuState. The Animator's transitions must use the same numbers; for
        /// example, PlayRightOpenAnimation writes 3 and PlayMenuCloseAnimation writes 5.
        /// </summary>
        private const int MenuOpen = 0;
        private const int LeftOpen = 1;
        private const int LeftClose = 2;
        private const int RightOpen = 3;
        private const int RightClose = 4;
        private const int MenuClose = 5;

        /// <summary>
        /// Bool parameter per button, with a two-digit number in the name: the L1 methods drive
        /// "ButtonL01On" and the R5 methods drive "ButtonR05On".
        /// </summary>
        private const string buttonL1ParameterName = "ButtonL01On";
        private const string buttonL2ParameterName = "ButtonL02On";
        private const string buttonL3ParameterName = "ButtonL03On";
        private const string buttonL4ParameterName = "ButtonL04On";
        private const string buttonL5ParameterName = "ButtonL05On";
        private const string buttonL6ParameterName = "ButtonL06On";
        private const string buttonR1ParameterName = "ButtonR01On";
        private const string buttonR2ParameterName = "ButtonR02On";
        private const string buttonR3ParameterName = "ButtonR03On";
        private const string buttonR4ParameterName = "ButtonR04On";
        private const string buttonR5ParameterName = "ButtonR05On";

        /// <summary>
        /// Each flag is true between the matching HoverEnter and HoverExit calls. The Off methods
        /// read it so that a hovered button stays lit even when its tool or panel is inactive.
        /// </summary>
        private bool buttonL1Hovered = false;
        private bool buttonL2Hovered = false;
        private bool buttonL3Hovered = false;
        private bool buttonL4Hovered = false;
        private bool buttonL5Hovered = false;
        private bool buttonL6Hovered = false;
        private bool buttonR1Hovered = false;
        private bool buttonR2Hovered = false;
        private bool buttonR3Hovered = false;
        private bool buttonR4Hovered = false;
        private bool buttonR5Hovered = false;

        /// <summary>
        /// The subscription exists only while the component is enabled. Tool selections made while
        /// it is disabled show up only after the next left open runs its delayed refresh.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSToolButtonSelectedEvent>(OnToolButtonSelected);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSToolButtonSelectedEvent>(OnToolButtonSelected);
        }

        /// <summary>
        /// The event's contents are not read. All six left buttons are recomputed from the shared
        /// static selection and open flags, and the right buttons are left as they are.
        /// </summary>
        private void OnToolButtonSelected(PDSToolButtonSelectedEvent theEvent)
        {
            UpdateL1Button();
            UpdateL2Button();
            UpdateL3Button();
            UpdateL4Button();
            UpdateL5Button();
            UpdateL6Button();
        }

        /// <summary>
        /// Waits 0.2 seconds of scaled game time after the left-open parameter is set, then reads
        /// the current selection state for every left button.
        /// </summary>
        private System.Collections.IEnumerator InitToolButtonCoroutine()
        {
            yield return new WaitForSeconds(0.2f);

            UpdateL1Button();
            UpdateL2Button();
            UpdateL3Button();
            UpdateL4Button();
            UpdateL5Button();
            UpdateL6Button();
        }

        /// <summary>
        /// Same delayed refresh for the five right buttons, which read their panels' open flags.
        /// </summary>
        private System.Collections.IEnumerator InitPanelButtonCoroutine()
        {
            yield return new WaitForSeconds(0.2f);

            UpdateR1Button();
            UpdateR2Button();
            UpdateR3Button();
            UpdateR4Button();
            UpdateR5Button();
        }

        /// <summary>
        /// Sets MenuState to 1 and schedules the delayed left refresh. Each call starts its own
        /// coroutine, so quick repeated opens refresh the buttons more than once.
        /// </summary>
        public void PlayLeftOpenAnimation()
        {
            animator.SetInteger(menuParameterName, LeftOpen);
            StartCoroutine(InitToolButtonCoroutine());
        }

        /// <summary>
        /// Only MenuState changes here. The button bools keep their last values until the next
        /// refresh or hover call.
        /// </summary>
        public void PlayLeftCloseAnimation()
        {
            animator.SetInteger(menuParameterName, LeftClose);
        }

        public void PlayRightOpenAnimation()
        {
            animator.SetInteger(menuParameterName, RightOpen);
            StartCoroutine(InitPanelButtonCoroutine());
        }

        public void PlayRightCloseAnimation()
        {
            animator.SetInteger(menuParameterName, RightClose);
        }

        public void PlayMenuCloseAnimation()
        {
            animator.SetInteger(menuParameterName, MenuClose);
        }

        /// <summary>
        /// Lights L1 when the camera tool type is selected in either hand. For example, left =
        /// camera and right = laser pen gives On. With neither hand on camera, Off still leaves it
        /// lit if the pointer is hovering.
        /// </summary>
        private void UpdateL1Button()
        {
            if (PDSIToolButtonMenuController.leftSelectedToolMenuControllerType == typeof(PDSCameraButtonMenuController) ||
            PDSIToolButtonMenuController.rightSelectedToolMenuControllerType == typeof(PDSCameraButtonMenuController))
            {
                PlayL1ButtonOnAnimation();
            }
            else
            {
                PlayL1ButtonOffAnimation();
            }
        }

        private void UpdateL2Button()
        {
            if (PDSIToolButtonMenuController.leftSelectedToolMenuControllerType == typeof(PDSCommentButtonMenuController) ||
            PDSIToolButtonMenuController.rightSelectedToolMenuControllerType == typeof(PDSCommentButtonMenuController))
            {
                PlayL2ButtonOnAnimation();
            }
            else
            {
                PlayL2ButtonOffAnimation();
            }
        }

        private void UpdateL3Button()
        {
            if (PDSIToolButtonMenuController.leftSelectedToolMenuControllerType == typeof(PDSEmoteButtonMenuController) ||
            PDSIToolButtonMenuController.rightSelectedToolMenuControllerType == typeof(PDSEmoteButtonMenuController))
            {
                PlayL3ButtonOnAnimation();
            }
            else
            {
                PlayL3ButtonOffAnimation();
            }
        }

        private void UpdateL4Button()
        {
            if (PDSIToolButtonMenuController.leftSelectedToolMenuControllerType == typeof(PDSDrawingPenButtonMenuController) ||
            PDSIToolButtonMenuController.rightSelectedToolMenuControllerType == typeof(PDSDrawingPenButtonMenuController))
            {
                PlayL4ButtonOnAnimation();
            }
            else
            {
                PlayL4ButtonOffAnimation();
            }
        }

        private void UpdateL5Button()
        {
            if (PDSIToolButtonMenuController.leftSelectedToolMenuControllerType == typeof(PDSLaserPenButtonMenuController) ||
            PDSIToolButtonMenuController.rightSelectedToolMenuControllerType == typeof(PDSLaserPenButtonMenuController))
            {
                PlayL5ButtonOnAnimation();
            }
            else
            {
                PlayL5ButtonOffAnimation();
            }
        }

        /// <summary>
        /// L6 follows the live caption controller's isOpen flag instead of a hand's tool selection.
        /// </summary>
        private void UpdateL6Button()
        {
            if (PDSLiveCaptionButtonMenuController.isOpen == true)
            {
                PlayL6ButtonOnAnimation();
            }
            else
            {
                PlayL6ButtonOffAnimation();
            }
        }

        /// <summary>
        /// Each right button follows one panel controller's static isOpen flag. R1 uses the file
        /// panel, and R2–R5 use the web, desktop viewer, whiteboard and host control panels.
        /// </summary>
        private void UpdateR1Button()
        {
            if (PDSFilePanelButtonMenuController.isOpen == true)
            {
                PlayR1ButtonOnAnimation();
            }
            else
            {
                PlayR1ButtonOffAnimation();
            }
        }

        private void UpdateR2Button()
        {
            if (PDSWebPanelButtonMenuController.isOpen == true)
            {
                PlayR2ButtonOnAnimation();
            }
            else
            {
                PlayR2ButtonOffAnimation();
            }
        }

        private void UpdateR3Button()
        {
            if (PDSDesktopViewerPanelButtonMenuController.isOpen == true)
            {
                PlayR3ButtonOnAnimation();
            }
            else
            {
                PlayR3ButtonOffAnimation();
            }
        }


        private void UpdateR4Button()
        {
            if (PDSWhiteboardPanelButtonMenuController.isOpen == true)
            {
                PlayR4ButtonOnAnimation();
            }
            else
            {
                PlayR4ButtonOffAnimation();
            }
        }

        private void UpdateR5Button()
        {
            if (PDSHostControlPanelButtonMenuController.isOpen == true)
            {
                PlayR5ButtonOnAnimation();
            }
            else
            {
                PlayR5ButtonOffAnimation();
            }
        }

        // Hover Enter/Exit
        public void HoverEnterL1Button()
        {
            // The flag is set before lighting. On does not read it, but while it is true, a later
            // Off call from a tool or panel refresh cannot darken the button under the pointer.
            buttonL1Hovered = true;
            PlayL1ButtonOnAnimation();
        }

        public void HoverExitL1Button()
        {
            // The flag must be cleared before calling Off, because Off returns early while it is
            // true; in the reverse order, the button would stay lit after the pointer leaves. Even
            // after clearing, L1 stays lit if the camera tool is still selected.
            buttonL1Hovered = false;
            PlayL1ButtonOffAnimation();
        }

        public void HoverEnterL2Button()
        {
            buttonL2Hovered = true;
            PlayL2ButtonOnAnimation();
        }

        public void HoverExitL2Button()
        {
            buttonL2Hovered = false;
            PlayL2ButtonOffAnimation();
        }

        public void HoverEnterL3Button()
        {
            buttonL3Hovered = true;
            PlayL3ButtonOnAnimation();
        }

        public void HoverExitL3Button()
        {
            buttonL3Hovered = false;
            PlayL3ButtonOffAnimation();
        }

        public void HoverEnterL4Button()
        {
            buttonL4Hovered = true;
            PlayL4ButtonOnAnimation();
        }

        public void HoverExitL4Button()
        {
            buttonL4Hovered = false;
            PlayL4ButtonOffAnimation();
        }

        public void HoverEnterL5Button()
        {
            buttonL5Hovered = true;
            PlayL5ButtonOnAnimation();
        }

        public void HoverExitL5Button()
        {
            buttonL5Hovered = false;
            PlayL5ButtonOffAnimation();
        }

        public void HoverEnterL6Button()
        {
            buttonL6Hovered = true;
            PlayL6ButtonOnAnimation();
        }

        public void HoverExitL6Button()
        {
            buttonL6Hovered = false;
            PlayL6ButtonOffAnimation();
        }

        public void HoverEnterR1Button()
        {
            buttonR1Hovered = true;
            PlayR1ButtonOnAnimation();
        }

        public void HoverExitR1Button()
        {
            // The same ordering rule as the left buttons applies. After exit, R1 stays lit as long
            // as the file panel is open.
            buttonR1Hovered = false;
            PlayR1ButtonOffAnimation();
        }

        public void HoverEnterR2Button()
        {
            buttonR2Hovered = true;
            PlayR2ButtonOnAnimation();
        }

        public void HoverExitR2Button()
        {
            buttonR2Hovered = false;
            PlayR2ButtonOffAnimation();
        }

        public void HoverEnterR3Button()
        {
            buttonR3Hovered = true;
            PlayR3ButtonOnAnimation();
        }

        public void HoverExitR3Button()
        {
            buttonR3Hovered = false;
            PlayR3ButtonOffAnimation();
        }
        public void HoverEnterR4Button()
        {
            buttonR4Hovered = true;
            PlayR4ButtonOnAnimation();
        }

        public void HoverExitR4Button()
        {
            buttonR4Hovered = false;
            PlayR4ButtonOffAnimation();
        }

        public void HoverEnterR5Button()
        {
            buttonR5Hovered = true;
            PlayR5ButtonOnAnimation();
        }

        public void HoverExitR5Button()
        {
            buttonR5Hovered = false;
            PlayR5ButtonOffAnimation();
        }

        /// <summary>
        /// Sets the bool with no checks. Update and HoverEnter calls both end here when lighting
        /// L1.
        /// </summary>
        private void PlayL1ButtonOnAnimation()
        {
            animator.SetBool(buttonL1ParameterName, true);
        }

        /// <summary>
        /// A guarded clear. The bool stays true while either hand has the camera type selected or
        /// L1 is hovered. For example, switching from camera to pen while pointing at L1 calls
        /// this, the hover flag returns early, and the later HoverExit finally clears it.
        /// </summary>
        private void PlayL1ButtonOffAnimation()
        {
            if (PDSIToolButtonMenuController.leftSelectedToolMenuControllerType == typeof(PDSCameraButtonMenuController) ||
            PDSIToolButtonMenuController.rightSelectedToolMenuControllerType == typeof(PDSCameraButtonMenuController) ||
            buttonL1Hovered == true)
            {
                return;
            }

            animator.SetBool(buttonL1ParameterName, false);
        }

        private void PlayL2ButtonOnAnimation()
        {
            animator.SetBool(buttonL2ParameterName, true);
        }

        private void PlayL2ButtonOffAnimation()
        {
            if (PDSIToolButtonMenuController.leftSelectedToolMenuControllerType == typeof(PDSCommentButtonMenuController) ||
            PDSIToolButtonMenuController.rightSelectedToolMenuControllerType == typeof(PDSCommentButtonMenuController) ||
            buttonL2Hovered == true)
            {
                return;
            }

            animator.SetBool(buttonL2ParameterName, false);
        }

        private void PlayL3ButtonOnAnimation()
        {
            animator.SetBool(buttonL3ParameterName, true);
        }

        private void PlayL3ButtonOffAnimation()
        {
            if (PDSIToolButtonMenuController.leftSelectedToolMenuControllerType == typeof(PDSEmoteButtonMenuController) ||
            PDSIToolButtonMenuController.rightSelectedToolMenuControllerType == typeof(PDSEmoteButtonMenuController) ||
            buttonL3Hovered == true)
            {
                return;
            }

            animator.SetBool(buttonL3ParameterName, false);
        }

        private void PlayL4ButtonOnAnimation()
        {
            animator.SetBool(buttonL4ParameterName, true);
        }

        private void PlayL4ButtonOffAnimation()
        {
            if (PDSIToolButtonMenuController.leftSelectedToolMenuControllerType == typeof(PDSDrawingPenButtonMenuController) ||
            PDSIToolButtonMenuController.rightSelectedToolMenuControllerType == typeof(PDSDrawingPenButtonMenuController) ||
            buttonL4Hovered == true)
            {
                return;
            }

            animator.SetBool(buttonL4ParameterName, false);
        }

        private void PlayL5ButtonOnAnimation()
        {
            animator.SetBool(buttonL5ParameterName, true);
        }

        private void PlayL5ButtonOffAnimation()
        {
            if (PDSIToolButtonMenuController.leftSelectedToolMenuControllerType == typeof(PDSLaserPenButtonMenuController) ||
            PDSIToolButtonMenuController.rightSelectedToolMenuControllerType == typeof(PDSLaserPenButtonMenuController) ||
            buttonL5Hovered == true)
            {
                return;
            }

            animator.SetBool(buttonL5ParameterName, false);
        }

        private void PlayL6ButtonOnAnimation()
        {
            animator.SetBool(buttonL6ParameterName, true);
        }

        /// <summary>
        /// L6 stays lit while live captions are open or the button is hovered.
        /// </summary>
        private void PlayL6ButtonOffAnimation()
        {
            if (PDSLiveCaptionButtonMenuController.isOpen == true ||
            buttonL6Hovered == true)
            {
                return;
            }

            animator.SetBool(buttonL6ParameterName, false);
        }

        private void PlayR1ButtonOnAnimation()
        {
            animator.SetBool(buttonR1ParameterName, true);
        }

        /// <summary>
        /// R1 stays lit while the file panel is open or the button is hovered; otherwise its bool
        /// is cleared.
        /// </summary>
        private void PlayR1ButtonOffAnimation()
        {
            if (PDSFilePanelButtonMenuController.isOpen == true ||
            buttonR1Hovered == true)
            {
                return;
            }

            animator.SetBool(buttonR1ParameterName, false);
        }

        private void PlayR2ButtonOnAnimation()
        {
            animator.SetBool(buttonR2ParameterName, true);
        }

        private void PlayR2ButtonOffAnimation()
        {
            if (PDSWebPanelButtonMenuController.isOpen == true ||
            buttonR2Hovered == true)
            {
                return;
            }

            animator.SetBool(buttonR2ParameterName, false);
        }

        private void PlayR3ButtonOnAnimation()
        {
            animator.SetBool(buttonR3ParameterName, true);
        }

        private void PlayR3ButtonOffAnimation()
        {
            if (PDSDesktopViewerPanelButtonMenuController.isOpen == true ||
            buttonR3Hovered == true)
            {
                return;
            }

            animator.SetBool(buttonR3ParameterName, false);
        }

        private void PlayR4ButtonOnAnimation()
        {
            animator.SetBool(buttonR4ParameterName, true);
        }

        private void PlayR4ButtonOffAnimation()
        {
            if (PDSWhiteboardPanelButtonMenuController.isOpen == true ||
            buttonR4Hovered == true)
            {
                return;
            }

            animator.SetBool(buttonR4ParameterName, false);
        }

        private void PlayR5ButtonOnAnimation()
        {
            animator.SetBool(buttonR5ParameterName, true);
        }

        /// <summary>
        /// R5 stays lit while the host control panel is open or the button is hovered.
        /// </summary>
        private void PlayR5ButtonOffAnimation()
        {
            if (PDSHostControlPanelButtonMenuController.isOpen == true ||
            buttonR5Hovered == true)
            {
                return;
            }

            animator.SetBool(buttonR5ParameterName, false);
        }
    }
}
