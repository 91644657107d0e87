/*
 * Keeps one model placing menu per hand, created from a shared prefab the first time that hand
 * starts placing and afterwards only shown or hidden with SetActive. Handlers registered on the
 * event bus do the work. A begin-place event first tells the other per-hand tools to shut, then
 * shows the menu. End-place closes it normally. Enabling another tool, opening the sync menu or a
 * host share lock force-closes it. Each hand keeps a bit set of pause reasons: teleport search
 * sets one bit on both hands, and Update sets or clears another each frame by raycasting from that
 * hand's ray or controller against the sync menu UI layers. A controller is resumed only once its
 * hand's bits are all clear, and a menu shown while bits are set is paused straight after Show.
 */
using CommonComponent;
using UnityEngine;
using CommonComponent.HandTracking;
using VRMeeting;
using VRMeeting.Events.ModelPlacing;
using VRMeeting.Menu;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.TeleportEvents;

using VRMeeting.Events.Draw3D;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.HostControl;

namespace VRMeeting
{
    /// <summary>
    /// Model placing menu manager. Mainly to interface with different model placing menu.
    /// Each hand has its own model placing menu.
    /// The operation of these menus needs to be independent.
    /// </summary>
    public class VRMeetingModelPlacingManager : MonoBehaviour 
    {
        /// <summary>
        /// Null until the first BeginPlaceModelEvent for that hand; from then on the same instance
        /// is reused and only deactivated on close.
        /// </summary>
        GameObject leftHandModelPlacingMenu;
        GameObject rightHandModelPlacingMenu;

        // Used to get ModelPlacingMenu controller
        ModelPlacingMenuController leftModelPlacingMenuController;
        /// <summary>
        /// Fetched again from the menu object on every open; Update treats a non-null controller as
        /// meaning the matching menu object exists.
        /// </summary>
        ModelPlacingMenuController rightModelPlacingMenuController;

        /// <summary>
        /// Built in Awake from the two sync menu UI layers and used only as the raycast filter in
        /// CheckPointingUI.
        /// </summary>
        int pointingUIMask;

        // Pause state of menu indicates whether a menu can process point input
        int leftMenuPauseReasons; // bitwise enum
        /// <summary>
        /// Hold PauseReasonMask bits for each hand; while any bit is set, that hand's menu should
        /// stay paused.
        /// </summary>
        int rightMenuPauseReasons; // bitwise enum
        /// <summary>
        /// Flag values combined with | and removed with &amp;= ~; All is every bit set, so clearing
        /// with it empties the set.
        /// </summary>
        public enum PauseReasonMask : int
        {
            Unpaused = 0,
            Teleporting = (1 << 0),
            PointingUI = (1 << 1),
            All = ~0,
        }
        /// <summary>
        /// While true, BeginPlaceModelEvent returns early; set from the host lock event and reset
        /// to false on joining a room.
        /// </summary>
        bool hostLockShare;

        private void Awake()
        {
            pointingUIMask = LayerMask.GetMask("SyncMenuSystemUi", "SyncMenuSystemUiExcludeFromScreenCapture");
        }

        /// <summary>
        /// With the default Unpaused it reports whether any bit is set; with a mask it tests only
        /// those bits, e.g. reasons 0b10 tested with Teleporting (0b01) gives false and with
        /// PointingUI gives true.
        /// </summary>
        private bool IsPaused(int reasons, PauseReasonMask reasonMasks = PauseReasonMask.Unpaused)
        {
            if (reasonMasks != PauseReasonMask.Unpaused)
            {
                return ((reasons & (int)reasonMasks) != 0);
            }
            return (0 != reasons);
        }

