namespace CommonComponent.Multiplayer
{
    /// <summary> Why the local player was made to leave the room. </summary>
    public enum ForceLeaveRoomReason
    {
        /// <summary>
        /// None is set again after each successful join or resumed join.
        /// </summary>
        None = 0,
        Manual,
        BeKicked,
        RoomOwnerLeft,
        OwnerDisconnectTimeout,
        SuspendTimeout,
        GuestUnfriendOwner,
    }
}
