/*
 * Drives a launch button: it localizes its title, switches between a normal look and a "coming
 * soon" look, and on click launches a configured scene through an Android intent and raises a
 * telemetry event. Awake renders the label and subscribes to personal-data load, settings-change
 * and room-join notifications, and OnDestroy removes those same subscriptions. Every label refresh
 * goes through SetupLabel, which restarts a one-frame-delayed coroutine, so several triggers in
 * the same frame result in a single update. Joining a room that is not the signed-in user's own
 * personal office strips the hover and hand-tracking interactable components from the object.
 */
using System.Collections;
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using SmartLocalization;
using TMPro;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.SavedData;

namespace VRMeeting.Altatro.UI
{
    public class AltatroLaunchVrsUiHelper : MonoBehaviour
    {
        /// <summary>
        /// Localization key for the second line of the not-available hint, shown under the
        /// localized title.
        /// </summary>
        private const string notAvailableHintL10nKey = "STRING_ComingSoon_Hint";

        /// <summary>
        /// Scene passed to the launcher on click; when empty, the click does nothing.
        /// </summary>
        [SerializeField] private string vrsScene;
        /// <summary>
        /// Sent together with the scene name in the telemetry event raised after a launch.
        /// </summary>
        [SerializeField] private string telemetryIndex;

        // Normal Case
        [SerializeField] private GameObject titleGameObj;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private string titleL10nKey;

        // ComingSoon Case
        [SerializeField] private bool isAvailable = default;
        /// <summary>
        /// Optional; when null, the animation clip names are left as configured on the button.
        /// </summary>
        [SerializeField] private InteractButton interactBtn;
        [SerializeField] private GameObject notAvailableHintGo;
        [SerializeField] private TextMeshProUGUI notAvailableHintText;

        /// <summary>
        /// Handle of the pending delayed label update, kept so a newer SetupLabel call can cancel
        /// it; null when none is pending.
        /// </summary>
        private Coroutine delaySetupLabelCoroutine;
        
        /// <summary>
        /// Overrides must call base.Awake; otherwise the label is never set and none of the
        /// subscriptions that OnDestroy removes are registered.
        /// </summary>
        protected virtual void Awake()
        {
            SetupLabel();

            // * Add Callback
            PersonalSavedDataHandler tempPDSHandler = VRMeetingDataManager.instance.PersonalSavedData;
            // Re-runs the label setup after personal saved data has loaded.
            tempPDSHandler.LoadDataCallback += OnLoadPersonalData;
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);

