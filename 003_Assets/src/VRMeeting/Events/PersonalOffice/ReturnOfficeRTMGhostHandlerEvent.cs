using VRMeeting.AgoraRtm;

namespace VRMeeting.Events.PersonalOffice
{
    /// <summary>
    /// Answer to RetrieveOfficeRTMGhostHandlerEvent: the RTM handler that asks the office owner to let the user in.
    /// </summary>
    public class ReturnOfficeRTMGhostHandlerEvent
    {
        public readonly SyncRTMUserInviteHandler rtmHandler;

        /// <summary>
        /// The handler instance itself is passed, so receivers share it with its owner.
        /// </summary>
        public ReturnOfficeRTMGhostHandlerEvent(SyncRTMUserInviteHandler rtmHandler)
        {
            this.rtmHandler = rtmHandler;
        }
    }
}
