namespace VRMeeting.HostControl
{
    public static class Headset
    {
        // Why the headset mic is forced to mute, sent as the requester of LocalMicMuteEvent / LocalMicUnmuteEvent.
        public static class ForceMuteReason
        {
            public const int HostControl = VRMeeting.Events.LocalMic.LocalMicRequester.HostControl;
        }
    }
}
