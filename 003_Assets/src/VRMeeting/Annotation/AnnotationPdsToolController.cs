using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using VRMeeting.Commands;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Menu.Annotation;

namespace VRMeeting.Annotation
{
    // The note tool held on one hand: the trigger (or the pinch with hand tracking) records a new note while held,
    // and once the recording is final, the next press publishes it.
    public class AnnotationPdsToolController
    {
        private readonly Hand hand;
        private readonly Command.TriggerHand triggerHand;

        private PersonalNoteRecordingCommand recordingCmd;
        private PersonalNoteRecordingCommand publishCmd;

        private bool isRecordingCmdRegistered = false;
        private bool isPublishCmdRegistered = false;
        // The input the registered commands are bound to
        private bool isRegisteredOnHandTracking = false;

        public AnnotationPdsToolController(Hand inHand)
        {
            Debug.Log("[AnnotationPdsToolController] Create for hand : " + inHand);
            hand = inHand;
            // Any hand other than LEFT is bound to the right side.
            triggerHand = (Hand.LEFT == inHand) ? Command.TriggerHand.LeftOnly : Command.TriggerHand.RightOnly;

            recordingCmd = new PersonalNoteRecordingCommand();
            recordingCmd.TouchPadUpPressDownCallback += OnRecordingPressDown;
            recordingCmd.TouchPadUpPressUpCallback += OnRecordingPressUp;

            // Publishing listens only for the release, so a press publishes when the trigger or
            // pinch is let go.
            publishCmd = new PersonalNoteRecordingCommand();
            publishCmd.TouchPadUpPressUpCallback += OnPublishPressUp;
        }

        public void OnUpdate()
        {
            // Nothing is bound, so there is nothing to move.
            if (!isRecordingCmdRegistered && !isPublishCmdRegistered)
            {
                return;
            }
            // Rebinding is held off while either command is pressed, so the release reaches the
            // same binding that saw the press. Otherwise a recording started by a pinch could
            // never get its stop event.
            if (recordingCmd.IsPressing || publishCmd.IsPressing)
            {
                return;
            }

            // Move the commands to the hand or the controller when the user changes between them
            bool tempIsHandTracking = IsHandDetected();
            if (tempIsHandTracking != isRegisteredOnHandTracking)
            {
                Debug.Log("[AnnotationPdsToolController][OnUpdate] Input changed, hand tracking : " + tempIsHandTracking);
                // Copied first, because the unregister calls clear the flags that decide what to
                // register again.
                bool tempIsRecordingCmdRegistered = isRecordingCmdRegistered;
                bool tempIsPublishCmdRegistered = isPublishCmdRegistered;
                // The argument is not used here; Unregister reads isRegisteredOnHandTracking
                // itself.
                UnregisterRecordingCmd(isRegisteredOnHandTracking);
                UnregisterPublishCmd(isRegisteredOnHandTracking);
                if (tempIsRecordingCmdRegistered)
                {
                    RegisterRecordingCmd(tempIsHandTracking);
                }
                if (tempIsPublishCmdRegistered)
                {
                    RegisterPublishCmd(tempIsHandTracking);
                }
            }
        }

        public void RegisterRecordingCmd(bool inIsHandTracking)
        {
            // Registering twice would bind the command twice, so a second call is ignored.
            if (isRecordingCmdRegistered)
            {
                Debug.Log("[AnnotationPdsToolController][RegisterRecordingCmd] Already registered");
                return;
            }
            Register(recordingCmd, inIsHandTracking);
            isRecordingCmdRegistered = true;
        }

        public void UnregisterRecordingCmd(bool inIsHandTracking)
        {
            if (!isRecordingCmdRegistered)
            {
                return;
            }
            Unregister(recordingCmd);
            isRecordingCmdRegistered = false;
        }

        public void RegisterPublishCmd(bool inIsHandTracking)
        {
            if (isPublishCmdRegistered)
            {
                Debug.Log("[AnnotationPdsToolController][RegisterPublishCmd] Already registered");
                return;
            }
            Register(publishCmd, inIsHandTracking);
            isPublishCmdRegistered = true;
        }

        public void UnregisterPublishCmd(bool inIsHandTracking)
        {
            if (!isPublishCmdRegistered)
            {
                return;
            }
            Unregister(publishCmd);
            isPublishCmdRegistered = false;
        }

        /// <summary>
        /// Unregisters before the callbacks are detached. Every step is guarded or harmless when
        /// repeated, so calling this twice does nothing more.
        /// </summary>
        public void Destroy()
        {
            Debug.Log("[AnnotationPdsToolController][Destroy] hand : " + hand);
            UnregisterRecordingCmd(isRegisteredOnHandTracking);
            UnregisterPublishCmd(isRegisteredOnHandTracking);

            recordingCmd.TouchPadUpPressDownCallback -= OnRecordingPressDown;
            recordingCmd.TouchPadUpPressUpCallback -= OnRecordingPressUp;
            publishCmd.TouchPadUpPressUpCallback -= OnPublishPressUp;
        }

        private void Register(Command inCmd, bool inIsHandTracking)
        {
            if (inIsHandTracking)
            {
                VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(inCmd, triggerHand);
            }
            else
            {
                VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(inCmd, triggerHand);
            }
            // One flag serves both commands, so they are expected to be bound to the same input.
            isRegisteredOnHandTracking = inIsHandTracking;
        }

        // Unregisters from where the command is registered now, which OnUpdate may have changed since the caller's choice
        private void Unregister(Command inCmd)
        {
            if (isRegisteredOnHandTracking)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(inCmd, triggerHand);
            }
            else
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(inCmd, triggerHand);
            }
        }

        private bool IsHandDetected()
        {
            if (Hand.LEFT == hand)
            {
                return HandTrackingSystem.instance.LeftHandManager.IsHandDetected;
            }
            return HandTrackingSystem.instance.RightHandManager.IsHandDetected;
        }

        private void OnRecordingPressDown(Hand inHand)
        {
            Debug.Log("[AnnotationPdsToolController][OnRecordingPressDown] hand : " + inHand);
            // Sends the hand this tool belongs to, not the hand reported by the command.
            EventBus.TriggerEvent(new PDSShowOrCreateAnnotationEvent(hand));
        }

        private void OnRecordingPressUp(Hand inHand)
        {
            Debug.Log("[AnnotationPdsToolController][OnRecordingPressUp] hand : " + inHand);
            EventBus.TriggerEvent(new PDSStopAnnotationRecordingEvent());
        }

        private void OnPublishPressUp(Hand inHand)
        {
            Debug.Log("[AnnotationPdsToolController][OnPublishPressUp] hand : " + inHand);
            EventBus.TriggerEvent(new PDSAnnotationRequestPublishEvent());
        }
    }
}
