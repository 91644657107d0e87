using CrazyMinnow.SALSA;

namespace VRAvatar
{
    /// <summary>
    /// SALSA RandomEyes3D added at runtime by the lip sync controller (blinking of the head mesh)
    /// </summary>
    public class SalsaRandomEyes3DWrapper : RandomEyes3D
    {
    }
}
