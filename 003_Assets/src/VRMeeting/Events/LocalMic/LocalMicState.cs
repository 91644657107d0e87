namespace VRMeeting.Events.LocalMic
{
    public static class LocalMicState
    {
        // Mutes asked by the user, sent as the requester of LocalMicMuteEvent / LocalMicUnmuteEvent.
        public static class UserMuteType
        {
            public const int VoiceQualityTest = VRMeeting.Events.LocalMic.LocalMicRequester.VoiceLog;
        }
    }
}
