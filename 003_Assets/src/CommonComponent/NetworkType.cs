namespace CommonComponent
{
    /// <summary>
    /// None is zero, so an unset field of this type reads as None.
    /// </summary>
    public enum NetworkType
    {
        None = 0,
        Internet,
        Lan,
    }
}
