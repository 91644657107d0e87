namespace CommonComponent.Multiplayer
{
    /// <summary> Keys of the custom avatar data in the sync packet (one byte each). </summary>
    public enum MultiplayerAvatarCustomDataKey : byte
    {
        /// <summary>
        /// Each key travels as one byte, so reordering or inserting members changes what other
        /// clients read.
        /// </summary>
        Generic = 0,
        HeadLocalRotation,
        LeftElbow,
        RightElbow,
        LeftHandPose,
        RightHandPose,
        ForcedIdle,
        ForcedLeftHandIdle,
        ForcedRightHandIdle,
        ControlWayWasd,
        FullBodyBone,
    }
}
