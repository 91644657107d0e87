using UnityEngine;
using CommonComponent;

namespace VRMeeting.NameCard
{
    /// <summary>
    /// On the collider of another user's avatar: pointing at the avatar shows that user's name card
    /// </summary>
    public class NameCardInteraction : MonoBehaviour
    {
        private string userId = string.Empty;
        private HoverInteractable hoverInteractable;
        private bool isHovered;

        public string UserId => userId;

        /// <summary>
        /// An empty id makes hover do nothing, because SetNameCardForcedToShow returns early.
        /// </summary>
        public void SetUserId(string userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Unregistering first stops a repeated call from adding a second pair of listeners or
        /// leaving them on the previous interactable. Passing null just clears the registration.
        /// </summary>
        public void RegisterCallbacks(HoverInteractable hoverInteractable)
        {
            UnregisterCallbacks();
            this.hoverInteractable = hoverInteractable;
            if (hoverInteractable == null)
            {
                return;
            }
            // Creates missing event objects so AddListener has something to attach to.
            if (hoverInteractable.firstHandHoverEnterEvents == null)
            {
                hoverInteractable.firstHandHoverEnterEvents = new HoverEvent();
            }
            if (hoverInteractable.lastHandHoverExitEvents == null)
            {
                hoverInteractable.lastHandHoverExitEvents = new HoverEvent();
            }
            hoverInteractable.firstHandHoverEnterEvents.AddListener(OnHoverEnter);
            hoverInteractable.lastHandHoverExitEvents.AddListener(OnHoverExit);
        }

        private void UnregisterCallbacks()
        {
            if (hoverInteractable == null)
            {
                return;
            }
            hoverInteractable.firstHandHoverEnterEvents?.RemoveListener(OnHoverEnter);
            hoverInteractable.lastHandHoverExitEvents?.RemoveListener(OnHoverExit);
            hoverInteractable = null;
        }

        /// <summary>
        /// If destroyed while hovered, no exit event will arrive, so the forced display is released
        /// here.
        /// </summary>
        private void OnDestroy()
        {
            UnregisterCallbacks();
            if (isHovered)
            {
                SetNameCardForcedToShow(false);
            }
        }

        private void OnHoverEnter(Hand hand, InputInfo inputInfo)
        {
            isHovered = true;
            SetNameCardForcedToShow(true);
        }

        private void OnHoverExit(Hand hand, InputInfo inputInfo)
        {
            isHovered = false;
            SetNameCardForcedToShow(false);
        }

        /// <summary>
        /// Only other players' avatars are looked up. Nothing happens when the manager, the avatar
        /// or its controller is missing.
        /// </summary>
        private void SetNameCardForcedToShow(bool forced)
        {
            if (VRMeetingAvatarManager.instance == null || string.IsNullOrEmpty(userId))
            {
                return;
            }
            VRMeetingAvatar avatar;
            if (VRMeetingAvatarManager.instance.OtherPlayersAvatars.TryGetValue(userId, out avatar) && avatar.nameCardController != null)
            {
                avatar.nameCardController.SetForcedToShow(forced);
            }
        }
    }
}
