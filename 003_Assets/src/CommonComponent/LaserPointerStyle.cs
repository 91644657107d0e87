namespace CommonComponent
{
    public enum LaserPointerStyle
    {
        /// <summary>
        /// BentLaserPointer is 0, the value of an unset style field.
        /// </summary>
        BentLaserPointer = 0,
        NonVRLaserPointer,
    }
}
