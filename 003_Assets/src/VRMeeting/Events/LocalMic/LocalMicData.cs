namespace VRMeeting.Events.LocalMic
{
    public static class LocalMicData
    {
        // Why the local mic is muted or unmuted, sent as the requester of LocalMicMuteEvent / LocalMicUnmuteEvent.
        public enum MuteControlReason
        {
            // Muted or unmuted by a host control command.
            passivelyReceiveCommand = VRMeeting.Events.LocalMic.LocalMicRequester.HostControl,
        }
    }
}
