namespace VRMeeting
{
    /// <summary>
    /// Where the head is in an avatar snapshot (in texture coordinates) and how much of it an avatar icon shows.
    /// </summary>
    public static class AvatarSnapshotUtils
    {
        /// <summary>
        /// Texture coordinates run 0 to 1, so (0.5, 0.5) is the snapshot centre. Both genders share
        /// it, and scale 1 keeps the full size on both axes.
        /// </summary>
        public const float MaleSnapshotHeadCenterU = 0.5f;
        public const float MaleSnapshotHeadCenterV = 0.5f;
        public const float FemaleSnapshotHeadCenterU = 0.5f;
        public const float FemaleSnapshotHeadCenterV = 0.5f;
        public const float SnapshotHeadScaleU = 1f;
        public const float SnapshotHeadScaleV = 1f;
    }
}
