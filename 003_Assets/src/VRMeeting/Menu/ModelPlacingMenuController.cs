/*
 * Drives placement of a 3D model chosen from a file menu, using a pointer on one hand. Show
 * records the hand and file, shows a loading placeholder through the view and binds a place
 * command to that hand's pinch or trigger. A press on a valid target asks for the file to be
 * opened at the pointer position, hands the placeholder over as the loading board and ends
 * placement. Pause, Resume and ForceClose toggle the binding and the view while announcing the
 * menu's enabled state on the event bus.
 */
using UnityEngine;

using Events = VRMeeting.Events;
using Commands = VRMeeting.Commands;

namespace VRMeeting.Menu
{
    public class ModelPlacingMenuController : MenuController 
    {
        private ModelPlacingMenuView menuView;
        /// <summary>
        /// One command instance serves every registration; its OnPressDown handler is attached in
        /// SetMenuView, so SetMenuView must run before any press can be handled.
        /// </summary>
        private Commands.PlaceModelCommand placeCommand = new Commands.PlaceModelCommand();
        private CommonComponent.Hand handID = CommonComponent.Hand.RIGHT;
        private Events.UI.FileOpUiEvents.SingleFileData fileData;
        /// <summary>
        /// isGripCommandRegistered marks that a registration pass has run, whichever input was
        /// used; isPinchCommandRegistered records that the pinch input was chosen, so unregistering
        /// can undo the same kind.
        /// </summary>
        private bool isGripCommandRegistered = false;
        private bool isPinchCommandRegistered = false;
        private bool isPaused = false;
        public bool IsPaused { get { return isPaused; } }

        protected override void SetMenuView(MenuView view)
        {
            this.menuView = view as ModelPlacingMenuView;

            placeCommand.OnPressDown += this.OnButtonPressDown;
        }

        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Must follow SetMenuView, since it uses menuView. A second Show while already registered
        /// only updates the hand and file; the guard in RegisterPlaceCommand keeps the binding from
        /// the first call.
        /// </summary>
        public void Show(CommonComponent.Hand handID, Events.UI.FileOpUiEvents.SingleFileData fileData)
        {
            this.handID = handID;
            this.fileData = fileData;
            this.menuView.handID = handID;
            this.menuView.ShowLoadingPlaceHolder();

            RegisterPlaceCommand();

            CommonComponent.EventBus.TriggerEvent(new Events.ModelPlacing.ModelPlacingMenuEnabledEvent(handID));

        }

        private void OnButtonPressDown(CommonComponent.Hand hand)
        {
            // A press on an invalid target is ignored and the command stays registered, so the
            // user can aim again.
            if (!this.menuView.Pointer.CanPlace)
            {
                return;
            }

            if(null != fileData)
            {
                // The model is requested at the pointer target raised by MenuHeight. The loading
                // board is read here, before StartLoadingAnimation clears the view's reference to
                // it.
                CommonComponent.EventBus.TriggerEvent(new Events.UI.Open3DModelFileEvent(fileData.name, fileData.underFolder,
                    fileData.blobData, this.menuView.Pointer.TargetPosition + new Vector3(0.0f, ModelLoadingBoardMenuView.MenuHeight, 0.0f), fileData.lastWriteTimeStamp
                    , this.menuView.LoadingBoardMenu, fileData.s3Key, fileData.size));

                this.menuView.StartLoadingAnimation();
            }
            // Placement ends on any valid press, including one with no file data, in which case
            // nothing is opened.
            UnregisterPlaceCommand();

            CommonComponent.EventBus.TriggerEvent(new Events.ModelPlacing.EndPlaceModelEvent(handID));

        }

        private void RegisterPlaceCommand()
        {
            if (!isGripCommandRegistered)
            {
                if (CommonComponent.Hand.LEFT == handID)
                {
                    // A detected tracked hand gets the pinch binding; otherwise the trigger of
                    // that side's controller is used if a controller manager exists.
                    if (CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                    {
                        VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(placeCommand, Commands.Command.TriggerHand.LeftOnly);
                        isPinchCommandRegistered = true;
                    }
                    else if (null != CommonComponent.VRSystem.instance.LeftControllerManager)
                    {
                        VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(placeCommand, Commands.Command.TriggerHand.LeftOnly);
                    }
                }
                else if (CommonComponent.Hand.RIGHT == handID)
                {
                    if (CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                    {
                        VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(placeCommand, Commands.Command.TriggerHand.RightOnly);
                        isPinchCommandRegistered = true;
                    }
                    else if (null != CommonComponent.VRSystem.instance.RightControllerManager)
                    {
                        VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(placeCommand, Commands.Command.TriggerHand.RightOnly);
                    }
                }

                // This is set even when neither input could be registered, so a later
                // RegisterPlaceCommand call does not retry until the next unregister.
                isGripCommandRegistered = true;
            }

        }

        private void UnregisterPlaceCommand()
        {
            Debug.Log("[ModelPlacingMenuController][UnregisterPlaceCommand][Enter]");

            // Both flags are cleared here, so calling this twice in a row is a no-op the second
            // time.
            if (isGripCommandRegistered)
            {
                if (CommonComponent.Hand.LEFT == handID)
                {
                    if (isPinchCommandRegistered)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(placeCommand, Commands.Command.TriggerHand.LeftOnly);
                    }
                    else if (null != CommonComponent.VRSystem.instance.LeftControllerManager)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(placeCommand, Commands.Command.TriggerHand.LeftOnly);
                    }
                }
                else if (CommonComponent.Hand.RIGHT == handID)
                {
                    if (isPinchCommandRegistered)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(placeCommand, Commands.Command.TriggerHand.RightOnly);
                    }
                    else if (null != CommonComponent.VRSystem.instance.RightControllerManager)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(placeCommand, Commands.Command.TriggerHand.RightOnly);
                    }
                }

                isGripCommandRegistered = false;
                isPinchCommandRegistered = false;
            }

            Debug.Log("[ModelPlacingMenuController][UnregisterPlaceCommand][Leave]");
        }

        /// <summary>
        /// Temporarily stops placement: the menu is announced as disabled, the binding is removed
        /// and the view hides its board and pointer.
        /// </summary>
        public void Pause()
        {
            Debug.Log("[ModelPlacingMenuController][Pause][Enter]");

            CommonComponent.EventBus.TriggerEvent(new Events.ModelPlacing.ModelPlacingMenuDisabledEvent(handID));

            isPaused = true;

            UnregisterPlaceCommand();
            if (null != menuView)
            {
                menuView.Pause();
            }
            else
            {
                Debug.LogError("[ModelPlacingMenuController][Pause] menuView is null");
            }

            Debug.Log("[ModelPlacingMenuController][Pause][Leave]");
        }

        public void Resume()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.ModelPlacing.ModelPlacingMenuEnabledEvent(handID));

            isPaused = false;

            RegisterPlaceCommand();
            menuView.Resume();
        }

        /// <summary>
        /// Unlike Pause, this leaves isPaused false, so the controller no longer reports a pause to
        /// resume.
        /// </summary>
        public void ForceClose()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.ModelPlacing.ModelPlacingMenuDisabledEvent(handID));

            isPaused = false;

            UnregisterPlaceCommand();
            menuView.ForceClose();
        }
    }
}
