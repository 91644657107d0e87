namespace CommonComponent.VoiceChat
{
    // Who asked to mute or unmute the local mic (the requester of LocalMicMuteEvent / LocalMicUnmuteEvent): the
    // LocalMicDevice's bit of each requester.
    public enum MuteLocalMicRequester
    {
        /// <summary>
        /// The values are those of LocalMicRequester, so a cast gives the matching bit. Keep them
        /// equal.
        /// </summary>
        Viewer = VRMeeting.Events.LocalMic.LocalMicRequester.USER,
        ConferenceCall = VRMeeting.Events.LocalMic.LocalMicRequester.ConferenceCall,
        ByHost = VRMeeting.Events.LocalMic.LocalMicRequester.HostControl,
    }
}
