namespace VRMeeting.Teleport.States
{
    // Index of each state in Teleporter's state table.
    public enum TeleporterStateID
    {
        /// <summary>
        /// Values are cast to int for SetState, so they must match the order of Teleporter's state
        /// table.
        /// </summary>
        TELEPORTER_IDLE_STATE = 0,
        TELEPORTER_MOVING_STATE = 1,
        TELEPORTER_ROTATION_STATE = 2,
        TELEPORTER_DISABLED_STATE = 3,
        TELEPORTER_IDLEROTONLY_STATE = 4,
    }
}
