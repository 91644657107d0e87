namespace CommonComponent.HandTracking
{
    public enum HandLaserPointerStyle
    {
        /// <summary>
        /// The only style; zero, so it is also the default value.
        /// </summary>
        CustomizedStyle_Omni3 = 0,
    }
}
