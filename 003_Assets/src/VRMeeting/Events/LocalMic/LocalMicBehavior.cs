namespace VRMeeting.Events.LocalMic
{
    public static class LocalMicBehavior
    {
        // Menus that mute the local mic, sent as the requester of LocalMicMuteEvent / LocalMicUnmuteEvent.
        public static class MuteEventSource
        {
            public const int UploadLogMenuUI = VRMeeting.Events.LocalMic.LocalMicRequester.VoiceLog;
        }
    }
}
