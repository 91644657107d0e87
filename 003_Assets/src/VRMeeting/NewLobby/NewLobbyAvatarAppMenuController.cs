using System;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Page that sends the user to the avatar app. When closed, tells whether the avatar data must be downloaded again.
    /// </summary>
    public class NewLobbyAvatarAppMenuController : MenuController
    {
        private Action<bool> onPageClosedEvent;

        /// <summary>
        /// Assignment, not +=: a new listener replaces the previous one, so only one is ever
        /// called.
        /// </summary>
        public void AddPageCloseListener(Action<bool> actionEvent)
        {
            onPageClosedEvent = actionEvent;
        }

        // The user made an avatar in the avatar app: download it.
        public void OnAvatarCreatedBtnClick()
        {
            onPageClosedEvent?.Invoke(true);
        }

        public void OnCloseBtnClick()
        {
            // False tells the listener not to download avatar data. With no listener set, nothing
            // happens.
            onPageClosedEvent?.Invoke(false);
        }
    }
}
