namespace CommonComponent
{
    /// <summary> The camera rig of the platform was built. </summary>
    public class CameraRigBuiltEvent
    {
    }
}
