namespace VRMeeting
{
    // Caption text size (settings: small / medium / large / extra large).
    public enum CaptionFontSize
    {
        /// <summary>
        /// Parsed from the int setting value, so keep these numbers stable.
        /// </summary>
        Small = 0,
        Medium = 1,
        Large = 2,
        ExtraLarge = 3,
    }
}
