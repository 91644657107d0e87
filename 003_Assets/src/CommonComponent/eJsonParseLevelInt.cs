namespace CommonComponent
{
    /// <summary> How deep a reply is parsed into a JSONObject: SrcOnly keeps the text and parses no level. </summary>
    public enum eJsonParseLevelInt
    {
        /// <summary>
        /// The only level, and as 0 it is also the default.
        /// </summary>
        SrcOnly = 0,
    }
}