        void OnEnable()
        {
            // Every handler subscribed here is removed in OnDisable; the two lists must stay
            // matched so a disabled manager stops receiving events.
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<BeginPlaceModelEvent>(OnBeginPlaceModelEvent);
            EventBus.StartListeningEvent<EndPlaceModelEvent>(OnEndPlaceModelEvent);
            EventBus.StartListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StartListeningEvent<StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPoint);

            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.PDSDraw3DDeviceEnableEvent>(OnDraw3DDeviceEnableEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.LaserPen.CreateSelfLaserPenEvent>(OnCreateSelfLaserPenEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Emoji.EnableSelfEmojiEvent>(OnEnableSelfEmojiEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.ScreenCapture.CreateScreenCaptureToolEvent>(OnCreateScreenCaptureToolEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Annotation.PDSCreateAnnotationToolEvent>(OnCreateAnnotationToolEvent);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.SyncMenu.PDSSyncMenuIsOpenedEvent>(OnSyncMenuIsOpenedEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<BeginPlaceModelEvent>(OnBeginPlaceModelEvent);
            EventBus.StopListeningEvent<EndPlaceModelEvent>(OnEndPlaceModelEvent);
            EventBus.StopListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StopListeningEvent<StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPoint);

            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.PDSDraw3DDeviceEnableEvent>(OnDraw3DDeviceEnableEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.LaserPen.CreateSelfLaserPenEvent>(OnCreateSelfLaserPenEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Emoji.EnableSelfEmojiEvent>(OnEnableSelfEmojiEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.ScreenCapture.CreateScreenCaptureToolEvent>(OnCreateScreenCaptureToolEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Annotation.PDSCreateAnnotationToolEvent>(OnCreateAnnotationToolEvent);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.SyncMenu.PDSSyncMenuIsOpenedEvent>(OnSyncMenuIsOpenedEvent);

        }

        /// <summary>
        /// Clears only the bookkeeping on joining a room; no controller's Pause or Resume is called
        /// here.
        /// </summary>
        private void OnPlayerJoinedRoomEvent(PlayerJoinedRoomEvent theEvent)
        {
            leftMenuPauseReasons = 0;
            rightMenuPauseReasons = 0;
            hostLockShare = false;
        }

        // Open model placing menu
        private void OnBeginPlaceModelEvent(BeginPlaceModelEvent theEvent)
        {
            // Checked before the other tools are told to close, so a locked request leaves those
            // tools as they were.
            if (hostLockShare)
            {
                // Host lock all hands' menu
                return;
            }

            // Close other tools
            EventBus.TriggerEvent(new VRMeeting.Events.Draw3D.PDSDraw3DDeviceEnableEvent(theEvent.handId, false));
            // The laser pen and screen capture events are built without a hand argument, unlike
            // the Draw3D, emoji and annotation events that carry the event's hand.
            EventBus.TriggerEvent(new VRMeeting.Events.LaserPen.DestroySelfLaserPenEvent());
            EventBus.TriggerEvent(new VRMeeting.Events.Emoji.EnableSelfEmojiEvent(theEvent.handId, false));
            EventBus.TriggerEvent(new VRMeeting.Events.ScreenCapture.DestroyScreenCaptureToolEvent());
            // The Draw3D, emoji and annotation events raised here also reach this class's own
            // handlers, which close the menu only when enable or open is true, so sending false
            // here does not close the menu being opened.
            EventBus.TriggerEvent(new VRMeeting.Events.Annotation.PDSCreateAnnotationToolEvent(theEvent.handId, false));

            GameObject handModelPlacingMenu = null;
            ModelPlacingMenuController modelPlacingMenuController = null;
            int pauseReasons = 0;
            // A hand value other than LEFT or RIGHT leaves both locals null, so nothing is shown
            // and no pause state is read.
            if (Hand.LEFT == theEvent.handId)
            {
                if (null == leftHandModelPlacingMenu)
                {
                    // Instantiated once per hand; later opens of the same hand reuse the object
                    // created here.
                    GameObject existingPlacingMenuPrefab = VRMeetingPrefabManager.instance.IndicatorPrefabsCategory.modelPlacingMenuPrefab;
                    leftHandModelPlacingMenu = GameObject.Instantiate(existingPlacingMenuPrefab);
                }
                handModelPlacingMenu = leftHandModelPlacingMenu;
                // If the instance has no ModelPlacingMenuController, the menu is still activated
                // below but Show and Pause are skipped.
                leftModelPlacingMenuController = leftHandModelPlacingMenu.GetComponent<ModelPlacingMenuController>();
                modelPlacingMenuController = leftModelPlacingMenuController;
                // Copies the hand's pause bits as they are now, before Show, so a menu opened
                // mid-teleport is handled below.
                pauseReasons = leftMenuPauseReasons;
            }
            else if (Hand.RIGHT == theEvent.handId)
            {
                if (null == rightHandModelPlacingMenu)
                {
                    GameObject existingPlacingMenuPrefab = VRMeetingPrefabManager.instance.IndicatorPrefabsCategory.modelPlacingMenuPrefab;
                    rightHandModelPlacingMenu = GameObject.Instantiate(existingPlacingMenuPrefab);
                }
                handModelPlacingMenu = rightHandModelPlacingMenu;
                rightModelPlacingMenuController = rightHandModelPlacingMenu.GetComponent<ModelPlacingMenuController>();
                modelPlacingMenuController = rightModelPlacingMenuController;
                pauseReasons = rightMenuPauseReasons;
            }

            // Show corresponding menu
            if (null != handModelPlacingMenu)
            {
                if (false == handModelPlacingMenu.activeSelf)
                {
                    handModelPlacingMenu.SetActive(true);
                }
            }
            if (null != modelPlacingMenuController)
            {
                modelPlacingMenuController.Show(theEvent.handId, theEvent.fileData);
                // A menu opened while teleport search or UI pointing is active starts paused; e.g.
                // left bits 0b01 from teleporting mean Show then Pause.
                if (IsPaused(pauseReasons))
                {
                    modelPlacingMenuController.Pause();
                }
            }
        }

        // Close model placing menu
        private void OnEndPlaceModelEvent(EndPlaceModelEvent theEvent)
        {
            // Normal close: the menu is deactivated without ForceClose on its controller.
            CloseMenu(theEvent.handId, false);
        }

        /// <summary>
        /// Forced closes call ForceClose before deactivating. Deactivation happens only when the
        /// menu exists and is active, but ModelPlacingMenuDisabledEvent is raised on every call,
        /// even for a menu never created or already hidden.
        /// </summary>
        private void CloseMenu(Hand hand, bool _force)
        {
            Debug.Log("[VRMeetingModelPlacingManager][CloseMenu][Enter] _force: " + _force);
            if (Hand.LEFT == hand)
            {
                if (null != leftHandModelPlacingMenu && leftHandModelPlacingMenu.activeSelf)
                {
                    if (_force)
                    {
                        leftModelPlacingMenuController.ForceClose();
                    }
                    leftHandModelPlacingMenu.SetActive(false);
                }
            }
            else if (Hand.RIGHT == hand)
            {
                if (null != rightHandModelPlacingMenu && rightHandModelPlacingMenu.activeSelf)
                {
                    if (_force)
                    {
                        rightModelPlacingMenuController.ForceClose();
                    }
                    rightHandModelPlacingMenu.SetActive(false);
                }
            }
            EventBus.TriggerEvent(new ModelPlacingMenuDisabledEvent(hand));
            Debug.Log("[VRMeetingModelPlacingManager][CloseMenu][Leave]");
        }

        // Get Corresponding model placing menu controller
        private ModelPlacingMenuController GetMenuControllerByHand(Hand hand)
        {
            // Any hand other than LEFT, including unexpected values, gets the right controller.
            if (Hand.LEFT == hand)
            {
                return leftModelPlacingMenuController;
            }
            else
            {
                return rightModelPlacingMenuController;
            }
        }

        private void OnStartSearchingTeleportingPoint(StartSearchingTeleportingPointEvent theEvent)
        {
            // Sets the Teleporting bit on both hands even when a menu has not been created yet, so
            // a menu opened later during the search starts paused.
            Pause(Hand.LEFT, (int)(PauseReasonMask.Teleporting));
            Pause(Hand.RIGHT, (int)(PauseReasonMask.Teleporting));
        }

        private void OnStopSearchingTeleportingPoint(StopSearchingTeleportingPointEvent theEvent)
        {
            // Clears All bits, PointingUI included; if a ray still hits UI, Update sets PointingUI
            // again on the next frame.
            Resume(Hand.LEFT, (int)(PauseReasonMask.All));
            Resume(Hand.RIGHT, (int)(PauseReasonMask.All));
        }

        // Pause model placing menu
        private void Pause(Hand hand, int reasons)
        {
            // The bit is always recorded, but the controller's Pause is called only for a shown
            // menu; Update calls this every frame while pointing, so the controller's Pause is
            // called repeatedly.
            if (Hand.LEFT == hand)
            {
                leftMenuPauseReasons |= reasons;
                if (null != leftHandModelPlacingMenu && leftHandModelPlacingMenu.activeSelf && null != leftModelPlacingMenuController)
                {
                    leftModelPlacingMenuController.Pause();
                }
            }
            else if (Hand.RIGHT == hand)
            {
                rightMenuPauseReasons |= reasons;
                if (null != rightHandModelPlacingMenu && rightHandModelPlacingMenu.activeSelf && null != rightModelPlacingMenuController)
                {
                    rightModelPlacingMenuController.Pause();
                }
            }
        }

        // Resume model placing menu
        private void Resume(Hand hand, int reasons = (int)(PauseReasonMask.All))
        {
            // The nonzero guard means a per-frame Resume with nothing paused does nothing. The
            // controller resumes only when no bits remain, e.g. bits 0b11 minus PointingUI leaves
            // 0b01, so the menu stays paused until teleport search stops.
            if ((Hand.LEFT == hand) && (0 != leftMenuPauseReasons))
            {
                leftMenuPauseReasons &= ~reasons;
                if (null != leftHandModelPlacingMenu && leftHandModelPlacingMenu.activeSelf && null != leftModelPlacingMenuController && 0 == leftMenuPauseReasons)
                {
                    leftModelPlacingMenuController.Resume();
                }
            }
            else if ((Hand.RIGHT == hand) && (0 != rightMenuPauseReasons))
            {
                rightMenuPauseReasons &= ~reasons;
                if (null != rightHandModelPlacingMenu && rightHandModelPlacingMenu.activeSelf && null != rightModelPlacingMenuController && 0 == rightMenuPauseReasons)
                {
                    rightModelPlacingMenuController.Resume();
                }
            }
        }

        /// <summary>
        /// Runs right then left, each only while that hand's controller exists and its menu is
        /// active, so hidden menus gain no PointingUI bit.
        /// </summary>
        private void Update()
        {
            if (null != this.rightModelPlacingMenuController &&
                this.rightHandModelPlacingMenu.activeSelf)
            {
                if (this.CheckPointingUI(Hand.RIGHT))
                {
                    Pause(Hand.RIGHT, (int)(PauseReasonMask.PointingUI));
                }
                else
                {
                    Resume(Hand.RIGHT, (int)(PauseReasonMask.PointingUI));
                }
            }


            if (null != this.leftModelPlacingMenuController &&
                this.leftHandModelPlacingMenu.activeSelf)
            {
                if (this.CheckPointingUI(Hand.LEFT))
                {
                    Pause(Hand.LEFT, (int)(PauseReasonMask.PointingUI));
                }
                else
                {
                    Resume(Hand.LEFT, (int)(PauseReasonMask.PointingUI));
                }
            }
        }

        /// <summary>
        /// Casts from the object's position along its forward axis up to 100 units against the two
        /// UI layers and returns true on any hit; with no controller object it reports not
        /// pointing.
        /// </summary>
        private bool CheckPointingUI(Hand hand)
        {
            GameObject controllerObject = GetControllerObject(hand);
            if (null != controllerObject)
            {
                float maxDoostancd = 100f;
                return Physics.Raycast(controllerObject.transform.position,
                    controllerObject.transform.forward,
                    maxDoostancd, this.pointingUIMask);
            }
            return false;
        }

        /// <summary>
        /// Uses the hand ray object when hand tracking detects that hand and the VR controller
        /// object otherwise; any other hand value returns null.
        /// </summary>
        private GameObject GetControllerObject(Hand handId)
        {
            GameObject result = null;
            if (Hand.LEFT == handId)
            {
                if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                {
                    result = HandTrackingSystem.instance.LeftHandManager.HandRayObj;
                }
                else
                {
                    result = VRSystem.instance.LeftControllerManager.ControllerObj;
                }
            }
            else if (Hand.RIGHT == handId)
            {
                if (HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                {
                    result = HandTrackingSystem.instance.RightHandManager.HandRayObj;
                }
                else
                {
                    result = VRSystem.instance.RightControllerManager.ControllerObj;
                }
            }
            return result;
        }

        /// <summary>
        /// Only enabling a Draw3D device closes the menu, and forcibly.
        /// </summary>
        private void OnDraw3DDeviceEnableEvent(VRMeeting.Events.Draw3D.PDSDraw3DDeviceEnableEvent theEvent)
        {
            if (theEvent.isEnable)
            {
                CloseMenu(theEvent.hand, true);
            }
        }

        /// <summary>
        /// Creating a laser pen closes that hand's menu unconditionally, with ForceClose.
        /// </summary>
        private void OnCreateSelfLaserPenEvent(VRMeeting.Events.LaserPen.CreateSelfLaserPenEvent theEvent)
        {
            CloseMenu(theEvent.targetHand, true);
        }

        /// <summary>
        /// Only enabling emoji closes the menu; the disable event sent while opening the menu is
        /// ignored here.
        /// </summary>
        private void OnEnableSelfEmojiEvent(VRMeeting.Events.Emoji.EnableSelfEmojiEvent theEvent)
        {
            if (theEvent.enable)
            {
                CloseMenu(theEvent.handId, true);
            }
        }

        /// <summary>
        /// Creating the screen capture tool force-closes the target hand's menu.
        /// </summary>
        private void OnCreateScreenCaptureToolEvent(VRMeeting.Events.ScreenCapture.CreateScreenCaptureToolEvent theEvent)
        {
            CloseMenu(theEvent.targetHand, true);
        }

        /// <summary>
        /// Only opening the annotation tool closes the menu; a close request passes through.
        /// </summary>
        private void OnCreateAnnotationToolEvent(VRMeeting.Events.Annotation.PDSCreateAnnotationToolEvent theEvent)
        {
            if (theEvent.open)
            {
                CloseMenu(theEvent.hand, true);
            }
        }

        /// <summary>
        /// A lock force-closes both hands' menus; an unlock only clears the flag, so menus closed
        /// by the lock are not reopened.
        /// </summary>
        private void OnHostControlBeRequestedToLockShareEvent(HostControlBeRequestedToLockShareEvent theEvent)
        {
            hostLockShare = theEvent.isLock;
            if (hostLockShare)
            {
                CloseMenu(Hand.LEFT, true);
                CloseMenu(Hand.RIGHT, true);
            }
        }

        /// <summary>
        /// Opening the sync menu force-closes the menu of the hand named in the event.
        /// </summary>
        private void OnSyncMenuIsOpenedEvent(VRMeeting.Events.SyncMenu.PDSSyncMenuIsOpenedEvent theEvent)
        {
            CloseMenu(theEvent.handId, true);
        }
    }
}
