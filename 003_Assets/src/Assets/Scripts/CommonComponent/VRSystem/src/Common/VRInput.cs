namespace CommonComponent
{
    /// <summary>
    /// Input kinds of the VR system, to compare with what a controller manager reports.
    /// </summary>
    public static class VRInput
    {
        /// <summary>
        /// How a hand is tracked. SDKController is the controller of the headset's SDK (3DoF or 6DoF),
        /// as opposed to bare hands: it equals every ControllerTrackingType but Hands.
        /// </summary>
        public sealed class TrackingType
        {
            public static readonly TrackingType SDKController = new TrackingType();

            private TrackingType()
            {
            }

            public bool Matches(ControllerTrackingType type)
            {
                return type != ControllerTrackingType.Hands;
            }

            public static bool operator ==(TrackingType kind, ControllerTrackingType type)
            {
                return !ReferenceEquals(kind, null) && kind.Matches(type);
            }

            public static bool operator !=(TrackingType kind, ControllerTrackingType type)
            {
                return !(kind == type);
            }

            public override bool Equals(object obj)
            {
                return ReferenceEquals(this, obj);
            }

            public override int GetHashCode()
            {
                return 0;
            }
        }
    }
}
