namespace VRMeeting.HostControl
{
    // Mute flags, sent as the requester of LocalMicMuteEvent / LocalMicUnmuteEvent.
    public static class MuteFlag
    {
        // Muted by the host.
        public const int HostControlBecomeMute = (int)CommonComponent.VoiceChat.MuteLocalMicRequester.ByHost;
    }
}
