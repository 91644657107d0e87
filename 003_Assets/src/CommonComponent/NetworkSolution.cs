namespace CommonComponent
{
    public enum NetworkSolution
    {
        /// <summary>
        /// NONE is 0, the default value of an unset field.
        /// </summary>
        NONE = 0,
        PHOTON,
        UNET,
    }
}
