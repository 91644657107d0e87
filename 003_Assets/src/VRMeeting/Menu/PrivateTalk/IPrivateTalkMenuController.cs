using System;
using VRMeeting.PrivateTalk;

namespace VRMeeting.Menu.PrivateTalk
{
    /// <summary>
    /// The menu of one private talk with another user: its state, its voice group, and the user's answers.
    /// </summary>
    public abstract class IPrivateTalkMenuController : MenuController
    {
        /// <summary>
        /// The user id is empty until a menu is shown. Holding starts false.
        /// </summary>
        protected string userId = string.Empty;
        protected PrivateTalkStatus status;
        protected bool isHolding = false;

        protected Action<string, bool> holdTalkCallback;
        protected Action<string> agreeTalkCallback;
        protected Action<string> talkCancelCallback;

        /// <summary>
        /// One byte, so 0 to 255.
        /// </summary>
        public byte VoiceGroupId;

        public PrivateTalkStatus Status
        {
            get { return status; }
        }

        public bool IsHolding
        {
            get { return isHolding; }
        }

        public string UserId
        {
            get { return userId; }
        }

        /// <summary>
        /// Each call replaces all three callbacks. Passing null clears one.
        /// </summary>
        public void RegisterCallback(Action<string, bool> onHoldTalk, Action<string> onAgreeTalk, Action<string> onCancelTalk)
        {
            holdTalkCallback = onHoldTalk;
            agreeTalkCallback = onAgreeTalk;
            talkCancelCallback = onCancelTalk;
        }

        /// <summary>
        /// Implementations show the menu for the given user, move it between talk states, show the
        /// waiting time and refresh the user's picture.
        /// </summary>
        public abstract void ShowMenu(string userId);

        public abstract void SetStatus(PrivateTalkStatus nextMenuStatus);

        public abstract void UpdateWaitingTime(int time);

        public abstract void RefreshUserSnapshot();
    }
}
