namespace CommonComponent.Events.Multiplayer
{
    /// <summary> The local player became the master client of the room. </summary>
    public class MultiplayerSwitchToMasterClientEvent
    {
    }
}
