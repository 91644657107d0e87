namespace Braribex.Magnet.Apis
{
    // Kind of a device.
    public enum DeviceType
    {
        /// <summary>
        /// First member, so an unset DeviceType reads Unknown.
        /// </summary>
        Unknown,
        HeadMountedDisplay,
        MotionController
    }
}
