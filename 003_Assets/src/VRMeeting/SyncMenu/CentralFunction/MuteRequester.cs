namespace VRMeeting.SyncMenu.CentralFunction
{
    /// <summary> Who muted the local microphone (sent as the requester of LocalMicMuteEvent: the LocalMicDevice's bit of each requester). </summary>
    public enum MuteRequester
    {
        /// <summary>
        /// Each value equals its LocalMicRequester counterpart, so casting passes it through
        /// unchanged as the event requester.
        /// </summary>
        Me = VRMeeting.Events.LocalMic.LocalMicRequester.USER,
        ConferenceCall = VRMeeting.Events.LocalMic.LocalMicRequester.ConferenceCall,
        HostControl = VRMeeting.Events.LocalMic.LocalMicRequester.HostControl
    }
}
