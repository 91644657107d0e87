namespace CommonComponent
{
    /// <summary> Where a player is in a level. </summary>
    public enum LevelProgression
    {
        /// <summary>
        /// Start is 0, the value an unassigned LevelProgression holds.
        /// </summary>
        Start = 0,
        Complete,
        Fail,
    }
}
