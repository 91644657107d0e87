namespace CommonComponent
{
    /// <summary>
    /// A 3D UI button; it shows its looks as VRButton does.
    /// </summary>
    public class VRButton3D : VRButton
    {
    }
}
