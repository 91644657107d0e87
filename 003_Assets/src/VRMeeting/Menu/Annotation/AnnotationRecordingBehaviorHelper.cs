/*
 * Turns the touch pad into push-to-talk recording on an annotation while a hand hovers over it.
 * Hover enter registers that hand's PersonalNoteRecordingCommand with the hot-key manager, unless
 * another UI is being dragged by the same hand. Hover exit and OnDisable unregister it, and every
 * register or unregister is announced with this GameObject's instance id. Press down from the
 * hovering hand starts speech-to-text and locks drag and scale. Press up from the hand that last
 * pressed stops it and releases the annotation. Drag events from other GameObjects track which
 * hands are busy.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Commands;
using VRMeeting.Events;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.SpeechToText;
using VRMeeting.Events.UI;
using VRPrototype.VoiceRecognition.SpeechToTextService;

namespace VRMeeting.Menu.Annotation
{
    public class AnnotationRecordingBehaviorHelper : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Collider that ReEnableCollider switches off for one frame; if it is left unassigned, the
        /// routine only logs an error.
        /// </summary>
        [SerializeField]
        protected Collider behaviorCollider;


        /// <summary>
        /// One command per hand, so each can be registered with the hot-key manager for its own
        /// hand and route its presses to its own callbacks; both are created in Awake.
        /// </summary>
        private PersonalNoteRecordingCommand recordingTouchPadCommandForRight;
        private PersonalNoteRecordingCommand recordingTouchPadCommandForLeft;

        /// <summary>
        /// Sibling controller used directly by the press handlers without a null check, so it must
        /// sit on the same GameObject.
        /// </summary>
        private AnnotationMenuController annotationController;

        /// <summary>
        /// Set and cleared by hover enter and exit; press down only starts recording when the
        /// pressing hand is one of these hovering hands.
        /// </summary>
        private bool isRightHandHovering;
        private bool isLeftHandHovering;

        /// <summary>
        /// Mirror whether each command is currently registered, so each hand is registered and
        /// unregistered at most once, and the unregister methods do nothing when false.
        /// </summary>
        private bool commandRegisteredOnRightHand;
        private bool commandRegisteredOnLeftHand;

        /// <summary>
        /// Cached once in Awake; serves as this menu's id in the register and unregister events and
        /// to ignore drag events about this same GameObject.
        /// </summary>
        private int gameObjectInstanceId;

        /// <summary>
        /// True while a different GameObject is dragged by that hand; it only blocks new
        /// registration on hover enter and does not remove a command already registered.
        /// </summary>
        private bool isOtherUiDraggingByRight;
        private bool isOtherUiDraggingByLeft;

        /// <summary>
        /// Handle of the pending re-enable routine, kept so a second call can stop the first before
        /// starting a new one.
        /// </summary>
        private Coroutine reEnableColliderCoroutine;
        #endregion


        #region Public Property
        /// <summary>
        /// Read-only view of the registration state kept by the hover and unregister methods.
        /// </summary>
        public bool IsTouchPadCommandRegisteredOnRightHand
        {
            get
            {
                return commandRegisteredOnRightHand;
            }
        }
        public bool IsTouchPadCommandRegisteredOnLeftHand
        {
            get
            {
                return commandRegisteredOnLeftHand;
            }
        }
        #endregion


        #region Behavior of AnnotationRecordingBehaviorHelper
        /// <summary>
        /// The press callbacks are attached here and removed in OnDestroy, not in OnEnable and
        /// OnDisable, so they stay attached across disable and enable cycles.
        /// </summary>
        private void Awake()
        {
            gameObjectInstanceId = gameObject.GetInstanceID();
            // Get the AnnotationMenuController, which would be used later
            annotationController = gameObject.GetComponent<AnnotationMenuController>();

            recordingTouchPadCommandForRight = new PersonalNoteRecordingCommand();
            recordingTouchPadCommandForRight.TouchPadUpPressDownCallback += TouchPadPressDownRight;
            recordingTouchPadCommandForRight.TouchPadUpPressUpCallback += TouchPadPressUpRight;

            recordingTouchPadCommandForLeft = new PersonalNoteRecordingCommand();
            recordingTouchPadCommandForLeft.TouchPadUpPressDownCallback += TouchPadPressDownLeft;
            recordingTouchPadCommandForLeft.TouchPadUpPressUpCallback += TouchPadPressUpLeft;
        }

        /// <summary>
        /// Drag events are only heard while enabled, so drags that begin or end while disabled are
        /// missed and the drag flags keep their last values.
        /// </summary>
        void OnEnable()
        {
            // Event handler
            EventBus.StartListeningEvent<UiStartDragEvent>(OnUiStartDragEvent);
            EventBus.StartListeningEvent<UiStopDragEvent>(OnUiStopDragEvent);
        }

        private void OnDestroy()
        {
            recordingTouchPadCommandForRight.TouchPadUpPressDownCallback -= TouchPadPressDownRight;
            recordingTouchPadCommandForRight.TouchPadUpPressUpCallback -= TouchPadPressUpRight;

            recordingTouchPadCommandForLeft.TouchPadUpPressDownCallback -= TouchPadPressDownLeft;
            recordingTouchPadCommandForLeft.TouchPadUpPressUpCallback -= TouchPadPressUpLeft;
        }

        /// <summary>
        /// Unregistering both commands on disable keeps the hot-key manager from holding commands
        /// of an inactive menu; each call is a no-op if that hand was not registered.
        /// </summary>
        private void OnDisable()
        {
            UnRegisterTouchPadCommandForRightHand();
            UnRegisterTouchPadCommandForLeftHand();

            // Event unsubscription
            EventBus.StopListeningEvent<UiStartDragEvent>(OnUiStartDragEvent);
            EventBus.StopListeningEvent<UiStopDragEvent>(OnUiStopDragEvent);
        }
        #endregion


        #region Touch Pad
        /// <summary>
        /// Hand of the most recent press down, written even when that press does not start
        /// recording; press up acts only when it comes from this hand.
        /// </summary>
        private Hand recordingByHand = Hand.RIGHT;

        private void TouchPadPressDownLeft(Hand inHand)
        {
            Debug.Log("[AnnotationRecordingBehaviorHelper][TouchPadPressDownLeft] Hand : " + inHand + ", isRightHandHovering : " + isRightHandHovering + ", isLeftHandHovering : " + isLeftHandHovering);
            // Recorded before the hover check, so a left press while not hovering still makes a
            // later left press up run the stop path.
            recordingByHand = inHand;
            // Recording starts only when the left hand both hovers and is the one pressing; the
            // steps match the start sequence of the right-hand handler.
            if (isLeftHandHovering && (inHand == Hand.LEFT))
            {
                // Update the recording status to NetworkManager
                VRMeetingDataManager.instance.UsersData.SetMyIsRecording(true);
                CommonComponent.PlayerInfo tempPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
                CommonComponent.NetworkManager.instance.SetPlayerInfo(tempPlayerInfo);

                EventBus.TriggerEvent<LocalStartSpeechToTextEventEx>(
                    new LocalStartSpeechToTextEventEx(
                        annotationController.OnSpeechToTextRecognize,
                        annotationController.OnSpeechToTextProcessingNotify,
                        annotationController.LanguageCode,
                        null
                        )
                    );
                EventBus.TriggerEvent<AnnotationStartRecordingEvent>(new AnnotationStartRecordingEvent());
                annotationController.SetEnableDragAndScale(false);
                annotationController.SetOutlineToRecordingColor();
            }
            else if (isRightHandHovering && Hand.RIGHT == inHand)
            {
                Debug.LogError("[AnnotationRecordingBehaviorHelper][TouchPadPressDownLeft] it's left hand, why right hand call this?");
            }
        }

        /// <summary>
        /// Stops speech-to-text first, then marks the annotation released and re-enables drag and
        /// scale, then raises the stop event and clears the network recording flag.
        /// </summary>
        private void TouchPadPressUpLeft(Hand inHand)
        {
            Debug.LogError("[AnnotationRecordingBehaviorHelper][TouchPadPressUpLeft] Hand : " + inHand + ", isRightHandHovering : " + isRightHandHovering + ", isLeftHandHovering : " + isLeftHandHovering + ", recordingByHand : " + recordingByHand);
            // For example, after a right press down, recordingByHand is RIGHT, so a left press up
            // reaching this handler changes nothing.
            if (recordingByHand == inHand)
            {
                EventBus.TriggerEvent<LocalStopSpeechToTextEvent>(
                    new LocalStopSpeechToTextEvent());

                annotationController.SetReleased(true);
                annotationController.SetEnableDragAndScale(true);

                EventBus.TriggerEvent<AnnotationStopRecordingEvent>(new AnnotationStopRecordingEvent());

                // Update the recording status to NetworkManager
                VRMeetingDataManager.instance.UsersData.SetMyIsRecording(false);
                CommonComponent.PlayerInfo tempPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
                CommonComponent.NetworkManager.instance.SetPlayerInfo(tempPlayerInfo);
            }
        }

        private void TouchPadPressDownRight(Hand inHand)
        {
            Debug.Log("[AnnotationRecordingBehaviorHelper][TouchPadPressDownRight] Hand : " + inHand + ", isRightHandHovering : " + isRightHandHovering + ", isLeftHandHovering : " + isLeftHandHovering);
            // Written before the hover check, as in the left-hand handler, so the matching press
            // up always runs the stop path.
            recordingByHand = inHand;
            if (isRightHandHovering && Hand.RIGHT == inHand)
            {
                // Update the recording status to NetworkManager
                VRMeetingDataManager.instance.UsersData.SetMyIsRecording(true);
                CommonComponent.PlayerInfo tempPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
                CommonComponent.NetworkManager.instance.SetPlayerInfo(tempPlayerInfo);

                EventBus.TriggerEvent<LocalStartSpeechToTextEventEx>(
                    new LocalStartSpeechToTextEventEx(
                        annotationController.OnSpeechToTextRecognize,
                        annotationController.OnSpeechToTextProcessingNotify,
                        annotationController.LanguageCode,
                        null
                        )
                    );
                EventBus.TriggerEvent<AnnotationStartRecordingEvent>(new AnnotationStartRecordingEvent());
                annotationController.SetEnableDragAndScale(false);
                annotationController.SetOutlineToRecordingColor();
            }
            else if (isLeftHandHovering && (inHand == Hand.LEFT))
            {
                Debug.LogError("[AnnotationRecordingBehaviorHelper][TouchPadPressDownRight]  it's right hand, why left hand call this?");
            }
        }

        private void TouchPadPressUpRight(Hand inHand)
        {
            Debug.Log("[AnnotationRecordingBehaviorHelper][TouchPadPressUpRight] Hand : " + inHand + ", isRightHandHovering : " + isRightHandHovering + ", isLeftHandHovering : " + isLeftHandHovering + ", recordingByHand : " + recordingByHand);
            // The stop sequence is identical to the left-hand press up; only the hand comparison
            // selects it.
            if (recordingByHand == inHand)
            {
                EventBus.TriggerEvent<LocalStopSpeechToTextEvent>(
                    new LocalStopSpeechToTextEvent());

                annotationController.SetReleased(true);
                annotationController.SetEnableDragAndScale(true);

                EventBus.TriggerEvent<AnnotationStopRecordingEvent>(new AnnotationStopRecordingEvent());

                // Update the recording status to NetworkManager
                VRMeetingDataManager.instance.UsersData.SetMyIsRecording(false);
                CommonComponent.PlayerInfo tempPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
                CommonComponent.NetworkManager.instance.SetPlayerInfo(tempPlayerInfo);
            }
        }

        /// <summary>
        /// Same stop, network update and event as a press up, but without the hand check,
        /// SetReleased or re-enabling drag and scale, so callers must restore those if needed.
        /// </summary>
        public void ForceStopRecording()
        {
            Debug.Log("[AnnotationRecordingBehaviorHelper][ForceStopRecording]");
            EventBus.TriggerEvent<LocalStopSpeechToTextEvent>(
                    new LocalStopSpeechToTextEvent());

            EventBus.TriggerEvent<AnnotationStopRecordingEvent>(new AnnotationStopRecordingEvent());

            // Update the recording status to NetworkManager
            VRMeetingDataManager.instance.UsersData.SetMyIsRecording(false);
            CommonComponent.PlayerInfo tempPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            CommonComponent.NetworkManager.instance.SetPlayerInfo(tempPlayerInfo);
        }
        #endregion


        #region Interactable interface
        /// <summary>
        /// Hover flags are set even when registration is skipped, so a hand hovering during another
        /// drag can still pass the hover check on press down. Hands other than left and right are
        /// ignored.
        /// </summary>
        public void OnEverySingleHandHoverEnter(Hand hand, CommonComponent.InputInfo info)
        {
            Debug.Log("[AnnotationRecordingBehaviorHelper][OnEverySingleHandHoverEnter]");
            if (hand == Hand.RIGHT)
            {
                isRightHandHovering = true;
                if (!commandRegisteredOnRightHand)
                {
                    if (!isOtherUiDraggingByRight)
                    {
                        Debug.Log("[AnnotationRecordingBehaviorHelper][OnEverySingleHandHoverEnter] Try to reg recording command, hand : " + hand);
                        // Register the command
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPadWholeButtonCommand(recordingTouchPadCommandForRight, Command.TriggerHand.RightOnly);
                        commandRegisteredOnRightHand = true;
                        // Listeners learn through the instance id which menu took the touch pad.
                        EventBus.TriggerEvent<MenuUiRegisterTouchPadCmdEvent>(new MenuUiRegisterTouchPadCmdEvent(gameObjectInstanceId));
                    }
                    else
                    {
                        Debug.LogError("[AnnotationRecordingBehaviorHelper][OnEverySingleHandHoverEnter] Other UI is dragging by right hand, no need to register recording command");
                    }
                }
            }
            else if (hand == Hand.LEFT)
            {
                isLeftHandHovering = true;
                if (!commandRegisteredOnLeftHand)
                {
                    if (!isOtherUiDraggingByLeft)
                    {
                        Debug.Log("[AnnotationRecordingBehaviorHelper][OnEverySingleHandHoverEnter] Try to reg recording command, hand : " + hand);
                        // Register the command
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPadWholeButtonCommand(recordingTouchPadCommandForLeft, Command.TriggerHand.LeftOnly);
                        commandRegisteredOnLeftHand = true;
                        EventBus.TriggerEvent<MenuUiRegisterTouchPadCmdEvent>(new MenuUiRegisterTouchPadCmdEvent(gameObjectInstanceId));
                    }
                    else
                    {
                        Debug.LogError("[AnnotationRecordingBehaviorHelper][OnEverySingleHandHoverEnter] Other UI is dragging by left hand, no need to register recording command");
                    }
                }
            }
        }
        public void OnEverySingleHandHoverStay(Hand hand, CommonComponent.InputInfo info)
        {
        }

        /// <summary>
        /// Leaving clears the hover flag and gives the touch pad back, but it does not stop a
        /// recording that is already running.
        /// </summary>
        public void OnEverySingleHandHoverExit(Hand hand, CommonComponent.InputInfo info)
        {
            Debug.Log("[AnnotationRecordingBehaviorHelper][OnEverySingleHandHoverExit]");
            if (hand == Hand.RIGHT)
            {
                isRightHandHovering = false;
                if (commandRegisteredOnRightHand)
                {
                    Debug.Log("[AnnotationRecordingBehaviorHelper][OnEverySingleHandHoverExit] Try to unreg recording command, hand : " + hand);
                    // Unregister the command
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadWholeButtonCommand(recordingTouchPadCommandForRight, Command.TriggerHand.RightOnly);
                    commandRegisteredOnRightHand = false;
                    EventBus.TriggerEvent<MenuUiUnRegisterTouchPadCmdEvent>(new MenuUiUnRegisterTouchPadCmdEvent(gameObjectInstanceId));
                }
            }
            else if (hand == Hand.LEFT)
            {
                isLeftHandHovering = false;
                if (commandRegisteredOnLeftHand)
                {
                    Debug.Log("[AnnotationRecordingBehaviorHelper][OnEverySingleHandHoverExit] Try to unreg recording command, hand : " + hand);
                    // Unregister the command
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadWholeButtonCommand(recordingTouchPadCommandForLeft, Command.TriggerHand.LeftOnly);
                    commandRegisteredOnLeftHand = false;
                    EventBus.TriggerEvent<MenuUiUnRegisterTouchPadCmdEvent>(new MenuUiUnRegisterTouchPadCmdEvent(gameObjectInstanceId));
                }
            }
        }
        #endregion


        #region methods
        /// <summary>
        /// Public so other code can release the right-hand touch pad; it does nothing when no
        /// command is registered, so repeated calls are harmless.
        /// </summary>
        public void UnRegisterTouchPadCommandForRightHand()
        {
            if (commandRegisteredOnRightHand)
            {
                Debug.Log("[AnnotationRecordingBehaviorHelper][UnRegisterTouchPadCommandForRightHand] Try to unreg recording command, hand : right");
                // Unregister the command
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadWholeButtonCommand(recordingTouchPadCommandForRight, Command.TriggerHand.RightOnly);
                commandRegisteredOnRightHand = false;
                EventBus.TriggerEvent<MenuUiUnRegisterTouchPadCmdEvent>(new MenuUiUnRegisterTouchPadCmdEvent(gameObjectInstanceId));
            }
        }
        /// <summary>
        /// Left-hand counterpart with the same guard; OnDisable calls both.
        /// </summary>
        public void UnRegisterTouchPadCommandForLeftHand()
        {

            if (commandRegisteredOnLeftHand)
            {
                Debug.Log("[AnnotationRecordingBehaviorHelper][UnRegisterTouchPadCommandForLeftHand] Try to unreg recording command, hand : left");
                // Unregister the command
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadWholeButtonCommand(recordingTouchPadCommandForLeft, Command.TriggerHand.LeftOnly);
                commandRegisteredOnLeftHand = false;
                EventBus.TriggerEvent<MenuUiUnRegisterTouchPadCmdEvent>(new MenuUiUnRegisterTouchPadCmdEvent(gameObjectInstanceId));
            }
        }
        #endregion


        #region Event Handler
        private void OnUiStartDragEvent(UiStartDragEvent inEvent)
        {
            // Drags of this same GameObject are ignored, so dragging the annotation itself never
            // blocks its own recording command; DragGo is read without a null check.
            if (gameObjectInstanceId != inEvent.DragGo.GetInstanceID())
            {
                if (Hand.RIGHT == inEvent.Hand)
                {
                    isOtherUiDraggingByRight = true;
                }
                else if (Hand.LEFT == inEvent.Hand)
                {
                    isOtherUiDraggingByLeft = true;
                }
                else
                {
                    Debug.LogError("[AnnotationRecordingBehaviorHelper][OnUiStartDragEvent] Unknown hand : " + inEvent.Hand);
                }
            }
        }

        private void OnUiStopDragEvent(UiStopDragEvent inEvent)
        {
            // Clears the flag only for drags of other objects, matching the start handler, so a
            // stop about this GameObject leaves the flags unchanged.
            if (gameObjectInstanceId != inEvent.DragGo.GetInstanceID())
            {
                if (Hand.RIGHT == inEvent.Hand)
                {
                    isOtherUiDraggingByRight = false;
                }
                else if (Hand.LEFT == inEvent.Hand)
                {
                    isOtherUiDraggingByLeft = false;
                }
                else
                {
                    Debug.LogError("[AnnotationRecordingBehaviorHelper][OnUiStopDragEvent] Unknown hand : " + inEvent.Hand);
                }
            }
        }
        #endregion

        /// <summary>
        /// Re-enable the default collider
        /// </summary>
        public void ReEnableCollider()
        {
            Debug.Log("[SpchToTextRecordingBehaviorHelper][ReEnableCollider]");
            // Stopping a pending routine first keeps a single routine running: if the first has
            // already disabled the collider, the new one disables it again and re-enables it one
            // frame later.
            if (null != reEnableColliderCoroutine)
            {
                StopCoroutine(reEnableColliderCoroutine);
                reEnableColliderCoroutine = null;
            }
            reEnableColliderCoroutine = StartCoroutine(reEnableColliderRoutine());
        }

        /// <summary>
        /// The collider is disabled, the routine waits exactly one frame through yield return null,
        /// and then it enables the collider again.
        /// </summary>
        private IEnumerator reEnableColliderRoutine()
        {
            if (null != behaviorCollider)
            {
                behaviorCollider.enabled = false;
                yield return null;
                behaviorCollider.enabled = true;
            }
            else
            {
                Debug.LogError("[SpchToTextRecordingBehaviorHelper][reEnableColliderRoutine] Unable to find behaviorCollider");
            }
        }
    }
}
