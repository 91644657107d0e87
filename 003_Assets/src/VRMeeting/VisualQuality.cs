namespace VRMeeting
{
    public enum VisualQuality
    {
        Low = 0,
        Mid,
        High,
        /// <summary>
        /// Counts Low to High (3). Auto comes after it, so it is not counted.
        /// </summary>
        Size,
        // Old quality system only; saved settings may still hold it.
        Auto
    }
}
