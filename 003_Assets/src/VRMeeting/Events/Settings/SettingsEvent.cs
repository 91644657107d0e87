namespace VRMeeting.Events.Settings
{
    /// <summary>
    /// A Request from other class to close SettingsMenu forcibly.
    /// The main use is that it resets the setting menu when SettingsMenu opens.
    /// </summary>
    public class PDSForceCloseSettingsMenuEvent
    {
        public readonly bool restartAppIfNeed;

        /// <summary>
        /// Defaults to false: the menu closes without a restart unless one is asked for.
        /// </summary>
        public PDSForceCloseSettingsMenuEvent(bool restartAppIfNeed = false)
        {
            this.restartAppIfNeed = restartAppIfNeed;
        }
    }

    /// <summary>
    /// If any top level user setting would cause the restart, player will restart when leaving the settigns menu.
    /// Any user setting class should subscribe to this event and respond.
    ///<param name="requester">the class hash code of the user setting class</param>
    ///<param name="restart">request to restart(True) or cancel request(False)</param>
    /// </summary>
    public class RestartAppEvent
    {
        public readonly int requester;
        public readonly bool restart;

        /// <summary>
        /// The requester is an int key; sending the same key with restart false withdraws its
        /// request.
        /// </summary>
        public RestartAppEvent(int requester, bool restart)
        {
            this.requester = requester;
            this.restart = restart;
        }

        // Settings that ask for a restart, as requester bits.
        public enum RestartAppReason
        {
            /// <summary>
            /// Single bits 1 and 2, with 4 taken by RestartAppType; new reasons need unused bits.
            /// </summary>
            ApplyFacialTracking = 1 << 0,
            ApplyAgoraProxy = 1 << 1,
        }

        /// <summary>
        /// Passes the reason's bit as the requester; for example, ApplyAgoraProxy gives 2.
        /// </summary>
        public RestartAppEvent(RestartAppReason reason, bool restart)
            : this((int)reason, restart)
        {
        }
    }
}
