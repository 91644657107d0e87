namespace VRMeeting
{
    // How captions are shown (settings: simple / detail).
    public enum CaptionMode
    {
        /// <summary>
        /// Numbered explicitly, so reordering the members leaves each value unchanged.
        /// </summary>
        CaptionOnly = 0,
        CaptionWithDetail = 1,
    }
}
