namespace VRMeeting.NewLobby.DressingRoom
{
    internal enum SpawnState
    {
        Idle,
        Generating,
        Success,
        Failed
    }
}
