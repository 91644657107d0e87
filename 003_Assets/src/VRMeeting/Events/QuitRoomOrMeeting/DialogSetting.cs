using System;

namespace VRMeeting.Events.QuitRoomOrMeeting
{
    /// <summary>
    /// Saved choice of a dialog: don't show it again, and the option chosen in it.
    /// </summary>
    [Serializable]
    public class DialogSetting
    {
        public string dialogId;
        public bool dontShowAgain;
        /// <summary>
        /// A free string; nothing here limits which options it may hold.
        /// </summary>
        public string option;
    }
}
