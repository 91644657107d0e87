namespace CommonComponent
{
    public enum ControllerTrackingType
    {
        Tracking3Dof = 0,
        Tracking6Dof,
        // the hand is tracked by hand tracking, no controller
        Hands,

        /// <summary>
        /// Dof3 and NO_POS are aliases of Tracking3Dof with the same value, 0.
        /// </summary>
        Dof3 = Tracking3Dof,
        // no position tracking
        NO_POS = Tracking3Dof,
    }
}
