namespace CommonComponent.VoiceChat
{
    // Who asked to mute or unmute the local mic (the requester of LocalMicMuteEvent / LocalMicUnmuteEvent).
    public enum MuteLocalMicRequester
    {
        Viewer = 0,
        ConferenceCall = 1,
        ByHost = 2,
    }
}
