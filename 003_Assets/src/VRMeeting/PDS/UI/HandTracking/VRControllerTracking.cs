using CommonComponent;

namespace VRMeeting.PDS.UI.HandTracking
{
    /// <summary> The controller tracking types that the window zoom helper tells apart. </summary>
    public static class VRControllerTracking
    {
        /// <summary> Rotation only (3 degrees of freedom). </summary>
        public const ControllerTrackingType Trackable3Dof = ControllerTrackingType.Tracking3Dof;

        /// <summary> Rotation and position (6 degrees of freedom). </summary>
        public const ControllerTrackingType Trackable6Dof = ControllerTrackingType.Tracking6Dof;
    }
}
