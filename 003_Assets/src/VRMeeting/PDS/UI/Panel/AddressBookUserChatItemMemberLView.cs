/*
 * View for one group chat member row. It sets the name texts, shows one status icon out of seven,
 * and toggles an overlay, the interaction buttons and the hover collider. Awake subscribes to
 * per-hand hover events from two HoverInteractables, one on the row and one on its remove button.
 * Entering the row shows the remove button and a background. Each hover exit restarts a single
 * coroutine that waits 0.1 s of real time, then reads both hover flags and the background state.
 * It hides the remove button only when nothing is hovered any more.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FriendGraph;
using FriendGraph.Model;
using Assets.Scripts.LocalService.MongoService.API.Dtos;
using CommonComponent;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookUserChatItemMemberLView : AddressBookUserItemView
    {
        [SerializeField] private TextMeshProUGUI displayNameTextMeshPro;
        [SerializeField] private TextMeshProUGUI preferredNameTextMeshPro;
        [SerializeField] private Image onlineStatus;
        [SerializeField] private GameObject overlayObject;
        [SerializeField] private GameObject interactionButtonsRoot;

        [SerializeField] private Collider itemHoverCollider;
        [SerializeField] private HoverInteractable itemButtonHoverInteractable;
        [SerializeField] private HoverInteractable removeButtonHoverInteractable;
        [SerializeField] private GameObject removeButton;
        [SerializeField] private GameObject backGround;

        [SerializeField] private GameObject itemStatusOnlineIcon;
        [SerializeField] private GameObject itemStatusIdleIcon;
        [SerializeField] private GameObject itemStatusAwayIcon;
        [SerializeField] private GameObject itemStatusBusyIcon;
        [SerializeField] private GameObject itemStatusBRBIcon;
        [SerializeField] private GameObject itemStatusDNDIcon;
        [SerializeField] private GameObject itemStatusOfflineIcon;

        /// <summary>
        /// Holds at most one pending hide check. Each exit stops the previous check before starting
        /// a new one, so only the latest exit decides.
        /// </summary>
        private Coroutine disableChildBtnRootCourtine = null;

        /// <summary>
        /// Set and cleared by the remove button's hover events and read by the delayed hide check.
        /// </summary>
        private bool removeButtonHover = false;
        private bool itemButtonHover = false;

        /// <summary>
        /// Both HoverInteractable references must be assigned in the Inspector; Awake subscribes
        /// once per instance without null checks.
        /// </summary>
        private void Awake()
        {
            removeButtonHoverInteractable.everySingleHandHoverEnterEvents.AddListener(OnEverySingleHandRemoveButtonEnter);
            removeButtonHoverInteractable.everySingleHandHoverExitEvents.AddListener(OnEverySingleHandRemoveButtonExit);

            itemButtonHoverInteractable.everySingleHandHoverEnterEvents.AddListener(OnEverySingleHandItemButtonEnter);
            itemButtonHoverInteractable.everySingleHandHoverExitEvents.AddListener(OnEverySingleHandItemButtonExit);
        }

        public override void ChangeLanguage()
        {
            base.ChangeLanguage();
        }

        public void SetDisplayName(string displayName)
        {
            if (displayNameTextMeshPro != null)
            {
                displayNameTextMeshPro.text = displayName;
            }
        }

        public void SetPreferredName(string preferredName)
        {
            if (preferredNameTextMeshPro != null)
            {
                preferredNameTextMeshPro.text = preferredName;
            }
        }

        /// <summary>
        /// Hides all seven icons first, so exactly one is active afterwards. Unknown, like any
        /// value without its own case, falls to the default and shows the offline icon.
        /// </summary>
        private void UpdateStatusIcon(ProfileStatus status)
        {
            SetGameObjectActive(itemStatusOnlineIcon, false);
            SetGameObjectActive(itemStatusIdleIcon, false);
            SetGameObjectActive(itemStatusAwayIcon, false);
            SetGameObjectActive(itemStatusBRBIcon, false);
            SetGameObjectActive(itemStatusBusyIcon, false);
            SetGameObjectActive(itemStatusDNDIcon, false);
            SetGameObjectActive(itemStatusOfflineIcon, false);
            switch (status)
            {
                case ProfileStatus.Online:
                    SetGameObjectActive(itemStatusOnlineIcon, true);
                    break;
                case ProfileStatus.Idle:
                    SetGameObjectActive(itemStatusIdleIcon, true);
                    break;
                case ProfileStatus.Away:
                    SetGameObjectActive(itemStatusAwayIcon, true);
                    break;
                case ProfileStatus.BRB:
                    SetGameObjectActive(itemStatusBRBIcon, true);
                    break;
                case ProfileStatus.Busy:
                    SetGameObjectActive(itemStatusBusyIcon, true);
                    break;
                case ProfileStatus.DND:
                    SetGameObjectActive(itemStatusDNDIcon, true);
                    break;
                case ProfileStatus.Offline:
                    SetGameObjectActive(itemStatusOfflineIcon, true);
                    break;
                default:
                    SetGameObjectActive(itemStatusOfflineIcon, true);
                    break;
            }
        }

        public void SetStatusOnline()
        {
            UpdateStatusIcon(ProfileStatus.Online);
        }

        public void SetStatusOffline()
        {
            UpdateStatusIcon(ProfileStatus.Offline);
        }

        public void SetStatusAway()
        {
            UpdateStatusIcon(ProfileStatus.Away);
        }

        public void SetStatusBusy()
        {
            UpdateStatusIcon(ProfileStatus.Busy);
        }

        public void SetStatusIdle()
        {
            UpdateStatusIcon(ProfileStatus.Idle);
        }

        public void SetStatusBeRightBack()
        {
            UpdateStatusIcon(ProfileStatus.BRB);
        }

        public void SetStatusDoNotDistrub()
        {
            UpdateStatusIcon(ProfileStatus.DND);
        }

        public void SetStatusUnknown()
        {
            UpdateStatusIcon(ProfileStatus.Unknown);
        }

        public void SetItemOverlayActive(bool value)
        {
            SetGameObjectActive(overlayObject, value);
        }

        public void SetInteractionButtonsActive(bool value)
        {
            SetGameObjectActive(interactionButtonsRoot, value);
        }

        /// <summary>
        /// Toggles the collider's GameObject rather than Collider.enabled, so everything on that
        /// object is deactivated with it.
        /// </summary>
        public void SetColliderEnable(bool value)
        {
            if (itemHoverCollider != null)
            {
                SetGameObjectActive(itemHoverCollider.gameObject, value);
            }
        }

        public void OnEverySingleHandRemoveButtonEnter(Hand hand, InputInfo info)
        {
            // Only records the hover; the remove button is already visible from the row's enter
            // event.
            removeButtonHover = true;
        }

        public void OnEverySingleHandRemoveButtonExit(Hand hand, InputInfo info)
        {
            // Leaving the remove button restarts the delayed check instead of hiding at once, so
            // moving back onto the row keeps the button.
            removeButtonHover = false;
            if (disableChildBtnRootCourtine != null)
            {
                StopCoroutine(disableChildBtnRootCourtine);
                disableChildBtnRootCourtine = null;
            }
            disableChildBtnRootCourtine = StartCoroutine(hideRemoveButtonCourtine());
        }

        public void OnEverySingleHandItemButtonEnter(Hand hand, InputInfo info)
        {
            // Shows the button and the background at once on entry; hiding is always delayed.
            SetGameObjectActive(removeButton, true);
            SetGameObjectActive(backGround, true);
            itemButtonHover = true;
        }

        public void OnEverySingleHandItemButtonExit(Hand hand, InputInfo info)
        {
            itemButtonHover = false;
            // The background goes off right away, but the remove button stays until the delayed
            // check. This lets a hand move from the row onto the remove button within 0.1 s
            // without the button vanishing.
            SetGameObjectActive(backGround, false);
            if (disableChildBtnRootCourtine != null)
            {
                StopCoroutine(disableChildBtnRootCourtine);
                disableChildBtnRootCourtine = null;
            }
            disableChildBtnRootCourtine = StartCoroutine(hideRemoveButtonCourtine());
        }

        private System.Collections.IEnumerator hideRemoveButtonCourtine()
        {
            // Uses real time, so the delay still passes when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(0.1f);
            // Example: a hand leaves the row and reaches the remove button within 0.1 s, so
            // removeButtonHover is true and the button stays. When the hand leaves both, all flags
            // are false and the background is off, so the button hides. The code reads backGround
            // directly, so that object must be assigned.
            if (!itemButtonHover && !backGround.activeSelf && !removeButtonHover)
            {
                SetGameObjectActive(removeButton, false);
            }
            else if (itemButtonHover)
            {
                // The hand is back on the row, so the background is turned on again; it may have
                // been switched off by an exit that happened during the wait.
                SetGameObjectActive(backGround, true);
            }
        }
    }
}
