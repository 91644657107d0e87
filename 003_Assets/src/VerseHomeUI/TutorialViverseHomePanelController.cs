/*
 * Drives a tutorial panel that shows localized instructions and a matching picture, animation or
 * video for the player's input device, then keeps the panel near the player's head. Enabling the
 * panel fills its texts, optionally picks the media, subscribes to settings changes and announces
 * menu focus; disabling undoes each of these. An outside call to MoveInFrontOfPlayerWithRotation
 * starts a coroutine that waits, places the panel and only then turns on following. From then on
 * Update slides the panel back toward a point ahead of the head whenever it leaves the player's
 * view. Panel height is shared through TutorialFundation.tutorualPanelHeight.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Altatro.Tutorial;
using VRMeeting;
using SmartLocalization;
using CommonComponent;
using VRMeeting.Tutorial.Event;
using VRMeeting.Events.PDS;
using TMPro;
using UnityEngine.Video;
using System.Collections;
using VRMeeting.Events.UI;
namespace VerseHomeUI
{
    public class TutorialViverseHomePanelController : ViverseHomeDialog
    {
        /// <summary>
        /// Localization key pairs for title and content, one pair per input style;
        /// SetCorrespondingContent picks a pair, and an empty key leaves that text as it was.
        /// </summary>
        [SerializeField]
        private string titleKeyHandTracking;
        [SerializeField]
        private string contentKeyHandTracking;
        [SerializeField]
        private string titleKeyTrackpad;
        [SerializeField]
        private string contentKeyTrackpad;
        [SerializeField]
        private string titleKeyThumbstick;
        [SerializeField]
        private string contentKeyThumbstick;
        [SerializeField]
        private string titleKeyMobilephone;
        [SerializeField]
        private string contentKeyMobilephone;
        /// <summary>
        /// When false, OnEnable only sets texts and leaves all pictures and videos as they are.
        /// </summary>
        [SerializeField]
        private bool showCorrespondingControllerPicture;
        /// <summary>
        /// Optional picture objects; DisableAllPictures hides each one that is assigned before a
        /// Show method turns on a single one.
        /// </summary>
        [SerializeField]
        private GameObject handTrackingPicObj;
        [SerializeField]
        private GameObject viveControllerPicObj;
        [SerializeField]
        private GameObject focusControllerPicObj;
        [SerializeField]
        private GameObject joystickControllerPicObj;
        [SerializeField]
        private GameObject finchControllerPicObj;
        [SerializeField]
        private GameObject pacControllerPicObj;
        [SerializeField]
        private GameObject oculusQuestControllerPicObj;
        /// <summary>
        /// Played instead of a picture on the Eyra, Sunrise and Sunrise15 headsets, stopped and
        /// hidden in OnDisable.
        /// </summary>
        [SerializeField]
        private VideoPlayer videoController;
        [SerializeField]
        private VideoPlayer videoHandTracking;
        [SerializeField]
        private GameObject handAnimatorObject;
        /// <summary>
        /// Hidden while MoveSetting waits and places the panel, so the panel is not seen at its old
        /// spot.
        /// </summary>
        [SerializeField]
        private GameObject uiRoot;
        /// <summary>
        /// Set only at the end of MoveSetting; until then Update returns at once.
        /// </summary>
        private bool moveWithPlayer;
        /// <summary>
        /// True while the panel is sliding toward its target; Update clears it once the panel is
        /// within 0.01 of the target.
        /// </summary>
        private bool bLerp;
        /// <summary>
        /// Offset below head height used for the first placement, in world units.
        /// </summary>
        private float offsetY = -0.25f;
        private float rotation = 10f;
        /// <summary>
        /// Horizontal distance from the head to the target point, scaled by how level the gaze is.
        /// </summary>
        private float distance = 1.25f;
        private Vector3 orginalDirPre = Vector3.zero;
        private Vector3 orginalDir = Vector3.zero;
        /// <summary>
        /// Half-width of the view cone used in Update; the panel counts as out of view once it is
        /// more than this many degrees from the gaze.
        /// </summary>
        private float fovAngle = 60f;
        /// <summary>
        /// Lerp fraction per frame, so each Update covers 15 percent of the remaining gap and the
        /// move eases out.
        /// </summary>
        private float speed = 0.15f;
        private Vector3 tempLerp = Vector3.zero;
        private Vector3 tempDir = Vector3.zero;
        /// <summary>
        /// Runs each time the panel is shown, so texts and media reflect the current language,
        /// hand-tracking mode and controller.
        /// </summary>
        private void OnEnable()
        {
            this.ChangeLanguage();
            if (this.showCorrespondingControllerPicture)
            {
                this.SetCorrespondingPictureOrVideo();
            }
            // Language changes while the panel is open go through OnPDSSettingsChanged; OnDisable
            // removes this same handler.
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(new CommonComponent.Callback<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(this.OnPDSSettingsChanged));
            // The object's name identifies this menu to focus listeners; OnDisable sends the
            // matching leave events with the same name.
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.UI.MenuFocusEvent>(new VRMeeting.Events.UI.MenuFocusEvent(this.gameObject.name));
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.UI.OverlayMenuFocusEvent>(new VRMeeting.Events.UI.OverlayMenuFocusEvent(this.gameObject.name));
        }
        private void OnDisable()
        {
            // Each media object is checked for null because all are optional; stopping here means
            // the next OnEnable starts playback from the start.
            if (this.videoController != null)
            {
                this.videoController.Stop();
                this.videoController.gameObject.SetActive(false);
            }
            if (this.videoHandTracking != null)
            {
                this.videoHandTracking.Stop();
                this.videoHandTracking.gameObject.SetActive(false);
            }
            if (this.handAnimatorObject != null)
            {
                this.handAnimatorObject.SetActive(false);
            }
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(new CommonComponent.Callback<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(this.OnPDSSettingsChanged));
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.UI.MenuLeaveFocusEvent>(new VRMeeting.Events.UI.MenuLeaveFocusEvent(this.gameObject.name));
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.UI.OverlayMenuLeaveFocusEvent>(new VRMeeting.Events.UI.OverlayMenuLeaveFocusEvent(this.gameObject.name));
        }
        /// <summary>
        /// Re-centers the panel when the player looks away from it, working only in the horizontal
        /// plane.
        /// </summary>
        private void Update()
        {
            if (!this.moveWithPlayer)
            {
                return;
            }
            Vector2 headPosition2D = new Vector2(VRSystem.instance.HmdManager.CameraHeadObj.transform.position.x, VRSystem.instance.HmdManager.CameraHeadObj.transform.position.z);
            Vector2 panelPosition2D = new Vector2(this.transform.position.x, this.transform.position.z);
            Vector2 panelToHead = headPosition2D - panelPosition2D;
            // panelToHead points from the panel to the head, so a player looking straight at the
            // panel gives about 180 degrees. With fovAngle 60 a move starts below 120 degrees,
            // i.e. once the panel is more than 60 degrees off the gaze.
            float gazeAngle = Vector2.Angle(new Vector2(VRSystem.instance.HmdManager.CameraHeadObj.transform.forward.x, VRSystem.instance.HmdManager.CameraHeadObj.transform.forward.z), panelToHead);
            // The bLerp check keeps a running move from being restarted until it finishes.
            if (!this.bLerp && (double)gazeAngle < 180.0 - this.fovAngle)
            {
                this.tempDir = (Vector3)panelToHead;
                this.bLerp = true;
            }
            if (this.bLerp)
            {
                // The target is recomputed every frame, so the panel follows the head while it
                // slides; height comes from the shared stored value.
                Vector3 targetPos = this.GetTargetPos(false);
                this.transform.position = Vector3.Lerp(this.transform.position, targetPos, this.speed);
                // LookAt points the panel's forward at the head; adding 180 degrees of yaw turns
                // it around so its face, not its back, faces the player, and zeroes pitch and
                // roll.
                this.transform.LookAt(VRSystem.instance.HmdManager.CameraHeadObj.transform);
                this.transform.localEulerAngles = new Vector3(0.0f, 180f + this.transform.localEulerAngles.y, 0.0f);
                // Once within 0.01 the panel snaps to the target and stops moving until the player
                // looks away again.
                if ((double)Vector3.Distance(this.transform.position, targetPos) < 0.00999999977648258)
                {
                    this.transform.position = this.GetTargetPos(false);
                    this.bLerp = false;
                }
            }
            // Keeps the panel upright by clearing any pitch or roll left by other code, writing
            // only when one is non-zero.
            if (this.transform.eulerAngles.x == 0.0 && this.transform.eulerAngles.z == 0.0)
                return;
            this.transform.eulerAngles = new Vector3(0.0f, this.transform.eulerAngles.y, 0.0f);
        }
        /// <summary>
        /// Ignores every setting but language; after relabeling, TutorialChangeLanguageEvent lets
        /// other tutorial parts refresh too.
        /// </summary>
        private void OnPDSSettingsChanged(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId != SettingsItemId.Language)
                return;
            this.ChangeLanguage();
            CommonComponent.EventBus.TriggerEvent<TutorialChangeLanguageEvent>(new TutorialChangeLanguageEvent());
        }
        /// <summary>
        /// Uses text fields and keys from the base dialog; skip and next are set only when their
        /// keys are non-empty.
        /// </summary>
        public override void ChangeLanguage()
        {
            this.SetCorrespondingContent();
            if (!string.IsNullOrEmpty(this.skipKey))
            {
                this.textSkip.text = LanguageManager.Instance.GetTextValue(this.skipKey);
            }
            if (string.IsNullOrEmpty(this.nextKey))
                return;
            this.textNext.text = LanguageManager.Instance.GetTextValue(this.nextKey);
        }
        /// <summary>
        /// Empty or null keys leave the text unchanged rather than clearing it.
        /// </summary>
        private void SetTextKeystring(TextMeshProUGUI theText, string sKey)
        {
            if (string.IsNullOrEmpty(sKey))
                return;
            theText.text = LanguageManager.Instance.GetTextValue(sKey);
        }
        /// <summary>
        /// Hand-tracking mode wins over the controller. Otherwise the dominant hand's controller
        /// model picks the text: trackpad, thumbstick or phone. A model not listed leaves the title
        /// and content as they were.
        /// </summary>
        private void SetCorrespondingContent()
        {
            if (TutorialFundation.IsStartHandTrackingTutorial)
            {
                this.SetTextKeystring(this.textTitle, this.titleKeyHandTracking);
                this.SetTextKeystring(this.textContent, this.contentKeyHandTracking);
            }
            else
            {
                switch ((VRSystem.instance.RightControllerManager.isDominantHand ? VRSystem.instance.RightControllerManager.GetRenderModelType() : VRSystem.instance.LeftControllerManager.GetRenderModelType()))
                {
                    case CommonComponent.VRControllerRenderModelType.Vive:
                    case CommonComponent.VRControllerRenderModelType.FocusFinch:
                        this.SetTextKeystring(this.textTitle, this.titleKeyTrackpad);
                        this.SetTextKeystring(this.textContent, this.contentKeyTrackpad);
                        break;
                    case CommonComponent.VRControllerRenderModelType.Horus:
                    case CommonComponent.VRControllerRenderModelType.Focus:
                    case CommonComponent.VRControllerRenderModelType.Oculus:
                    case CommonComponent.VRControllerRenderModelType.OculusQuest:
                    case CommonComponent.VRControllerRenderModelType.Index:
                        this.SetTextKeystring(this.textTitle, this.titleKeyThumbstick);
                        this.SetTextKeystring(this.textContent, this.contentKeyThumbstick);
                        break;
                    case CommonComponent.VRControllerRenderModelType.Phone:
                        this.SetTextKeystring(this.textTitle, this.titleKeyMobilephone);
                        this.SetTextKeystring(this.textContent, this.contentKeyMobilephone);
                        break;
                }
            }
        }
        /// <summary>
        /// Chooses one kind of media, in this order: hand-tracking animation and video, then
        /// headset video, then a controller picture.
        /// </summary>
        private void SetCorrespondingPictureOrVideo()
        {
            if (TutorialFundation.IsStartHandTrackingTutorial)
            {
                UnityEngine.Debug.Log("[TutorialViverseHomePanelController]:[SetCorrespondingPictureOrVideo]: hand tracking tutorial");
                // The hand animator is turned on even if no video is assigned; without the video
                // the method goes on to the headset and controller checks.
                if (this.handAnimatorObject != null)
                {
                    UnityEngine.Debug.Log("[TutorialViverseHomePanelController]:[SetCorrespondingPictureOrVideo]: play hand animator");
                    this.handAnimatorObject.SetActive(true);
                }
                if (this.videoHandTracking != null)
                {
                    UnityEngine.Debug.Log("[TutorialViverseHomePanelController]:[SetCorrespondingPictureOrVideo]: play hand tracking video");
                    this.videoHandTracking.gameObject.SetActive(true);
                    this.videoHandTracking.Play();
                    return;
                }
            }
            // On these headsets the controller video replaces every picture, but only when a video
            // is assigned; otherwise a picture is chosen below.
            if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra || VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise || VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise15)
            {
                UnityEngine.Debug.Log("[TutorialViverseHomePanelController]:[SetCorrespondingPictureOrVideo]: " + VRSystem.instance.CurrentHeadSetDevice.ToString());
                if (this.videoController != null)
                {
                    UnityEngine.Debug.Log("[TutorialViverseHomePanelController]:[SetCorrespondingPictureOrVideo]: Play vodie");
                    this.DisableAllPictures();
                    this.videoController.gameObject.SetActive(true);
                    this.videoController.Play();
                    return;
                }
            }
            // Several models share the joystick picture; Phone uses the pac picture, and any
            // unlisted model falls back to the Vive picture.
            switch ((VRSystem.instance.RightControllerManager.isDominantHand ? VRSystem.instance.RightControllerManager.GetRenderModelType() : VRSystem.instance.LeftControllerManager.GetRenderModelType()))
            {
                case CommonComponent.VRControllerRenderModelType.Vive:
                    this.ShowViveControllerPic();
                    break;
                case CommonComponent.VRControllerRenderModelType.Horus:
                case CommonComponent.VRControllerRenderModelType.Oculus:
                case CommonComponent.VRControllerRenderModelType.Index:
                    this.ShowJoystickControllerPic();
                    break;
                case CommonComponent.VRControllerRenderModelType.OculusQuest:
                    this.ShowOculusQuestControllerPic();
                    break;
                case CommonComponent.VRControllerRenderModelType.Focus:
                    this.ShowFocusControllerPic();
                    break;
                case CommonComponent.VRControllerRenderModelType.FocusFinch:
                    this.ShowFinchControllerPic();
                    break;
                case CommonComponent.VRControllerRenderModelType.Phone:
                    this.ShowPacControllerPic();
                    break;
                default:
                    this.ShowViveControllerPic();
                    break;
            }
        }
        /// <summary>
        /// Every assigned picture object is hidden, so each Show method leaves at most one picture
        /// visible.
        /// </summary>
        private void DisableAllPictures()
        {
            if (this.handTrackingPicObj != null)
                this.handTrackingPicObj.SetActive(false);
            if (this.viveControllerPicObj != null)
                this.viveControllerPicObj.SetActive(false);
            if (this.focusControllerPicObj != null)
                this.focusControllerPicObj.SetActive(false);
            if (this.joystickControllerPicObj != null)
                this.joystickControllerPicObj.SetActive(false);
            if (this.finchControllerPicObj != null)
                this.finchControllerPicObj.SetActive(false);
            if (this.pacControllerPicObj != null)
                this.pacControllerPicObj.SetActive(false);
            if (!(this.oculusQuestControllerPicObj != null))
                return;
            this.oculusQuestControllerPicObj.SetActive(false);
        }
        private void ShowViveControllerPic()
        {
            this.DisableAllPictures();
            if (!(this.viveControllerPicObj != null))
                return;
            this.viveControllerPicObj.SetActive(true);
            UnityEngine.Debug.Log("[TutorialViverseHomePanelController]::ShowViveControllerPic");
        }
        private void ShowFocusControllerPic()
        {
            this.DisableAllPictures();
            if (!(this.focusControllerPicObj != null))
                return;
            this.focusControllerPicObj.SetActive(true);
            UnityEngine.Debug.Log("[TutorialViverseHomePanelController]::ShowFocusControllerPic");
        }
        private void ShowJoystickControllerPic()
        {
            this.DisableAllPictures();
            if (!(this.joystickControllerPicObj != null))
                return;
            this.joystickControllerPicObj.SetActive(true);
            UnityEngine.Debug.Log("[TutorialViverseHomePanelController]::ShowJoystickControllerPic");
        }
        private void ShowFinchControllerPic()
        {
            this.DisableAllPictures();
            if (!(this.finchControllerPicObj != null))
                return;
            this.finchControllerPicObj.SetActive(true);
            UnityEngine.Debug.Log("[TutorialViverseHomePanelController]::ShowFinchControllerPic");
        }
        private void ShowPacControllerPic()
        {
            this.DisableAllPictures();
            if (!(this.pacControllerPicObj != null))
                return;
            this.pacControllerPicObj.SetActive(true);
            UnityEngine.Debug.Log("[TutorialViverseHomePanelController]::ShowPacControllerPic");
        }
        private void ShowOculusQuestControllerPic()
        {
            this.DisableAllPictures();
            if (!(this.oculusQuestControllerPicObj != null))
                return;
            this.oculusQuestControllerPicObj.SetActive(true);
            UnityEngine.Debug.Log("[TutorialViverseHomePanelController]::ShowOculusQuestControllerPic");
        }

        /// <summary>
        /// The target point is the flattened head forward turned 20 degrees to the left, times
        /// distance. Forward is not normalized after y is cleared, so gaze tilt shortens the reach:
        /// looking 60 degrees down gives a horizontal length of 0.5 and a point 0.625 ahead.
        /// Looking straight down puts the point at the head's own x and z.
        /// </summary>
        private Vector3 GetTargetPos(bool initPos)
        {
            Vector3 forward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            forward.y = 0.0f;
            Vector3 direction = Quaternion.AngleAxis(-20f, Vector3.up) * forward;
            Vector3 position = VRSystem.instance.HmdManager.CameraHeadObj.transform.position + direction * this.distance;
            // With initPos the height is head height plus offsetY, e.g. a head at 1.6 gives 1.35,
            // and it is stored for later calls; without it the stored value is used, so the panel
            // keeps one height while following.
            if (initPos)
            {
                position.y = VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y + this.offsetY;
                TutorialFundation.tutorualPanelHeight = position.y;
                UnityEngine.Debug.Log("[TutorialViverseHomePanelController]:[GetTargetPos]: initPos: Y: " + position.y.ToString());
            }
            else
                position.y = TutorialFundation.tutorualPanelHeight;
            // Also records, as a side effect, the panel's current horizontal offset from the head
            // in orginalDir.
            Vector3 headPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            headPosition.y = this.transform.position.y;
            this.orginalDir = this.transform.position - headPosition;
            return position;
        }
        /// <summary>
        /// Hides the panel at once and places it later in MoveSetting; StartCoroutine needs this
        /// GameObject to be active.
        /// </summary>
        public void MoveInFrontOfPlayerWithRotation(Transform preUI)
        {
            if (this.uiRoot != null)
                this.uiRoot.SetActive(false);
            this.StartCoroutine(this.MoveSetting(preUI));
        }
        /// <summary>
        /// With no preUI the panel is placed fresh ahead of the head, which also sets the shared
        /// height. With preUI it takes that transform's position and rotation, then is turned to
        /// face the head.
        /// </summary>
        private IEnumerator MoveSetting(Transform preUI)
        {
            TutorialViverseHomePanelController sourceHolder = this;
            // Placement waits until the player is out of the dressing room and any teleport reset
            // is done, then 0.25 seconds more, so it uses the head's settled position.
            while (TutorialFundation.IsPlayerInDressingRoom || TutorialFundation.IsPlayerTeleportingReset)
                yield return null;
            yield return new WaitForSeconds(0.25f);
            if (preUI == null)
            {
                sourceHolder.transform.position = sourceHolder.GetTargetPos(true);
                UnityEngine.Debug.Log("[TutorialViverseHomePanelController]:[MoveInFrontOfPlayerWithRotation]: Init UI position");
            }
            else
            {
                sourceHolder.transform.position = preUI.position;
                sourceHolder.transform.rotation = preUI.rotation;
                UnityEngine.Debug.Log("[TutorialViverseHomePanelController]:[MoveInFrontOfPlayerWithRotation]: By Pre UI position");
            }
            UnityEngine.Debug.Log("[TutorialViverseHomePanelController]:[MoveInFrontOfPlayerWithRotation]: UI position: " + sourceHolder.transform.position.x.ToString() + " " + sourceHolder.transform.position.y.ToString() + " " + sourceHolder.transform.position.z.ToString());
                sourceHolder.transform.LookAt(VRSystem.instance.HmdManager.CameraHeadObj.transform);
            sourceHolder.transform.localEulerAngles = new Vector3(0.0f, 180f + sourceHolder.transform.localEulerAngles.y, 0.0f);
            if (sourceHolder.uiRoot != null)
                sourceHolder.uiRoot.SetActive(true);
            // Following is turned on last, after the panel is placed and shown, so Update never
            // moves a panel that has not been placed.
            sourceHolder.orginalDirPre = sourceHolder.orginalDir;
            sourceHolder.moveWithPlayer = true;
        }
    }
}
