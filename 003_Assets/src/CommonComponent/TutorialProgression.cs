namespace CommonComponent
{
    /// <summary> Where a player is in a tutorial. </summary>
    public enum TutorialProgression
    {
        /// <summary>
        /// Start is 0, the default; Complete is 1 and Skip is 2.
        /// </summary>
        Start = 0,
        Complete,
        Skip,
    }
}
