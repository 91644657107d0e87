namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Identifier for describing the running information for the retrieved content.
    /// </summary>
    public class ContentRunningInfo
    {
        /// <summary>
        /// Gets or sets the running duration in seconds.
        /// </summary>
        public int RunningDurationInSec { get; set; }

        /// <summary>
        /// Gets or sets the content running status.
        /// </summary>
        public ContentRunningStatus RunningStatus { get; set; }
    }
}
