/*
 * Teaches teleporting in personal space. It shows a menu in front of the user, highlights the
 * touch pad on both controllers and pulses haptics every two seconds. It finishes when a
 * translation teleport (not a rotation) starts and then stops. Voice lines are chosen from the
 * dominant controller's model and the headset. Music keyed "SyncMenuSurvivalGuide" is paused at
 * start. The menu is hidden while a teleport point is being searched for. StopTutorial
 * unsubscribes, removes the highlights, plays a celebration VFX at the menu and destroys the menu.
 */
using CommonComponent;
using System.Collections;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.PersonalMusic;
using VRMeeting.Events.SurvivalGuide;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Menu;

namespace VRMeeting.Tutorial.SurvivalGuide
{
    public class PersonalSpaceTeleportTutorial : ITutorial
    {
        [SerializeField] private GameObject tutorialMenuPrefab;
        [SerializeField] private GameObject celebrateVfxPrefab;
        [SerializeField] private float menuDistanceToUser = 1f;
        /// <summary>
        /// The pulse period and pulse length in seconds are fixed here rather than exposed to the
        /// inspector.
        /// </summary>
        private float hapticPulseTimePeriod = 2f;
        private float hapticPulseKeepTime = 0.5f;
        [SerializeField] private float minMenuHeight = 1.38f;

        private GameObject tutorialMenuObj;
        /// <summary>
        /// Set only by a non-rotation teleport start. It gates completion in OnStopTeleporting.
        /// </summary>
        private bool isStartingTeleporting;
        private bool isTeleported = false;
        /// <summary>
        /// Time accumulated since the last haptic pulse.
        /// </summary>
        private float currentTime = 0;

        /// <summary>
        /// Removes subscriptions only while the tutorial is unfinished. After isTeleported is set,
        /// unsubscribing is left to StopTutorial.
        /// </summary>
        private void OnDestroy()
        {
            if (!IsTutorialDone())
            {
                EventBus.TriggerEvent(new TutorialVoiceOverStopEvent());
                EventBus.StopListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
                EventBus.StopListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
                EventBus.StopListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
                EventBus.StopListeningEvent<StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPoint);
            }
        }

        public override string TutorialName()
        {
            return "Survival Guide - Teleport Tutorial";
        }

        /// <summary>
        /// Returns two names: a controller-specific instruction, then the fixed "Try_Moving" line.
        /// </summary>
        public override string[] GetVoiceName()
        {
            string controllerVoice = "";
            CommonComponent.VRSystem instance = CommonComponent.VRSystem.instance;
            // Uses the right controller's model when it is the dominant hand, otherwise the left
            // one's.
            VRControllerRenderModelType t = (!instance.RightControllerManager.isDominantHand) ?
                instance.LeftControllerManager.GetRenderModelType() :
                instance.RightControllerManager.GetRenderModelType();
            switch (t)
            {
                case VRControllerRenderModelType.Horus:
                    // For the Horus model, the name depends on the headset. Any headset not listed
                    // leaves the first name as the empty string.
                    if (instance.CurrentHeadSetDevice == VRHeadSetDevice.Horus)
                    {
                        controllerVoice = "VO_Tutorial_Change_Location_Joystick";
                    }
                    else if (instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise ||
                             instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra ||
                             instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise15)
                    {
                        controllerVoice = "VO_Tutorial_Change_Location_Thumbstick";
                    }
                    break;
                case VRControllerRenderModelType.Oculus:
                case VRControllerRenderModelType.OculusQuest:
                case VRControllerRenderModelType.Index:
                    controllerVoice = "VO_Tutorial_Change_Location_Joystick";
                    break;
                case VRControllerRenderModelType.Phone:
                    controllerVoice = "VO_Tutorial_Change_Location_PAC";
                    break;
                case VRControllerRenderModelType.Vive:
                case VRControllerRenderModelType.Focus:
                case VRControllerRenderModelType.FocusFinch:
                // Vive, Focus, FocusFinch and any unlisted model all get the trackpad line.
                default:
                    controllerVoice = "VO_Tutorial_Change_Location_Trackpad";
                    break;
            }
            return new string[] { controllerVoice, "VO_Tutorial_Change_Location_Try_Moving" };
        }

        public override float GetVoiceDelay()
        {
            return 1f;
        }

        public override bool IsTutorialDone()
        {
            return isTeleported;
        }

