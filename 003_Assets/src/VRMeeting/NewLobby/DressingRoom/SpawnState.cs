namespace VRMeeting.NewLobby.DressingRoom
{
    /// <summary>
    /// Each preview alias has the same value as a state, so a switch cannot list both names.
    /// </summary>
    internal enum SpawnState
    {
        Idle,
        Generating,
        Success,
        Failed,

        // names used by the preview of the dressing room
        LoadSucceed = Success,
        GenerateFailed = Failed,
    }
}
