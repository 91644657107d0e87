namespace CommonComponent
{
    /// <summary>
    /// Members are numbered from 0 in order, so None is the value of an unset field.
    /// </summary>
    public enum PlayerStatus
    {
        PLAYER_STATUS_None = 0,
        PLAYER_STATUS_Unknown,
        PLAYER_STATUS_OutGame,
        PLAYER_STATUS_EnteringGame,
        PLAYER_STATUS_InGame,
        PLAYER_STATUS_LeavingGame,
    }
}
