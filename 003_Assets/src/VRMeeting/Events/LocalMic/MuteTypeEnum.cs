namespace VRMeeting.Events.LocalMic
{
    // Mute types, sent as the requester of LocalMicMuteEvent / LocalMicUnmuteEvent.
    public static class MuteTypeEnum
    {
        // The host muted the whole room.
        public const int mute_room = VRMeeting.Events.LocalMic.LocalMicRequester.HostControl;
    }
}
