/*
 * Runs the user-status button of the sync menu. It shows the localized name of the local user's
 * status, turns on the icon that matches it, and toggles a status menu. When a hand hovers over
 * the button or the menu, a coroutine starts and checks every frame. Once neither is hovered, it
 * closes the menu. Status changes, language changes and the sync menu closing come in as events,
 * which are registered in Awake and removed in OnDestroy.
 */
using System.Collections;
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Users;
using TMPro;

namespace VRMeeting.SyncMenu.CentralFunction
{
    public class PDSUserStatusFunction : MonoBehaviour
    {
        /// <summary>
        /// Holds the key chosen from the current status; it is empty for a status with no mapping.
        /// </summary>
        private string hintTextLocalizationKey;

        [SerializeField]
        private TextMeshProUGUI hintText;

        [SerializeField]
        private GameObject[] statusIndicatorIcons;

        [SerializeField]
        private GameObject statusMenuRoot;

        /// <summary>
        /// These two flags are set and cleared by the hover callbacks and polled by the auto-close
        /// coroutine.
        /// </summary>
        [SerializeField]
        private bool isHoverMenu;

        [SerializeField]
        private bool isHoverButton;

        /// <summary>
        /// Null whenever no hover watcher is running; the wrapper methods use it to keep at most
        /// one running.
        /// </summary>
        private Coroutine detectHoverCoroutine;

        private void Awake()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<LocalUserStatusChangedEvent>(OnLocalUserStatusChanged);
            EventBus.StartListeningEvent<PDSSyncMenuIsClosedEvent>(OnSyncMenuIsClosed);
        }