            // * Assume that Eyra do not have portal button
            if (VRHeadSetDevice.Eyra != VRSystem.instance.CurrentHeadSetDevice)
            {
                // On any device other than Eyra, the BoxCollider on this object, if present, is
                // disabled; on Eyra it is left as configured.
                var tempBoxCollider = gameObject.GetComponent<BoxCollider>();
                if (null != tempBoxCollider)
                {
                    tempBoxCollider.enabled = false;
                    Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(Awake)}] Disable the collider of button : {gameObject.name}");
                }
            }
        }
        
        /// <summary>
        /// Mirrors the Awake subscriptions; the data-manager checks cover teardown where the
        /// singleton or its saved data no longer exists.
        /// </summary>
        protected virtual void OnDestroy()
        {
            // * Remove Callback
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.PersonalSavedData)
            {
                PersonalSavedDataHandler tempPDSHandler = VRMeetingDataManager.instance.PersonalSavedData;
                tempPDSHandler.LoadDataCallback -= OnLoadPersonalData;
            }
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(OnPDSSettingsChangedEvent)}][Enter]");

            // Only a language change re-renders the label; other setting ids are ignored.
            if (inEvent.settingItemId == SettingsItemId.Language)
            {
                SetupLabel();
            }

            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(OnPDSSettingsChangedEvent)}][Leave]");
        }

        private void OnPlayerJoinedRoomEvent(PlayerJoinedRoomEvent inEvent)
        {
            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(OnPlayerJoinedRoomEvent)}][Enter]");

            var tempIsOwnPersonalOffice = false;
            // With no current room data the flag stays false, so interaction is removed just as in
            // another user's room.
            if (null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
            {
                // Both conditions must hold: the room is a personal office and its creator is the
                // signed-in account. For example, a personal office created by a different account
                // gives false.
                tempIsOwnPersonalOffice = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
                    SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
            }
            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(OnPlayerJoinedRoomEvent)}] tempIsOwnPersonalOffice : {tempIsOwnPersonalOffice.ToString()}");

            if (false == tempIsOwnPersonalOffice)
            {
                // * Disable interaction, because it is in other user's home
                Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(OnPlayerJoinedRoomEvent)}] Disable interaction of btn : {gameObject.name}, because it is in other user's home, and this obj is a home object");
                var tempHoverInteractable = gameObject.GetComponent<HoverInteractable>();
                if (null != tempHoverInteractable)
                {
                    // The components are destroyed rather than disabled, and nothing here adds
                    // them back, so interaction stays removed for the rest of this object's
                    // lifetime.
                    Destroy(tempHoverInteractable);
                }
                var tempHandTrackingInteractable = gameObject.GetComponent<HandTrackingInteractable>();
                if (null != tempHandTrackingInteractable)
                {
                    Destroy(tempHandTrackingInteractable);
                }
            }

            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(OnPlayerJoinedRoomEvent)}][Leave]");
        }

        private void OnLoadPersonalData(bool inValue)
        {
            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(OnLoadPersonalData)}][Enter]");

            SetupLabel();

            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(OnLoadPersonalData)}][Leave]");
        }

        private void SetupLabel()
        {
            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(SetupLabel)}][Enter]");

            // Stop Current Coroutine
            if (null != delaySetupLabelCoroutine)
            {
                // Cancelling the earlier run means only the most recent request writes the texts.
                this.StopCoroutine(delaySetupLabelCoroutine);
                delaySetupLabelCoroutine = null;
            }

            // Start Coroutine Co Setup, because of multiplatform data saving
            delaySetupLabelCoroutine = this.StartCoroutine(DelaySetupLabelCoroutine());

            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(SetupLabel)}][Leave]");
        }

        /// <summary>
        /// Waits one frame before reading LanguageManager. It then applies, in order, the title
        /// text, the button animation clips and the availability visibility.
        /// </summary>
        private IEnumerator DelaySetupLabelCoroutine()
        {
            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(DelaySetupLabelCoroutine)}][Enter]");

            // Buffer for multiplatform data saving
            yield return null;

            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(DelaySetupLabelCoroutine)}] languageCode of LanguageManager : {LanguageManager.Instance.CurrentlyLoadedCulture.languageCode}");

            // * Title
            if (null != titleText && !string.IsNullOrEmpty(titleL10nKey))
            {
                // Skipped when either the text component or the key is missing, which leaves the
                // prefab's text in place.
                titleText.text = LanguageManager.Instance.GetTextValue(titleL10nKey);
            }

            // * Animation
            if (null != interactBtn)
            {
                if (isAvailable)
                {
                    // Available buttons get the regular pressed and hover clips; the coming-soon
                    // branch sets an empty pressed clip name and swaps in the coming-soon hover
                    // clips.
                    interactBtn.SetPressedAnimationClipName("Active");
                    interactBtn.SetNormalHoverInAnimationClipName("Hover");
                    interactBtn.SetNormalHoverOutAnimationClipName("HoverOut");
                }
                else
                {
                    interactBtn.SetPressedAnimationClipName("");
                    interactBtn.SetNormalHoverInAnimationClipName("ComingSoonHover");
                    interactBtn.SetNormalHoverOutAnimationClipName("ComingSoonHoverOut");
                }
            }

            // * IsAvailable (not available hint)
            titleGameObj.SetActive(isAvailable);
            // The title object and the hint object are always set to opposite states, so exactly
            // one of them is active.
            notAvailableHintGo.SetActive(!isAvailable);
            if (false == isAvailable)
            {
                // The hint shows the localized title and the localized coming-soon text on two
                // lines, as "<title>\n<hint>".
                notAvailableHintText.text = LanguageManager.Instance.GetTextValue(titleL10nKey) + "\n" + LanguageManager.Instance.GetTextValue(notAvailableHintL10nKey);
            }

            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(DelaySetupLabelCoroutine)}][Leave]");
            yield break;
        }

        // ! Button Click Function
        public void OnUiBtnClick()
        {
            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelper)}][{nameof(OnUiBtnClick)}] vrsScene : {vrsScene}, isAvailable : {isAvailable.ToString()}");

            // Launch and telemetry happen only when the button is available and a scene is set; a
            // click on a coming-soon button is only logged.
            if (isAvailable && !string.IsNullOrEmpty(vrsScene))
            {
                AndroidIntentUtils.LaunchLauncherScene(vrsScene);
                // The telemetry event is raised after the launch call and carries the telemetry
                // index and the scene.
                EventBus.TriggerEvent<TelemetryEnterPortalEvent>(new TelemetryEnterPortalEvent(telemetryIndex, vrsScene));
            }
        }

        /// <summary>
        /// Raises AltatroInteractableObjHoverSeEvent when the first hand starts hovering; both
        /// parameters are ignored.
        /// </summary>
        public void OnFirstHandHoverEnter(Hand inHand, InputInfo inInfo)
        {
            EventBus.TriggerEvent(new AltatroInteractableObjHoverSeEvent());
        }

        /// <summary>
        /// Does nothing; it has the same signature as OnFirstHandHoverEnter.
        /// </summary>
        public void OnLastHandHoverEnter(Hand hand, InputInfo info)
        {

        }
    }
}
