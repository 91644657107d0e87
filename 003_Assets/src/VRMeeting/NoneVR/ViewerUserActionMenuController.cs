using System;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR
{
    // Small menu beside a user's profile icon: private talk with that user and pin / unpin them.
    public class ViewerUserActionMenuController : MenuController
    {
        public Action<string> privateTalkButtonClickCb = null;
        public Action<string, bool> pinButtonClickCb = null;

        private ViewerUserActionMenuView menuView = null;
        private string userId = string.Empty;
        private bool isPinned = false;

        public string UserId => userId;
        public bool IsPinned => isPinned;

        /// <summary>
        /// The view may arrive after SetUserInfo or SetPinned, so language and pin state are
        /// reapplied here.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            menuView = view as ViewerUserActionMenuView;
            if (menuView != null)
            {
                menuView.OnLanguageChange();
                menuView.SetPinnedMode(isPinned);
            }
        }

        public void SetUserInfo(string inUserId, string inUserName, Material inSnapshotMat)
        {
            // Pin state belongs to one user. Switching to another id clears it. The check runs
            // before a null id becomes empty, so null and empty count as different.
            if (userId != inUserId)
            {
                isPinned = false;
            }
            userId = inUserId ?? string.Empty;

            if (menuView != null)
            {
                menuView.SetName(inUserName ?? string.Empty);
                menuView.SetSnapshot(inSnapshotMat);
                menuView.SetPinnedMode(isPinned);
            }
        }

        public void SetPinned(bool value)
        {
            isPinned = value;
            if (menuView != null)
            {
                menuView.SetPinnedMode(isPinned);
            }
        }

        public bool IsUiVisible()
        {
            // Visible only while the view and its root exist and the root is active.
            return menuView != null && menuView.MenuRoot != null && menuView.MenuRoot.activeSelf;
        }

        // Near the screen's left edge the menu is moved so it stays on screen.
        public void SetUiVisible(bool visible, bool isCloseLeftEdge = false)
        {
            if (menuView == null)
            {
                return;
            }
            if (visible)
            {
                menuView.OnLanguageChange();
                // Text and position are set before the root is shown.
                menuView.SetRootAnchorOffset(isCloseLeftEdge);
            }
            menuView.SetUiVisible(visible);
        }

        public void OnPrivateTalkButtonClick()
        {
            privateTalkButtonClickCb?.Invoke(userId);
        }

        public void OnPinButtonClick()
        {
            // Toggles first so the callback gets the new pin state.
            SetPinned(!isPinned);
            pinButtonClickCb?.Invoke(userId, isPinned);
        }
    }
}