        private void OnEnable()
        {
            UpdateStatusHintText();
            UpdateMyStatusIndicator();
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<LocalUserStatusChangedEvent>(OnLocalUserStatusChanged);
            EventBus.StopListeningEvent<PDSSyncMenuIsClosedEvent>(OnSyncMenuIsClosed);
            // The watcher is stopped on destroy so it cannot deactivate the menu afterwards.
            StopCoroutine();
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                UpdateStatusHintText();
            }
        }

        public void OpenUserStatusMenu()
        {
            EventBus.TriggerEvent(new TelemetryClickSyncMenuButtonEvent("User status"));
            if (statusMenuRoot == null)
            {
                return;
            }
            // A click while the menu is open closes it and stops the watcher, so the button works
            // as a toggle.
            if (statusMenuRoot.activeSelf)
            {
                StopCoroutine();
                statusMenuRoot.SetActive(false);
                return;
            }
            statusMenuRoot.SetActive(true);
            // The opened event is sent only when the menu goes from hidden to shown.
            EventBus.TriggerEvent(new PDSStatusMenuOpenedEvent());
        }

        public void CloseUserStatusMenu()
        {
            if (statusMenuRoot == null)
            {
                return;
            }
            StopCoroutine();
            statusMenuRoot.SetActive(false);
        }

        private void UpdateStatusHintText()
        {
            // Maps each status to a localized key; for example, BeRightBack uses the Away string.
            switch (VRMeetingDataManager.instance.UsersData.Me.Status)
            {
                case UserStatus.Online:
                    hintTextLocalizationKey = "STRING_PersonalOffice_OwnerStatus_Online";
                    break;
                case UserStatus.BeRightBack:
                    hintTextLocalizationKey = "STRING_PersonalOffice_OwnerStatus_Away";
                    break;
                case UserStatus.Busy:
                    hintTextLocalizationKey = "STRING_PersonalOffice_OwnerStatus_Busy";
                    break;
                case UserStatus.DoNotDisturb:
                    hintTextLocalizationKey = "STRING_PersonalOffice_OwnerStatus_DoNotDisturb";
                    break;
                case UserStatus.Offline:
                    hintTextLocalizationKey = "STRING_PersonalOffice_OwnerStatus_Offline";
                    break;
                default:
                    hintTextLocalizationKey = "";
                    break;
            }
            // An unmapped status blanks the hint instead of looking up an empty key.
            if (string.IsNullOrEmpty(hintTextLocalizationKey))
            {
                hintText.text = "";
            }
            else
            {
                hintText.text = LanguageManager.Instance.GetTextValue(hintTextLocalizationKey);
            }
        }

        private void UpdateMyStatusIndicator()
        {
            if (statusIndicatorIcons == null)
            {
                return;
            }
            // The status enum value is used as the array index, so the icons must be ordered like
            // UserStatus; if the value is 2, only element 2 stays active.
            int statusIndex = (int)VRMeetingDataManager.instance.UsersData.Me.Status;
            // Out of range means no icon is touched, so the icons shown before stay as they were.
            if (statusIndex >= statusIndicatorIcons.Length)
            {
                Debug.LogError($"[PDSUserStatusFunction][UpdateMyStatusIndicator] Can not find indicator icon for status index {statusIndex}.");
                return;
            }
            Debug.Log($"[PDSUserStatusFunction][UpdateMyStatusIndicator] Enable indicator icon of index {statusIndex}.");
            for (int i = 0; i < statusIndicatorIcons.Length; i++)
            {
                // Null slots are skipped, while every other icon is switched on or off.
                if (statusIndicatorIcons[i] != null)
                {
                    statusIndicatorIcons[i].SetActive(i == statusIndex);
                }
            }
        }

        private void OnLocalUserStatusChanged(LocalUserStatusChangedEvent theEvent)
        {
            UpdateMyStatusIndicator();
            UpdateStatusHintText();
        }

        private void OnSyncMenuIsClosed(PDSSyncMenuIsClosedEvent theEvent)
        {
            CloseUserStatusMenu();
        }

        /// <summary>
        /// Only the first hover entry starts the watcher, even if the menu is closed; closing an
        /// already hidden menu has no visible effect.
        /// </summary>
        public void OnFirstHandHoverEnterButton(Hand hand, InputInfo info)
        {
            if (!isHoverButton)
            {
                Debug.Log("[PDSUserStatusFunction][OnFirstHandHoverEnterButton]");
                isHoverButton = true;
                StartCoroutine();
            }
        }

        /// <summary>
        /// Exit only clears the flag; the watcher sees it on its next frame.
        /// </summary>
        public void OnLastHandHoverExitButton(Hand hand, InputInfo info)
        {
            if (isHoverButton)
            {
                isHoverButton = false;
            }
        }

        public void OnFirstHandHoverEnterMenu(Hand hand, InputInfo info)
        {
            if (!isHoverMenu)
            {
                Debug.Log("[PDSUserStatusFunction][OnFirstHandHoverEnterMenu]");
                isHoverMenu = true;
                StartCoroutine();
            }
        }

        public void OnLastHandHoverExitMenu(Hand hand, InputInfo info)
        {
            if (isHoverMenu)
            {
                isHoverMenu = false;
            }
        }

        /// <summary>
        /// This parameterless overload wraps MonoBehaviour.StartCoroutine and does nothing if a
        /// watcher is already running.
        /// </summary>
        private void StartCoroutine()
        {
            if (detectHoverCoroutine == null)
            {
                detectHoverCoroutine = StartCoroutine(CoroutineDetectHovering());
            }
        }

        private void StopCoroutine()
        {
            if (detectHoverCoroutine != null)
            {
                StopCoroutine(detectHoverCoroutine);
                detectHoverCoroutine = null;
            }
        }

        private IEnumerator CoroutineDetectHovering()
        {
            Debug.Log("[PDSUserStatusFunction][CoroutineDetectHovering][Enter]");
            // Polls once a frame; if the hand leaves the button and enters the menu within the
            // same frame, the loop keeps going and the menu stays open.
            while (isHoverMenu || isHoverButton)
            {
                yield return null;
            }
            Debug.Log("[PDSUserStatusFunction][CoroutineDetectHovering] Auto close menu when not hovering");
            // The handle is cleared before the menu is hidden so that a later hover can start a
            // new watcher.
            detectHoverCoroutine = null;
            statusMenuRoot.SetActive(false);
        }
    }
}
