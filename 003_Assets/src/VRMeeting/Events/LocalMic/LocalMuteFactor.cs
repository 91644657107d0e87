namespace VRMeeting.Events.LocalMic
{
    // Reasons that mute the local mic, sent as the requester of LocalMicMuteEvent / LocalMicUnmuteEvent.
    public enum LocalMuteFactor
    {
        LocalBRB = VRMeeting.Events.LocalMic.LocalMicRequester.BRBMenu,
    }
}
