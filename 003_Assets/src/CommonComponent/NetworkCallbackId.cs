namespace CommonComponent
{
    /// <summary> The network events a listener can register for. </summary>
    public enum NetworkCallbackId
    {
        /// <summary>
        /// Values are sequential from 0, so adding an entry anywhere but the end renumbers the ones
        /// after it.
        /// </summary>
        ON_CONNECTED_TO_NETWORK = 0,
        ON_CONNECTED_TO_NETWORK_EX,
        ON_CONNECTION_FAIL,
        ON_DISCONNECTED_FROM_NETWORK,
        ON_JOINED_LOBBY,
        ON_LEFT_LOBBY,
        ON_RECEIVED_GAMELIST_UPDATE,
        ON_CREATE_ROOM_FAIL,
        ON_JOIN_ROOM_FAIL,
        ON_JOINED_GAME,
        ON_LEFT_GAME,
        ON_PLAYER_CONNECTED,
        ON_PLAYER_DISCONNECTED,
        ON_PLAYER_INFO_CHANGED,
        ON_ROOM_PROPERTY_CHANGED,
        ON_RECEIVED_MESSAGE,
        ON_SWITCH_TO_MASTER_CLIENT,
    }
}
