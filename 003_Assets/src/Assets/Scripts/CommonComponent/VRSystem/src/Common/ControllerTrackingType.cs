namespace CommonComponent
{
    public enum ControllerTrackingType
    {
        Tracking3Dof = 0,
        Tracking6Dof,

        Dof3 = Tracking3Dof,
    }
}
