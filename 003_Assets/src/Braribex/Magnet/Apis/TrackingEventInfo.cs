using System.Collections.Generic;

namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Identifier for tracking event info.
    /// </summary>
    public class TrackingEventInfo
    {
        /// <summary>
        /// Gets or sets the identifier of the current session.
        /// </summary>
        public string DistinctId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the location of the button that triggered the child client to launch.
        /// </summary>
        public string EntryPoint { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the root client identifier.
        /// </summary>
        public string RootClient { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the session identifier.
        /// </summary>
        public string SessionId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a client that triggered the launch.
        /// </summary>
        public string TriggerClient { get; set; } = string.Empty;

        /// <summary>
        /// Additional optional properties.
        /// </summary>
        public Dictionary<string, string> Optional { get; set; } = new Dictionary<string, string>();
    }
}
