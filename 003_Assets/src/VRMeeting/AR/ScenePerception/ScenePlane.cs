namespace VRMeeting.AR.ScenePerception
{
    /// <summary>
    /// One plane of the real room found by the scene perception (wall, floor, desk ...): its label and its pose.
    /// </summary>
    public struct ScenePlane
    {
        /// <summary>
        /// What the plane is.
        /// </summary>
        public PlaneLabel planeLabel;
        /// <summary>
        /// Position and rotation of the plane.
        /// </summary>
        public PlanePose pose;
        /// <summary>
        /// Width and height of the plane.
        /// </summary>
        public PlaneExtent extent;
    }
}
