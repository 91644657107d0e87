namespace VRAvatar.Networking
{
    /// <summary>
    /// The content type of a REST request body.
    /// </summary>
    public enum eRestAPIContent
    {
        /// <summary>
        /// Jason is 0, so it is the value of an unset eRestAPIContent.
        /// </summary>
        Jason = 0,
        FormUrlEnocded,
        FormData,
    }
}
