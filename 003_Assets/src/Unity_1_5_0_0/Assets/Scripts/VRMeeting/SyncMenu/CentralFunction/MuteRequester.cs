namespace VRMeeting.SyncMenu.CentralFunction
{
    /// <summary> Who muted the local microphone (sent as the requester of LocalMicMuteEvent). </summary>
    public enum MuteRequester
    {
        Me = 0,
        ConferenceCall = 1,
        HostControl = 2
    }
}
