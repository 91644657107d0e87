namespace CommonComponent.Events.Multiplayer
{
    /// <summary> Ids of the common multiplayer messages. </summary>
    public enum MultiplayerMessageId
    {
        /// <summary>
        /// Each id must keep its number because players exchange these messages; 205 is unused
        /// here.
        /// </summary>
        MultiplayerMessageCommonMultiplayerInteraction = 201,
        MultiplayerMessageCommonMultiplayerObjectOwnerChanged = 202,
        MultiplayerMessageCommonMultiplayerMasterObjectChanged = 203,
        MultiplayerMessageCommonMultiplayerUpdateLatestTransform = 204,
        MultiplayerMessageCommonMultiplayerForceLeaveRoom = 206,
    }
}