        public override void StartTutorial()
        {
            isStartingTeleporting = false;
            isTeleported = false;
            currentTime = 0;
            // Highlights and the menu are set up before subscribing, so a teleport event can only
            // arrive once the menu exists.
            ShowTeleportButtonHighlight();
            CreateTutorialMenu();
            EventBus.StartListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StartListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
            EventBus.StartListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StartListeningEvent<StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPoint);
            // Pauses the same music key that the sync-menu tutorial's StopTutorial resumes after
            // four seconds.
            EventBus.TriggerEvent(new VRMeeting.Events.PersonalMusic.PersonalMusicPauseEvent("SyncMenuSurvivalGuide"));
        }

        public override void UpdateTutorial()
        {
            UpdateHapticPulse();
        }

        public override void StopTutorial()
        {
            EventBus.StopListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StopListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
            EventBus.StopListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StopListeningEvent<StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPoint);
            HideTeleportButtonHighlight();
            StartCoroutine(CreateCelebrateVfx());
            DestroyTutorialMenu();
        }

        /// <summary>
        /// Adds the frame time and pulses both controllers once two seconds have built up. For
        /// example, at 60 fps about 0.0167 s is added per frame, so it fires roughly every 120
        /// frames. The counter resets to 0, which drops any overshoot.
        /// </summary>
        private void UpdateHapticPulse()
        {
            currentTime += Time.deltaTime;
            if (currentTime >= hapticPulseTimePeriod)
            {
                currentTime = 0;
                CommonComponent.VRSystem.instance.LeftControllerManager?.HapticPulse(hapticPulseKeepTime);
                CommonComponent.VRSystem.instance.RightControllerManager?.HapticPulse(hapticPulseKeepTime);
            }
        }

        private void OnStartSearchingTeleportingPoint(StartSearchingTeleportingPointEvent theEvent)
        {
            Debug.Log("[TeleportTutorial::OnStartSearchingTeleportingPoint]");

            // The menu is hidden while aiming, presumably so it does not block the view, and comes
            // back when aiming stops.
            if (tutorialMenuObj != null)
            {
                tutorialMenuObj.SetActive(false);
            }
        }

        private void OnStopSearchingTeleportingPoint(StopSearchingTeleportingPointEvent theEvent)
        {
            Debug.Log("[TeleportTutorial::OnStopSearchingTeleportingPoint]");

            if (tutorialMenuObj != null)
            {
                tutorialMenuObj.SetActive(true);
            }
        }

        private void OnStartTeleporting(StartTeleportingEvent theEvent)
        {
            Debug.Log("[TeleportTutorial::OnStartTeleporting]");

            if (!theEvent.isRotation)
            {
                // only do teleport, but not rotation
                isStartingTeleporting = true;
            }
        }

        private void OnStopTeleporting(StopTeleportingEvent theEvent)
        {
            Debug.Log("[TeleportTutorial::OnStopTeleporting]");

            // Completion needs a preceding translation start. A rotation-only start followed by a
            // stop never sets isTeleported.
            if (isStartingTeleporting)
            {
                Debug.Log("[TeleportTutorial::OnStopTeleporting] Complete!!");
                isTeleported = true;
                EventBus.TriggerEvent(new SurvivalGuideStepCompletionEvent());
            }
        }

        /// <summary>
        /// Reuses an existing menu. Each call raises the panel-appear event and re-places the menu.
        /// Its height is the head's height, but at least the rig height plus minMenuHeight.
        /// Example: with the rig at y=0, a head at 1.2 becomes 1.38 and a head at 1.6 stays. It is
        /// then offset menuDistanceToUser in front of the player.
        /// </summary>
        private void CreateTutorialMenu()
        {
            if (tutorialMenuObj == null)
            {
                tutorialMenuObj = Instantiate(tutorialMenuPrefab);
            }
            EventBus.TriggerEvent(new SurvivalGuidePanelAppearEvent());
            var playerFrontRelativePosition = MenuUtil.GetPlayerFrontRelativePosition(menuDistanceToUser);
            var headPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            headPosition.y = Mathf.Max(VRSystem.instance.CameraRigRoot.transform.position.y + minMenuHeight, headPosition.y);
            AlwaysFollowUser(true, headPosition + playerFrontRelativePosition);
        }

        private void DestroyTutorialMenu()
        {
            if (tutorialMenuObj != null)
            {
                Destroy(tutorialMenuObj);
            }
        }

        /// <summary>
        /// Reuses or adds a CameraRigTracker, enables it according to isFollow, points it at the
        /// menu and gives it the target world position, then turns the menu toward the HMD.
        /// </summary>
        private void AlwaysFollowUser(bool isFollow, Vector3 worldPos)
        {
            var comp = tutorialMenuObj.GetComponent<CameraRigTracker>();
            if (comp == null)
            {
                comp = tutorialMenuObj.AddComponent<CameraRigTracker>();
            }

            comp.enabled = isFollow;

            comp.SetTargetTransform(tutorialMenuObj.transform);
            comp.SetWorldPosition(worldPos);
            MenuUtil.FaceHmd(tutorialMenuObj.transform, Vector3.up);
        }

        private void ShowTeleportButtonHighlight()
        {
            // Highlights TOUCH_PAD on both of the user's controller models. A missing model is
            // skipped through the null-conditional calls.
            ControllerModel rightController = VRMeetingControllerModelManager.instance.GetUserControllerModel(true);
            ControllerModel leftController = VRMeetingControllerModelManager.instance.GetUserControllerModel(false);
            rightController?.SetButtonHighlightVisible(CommonComponent.ButtonId.TOUCH_PAD, true);
            leftController?.SetButtonHighlightVisible(CommonComponent.ButtonId.TOUCH_PAD, true);
        }

        private void HideTeleportButtonHighlight()
        {
            ControllerModel rightController = VRMeetingControllerModelManager.instance.GetUserControllerModel(true);
            ControllerModel leftController = VRMeetingControllerModelManager.instance.GetUserControllerModel(false);
            rightController?.SetButtonHighlightVisible(CommonComponent.ButtonId.TOUCH_PAD, false);
            leftController?.SetButtonHighlightVisible(CommonComponent.ButtonId.TOUCH_PAD, false);
        }

        /// <summary>
        /// StartCoroutine runs this up to its first yield straight away, so the menu position is
        /// read before DestroyTutorialMenu in StopTutorial. The VFX is removed after two seconds.
        /// </summary>
        private IEnumerator CreateCelebrateVfx()
        {
            GameObject vfx = Instantiate(celebrateVfxPrefab, tutorialMenuObj.transform.position, Quaternion.identity);
            yield return new WaitForSeconds(2f);
            Destroy(vfx);
        }
    }
}
